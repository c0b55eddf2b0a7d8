/*
 * Runs a step-by-step tutorial. A static current guide id selects a ConfigGuideData row, and the
 * row says which window triggers the step, how the player must answer it (tap the cursor, tap the
 * background, or swipe in a direction) and which id comes next. UI steps go through DoGuiGuide. It
 * checks the trigger window, the conditions and the skip rules, then opens the window, and
 * OnActive sets up the cursor or background. In-run steps go through DoFlyingGuide, which opens
 * the window and dispatches straight away. Every completion callback saves record_id2 to
 * GameData.guideData.guide_id, moves the static id to next_id and closes the window.
 */
using System;
using System.Collections;
using UnityEngine;

public class GuideWindow : SingletonWindow<GuideWindow>
{
    /// <summary>
    /// Wraps the pointer object. Press events come from the root, and drag events come from its
    /// "Bg" child. The arrow objects and the animator are cached once, and the pointer starts
    /// hidden until SetActive receives a config.
    /// </summary>
    public class Cursor
    {
        /// <summary>
        /// Animator state paths played on layer 0 from normalized time 0. SetActive picks one by
        /// trigger_type.
        /// </summary>
        public static readonly string Click = "Base Layer.guide_effect_click";
        public static readonly string Left = "Base Layer.guide_effect_left";
        public static readonly string Right = "Base Layer.guide_effect_right";
        public static readonly string Up = "Base Layer.guide_effect_up";
        public static readonly string Down = "Base Layer.guide_effect_down";

        /// <summary>
        /// mPointGo is the instance of the config.mask prefab parented under the pointer. It is
        /// destroyed on the next SetActive or on a press.
        /// </summary>
        GameObject mGo;
        GameObject mPointGo;
        /// <summary>
        /// After SetActive only one of the two callbacks is set: the press callback for
        /// trigger_type 1, and the drag callback for any other type.
        /// </summary>
        Action<bool> mPressAction;
        Action<bool> mDragAction;
        ConfigGuideData mConfig;

        GameObject direction;
        GameObject left;
        GameObject right;
        GameObject up;
        GameObject down;
        Animator animator;

        /// <summary>
        /// Screen position recorded at drag start and compared against the position at drag end.
        /// </summary>
        Vector3 _dragStartPos;

        public Cursor(GameObject go)
        {
            mGo = go;
            // Presses arrive through mGo's own collider, so EnableClick and SetActive can gate
            // them without hiding the pointer.
            UIEventListener.Get(mGo).onPress += OnPress;

            UIEventListener.Get(mGo.transform.Find("Bg").gameObject).onDragStart = OnDragStart;
            UIEventListener.Get(mGo.transform.Find("Bg").gameObject).onDragEnd = OnDragEnd;

            direction = mGo.transform.Find("Direction").gameObject;
            left = mGo.transform.Find("Direction/left").gameObject;
            right = mGo.transform.Find("Direction/right").gameObject;
            up = mGo.transform.Find("Direction/up").gameObject;
            down = mGo.transform.Find("Direction/down").gameObject;
            animator = mGo.transform.Find("UI_guide_effect001/guide_effect002").gameObject.GetComponent<Animator>();
            mGo.SetActive(false);
        }

        public bool IsActive { get { return mGo.activeSelf; } }

        public void EnableClick(bool enable)
        {
            // Turns off presses while the pointer stays visible. The background step uses this so
            // that only the background answers.
            mGo.collider.enabled = enable;
        }

        public void Close()
        {
            mGo.SetActive(false);
        }

        /// <summary>
        /// Follows a target that may still be moving. Every 0.033 s it finds the target again by
        /// path and snaps the pointer onto it. It stops once the target's position matches the
        /// previous poll. If the pointer is hidden or the target is gone, it also stops and moves
        /// the pointer to the world origin.
        /// </summary>
        IEnumerator ModifyCursorPos(string cursorPath)
        {
            // A far-off starting value, so the first poll almost never compares equal and the loop
            // runs at least twice.
            Vector3 pos = new Vector3(999, 999, 999);
            bool moving = true;
            while (moving)
            {
                yield return new WaitForSeconds(0.033f);
                GameObject target = Utils.Find(cursorPath);

                if (mGo != null && mGo.activeSelf && target != null)
                {
                    mGo.transform.position = target.transform.position;
                    // Unity's Vector3 == compares approximately, so tiny jitter still counts as
                    // settled.
                    moving = !(target.transform.position == pos);
                    pos = target.transform.position;
                }
                else
                {
                    moving = false;
                    if (mGo != null)
                    {
                        mGo.transform.position = Vector3.zero;
                    }
                }
            }
        }

