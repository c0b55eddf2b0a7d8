/// <summary>
/// Runs the endless mode on the base state machine, and KupaoModeTask builds on it too. Prepare
/// resets KupaoData and takes the current player id, and Start picks the start scene.
/// OnAppearTitles loads the titles map, and OnEndAppearTitles, called from outside, begins the run
/// with the God buff, opening items, revive count, HUD, music and swipe input. In the loop, the
/// transmit value requests HUD transitions into or out of the rainbow and boss scenes. On death a
/// delayed revive dialog appears, and ReviveContinuePlay sets Appear so the next Update rebuilds
/// the player in place.
/// </summary>
public class KupaoModeInfinite : IKupaoMode {
    /// <summary>
    /// False after Prepare; becomes true once OnEndAppearTitles runs.
    /// </summary>
    protected bool m_kupaoStarted;
    private int m_activeRoleId;
    /// <summary>
    /// Filled from the global per-game setting in OnEndAppearTitles; this class never decrements
    /// it.
    /// </summary>
    private int m_reviveCount;
    /// <summary>
    /// True only between OnBossEnter and OnBossLeave, where it swaps left and right swipes.
    /// </summary>
    private bool m_invertTouch;
    public KupaoModeInfinite() {
    }
    public override IKupaoMode.Types type {
        get {
            return IKupaoMode.Types.Infinite;
        }
    }
    public int reviveCount {
        get {
            return m_reviveCount;
        }
        set {
            m_reviveCount = value;
        }
    }
    public bool isStarted {
        get {
            return m_kupaoStarted;
        }
    }
    public int activeRoleId {
        get {
            return m_activeRoleId;
        }
        set {
            m_activeRoleId = value;
        }
    }
    public bool invertTouch {
        get {
            return m_invertTouch;
        }
    }
    /// <summary>
    /// Subclasses return false to skip UseInitItems at run start.
    /// </summary>
    protected virtual bool canUseInitItems {
        get {
            return true;
        }
    }
    protected virtual string appearTitles {
        get {
            return "AppearTitles";
        }
    }
    public virtual SceneController.Types startScene {
        get {
            return SceneController.Types.Terrain;
        }
    }
    /// <summary>
    /// Mode-specific stored bless buff id, with 0 meaning none; the task mode maps it to a separate
    /// global slot.
    /// </summary>
    protected virtual int blessBuffId {
        get {
            return GameData.globalData.bless_infinite;
        }
        set {
            GameData.globalData.bless_infinite = value;
        }
    }
    public virtual bool isEnd {
        get {
            return false;
        }
    }
    private void UseInitItems() {
        // Writing 0 after applying consumes the stored bless, so it is granted once per stored
        // value.
        if (blessBuffId != 0) {
            Player.Instance.AddBuff(blessBuffId);
            blessBuffId = 0;
        }
        // For each InitProp config item, the shop's start-use flag for this mode decides whether
        // it is used.
        ConfigItemDataMgr.Loop(new System.Predicate<ConfigItemData>((ConfigItemData cid) => {
            if (cid.type == (int)ItemDef.Types.InitProp) {
                bool useItem = false;
                if (type == IKupaoMode.Types.Infinite) {
                    useItem = ItemShopDataMgr.InfiniteStartUsingItemDict[cid.id];
                } else if (type == IKupaoMode.Types.Task) {
                    useItem = ItemShopDataMgr.TaskStartUsingItemDict[cid.id];
                }
                // Consumption is reported only when ItemDef.Use returns true, and the UI effect
                // plays only when a name is configured.
                if (useItem && ItemDef.Use(cid, true, true)) {
                    if (!string.IsNullOrEmpty(cid.hit_ui_effect)) {
                        Item.LoadUIEffect(cid.hit_ui_effect, 3f);
                    }
                    PluginRequest.Instance.ConsumeItem(cid.id.ToString(), cid.name, 1, "开局道具使用");
                }
            }
            return false;
        } ));
    }
    public override void Prepare() {
        base.Prepare();
        Singleton<KupaoData>.Instance.Reset();
        m_kupaoStarted = false;
        m_activeRoleId = GameData.globalData.curPlayerId;
        // Boss entry sets these flags to true, so they are cleared for a fresh run.
        Piece.VeryFar = false;
        Item.VeryFar = false;
    }
    public override void Start() {
        base.Start();
        // base.Start has already set AppearTitles; startScene is virtual, and the task mode takes
        // it from its dungeon config.
        Singleton<SceneHelper>.Instance.type = startScene;
    }
    /// <summary>
    /// Unpauses player and camera unconditionally, even if Pause skipped one of them.
    /// </summary>
    public override void Play() {
        base.Play();
        if (Player.Instance != null) {
            Player.Instance.SetPause(false);
        }
        if (CameraController.Instance != null) {
            CameraController.Instance.SetPause(false);
        }
    }
    /// <summary>
    /// The base early return on a repeated Pause does not stop the player and camera calls below.
    /// </summary>
    public override void Pause(bool pausePlayer = true, bool pauseCamera = true) {
        base.Pause(pausePlayer, pauseCamera);
        if (pausePlayer && Player.Instance != null) {
            Player.Instance.SetPause(true);
        }
        if (pauseCamera && CameraController.Instance != null) {
            CameraController.Instance.SetPause(true);
        }
    }
    public virtual void OnEndAppearTitles() {
        m_kupaoStarted = true;
        // The run opens with the God buff at level 1; transitions use level 2.
        Player.Instance.AddBuff(Buff.Types.God, 1);
        if (canUseInitItems) {
            UseInitItems();
        }
        reviveCount = GameData.globalData.everyGameCanReFullLife;
        SingletonWindow<HUDWindow>.Instance.Open();
        SingletonWindow<HUDWindow>.Instance.Refresh();
        SoundManager.PlayMusic("bg_2");
        // Swipes are dropped with no player, in G-sensor mode, during a HUD transition, or while
        // the flying or hama guide is shown. In the boss scene each swipe is first handed to the
        // boss QTE, before the guide checks, and is dropped if the boss asks to skip input.
        InputController.Instance.RegisterSwipe(new InputController.OnSwipeEvent((InputController.DirectionTypes direction) => {
            if (Player.Instance == null || Player.Instance.isGSensor) {
                return;
            }
            if (SingletonWindow<HUDWindow>.Instance.isTransition) {
                return;
            }
            if (Singleton<SceneHelper>.Instance.bossType) {
                BossController.Instance.SetQTE(QTE.TypesByInputDirection(direction));
                if (BossController.Instance.IsSkipInput()) {
                    return;
                }
            }
            if (GuideWindow.HasFlyingGuide) {
                return;
            }
            if (GuideWindow.HasHamaGuide) {
                return;
            }
            switch (direction) {
            case InputController.DirectionTypes.Left:
                // The boss camera is inverted, so left and right are swapped there.
                if (m_invertTouch) {
                    Player.Instance.Right();
                } else {
                    Player.Instance.Left();
                }
                break;
            case InputController.DirectionTypes.Right:
                if (m_invertTouch) {
                    Player.Instance.Left();
                } else {
                    Player.Instance.Right();
                }
                break;
            case InputController.DirectionTypes.Up:
                Player.Instance.Jump();
                break;
            case InputController.DirectionTypes.Down:
                Player.Instance.Roll();
                break;
            }
            return;
        } ));
    }
    protected override void OnAppearTitles() {
        // The HUD stays closed during the titles until OnEndAppearTitles reopens it.
        SingletonWindow<HUDWindow>.Instance.Close();
        CameraController.Instance.ChangeState(CameraController.StateDef.Normal, true);
        // The titles prefab name comes from appearTitles and is instantiated without a parent.
        Singleton<AssetMgr>.Instance.LoadMap(appearTitles, new System.Action<UnityEngine.GameObject>((UnityEngine.GameObject prefab) => {
            Utils.Instantiate(prefab, null);
            return;
        } ), false);
    }
    protected override void OnAppear() {
        // The old player's values are copied into locals so the load callback, which may run
        // later, gets the values from before the player was destroyed.
        int roleId = m_activeRoleId;
        UnityEngine.Vector3 pos = new UnityEngine.Vector3(0f, 0f, 0f);
        float speed = 0f;
        float energy = 0f;
        int targetTrack = 0;
        int curTrack = 0;
        if (Player.Instance != null) {
            speed = Player.Instance.speed;
            energy = Player.Instance.playerInfo.energy;
            targetTrack = Player.Instance.targetTrack;
            curTrack = Player.Instance.curTrack;
            pos = Player.Instance.cachedTr.position;
            // Clearing Player.Instance lets the new prefab become the instance; until the load
            // finishes, GameLoop code sees null and returns early.
            Player.Instance.Free();
            UnityEngine.Object.Destroy(Player.Instance.gameObject);
            Player.Instance = null;
        }
        ConfigPlayerData config = ConfigPlayerDataMgr.Get(roleId);
        Singleton<AssetMgr>.Instance.LoadCharacter(config.model, new System.Action<UnityEngine.GameObject>((UnityEngine.GameObject prefab) => {
            // The lines below read Player.Instance right after instantiation, so the prefab must
            // set that instance as it is created.
            Utils.Instantiate(prefab, LayerDefine.Instance.Roles);
            Player.Instance.baseId = roleId;
            Player.Instance.cachedTr.position = pos;
            // A speed of 0 or less keeps the prefab's own speed, while energy is carried over even
            // when it is 0.
            if (speed > 0f) {
                Player.Instance.speed = speed;
            }
            Player.Instance.playerInfo.energy = energy;
            Player.Instance.targetTrack = targetTrack;
            Player.Instance.curTrack = curTrack;
            Player.Instance.Init();
            // Every respawn, including after a revive, begins with the God buff at level 1.
            Player.Instance.AddBuff(Buff.Types.God, 1);
            CameraController.Instance.target = Player.Instance.cachedTr;
            SingletonWindow<HUDWindow>.Instance.Refresh();
            return;
        } ), false);
    }
    protected override void OnDisapper() {
        base.OnDisapper();
    }
    /// <summary>
    /// PushArgs saves the scene arguments that OnRainbowLeave restores with PopArgs; the player
    /// restarts at the origin at speed 45.
    /// </summary>
    private void OnRainbowEnter() {
        Singleton<SceneHelper>.Instance.PushArgs();
        Singleton<SceneHelper>.Instance.type = SceneController.Types.Rainbow;
        Player.Instance.speed = 45f;
        Player.Instance.cachedTr.position = UnityEngine.Vector3.zero;
        Player.Instance.Reset();
        CameraController.Instance.ChangeState(CameraController.StateDef.Reward, true);
        SingletonWindow<HUDWindow>.Instance.RefreshBuffs();
    }
    /// <summary>
    /// Speed is not restored here, so the player leaves at the rainbow speed until something else
    /// changes it.
    /// </summary>
    private void OnRainbowLeave() {
        Singleton<SceneHelper>.Instance.PopArgs();
        Singleton<SceneHelper>.Instance.type = SceneController.Types.Terrain;
        Player.Instance.Reset();
        CameraController.Instance.ChangeState(CameraController.StateDef.Normal, true);
    }
    /// <summary>
    /// Boss entry saves scene args, sets speed 25 at the origin, strips the listed buffs, locks HUD
    /// buttons, shows the boss health bar, inverts the camera and touch, and sets the VeryFar
    /// flags. It then unloads unused assets and forces a collection.
    /// </summary>
    private void OnBossEnter() {
        Singleton<SceneHelper>.Instance.PushArgs();
        Singleton<SceneHelper>.Instance.type = SceneController.Types.Boss;
        Player.Instance.speed = 25f;
        Player.Instance.cachedTr.position = UnityEngine.Vector3.zero;
        Player.Instance.Reset();
        Player.Instance.RemoveBuff(Buff.Types.WaterWall);
        Player.Instance.RemoveBuff(Buff.Types.Propeller);
        Player.Instance.RemoveBuff(Buff.Types.Zoom);
        Player.Instance.RemoveBuff(Buff.Types.ObstacleConverter);
        Player.Instance.RemoveBuff(Buff.Types.Shield);
        Player.Instance.RemoveBuff(Buff.Types.Stealth);
        Player.Instance.RemoveBuff(Buff.Types.Magnet);
        SingletonWindow<HUDWindow>.Instance.SetLockedButtons(true);
        SingletonWindow<HUDWindow>.Instance.OpenBossBloodDialog();
        SingletonWindow<HUDWindow>.Instance.RefreshBuffs();
        CameraController.Instance.ChangeState(CameraController.StateDef.ToInvert, true);
        Piece.VeryFar = true;
        Item.VeryFar = true;
        m_invertTouch = true;
        UnityEngine.Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    /// <summary>
    /// Undoes OnBossEnter's scene, HUD, camera, VeryFar and touch changes; stripped buffs are not
    /// given back and speed is left as is.
    /// </summary>
    private void OnBossLeave() {
        Singleton<SceneHelper>.Instance.PopArgs();
        Player.Instance.Reset();
        Singleton<SceneHelper>.Instance.type = SceneController.Types.Terrain;
        SingletonWindow<HUDWindow>.Instance.SetLockedButtons(false);
        SingletonWindow<HUDWindow>.Instance.CloseBossBloodDialog();
        CameraController.Instance.ChangeState(CameraController.StateDef.Normal, true);
        Piece.VeryFar = false;
        Item.VeryFar = false;
        m_invertTouch = false;
    }
    protected override void OnGameLoop() {
        base.OnGameLoop();
        if (Player.Instance == null) {
            return;
        }
        // A transition starts only while the HUD is done, opened and idle, and the player is
        // alive. The isTransition check stops a second start while transmit is unchanged. On
        // terrain, Rainbow or Boss enters that scene; inside either special scene, None leaves it.
        // Each start first adds the God buff at level 2.
        if (SingletonWindow<HUDWindow>.Instance.Done && SingletonWindow<HUDWindow>.Instance.IsOpened && !SingletonWindow<HUDWindow>.Instance.isTransition && !Player.Instance.isDead) {
            if (Singleton<SceneHelper>.Instance.type == SceneController.Types.Terrain) {
                if (transmit == IKupaoMode.TransmitTypes.Rainbow) {
                    Player.Instance.AddBuff(Buff.Types.God, 2);
                    SingletonWindow<HUDWindow>.Instance.StartTransition(new Utils.VoidHandle(() => {
                        OnRainbowEnter();
                        return;
                    } ));
                } else if (transmit == IKupaoMode.TransmitTypes.Boss) {
                    Player.Instance.AddBuff(Buff.Types.God, 2);
                    SingletonWindow<HUDWindow>.Instance.StartTransition(new Utils.VoidHandle(() => {
                        OnBossEnter();
                        return;
                    } ));
                }
            } else if (Singleton<SceneHelper>.Instance.rainbowType) {
                if (transmit == IKupaoMode.TransmitTypes.None) {
                    Player.Instance.AddBuff(Buff.Types.God, 2);
                    SingletonWindow<HUDWindow>.Instance.StartTransition(new Utils.VoidHandle(() => {
                        OnRainbowLeave();
                        return;
                    } ));
                }
            } else if (Singleton<SceneHelper>.Instance.bossType && transmit == IKupaoMode.TransmitTypes.None) {
                Player.Instance.AddBuff(Buff.Types.God, 2);
                SingletonWindow<HUDWindow>.Instance.StartTransition(new Utils.VoidHandle(() => {
                    OnBossLeave();
                    return;
                } ));
            }
        }
    }
    /// <summary>
    /// Restores normal time scale, clears buffs and detaches the camera, then schedules a pause and
    /// the revive dialog after a 2000 delay.
    /// </summary>
    protected override void OnDead() {
        UnityEngine.Time.timeScale = 1f;
        SoundManager.PlayAudio("shibai");
        Player.Instance.ClearBuffs();
        SingletonWindow<HUDWindow>.Instance.RefreshBuffs();
        SingletonWindow<HUDWindow>.Instance.warningTime = 0f;
        CameraController.Instance.target = null;
        Scheduler.RegisterEvent(2000f, new FunctionPointer(() => {
            Pause(true, true);
            SingletonWindow<HUDWindow>.Instance.OpenReviveDialog(true);
            return;
        } ));
    }
    /// <summary>
    /// Play restores the time scale saved by the death pause. Appear makes the next base Update
    /// switch to GameLoop and call OnAppear, which rebuilds the player.
    /// </summary>
    public void ReviveContinuePlay() {
        SingletonWindow<HUDWindow>.Instance.OpenReviveDialog(false);
        Play();
        m_state = IKupaoMode.State.Appear;
    }
    /// <summary>
    /// Teardown hides the whole layer root (saveScene false) and clears all input and the terrain
    /// offset.
    /// </summary>
    public override void Free() {
        base.Free();
        if (Player.Instance != null) {
            Player.Instance.Free();
        }
        DisableSceneObjects(false);
        InputController.Instance.ClearInput();
        InputController.Instance.ClearRegisteredInputs();
        TerrainCurved.Instance.SetOffset(null);
    }
    /// <summary>
    /// With saveScene true only the environment layer stays visible, and roles, items and effects
    /// are hidden; otherwise the whole layer root is hidden. The HUD, terrain and skyboxes are
    /// turned off in both cases.
    /// </summary>
    public static void DisableSceneObjects(bool saveScene = false) {
        SingletonWindow<HUDWindow>.Instance.Close();
        if (saveScene) {
            LayerDefine.Instance.Roles.gameObject.SetActive(false);
            LayerDefine.Instance.Items.gameObject.SetActive(false);
            LayerDefine.Instance.Environments.gameObject.SetActive(true);
            LayerDefine.Instance.Effects.gameObject.SetActive(false);
            LayerDefine.Instance.Effects2.gameObject.SetActive(false);
        } else {
            LayerDefine.Instance.gameObject.SetActive(false);
        }
        TerrainController.Instance.gameObject.SetActive(false);
        Skyboxes.Instance.gameObject.SetActive(false);
    }
}
