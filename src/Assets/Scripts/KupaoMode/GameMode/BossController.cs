/*
 * Runs the boss stage as a SceneController with one piece controller. Showing the scene builds the
 * track, loads and places the boss, and starts the intro audio and effect; hiding it clears the
 * track, the dynamic objects and the boss. Update watches the boss script and, once it reports its
 * end, hides the boss and runs a coroutine that plays the ending effect and, five seconds later,
 * sets the mode's transmit to None. Other code reaches the boss through the static Instance to
 * trigger attacks and QTE input, and every such call is ignored until the boss has loaded.
 */
using UnityEngine;
using System;
using System.Collections;

public class BossController : SceneController
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no boss stage object exists.
    /// </summary>
    public static BossController Instance = null;

    /// <summary>
    /// Null until the async character load in OnBegin completes, and null again after OnEnd; every
    /// member tests this field before touching m_bossScript.
    /// </summary>
    private GameObject m_bossObject = null;
    private BossGecko m_bossScript = null;

    public override SceneController.Types type { get { return SceneController.Types.Boss; } }

    /// <summary>
    /// Reports full health (1) while no boss is loaded, so callers see an untouched value before
    /// the boss appears.
    /// </summary>
    public float bossHpPercent
    {
        get
        {
            if (m_bossObject == null)
            {
                return 1f;
            }

            return m_bossScript.hpPercent;
        }
    }

    /// <summary>
    /// False before the boss is loaded, so a stage still waiting for its boss is never reported
    /// dead.
    /// </summary>
    public bool bossIsDead
    {
        get
        {
            if (m_bossObject == null)
            {
                return false;
            }

            return m_bossScript.isDead;
        }
    }

    //=====================================================
    // Mono
    //=====================================================

    protected override void Awake()
    {
        base.Awake();

        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    protected override void Start()
    {
        base.Start();

        // The controller starts hidden; its pieces are only built once isShow is set true, which
        // reaches OnBegin through OnShow.
        controllers[0].Show(false);
    }

    protected override void Update()
    {
        base.Update();

        if (m_bossObject == null)
        {
            return;
        }

        // The activeSelf check keeps this from re-entering: the boss is deactivated here, so the
        // coroutine starts once per spawn even though isEnd stays true.
        if (m_bossObject.activeSelf && m_bossScript.isEnd)
        {
            m_bossObject.SetActive(false);

            StartCoroutine(Job());
        }
    }

    //=====================================================
    // Private
    //=====================================================

    private void OnBegin()
    {
        SoundManager.StopMusic();

        controllers[0].Create();

        Singleton<AssetMgr>.Instance.LoadCharacter("character_gecko", (GameObject prefab) => {
            m_bossObject = Utils.Instantiate(prefab, LayerDefine.Instance.Roles);
            // The boss's z depends on the scene config: 195 when the scene has no head piece (head
            // == 0), otherwise 180.
            m_bossObject.transform.position = new Vector3(0f, 0f, (controllers[0].data.head == 0) ? 195f : 180);
            m_bossObject.transform.rotation = Quaternion.identity;
            m_bossObject.transform.localScale = Vector3.one;
            m_bossScript = m_bossObject.GetComponent<BossGecko>();

            m_bossScript.Appear();
        }, false);

        SoundManager.PlayAudio("b_jinbao");

        Singleton<AssetMgr>.Instance.LoadEffect("ui_bihulaixi_effect001", (GameObject prefab) => {
            Utils.BindAutoFreePools(Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects), 3f, null);
        }, false);

        SoundManager.PlayMusic("bg_3");

        // The delay is in milliseconds, so 3 * 1000 plays the voice three seconds after the stage
        // begins.
        Scheduler.RegisterEvent(3 * 1000, new FunctionPointer(()=> {
            SoundManager.PlayVoice("b_chuchang");
        }));
    }

    private void OnEnd()
    {
        ClearDynamicObjects();

        controllers[0].Clear();

        if (m_bossObject != null)
        {
            UnityEngine.Object.Destroy(m_bossObject);
            m_bossObject = null;
        }

        m_bossScript = null;
    }

    protected override void OnShow(bool show)
    {
        base.OnShow(show);

        if (show)
        {
            OnBegin();
        }
        else
        {
            OnEnd();
        }
    }

    /// <summary>
    /// Ending sequence: wait 1 s, play the ending sound and the win effect (freed after 3 s,
    /// stopping the music once it has loaded), wait 4 s more, then request the transition out.
    /// </summary>
    private IEnumerator Job()
    {
        yield return new WaitForSeconds(1f);

        SoundManager.PlayAudio("b_jieshu");

        Singleton<AssetMgr>.Instance.LoadEffect("ui_winbihujiangjun_effect001", (GameObject prefab) => {
            Utils.BindAutoFreePools(Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects), 3f, null);

            SoundManager.StopMusic();
        }, false);

        yield return new WaitForSeconds(4f);

        // 转场
        Module<KupaoModeMgr>.Instance.KupaoMode.transmit = IKupaoMode.TransmitTypes.None;
        SoundManager.PlayMusic("bg_2");
    }

    //=====================================================
    // Public
    //=====================================================

    public void SetBossAttack()
    {
        if (m_bossObject == null)
        {
            return;
        }

        // Attacks are dropped once the boss is dead, even though its object stays active until
        // isEnd.
        if (m_bossScript.isDead)
        {
            return;
        }

        m_bossScript.Attack();
    }

    public void SetQTE(QTE.Types type)
    {
        if (m_bossObject == null)
        {
            return;
        }

        // QTE input is forwarded only while the boss script reports a QTE in progress; at any
        // other time it is discarded.
        if (!m_bossScript.IsQTE())
        {
            return;
        }

        m_bossScript.SetQTE(type);
    }

    public bool IsSkipInput()
    {
        if (m_bossObject == null)
        {
            return false;
        }

        return m_bossScript.IsSkipInput();
    }
}