        /// <summary>
        /// A null config hides the pointer and disables its collider, and setCursorActive() with no
        /// arguments relies on that. Otherwise it shows the pointer, routes the callback, places
        /// the pointer on config.cursor, starts the follow coroutine, swaps the mask prefab, sets
        /// the visuals by trigger_type and lays out the message label.
        /// </summary>
        public void SetActive(ConfigGuideData config = null, Action<bool> clickAction = null)
        {
            if (config == null)
            {
                mGo.collider.enabled = false;
                mGo.SetActive(false);
                return;
            }

            mGo.collider.enabled = true;
            mGo.SetActive(true);

            mConfig = config;
            // Type 2 also takes the drag branch. OnDragEnd only fires for types 3 to 6, so a type
            // 2 pointer never calls back.
            if (config.trigger_type == 1) //点击页面
            {
                mPressAction = clickAction;
                mDragAction = null;
            }
            else //拖拽页面
            {
                mPressAction = null;
                mDragAction = clickAction;
            }

            // Initial placement only; the coroutine keeps correcting it while the target settles.
            GameObject to = Utils.Find(config.cursor);
            if (to != null)
            {
                mGo.transform.position = to.transform.position;
            }
            else
            {
                mGo.transform.position = Vector3.zero;
            }

            // Cursor is a plain class, so the coroutine has to run on Framework.Instance.
            Framework.Instance.StartCoroutine(ModifyCursorPos(config.cursor));

            if (mPointGo != null)
            {
                // Removes the previous mask before a new one may be loaded, so masks never stack.
                GameObject.Destroy(mPointGo);
            }

            if (!Utils.IsNullOrWhiteSpace(config.mask))
            {
                Singleton<AssetMgr>.Instance.LoadUI(config.mask, delegate(GameObject prefab)
                {
                    // Assigned when the asset loader's callback runs, centred on the pointer.
                    mPointGo = Utils.Instantiate(prefab, mGo.transform);
                    mPointGo.transform.localPosition = Vector3.zero;
                }, false);
            }

            // Type 1 hides the arrows and Bg and shows the particles. Type 2 hides all three.
            // Types 3 to 6 show only the matching arrow, play the matching animation and enable Bg
            // so it can receive swipes. Any other value leaves the visuals from the previous call.
            switch (config.trigger_type)
            {
                case 1:
                    direction.SetActive(false);
                    // Plays only if the animator's object is active.
                    if (animator.gameObject.activeSelf)
                    {
                        animator.Play(Click, 0, 0);
                    }
                    mGo.transform.Find("Bg").gameObject.SetActive(false);
                    mGo.transform.Find("UI_guide_effect001/Particle System").gameObject.SetActive(true);
                    break;
                case 2:
                    direction.SetActive(false);
                    mGo.transform.Find("Bg").gameObject.SetActive(false);
                    mGo.transform.Find("UI_guide_effect001/Particle System").gameObject.SetActive(false);
                    break;
                case 3:
                    direction.SetActive(true);
                    left.SetActive(true);
                    right.SetActive(false);
                    up.SetActive(false);
                    down.SetActive(false);
                    if (animator.gameObject.activeSelf)
                    {
                        animator.Play(Left, 0, 0);
                    }
                    mGo.transform.Find("Bg").gameObject.SetActive(true);
                    mGo.transform.Find("UI_guide_effect001/Particle System").gameObject.SetActive(false);
                    break;
                case 4:
                    direction.SetActive(true);
                    left.SetActive(false);
                    right.SetActive(true);
                    up.SetActive(false);
                    down.SetActive(false);
                    if (animator.gameObject.activeSelf)
                    {
                        animator.Play(Right, 0, 0);
                    }
                    mGo.transform.Find("Bg").gameObject.SetActive(true);
                    mGo.transform.Find("UI_guide_effect001/Particle System").gameObject.SetActive(false);
                    break;
                case 5:
                    direction.SetActive(true);
                    left.SetActive(false);
                    right.SetActive(false);
                    up.SetActive(true);
                    down.SetActive(false);
                    if (animator.gameObject.activeSelf)
                    {
                        animator.Play(Up, 0, 0);
                    }
                    mGo.transform.Find("Bg").gameObject.SetActive(true);
                    mGo.transform.Find("UI_guide_effect001/Particle System").gameObject.SetActive(false);
                    break;
                case 6:
                    direction.SetActive(true);
                    left.SetActive(false);
                    right.SetActive(false);
                    up.SetActive(false);
                    down.SetActive(true);
                    if (animator.gameObject.activeSelf)
                    {
                        animator.Play(Down, 0, 0);
                    }
                    mGo.transform.Find("Bg").gameObject.SetActive(true);
                    mGo.transform.Find("UI_guide_effect001/Particle System").gameObject.SetActive(false);
                    break;
            }

            // Msg is a sibling of the pointer. It is hidden on every call and shown again only
            // when conversation has text.
            UILabel msgLabel = mGo.transform.parent.Find("Msg").GetComponent<UILabel>();
            msgLabel.gameObject.SetActive(false);
            Transform sp = mGo.transform.parent.Find("Msg/Sprite");
            if (!Utils.IsNullOrWhiteSpace(config.conversation))
            {
                // Config text stores line breaks as a backslash followed by n, which is turned
                // into a real newline here.
                String msg = config.conversation.Replace("\\n", "\n");
                msgLabel.gameObject.SetActive(true);
                // msg_tr[0] and msg_tr[1] are the label's local x and y. msg_tr[2], truncated to
                // int, places the tail sprite: 1 puts it below and unrotated, -1 below and
                // mirrored about y, and -2 above and flipped about x and y. Any other code leaves
                // the sprite where it was.
                msgLabel.gameObject.transform.localPosition = new Vector3(config.msg_tr[0], config.msg_tr[1], 0);
                msgLabel.text = msg;
                int dirCode = (int)config.msg_tr[2];
                if (dirCode == 1)
                {
                    sp.localPosition = new Vector3(0, -11.54f, 0);
                    sp.localRotation = Quaternion.Euler(Vector3.zero);
                }
                else if (dirCode == -1)
                {
                    sp.localPosition = new Vector3(0, -11.54f, 0);
                    sp.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                }
                else if (dirCode == -2)
                {
                    sp.localPosition = new Vector3(0, 17.18f, 0);
                    sp.localRotation = Quaternion.Euler(new Vector3(180, 180, 0));
                }
            }
        }

