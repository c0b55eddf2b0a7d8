/*
 * Tracks one skill's cast time and cooldown, counting both down in OnUpdate, and applies its
 * configured buffs and sound. Cast starts both timers and loads the effect. An automatic skill
 * gets its buffs at once. A manual skill first plays its effect in slow motion with the HUD
 * hidden, and OnUpdate applies its buffs when that animation finishes. Destroy ends a running cast
 * and removes an effect still held.
 */
using System;
using UnityEngine;

public class Skill
{
    /// <summary>
    /// Bounds for Time.timeScale while a manual effect plays; the scale follows the animation's
    /// normalized time, clamped to this range.
    /// </summary>
    private const float SlowMotionValMin = 0.5f;
    private const float SlowMotionValMax = 1.0f;

    private int m_skillId;
    private ConfigSkillData m_data;

    private float m_remainSeconds;
    private float m_cdSeconds;
    private Animator m_effectAnimator;

    public Skill(int skillId)
    {
        m_skillId = skillId;
        m_data = ConfigSkillDataMgr.Get(skillId);
    }

    public int skillId { get { return m_skillId; } }

    /// <summary>
    /// The id packs two numbers: for id 305, type is 3 and level is 5.
    /// </summary>
    public int type { get { return m_skillId / 100; } }

    public int level { get { return m_skillId % 100; } }

    public bool isManual { get { return m_data.type == 1; } }

    public bool isCasting { get { return m_remainSeconds > 0; } }

    public bool isCD { get { return m_cdSeconds > 0; } }

    public float cdSeconds { get { return m_cdSeconds; } set { m_cdSeconds = value; } }

    public bool isEnd { get { return m_remainSeconds <= 0; } }

    public float remainSeconds { get { return m_remainSeconds; } }

    public ConfigSkillData data { get { return m_data; } }

    /// <summary>
    /// Time.deltaTime is scaled by Time.timeScale, so the slow motion of a manual effect also slows
    /// both countdowns.
    /// </summary>
    public void OnUpdate()
    {
        if(m_remainSeconds > 0)
        {
            m_remainSeconds -= Time.deltaTime;
            // Clamping keeps the value at 0 rather than negative, and this branch only runs while
            // it is above 0, so OnEnd fires once per cast.
            m_remainSeconds = Math.Max(m_remainSeconds, 0);
            if(m_remainSeconds <= 0)
            {
                OnEnd();
            }
        }
        if(m_cdSeconds > 0)
        {
            m_cdSeconds -= Time.deltaTime;
            m_cdSeconds = Math.Max(m_cdSeconds, 0);
            if(m_cdSeconds <= 0)
            {
                OnCDEnd();
            }
        }
        // A manual effect is playing; normalizedTime reaches 1 when layer 0's current state has
        // played through once.
        if(m_effectAnimator != null)
        {
            AnimatorStateInfo stateInfo = m_effectAnimator.GetCurrentAnimatorStateInfo(0);
            if(stateInfo.normalizedTime >= 1)
            {
                Singleton<CachePools>.Instance.Free(m_effectAnimator);
                m_effectAnimator = null;

                // The manual skill's buffs land only now, after its effect has played out.
                ApplyBuffs();
                SingletonWindow<HUDWindow>.Instance.Active(true);
            }
            // This also runs in the frame the effect is freed, using the state read before the
            // free. Time 0.2 gives scale 0.5, 0.8 gives 0.8, and 1 or more gives 1, so normal
            // speed returns when the effect ends.
            Time.timeScale = Math.Max(Math.Min(stateInfo.normalizedTime, SlowMotionValMax), SlowMotionValMin);
        }
    }

    private void OnEnd()
    {
    }

    private void OnCDEnd()
    {
    }

    /// <summary>
    /// buff_flags 0 grants every listed buff, 1 grants one picked by Utils.Rnd over the list's
    /// index range, and any other value grants none; the sound plays in every case.
    /// </summary>
    private void ApplyBuffs()
    {
        if (!string.IsNullOrEmpty(m_data.snd))
        {
            SoundManager.PlayAudio(m_data.snd);
        }

        if (m_data.buff_flags == 0)
        {
            for (int i = 0; i < m_data.buffs.Length; i++)
            {
                Player.Instance.AddBuff(m_data.buffs[i]);
            }
        }
        else if (m_data.buff_flags == 1 && m_data.buffs.Length > 0)
        {
            Player.Instance.AddBuff(m_data.buffs[Utils.Rnd(0, m_data.buffs.Length)]);
        }
    }

    public void Cast()
    {
        m_remainSeconds = m_data.duration;
        // Floored at 0.1 so a zero or negative config value still puts the skill into casting and
        // cooldown: duration 0 becomes 0.1.
        m_remainSeconds = Math.Max(m_remainSeconds, 0.1f);
        m_cdSeconds = m_data.cooldown;
        m_cdSeconds = Math.Max(m_cdSeconds, 0.1f);

        if (!string.IsNullOrEmpty(m_data.effect))
        {
            // Recasting while an earlier effect is still held destroys that effect first.
            if (m_effectAnimator != null)
            {
                MonoBehaviour.Destroy(m_effectAnimator.gameObject);
                m_effectAnimator = null;
            }

            Singleton<AssetMgr>.Instance.LoadEffect(m_data.effect, prefab =>
            {
                GameObject go = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects);
                if (isManual)
                {
                    m_effectAnimator = go.GetComponent<Animator>();
                    // While the manual effect plays, the player has a God buff, the HUD is hidden
                    // and time runs at the minimum scale; OnUpdate restores the HUD and time scale
                    // when the animation ends.
                    Player.Instance.AddBuff(Buff.Types.God, 1);
                    SingletonWindow<HUDWindow>.Instance.Active(false);
                    Time.timeScale = SlowMotionValMin;
                }
                else
                {
                    // Automatic effects go back to the pool after 3 seconds and are not tracked,
                    // so their buffs apply immediately.
                    Utils.BindAutoFreePools(go, 3f, null);
                    ApplyBuffs();
                }
            }, false);
        }
        else
        {
            ApplyBuffs();
        }
    }

    public void Destroy()
    {
        // Fires OnEnd for a cast cut short, since OnUpdate will no longer count it down to zero.
        if (!isEnd)
        {
            OnEnd();
        }
        if (m_effectAnimator != null)
        {
            MonoBehaviour.Destroy(m_effectAnimator.gameObject);
            m_effectAnimator = null;
        }
    }
}
