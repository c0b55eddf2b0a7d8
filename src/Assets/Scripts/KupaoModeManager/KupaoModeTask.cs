/// <summary>
/// Dungeon task variant: Prepare loads the dungeon config for MapWindow.curDungeonId, which
/// supplies the start scene and base speed. Bless buffs use the task slot. Each loop tick checks
/// the objective of the current star index, and meeting the index-2 objective ends the task.
/// OnTaskFinished sets the end flag, closes the HUD, spawns a portal and a three-star effect, and
/// starts a coroutine that opens the result window after a delay.
/// </summary>
public class KupaoModeTask : KupaoModeInfinite {
    private ConfigDungeonData m_cdd;
    private int m_numStars;
    private bool m_isEnd;
    private UnityEngine.GameObject m_portalObject;
    private bool m_popupGift;
    public KupaoModeTask() {
    }
    public override IKupaoMode.Types type {
        get {
            return IKupaoMode.Types.Task;
        }
    }
    protected override string appearTitles {
        get {
            return base.appearTitles;
        }
    }
    public override SceneController.Types startScene {
        get {
            return m_cdd.GetStartScene();
        }
    }
    protected override int blessBuffId {
        get {
            return GameData.globalData.bless_task;
        }
        set {
            GameData.globalData.bless_task = value;
        }
    }
    public override bool isEnd {
        get {
            return m_isEnd;
        }
    }
    public ConfigDungeonData dungeonData {
        get {
            return m_cdd;
        }
    }
    public int numStars {
        get {
            return m_numStars;
        }
    }
    public bool popupGift {
        get {
            return m_popupGift;
        }
        set {
            m_popupGift = value;
        }
    }
    public override void Prepare() {
        base.Prepare();
        m_cdd = ConfigDungeonDataMgr.Get(MapWindow.curDungeonId);
    }
    public override void Free() {
        base.Free();
    }
    public override void Start() {
        base.Start();
    }
    public override void OnEndAppearTitles() {
        base.OnEndAppearTitles();
        Player.Instance.speed = m_cdd.BaseSpeed;
    }
    protected override void OnAppear() {
        base.OnAppear();
    }
    protected override void OnDisapper() {
        base.OnDisapper();
    }
    protected override void OnGameLoop() {
        base.OnGameLoop();
        if (Player.Instance == null) {
            return;
        }
        // At most one star index advances per tick: meeting star 0 gives 1, star 1 gives 2, and
        // star 2 finishes the task with m_numStars left at 2; m_isEnd stops further checks.
        if (!m_isEnd && CheckObjectiveStatus(m_numStars)) {
            if (m_numStars >= 2) {
                OnTaskFinished();
            } else {
                m_numStars++;
            }
        }
    }
    protected override void OnDead() {
        base.OnDead();
    }
    private void OnTaskFinished() {
        m_isEnd = true;
        Player.Instance.AddBuff(Buff.Types.God, 2);
        Framework.Instance.StartCoroutine(Job());
        SingletonWindow<HUDWindow>.Instance.Close();
        Singleton<AssetMgr>.Instance.LoadEffect("scene_zhongdianmen_effect01", new System.Action<UnityEngine.GameObject>((UnityEngine.GameObject prefab) => {
            m_portalObject = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects);
            // The portal sits at height 2, 120 units ahead of the player's current z.
            m_portalObject.transform.position = new UnityEngine.Vector3(0f, 2f, Player.Instance.cachedTr.position.z + 120f);
            return;
        } ), false);
        Singleton<AssetMgr>.Instance.LoadEffect("ui_sanxingtongguan_effect001", new System.Action<UnityEngine.GameObject>((UnityEngine.GameObject prefab) => {
            Utils.BindAutoFreePools(Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects), 3f, null);
            return;
        } ), false);
    }
    private System.Collections.IEnumerator Job() {
        // WaitForSeconds uses scaled time, so a zero time scale holds back the result screen.
        yield return new UnityEngine.WaitForSeconds(4f);
        // true keeps the environment visible behind the result window while roles, items and
        // effects are hidden.
        KupaoModeInfinite.DisableSceneObjects(true);
        UnityEngine.Time.timeScale = 1f;
        SingletonWindow<LevelResultWindow>.Instance.Open();
    }
    /// <summary>
    /// Measures progress for a star's condition: PickupItems gives the held count of item arg1 (0
    /// if none), Score gives the total score, and Fly_distance gives total distance times the
    /// config factor, truncated; any other type gives 0.
    /// </summary>
    public int GetObjectiveNum(int numStar) {
        ConfigDungeonData.Condition condition = m_cdd.GetConditionByStar(numStar);
        switch (condition.type) {
        case ObjectiveTypes.PickupItems:
            ItemData item = Singleton<KupaoData>.Instance.FindItem(condition.arg1);
            return item == null ? 0 : item.num;
        case ObjectiveTypes.Score:
            return Singleton<KupaoData>.Instance.GetTotalScore(true);
        case ObjectiveTypes.Fly_distance:
            return (int)(Singleton<KupaoData>.Instance.GetTotalDistance() * ConfigDungeonData.k_of_Fly_distance);
        default:
            return 0;
        }
    }
    public bool CheckObjectiveStatus(int numStar) {
        ConfigDungeonData.Condition condition = m_cdd.GetConditionByStar(numStar);
        int num = GetObjectiveNum(numStar);
        // An unhandled condition type reads 0, so it is met only when completeValue is 0 or less.
        return num >= condition.completeValue;
    }
}