        /// <summary>
        /// Acts only on press-down. mConfig must already be set by SetActive. DistanceTrigger steps
        /// skip the click sound. The press callback gets true at once and false at the end of the
        /// frame, so it always sees a press and release pair even though the real release is
        /// ignored.
        /// </summary>
        private void OnPress(GameObject go, bool press)
        {
            if (press)
            {
                if (mConfig.condition != (int)GuideConditionType.DistanceTrigger)
                {
                    SoundManager.PlayBtnClickSnd();
                }

                if (mPointGo != null)
                {
                    GameObject.Destroy(mPointGo);
                }

                if (mPressAction != null)
                {
                    mPressAction(press);

                    Framework.Instance.StartCoroutine(PressRelease());
                }
            }
        }

        IEnumerator PressRelease()
        {
            // Waits for the end of frame so the release call lands after the press handling in the
            // same frame has finished.
            yield return new WaitForEndOfFrame();
            mPressAction(false);
        }

        private void OnDragStart(GameObject go)
        {
            _dragStartPos = Input.mousePosition;
        }

        /// <summary>
        /// Sorts the swipe by its dominant axis, with a threshold of more than 10 pixels. Example:
        /// start (100,100) and end (70,105) give diffX -30 and diffY 5. That is horizontal and
        /// leftward, so it fires only for trigger_type 3. Equal axes or short moves fire nothing.
        /// The callback only ever receives true.
        /// </summary>
        private void OnDragEnd(GameObject go)
        {
            float diffX = Input.mousePosition.x - _dragStartPos.x, diffY = Input.mousePosition.y - _dragStartPos.y;

            if (Mathf.Abs(diffX) > 10 && Mathf.Abs(diffX) > Mathf.Abs(diffY))
            {
                if (mDragAction != null)
                {
                    if (mConfig.trigger_type == 3 && diffX < 0)  //drag left
                    {
                        mDragAction(true);
                    }
                    else if (mConfig.trigger_type == 4 && diffX > 0)  //drag right
                    {
                        mDragAction(true);
                    }
                }
            }
            else if (Mathf.Abs(diffY) > 10 && Mathf.Abs(diffY) > Mathf.Abs(diffX))
            {
                if (mDragAction != null)
                {
                    if (mConfig.trigger_type == 5 && diffY > 0)  //drag up
                    {
                        mDragAction(true);
                    }
                    else if (mConfig.trigger_type == 6 && diffY < 0)  //drag down
                    {
                        mDragAction(true);
                    }
                }
            }
        }
    }

