using UnityEngine;

public class Buff
{
    // 数值与 ConfigBuffData.type 一致，buffId = type * 100 + level
    public enum Types
    {
        God = 1,                // 无敌
        Magnet = 2,             // 吸磁
        ObstacleConverter = 3,  // 障碍物变金币
        Propeller = 4,          // 冲刺（飞行）
        Shield = 5,             // 护盾
        Stealth = 6,            // 隐身
        WaterWall = 7,          // 水墙
        Zoom = 8,               // 巨大化
        ScoreRatio = 9,         // 得分倍率
        CoinsRatio = 10,        // 金币倍率
        HpRatio = 11,           // 体力消耗倍率
        ScoreRatio2 = 12,       // 得分倍率加成
        ScoreRatio3 = 13,
        CoinsRatio2 = 14,       // 金币倍率加成
    }

    // ConfigBuffData.overlap
    public enum OverlapFlags
    {
        None,
        Replace,
        Overlap,
    }

    private int m_buffId;
    private ConfigBuffData m_data;
    private float m_duration;
    private float m_elapsed;
    private float m_overlapTimes;
    private bool m_started;
    private bool m_destroyed;
    private GameObject m_effect;
    private KupaoData.BuffParms m_parms;

    public static Buff Create(int buffId)
    {
        ConfigBuffData data = ConfigBuffDataMgr.Get(buffId);
        return data != null ? new Buff(buffId, data) : null;
    }

    // 停止 buff 的循环音效
    public static void ClearBuffAudio()
    {
        SoundManager.StopLoopAudioPlay();
    }

    private Buff(int buffId, ConfigBuffData data)
    {
        m_buffId = buffId;
        m_data = data;
        m_duration = data.duration + GetLevelAddTime(type);
    }

    public int buffId { get { return m_buffId; } }

    public ConfigBuffData data { get { return m_data; } }

    public Types type { get { return (Types)m_data.type; } }

    public int level { get { return m_buffId % 100; } }

    public OverlapFlags overlapFlags { get { return (OverlapFlags)m_data.overlap; } }

    public float overlapTimes { get { return m_overlapTimes; } set { m_overlapTimes = value; } }

    public float Duration { get { return m_duration; } }

    public float remainSeconds { get { return Mathf.Max(m_duration + m_overlapTimes - m_elapsed, 0f); } }

    public bool isEnd
    {
        get { return remainSeconds <= 0 || (m_started && type == Types.Shield && !Player.Instance.hasShield); }
    }

    // 角色等级对道具时间的加成（ConfigPlayerLvData）
    private static float GetLevelAddTime(Types type)
    {
        Player player = Player.Instance;
        ConfigPlayerLvData lvData = ConfigPlayerLvDataMgr.GetData(player.baseId, player.playerInfo.level);
        ConfigPlayerLvData.ItemAddTime addTime = lvData != null ? lvData.GetItemChange() : null;
        if (addTime == null)
            return 0f;

        bool match = false;
        switch (type)
        {
            case Types.Propeller: match = addTime.type == (int)ItemType.SpurtItem; break;
            case Types.Magnet: match = addTime.type == (int)ItemType.MagnetItem; break;
            case Types.CoinsRatio: match = addTime.type == (int)ItemType.DoubleGold || addTime.type == 0; break;
            case Types.ScoreRatio: match = addTime.type == (int)ItemType.DoubleScore || addTime.type == 0; break;
        }
        return match ? addTime.value : 0f;
    }