    //引导表中触发条件
    private enum GuideConditionType
    {
        None = 0,
        /// <summary>
        /// These values match the config's condition column and are compared through int casts.
        /// </summary>
        DistanceTrigger = 1,
        DungeonTrigger = 2,
        PlayerLevel = 3
    }

    /// <summary>
    /// A one-shot handler: onBackgroundClick runs it and then clears it, and showBackground(true,
    /// ...) replaces it.
    /// </summary>
    public Action onBackgroundClickEvent;

    /// <summary>
    /// The step currently in play. It can run ahead of the saved GameData.guideData.guide_id, and
    /// several paths roll it back to the saved value.
    /// </summary>
    static int _currNewbieGuideId = 0;
    /// <summary>
    /// Set true when a UI step opens and false when that step completes.
    /// </summary>
    static bool _isGuiding = false;
    /// <summary>
    /// Lets the UI cursor callback react only to a release that follows its own press.
    /// </summary>
    bool hasPressed = false;

    Cursor _cursor;
    GameObject _guideFxGo;
    GameObject _shieldObj;
    GameObject _background;
    GameObject _completeMsgBox;

    public static bool isActive = false;

    /// <summary>
    /// The pending UI step chosen by DoGuiGuide and read by OnActive. DoFlyingGuide clears it so
    /// OnActive won't dispatch a UI step during a flying step.
    /// </summary>
    static ConfigGuideData data;


    /// <summary>
    /// Raised once by onGuideFlyComplete and then cleared.
    /// </summary>
    public event Utils.VoidHandle OnGuideFlyComplete;


    public GuideWindow()
        : base(WindowDef.LayerType.Full)
    {

    }

    public override string Bundle
    {
        get { return "GuideWindow"; }
    }

    public override void Open()
    {
        isActive = true;

        base.Open();
    }

    public override void Close()
    {
        isActive = false;

        base.Close();
    }