    public void Start()
    {
        if (m_started)
            return;
        m_started = true;

        Player player = Player.Instance;
        float value = m_data.value;
        m_parms = Singleton<KupaoData>.Instance.buffParms;
        switch (type)
        {
            case Types.Shield: player.AddShield(1); break;
            case Types.Zoom: player.SetScale(value); break;
            case Types.Stealth: player.SetTransparent(value); break;
            case Types.Propeller:
                player.speedRatio2 = value;
                player.ResumeFlyingSnd();
                break;
            case Types.ScoreRatio: m_parms.scoreRatio *= value; break;
            case Types.CoinsRatio: m_parms.coinsRatio *= value; break;
            case Types.HpRatio: m_parms.hpRatio *= value; break;
            case Types.ScoreRatio2: m_parms.scoreRatio2 += value; break;
            case Types.ScoreRatio3: m_parms.scoreRatio3 += value; break;
            case Types.CoinsRatio2: m_parms.coinsRatio2 += value; break;
        }

        if (!string.IsNullOrEmpty(m_data.effect))
        {
            Transform parent = m_data.effect_pos == 1 ? player.CenterPoint : m_data.effect_pos == 2 ? player.HeadPoint : player.cachedTr;
            Singleton<AssetMgr>.Instance.LoadEffect(m_data.effect, prefab =>
            {
                m_effect = Singleton<CachePools>.Instance.Alloc(prefab, parent);
                if (m_destroyed)
                    FreeEffect();
            }, false);
        }
        if (!string.IsNullOrEmpty(m_data.camera_effect))
        {
            CameraController.Instance.PushState(m_data.camera_effect);
        }
        if (!string.IsNullOrEmpty(m_data.snd))
        {
            SoundManager.PlayAudio(m_data.snd);
        }
        if (!string.IsNullOrEmpty(m_data.voice))
        {
            SoundManager.PlayVoice(m_data.voice);
        }
    }

    public void OnUpdate()
    {
        if (!m_started || m_destroyed)
            return;
        m_elapsed += Time.deltaTime;

        if (type == Types.Magnet)
        {
            Item[] items = LayerDefine.Instance.AllItems();
            for (int i = 0; i < items.Length; i++)
            {
                if (!items[i].isAttracted && items[i].IsAttract(m_data.flags) && InRange(items[i], Item.MagnetRange))
                {
                    items[i].isAttracted = true;
                }
            }
        }
        else if (type == Types.ObstacleConverter)
        {
            Item[] items = LayerDefine.Instance.AllItems();
            for (int i = 0; i < items.Length; i++)
            {
                if (InRange(items[i], Item.GoldCoinConvertRange))
                {
                    items[i].SetGoldCoinConvert();
                }
            }
        }
    }

    private static bool InRange(Item item, float range)
    {
        return (item.transform.position - Player.Instance.cachedTr.position).sqrMagnitude <= range * range;
    }

    public void Destroy()
    {
        if (!m_started || m_destroyed)
            return;
        bool expired = isEnd;
        m_destroyed = true;

        Player player = Player.Instance;
        float value = m_data.value;
        switch (type)
        {
            case Types.Shield: player.AddShield(-1); break;
            case Types.Zoom: player.SetScale(1f); break;
            case Types.Stealth: player.SetTransparent(1f); break;
            case Types.Propeller:
                player.speedRatio2 = 1f;
                player.StopFlyingSnd();
                break;
            case Types.ScoreRatio: m_parms.scoreRatio /= value; break;
            case Types.CoinsRatio: m_parms.coinsRatio /= value; break;
            case Types.HpRatio: m_parms.hpRatio /= value; break;
            case Types.ScoreRatio2: m_parms.scoreRatio2 -= value; break;
            case Types.ScoreRatio3: m_parms.scoreRatio3 -= value; break;
            case Types.CoinsRatio2: m_parms.coinsRatio2 -= value; break;
        }

        FreeEffect();
        if (!string.IsNullOrEmpty(m_data.camera_effect))
        {
            CameraController.Instance.PopState(m_data.camera_effect);
        }

        // 自然结束后接着触发的 buff（下一帧加入）
        if (expired && m_data.end_buffs != null)
        {
            for (int i = 0; i < m_data.end_buffs.Length; i++)
            {
                if (m_data.end_buffs[i] != 0)
                {
                    player.AddLateBuff(m_data.end_buffs[i]);
                }
            }
        }
    }

    private void FreeEffect()
    {
        if (m_effect != null)
        {
            Singleton<CachePools>.Instance.Free(m_effect);
            m_effect = null;
        }
    }
}