    protected override void OnStart()
    {
        base.OnStart();

        // Child paths are relative to the window root. Cursor and Background must exist before any
        // guide step runs.
        _cursor = new Cursor(Find("Center/Cursor"));
        _background = Find("Center/Background");
        _shieldObj = Find("Center/ShieldClick");
        _guideFxGo = Find("Center/Cursor/guide_effect001/ParticleSystem");
        _completeMsgBox = Find("Center/CompleteMsgBox");

        Register("Center/Background").onClick = onBackgroundClick;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public static void Init()
    {
        // A saved id of 0 means no progress yet, so the first guide row is used. CheckJumpOver may
        // then move the id forward.
        _currNewbieGuideId = (GameData.guideData.guide_id == 0) ? ConfigGuideDataMgr.GetFirstGuide().id : GameData.guideData.guide_id;
        Logger.Debug("GameData.guideData.guide_id:{0}", GameData.guideData.guide_id);
        ConfigGuideData data = ConfigGuideDataMgr.Get(_currNewbieGuideId);
        if (data != null)
        {
            CheckJumpOver(data);
        }
    }


    public int CurrentNewbieGuideId
    {
        get { return _currNewbieGuideId; }
        set { _currNewbieGuideId = value; }
    }

    /// <summary>
    /// 是否有初始新手引导(创建账号第一次进入游戏引导)
    /// </summary>
    public static bool HasNewbieGuide
    {
        get
        {
            int guideCeilId = ConfigGuideDataMgr.NewbieGuideCeilId;
            Logger.Debug("GuideCeilId:{0}", guideCeilId);
            // True while the current id is below the configured newbie ceiling.
            return _currNewbieGuideId < guideCeilId;
        }
    }

    /// <summary>
    /// 有飞行引导
    /// </summary>
    public static bool HasFlyingGuide
    {
        get
        {
            // True while the id is below the flying ceiling, except at the very first guide.
            return (_currNewbieGuideId < ConfigGuideDataMgr.GuideFlyingCeilId && _currNewbieGuideId != ConfigGuideDataMgr.GetFirstGuide().id);
        }
    }

    /// <summary>
    /// 有哈玛引导关卡
    /// </summary>
    public static bool HasHamaGuide
    {
        get
        {
            // True only when the id equals that ceiling exactly.
            return _currNewbieGuideId == ConfigGuideDataMgr.GuideHamaCeilId;
        }
    }

    /// <summary>
    /// 跳过引导
    /// </summary>
    /// <param name="data"></param>
    private static bool CheckJumpOver(ConfigGuideData data)
    {
        // Decides whether the row can be skipped. ignore_type 1 skips when the level of ignore_id
        // is above 0. Type 2 skips when the item count is at least ignore_count. Type 3 skips when
        // the dungeon has stars. Type 4 skips when the level is at least ignore_count. Type 5
        // skips when the item count is below ignore_count. Any other type never skips.
        bool isJumpOver = false;
        switch (data.ignore_type)
        {
            case 1:
                isJumpOver = GameData.GetPlayerLevel(data.ignore_id) > 0;
                break;
            case 2:
                isJumpOver = GameData.GetItemNum(data.ignore_id) >= data.ignore_count;
                break;
            case 3:
                isJumpOver = GameData.GetDungeonStar(data.ignore_id) > 0;
                break;
            case 4:
                isJumpOver = GameData.GetPlayerLevel(data.ignore_id) >= data.ignore_count;
                break;
            case 5:
                isJumpOver = GameData.GetItemNum(data.ignore_id) < data.ignore_count;
                break;
        }

        if (isJumpOver)
        {
            int nextGuideId = 0;
            // When skipping, the next id is next_id. It becomes 0 if the row's record_id is the
            // first guide's id or if next_id is not positive. Both the saved id and the static id
            // are updated.
            if (data.record_id != ConfigGuideDataMgr.GetFirstGuide().id && data.next_id > 0)
            {
                nextGuideId = data.next_id;
            }
            GameData.guideData.guide_id = nextGuideId;
            _currNewbieGuideId = nextGuideId;

            return true; 
        }
        return false;
    }

    private static void _Close()
    {
        // Closes only when Instance exists and its Done flag is set.
        if (Instance == null || !Instance.Done)
        {
            return;
        }

        Instance.Close();
    }

    /// <summary>
    /// Returns false and closes the window when no newbie guide remains, the row is missing, or the
    /// row belongs to another window. DungeonTrigger needs stars on dungeon cond_value[0] and none
    /// on its next dungeon. PlayerLevel needs the level of cond_value[0] to equal cond_value[1]. A
    /// failed condition rolls the static id back to the saved one.
    /// </summary>
    public static bool DoGuiGuide(string window)
    {
        if (!HasNewbieGuide)
        {
            return false;
        }

        data = ConfigGuideDataMgr.Get(_currNewbieGuideId);

        if (data == null || data.trigger_wnd != window)
        {
            _Close();
            return false;
        }

        if (data.condition == (int)GuideConditionType.DungeonTrigger)
        {
            if (GameData.GetDungeonStar(data.cond_value[0]) <= 0 ||
                 GameData.GetDungeonStar(ConfigDungeonDataMgr.Get(data.cond_value[0]).next_id) > 0
               )
            {
                _currNewbieGuideId = GameData.guideData.guide_id;
                _Close();
                return false;
            }
        }
        else if (data.condition == (int)GuideConditionType.PlayerLevel)
        {
            if (GameData.GetPlayerLevel(data.cond_value[0]) != data.cond_value[1])
            {
                _currNewbieGuideId = GameData.guideData.guide_id;
                _Close();
                return false;
            }
        }
        // After a skip the id has advanced, so the check repeats for the new row. The recursion
        // ends at a row that can't be skipped or that fails a check.
        if (CheckJumpOver(data))
        {
            return DoGuiGuide(window);
        }
        _isGuiding = true;

        // Opening fires OnActive, which builds the cursor or background for data.
        Instance.Open();

        // Saves record_id while the step is shown; completing it saves record_id2.
        GameData.guideData.guide_id = data.record_id;
        return true;

    }

    protected override void OnActive(bool active)
    {
        if (active && data != null)
        {
            // Only trigger types 1 and 2 are handled here; other types open the window without a
            // cursor.
            switch (data.trigger_type)
            {
                case 1:
                    Instance.doGuiGuide_TriggerType_Cursor(data, data.trigger_wnd);
                    break;
                case 2:
                    Instance.doGuiGuide_TriggerType_Background(data, data.trigger_wnd);
                    break;
            }
        }
    }

    /// <summary>
    /// Saves record_id, opens the window if needed and dispatches by trigger_type. Types 3 to 6
    /// share the swipe path and type 7 adds the completion box. The shield is not changed here.
    /// </summary>
    public void DoFlyingGuide(ConfigGuideData data)
    {
        GameData.guideData.guide_id = data.record_id;

        if (!Instance.IsOpened)
        {
            Instance.Open();
        }

        GuideWindow.data = null;

        switch (data.trigger_type)
        {
            case 1:
                doFlyingGuide_TriggerType_Cursor(data);
                break;
            case 2:
                doFlyingGuide_TriggerType_Background(data);
                break;
            case 3:
            case 4:
            case 5:
            case 6:
                doFlyingGuide_TriggerType_Direction(data);
                break;
            case 7:
                doFlyingGuide_TriggerType_BackgroundAndShowMsgBox(data);
                break;
        }
    }

    /// <summary>
    /// On press it hides the shield, background and pointer, saves record_id2, advances to next_id,
    /// closes the window and calls trigger_func. The end-of-frame release from Cursor then chains
    /// the next step through DoGuiGuide unless pause equals 1.
    /// </summary>
    private void doGuiGuide_TriggerType_Cursor(ConfigGuideData data, string window)
    {   
        setShieldActive(true);
        showBackground(true);
        hasPressed = false;
        Action<bool> clickAction = delegate(bool press)
        {
            if (press)
            {
                hasPressed = true;
                Instance.setShieldActive(false);
                Instance.showBackground(false);
                Instance.setCursorActive();
                GameData.guideData.guide_id = data.record_id2;
                _currNewbieGuideId = data.next_id;
                Logger.Debug("next step id:" + _currNewbieGuideId);
                _isGuiding = false;
                _Close();
                Window _subWindow = Singleton<WindowManager>.Instance.Find(window);
                if (!Utils.IsNullOrWhiteSpace(data.trigger_func))
                {
                    // The window string is used both as a type name for Type.GetType and as the
                    // WindowManager key, so both must resolve. trigger_func must be a public
                    // instance method.
                    System.Type.GetType(window).InvokeMember(data.trigger_func, System.Reflection.BindingFlags.OptionalParamBinding | System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, _subWindow, null);
                }
            }
            else if (hasPressed)
            {
                hasPressed = false;
                if (data.pause != 1)
                {
                    DoGuiGuide(window);
                }
            }

        };

        setCursorActive(data, clickAction);
        showGuideFx(true);
    }

    /// <summary>
    /// The pointer is shown but can't be clicked and its effect is hidden, so the player has to tap
    /// the background.
    /// </summary>
    private void doGuiGuide_TriggerType_Background(ConfigGuideData data, string window)
    {
        setShieldActive(true);
        setCursorActive(data);
        showGuideFx(false);
        _cursor.EnableClick(false);

        Action clickEvent = delegate
        {
            _cursor.EnableClick(true);
            Instance.setShieldActive(false);
            Instance.showBackground(false);
            setCursorActive();
            GameData.guideData.guide_id = data.record_id2;
            _currNewbieGuideId = data.next_id;
            Logger.Debug("nest step id:{0}", _currNewbieGuideId);
            _isGuiding = false;
            _Close();
            ConfigGuideData nextData = ConfigGuideDataMgr.Get(_currNewbieGuideId);
            // A missing next row, or one that isn't a DistanceTrigger, chains straight away. A
            // DistanceTrigger next step keeps the shield up and waits.
            if (nextData == null || nextData.condition != (int)GuideConditionType.DistanceTrigger)
            {
                DoGuiGuide(window);
                                  
            }
            else
            {
                setShieldActive(true);
            }
            // This runs after the chained DoGuiGuide, so the next step is already open when
            // trigger_func runs.
            Window _subWindow = Singleton<WindowManager>.Instance.Find(window);
            if (!Utils.IsNullOrWhiteSpace(data.trigger_func))
            {
                System.Type.GetType(window).InvokeMember(data.trigger_func, System.Reflection.BindingFlags.OptionalParamBinding | System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, _subWindow, null);
                showGuideFx(true);
            }                

        };

        showBackground(true, clickEvent);
    }

    /// <summary>
    /// Used for trigger type 7.
    /// </summary>
    private void doFlyingGuide_TriggerType_BackgroundAndShowMsgBox(ConfigGuideData data)
    {
        showCompleteMsgBox(true);

        UILabel label = Find<UILabel>("Center/Msg");
        label.gameObject.SetActive(false);

        doFlyingGuide_TriggerType_Background(data);
        // Must come after the background setup, because showBackground replaces the handler. +=
        // adds, so a click runs the step callback and then onGuideFlyComplete.
        onBackgroundClickEvent += onGuideFlyComplete;
    }

    /// <summary>
    /// Only presses count. The callback saves record_id2, advances the id, drops the shield once
    /// the id reaches the flying ceiling, and may schedule the completion box. It then closes,
    /// resumes KupaoMode and calls trigger_func.
    /// </summary>
    private void doFlyingGuide_TriggerType_Cursor(ConfigGuideData data)
    {
        showBackground(true);

        Action<bool> clickAction = delegate(bool press)
        {
            if (press)
            {
                setCursorActive();
                showBackground(false);
                GameData.guideData.guide_id = data.record_id2;
                _currNewbieGuideId = data.next_id;
                Logger.Debug("next step id:" + _currNewbieGuideId);

                if (_currNewbieGuideId == ConfigGuideDataMgr.GuideFlyingCeilId)
                {
                    setShieldActive(false);
                }

                CheckFlyingGuideComplete();

                _Close();

                Module<KupaoModeMgr>.Instance.KupaoMode.Play();
                    
                Window _subWindow = Singleton<WindowManager>.Instance.Find(data.trigger_wnd);
                if (!Utils.IsNullOrWhiteSpace(data.trigger_func))
                {
                    System.Type.GetType(data.trigger_wnd).InvokeMember(data.trigger_func, System.Reflection.BindingFlags.OptionalParamBinding | System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, _subWindow, null);
                }
            }
        };

        setCursorActive(data, clickAction); 
    }

    private void doFlyingGuide_TriggerType_Background(ConfigGuideData data)
    {
        // Hides the pointer, leaving only the background to tap.
        setCursorActive();

        Action clickEvent = delegate
        {
            showBackground(false);
            GameData.guideData.guide_id = data.record_id2;
            _currNewbieGuideId = data.next_id;
            Logger.Debug("next step id:" + _currNewbieGuideId);

            if (_currNewbieGuideId == ConfigGuideDataMgr.GuideFlyingCeilId)
            {
                setShieldActive(false);
            }

            CheckFlyingGuideComplete();

            _Close();

            
            Window _subWindow = Singleton<WindowManager>.Instance.Find(data.trigger_wnd);
            if (!Utils.IsNullOrWhiteSpace(data.trigger_func))
            {
                System.Type.GetType(data.trigger_wnd).InvokeMember(data.trigger_func, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, _subWindow, null);
            }
        };

        showBackground(true, clickEvent);
    }

    /// <summary>
    /// Types 3 to 6 route the callback through OnDragEnd, which only passes true. A matching swipe
    /// moves the player left, right, jumps or rolls.
    /// </summary>
    private void doFlyingGuide_TriggerType_Direction(ConfigGuideData data)
    {
        showBackground(true);

        Action<bool> clickAction = delegate(bool press)
        {
            if (press)
            {
                setCursorActive();
                showBackground(false);
                GameData.guideData.guide_id = data.record_id2;
                _currNewbieGuideId = data.next_id;
                Logger.Debug("next step id:" + _currNewbieGuideId);

                if (_currNewbieGuideId == ConfigGuideDataMgr.GuideFlyingCeilId)
                {
                    setShieldActive(false);
                }

                CheckFlyingGuideComplete();
                _Close();

                if (data.trigger_type == 3)
                {
                    Player.Instance.Left();
                }
                else if (data.trigger_type == 4)
                {
                    Player.Instance.Right();
                }
                else if (data.trigger_type == 5)
                {
                    Player.Instance.Jump();
                }
                else if (data.trigger_type == 6)
                {
                    Player.Instance.Roll();
                }
            }

            // Resuming KupaoMode and calling trigger_func sit outside the press branch.
            // trigger_func receives the press flag as its single argument.
            Module<KupaoModeMgr>.Instance.KupaoMode.Play();
            
            Window _subWindow = Singleton<WindowManager>.Instance.Find(data.trigger_wnd);
            if (!Utils.IsNullOrWhiteSpace(data.trigger_func))
            {
                System.Type.GetType(data.trigger_wnd).InvokeMember(data.trigger_func, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, _subWindow, new object[] { press });
            }
        };

        setCursorActive(data, clickAction); 
    }

    /// <summary>
    /// When the new id is exactly 1900, the coroutine runs that row as a flying step after a delay.
    /// </summary>
    private void CheckFlyingGuideComplete()
    {
        if (_currNewbieGuideId == 1900)
        {
            Framework.Instance.StartCoroutine(DoCompleteGuide());
        }
    }

    IEnumerator DoCompleteGuide()
    {
        // After 0.8 s it pauses KupaoMode and then shows the step.
        yield return new WaitForSeconds(0.8f);
        Module<KupaoModeMgr>.Instance.KupaoMode.Pause(true, true);
        DoFlyingGuide(ConfigGuideDataMgr.Get(_currNewbieGuideId));
    }

    /// <summary>
    /// Runs the pending handler at most once per showBackground.
    /// </summary>
    void onBackgroundClick(GameObject go)
    {
        if (onBackgroundClickEvent != null)
        {
            onBackgroundClickEvent();

            onBackgroundClickEvent = null;
        }
    }

    /// <summary>
    /// Finishes the completion box flow: hides it, drops the shield, closes the window, resumes
    /// KupaoMode and raises OnGuideFlyComplete once.
    /// </summary>
    void onGuideFlyComplete()
    {
        showCompleteMsgBox(false);
        setShieldActive(false);
        _Close();

        Module<KupaoModeMgr>.Instance.KupaoMode.Play();

        if (OnGuideFlyComplete != null)
        {
            OnGuideFlyComplete();
            OnGuideFlyComplete = null;
        }
    }

    void showCompleteMsgBox(bool show)
    {
        _completeMsgBox.SetActive(show);

        if (show)
        {
            // Both texts come from multilingual entries fetched by id, with the escaped line
            // breaks converted.
            _completeMsgBox.transform.Find("Context").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(82).value.Replace("\\n", "\n");
            _completeMsgBox.transform.Find("Title").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(83).value;
        }
    }

    void showGuideFx(bool show)
    {
        if (_guideFxGo != null)
        {
            _guideFxGo.SetActive(show);
        }  
    }

    /// <summary>
    /// Public, so code outside this window can raise or drop the shield.
    /// </summary>
    public void setShieldActive(bool active)
    {
        _shieldObj.SetActive(active);
    }

    /// <summary>
    /// Hiding keeps the pending handler. Showing replaces it even with null, so
    /// showBackground(true) clears any earlier handler.
    /// </summary>
    void showBackground(bool show, Action clickEvent = null)
    {
        _background.SetActive(show);

        if (show)
        {
            onBackgroundClickEvent = clickEvent;
    }
    }

    /// <summary>
    /// With no arguments this hides the pointer and disables its collider.
    /// </summary>
    void setCursorActive(ConfigGuideData config = null, Action<bool> clickAction = null)
    {
        _cursor.SetActive(config, clickAction);
    }

    public static void CheckPauseQuit()
    {
        // Ids from 1400 to 2000 inclusive, and exactly 2500 or 3100, roll back to the saved id so
        // the step replays. Other ids are left as they are.
        if (_currNewbieGuideId >= 1400 && _currNewbieGuideId <= 2000)
        {
            _currNewbieGuideId = GameData.guideData.guide_id;
        }
        else if (_currNewbieGuideId == 2500)
        {
            _currNewbieGuideId = GameData.guideData.guide_id;
        }
        else if (_currNewbieGuideId == 3100)
        {
            _currNewbieGuideId = GameData.guideData.guide_id;
        }
    }

    public static void CheckSavePassDungeon()
    {
        // For 2000 and 2500 the row's next_id is saved. For 3100 the current id itself is saved.
        // Other ids save nothing.
        if (_currNewbieGuideId == 2000)
        {
            ConfigGuideData data = ConfigGuideDataMgr.Get(_currNewbieGuideId);
            if (data != null)
            {
                GameData.guideData.guide_id = data.next_id;
            }
        }
        else if (_currNewbieGuideId == 2500)
        {
            ConfigGuideData data = ConfigGuideDataMgr.Get(_currNewbieGuideId);
            if (data != null)
            {
                GameData.guideData.guide_id = data.next_id;
            }
        }
        else if (_currNewbieGuideId == 3100)
        {
            GameData.guideData.guide_id = _currNewbieGuideId;
        }
    }

}
