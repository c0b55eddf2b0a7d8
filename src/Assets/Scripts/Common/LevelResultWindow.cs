/*
 * Runs the end-of-level screen: it scores the run and reports pass or fail. On a pass it first
 * offers three treasure boxes under a 9.9-second countdown, then shows the score panel. OnActive
 * commits the run's coins, score and items to GameData and calls Init, which derives the star
 * count from the objectives and chooses between going straight to the result panel (zero stars)
 * and the box stage. StartGameTimeout arms the countdown that OnUpdate drives. Its expiry, the
 * leave button or a failed level all lead to SwtichToResultPanel, then StartShowBg, ShowPassOrFail
 * and, on a pass, scoreAni and the saved star count. Box opening and paid purchases share
 * ClickTime, clickBoxIndex and the countdown state, and OpenBoxReward shows queued rewards one
 * window at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelResultWindow : SingletonWindow<LevelResultWindow>
{
    /// <summary>
    /// X of the first box; each following box sits intervalX further right, so the three boxes land
    /// at local x -233, -6 and 221.
    /// </summary>
    private const float startX = -233.0f;
    private const float intervalX = 227.0f;

    private GameObject m_ResultPanel;
    private GameObject m_RewardPanel;
    private GameObject m_FailPanel;
    private GameObject m_bgPanel;
    private GameObject top_Panel;
    //RewardPanel
    private UILabel lb_reward_price;
    private List<BoxItem> boxList = new List<BoxItem>();
    /// <summary>
    /// The three box objects are found in OnStart, and Init places each one and wraps it in a
    /// BoxItem, so OnStart must run before Init.
    /// </summary>
    private GameObject[] m_ItemPrefab;
    private GameObject m_ItemList;
    /// <summary>
    /// Its value is the remaining seconds divided by 10, set every frame in OnUpdate while the
    /// countdown runs.
    /// </summary>
    private UISlider sp_count;//开宝箱的时候不能进入下一关卡的时间
    private UISprite spr_cd;
    private UILabel lab_count;
    private GameObject btn_left;
    private UILabel lb_tips;
    private GameObject lb_firsttips;

    //PriceSp
    private UILabel lb_allget_cost;
    private GameObject btn_allget;//一键领取所有奖励所需的钱

    /// <summary>
    /// Length in seconds of the box countdown; over it the slider falls from 0.99 to 0.
    /// </summary>
    private const float TimeMax = 9.9f;
    /// <summary>
    /// Real-time stamp when the countdown started; 0 means the countdown is stopped, and OnUpdate
    /// then does nothing.
    /// </summary>
    private float m_lastTime = 0;
    /// <summary>
    /// Seconds added to the elapsed countdown time; it is reset to 0 when the countdown is armed.
    /// </summary>
    private float m_advanceTime = 0;
    /// <summary>
    /// Remaining seconds as a float; m_tick_2 holds its whole-second floor, and each change of the
    /// floor plays one tick sound.
    /// </summary>
    private float m_tick;
    private int m_tick_2;
    /// <summary>
    /// Elapsed countdown time saved by onPause and restored by onResume.
    /// </summary>
    private float diff_Time;

    /// <summary>
    /// Also selects the next price: UpdateClickPay and _OnClickAllGet read it as a box index, so 0
    /// means box_cost_1 and 2 means box_cost_3.
    /// </summary>
    private int clickTime = 0;//点击标记
    /// <summary>
    /// The score animation counts from StartScore to EndScore, and gold from 0 to EndGoldNum, over
    /// RunTime seconds.
    /// </summary>
    private int StartScore = 0;
    private int EndScore = 0;
    private int EndGoldNum = 0;
    private float RunTime = 0.5f;
    /// <summary>
    /// Static so it can be read after this window closes; the restart and next-level buttons set it
    /// true and Init sets it false.
    /// </summary>
    public static bool ReturnToMap = false;
    private int curDungeonStar = 0;//当前关卡星数

    /// <summary>
    /// Index of the box that StartOpenBox and RewardForPurchase act on; this class never assigns
    /// it, so callers must set it first.
    /// </summary>
    public int clickBoxIndex = 0;
    /// <summary>
    /// Clock of scoreAni, stepped by 0.01 and reset to 0 when the animation ends.
    /// </summary>
    private float StartTime = 0;

    private LevelResultBgPanel levelBgPanel;
    private LevelResultPassPanel levelPassPanel;
    private LevelResultFailPanel levelFailPanel;

    /// <summary>
    /// Effect instance that PlayEffect loads once and reuses on later calls.
    /// </summary>
    private GameObject effect;

    public LevelResultWindow()
        : base(WindowDef.LayerType.Panel1)
    {
    }

    public int ClickTime
    {
        get
        {
            return clickTime;
        }
        set
        {
            clickTime = value;
        }
    }

    public int CurDungeonStar
    {
        get
        {
            return curDungeonStar;
        }
        set
        {
            curDungeonStar = value;
        }
    }

    public override string Bundle
    {
        get { return "LevelResultWindow"; }
    }

    public override void Open()
    {
        base.Open();
        Buff.ClearBuffAudio();
    }

    protected override void OnStart()
    {
        base.OnStart();
        // Caches UI references by path; the paths must match the hierarchy under the window, since
        // every later method uses these fields directly.
        m_bgPanel = Find("AnchorTop/Background");
        m_ResultPanel = Find("AnchorTop/ResultPanel");
        m_FailPanel = Find("AnchorTop/FailPanel");
        m_RewardPanel = Find("AnchorCenter");
        top_Panel = Find("AnchorTop");

        //RewardPanel
        lb_reward_price = Find<UILabel>("AnchorCenter/RewardPanel/lb_price");
        lb_tips = Find<UILabel>("AnchorCenter/RewardPanel/lb_tips");
        lb_firsttips = Find("AnchorCenter/RewardPanel/lb_firsttips");
        lb_allget_cost = Find<UILabel>("AnchorCenter/RewardPanel/btn_allget/Sprite/num");

        // box_item_1 to box_item_3 map to indexes 0 to 2.
        m_ItemPrefab = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            m_ItemPrefab[i] = this.Find(string.Format("AnchorCenter/RewardPanel/ItemList/box_item_{0}", i + 1));
        }
        m_ItemList = Find("AnchorCenter/RewardPanel/ItemList");
        sp_count = Find<UISlider>("AnchorCenter/RewardPanel/ProgressBar");
        spr_cd = Find<UISprite>("AnchorCenter/RewardPanel/ProgressBar/spr_cd");
        lab_count = Find<UILabel>("AnchorCenter/RewardPanel/sp_count/lab_count");
        btn_left = Find("AnchorCenter/RewardPanel/Panel/btn_left");
        btn_allget = Find("AnchorCenter/RewardPanel/btn_allget");

        // Helper panels wrap the background, fail and result objects and handle their own
        // refreshes.
        levelBgPanel = new LevelResultBgPanel(m_bgPanel);
        levelFailPanel = new LevelResultFailPanel(m_FailPanel);
        levelPassPanel = new LevelResultPassPanel(m_ResultPanel);

        Register(btn_left).onClick = _OnClickLeftBoxPanel;
        Register(btn_allget).onClick = _OnClickAllGet;
        Register("AnchorTop/Background/BTN_Restart").onClick = _OnClickStartAgain;
        Register("AnchorTop/Background/BTN_Back").onClick = _OnClickBack;
        Register("AnchorTop/Background/BTN_Strong").onClick = _OnClickStrong;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // The countdown runs only while m_lastTime is set. StartGameTimeout sets it, and onPause,
        // OnClickBox, the leave button and expiry clear it.
        if (m_lastTime > 0)
        {
            // Elapsed real time, unaffected by timeScale, is clamped so it never passes TimeMax.
            var time = Time.realtimeSinceStartup - m_lastTime + m_advanceTime;
            time = Mathf.Min(time, TimeMax);
            if (time < TimeMax)
            {
                // Example: 3.4 s elapsed gives tick 6.5, floor 6 and a slider value of 0.65; the
                // tick sound plays once each time the floor drops.
                var tick = TimeMax - time;
                var newTick = Mathf.FloorToInt(tick);
                if (m_tick != tick)
                {
                    m_tick = tick;
                }
                if (m_tick_2 != newTick)
                {
                    m_tick_2 = newTick;
                    SoundManager.PlayAudio("jishi");
                }
                // m_tick * 10 / 100 equals m_tick / 10, so 9.9 seconds left maps to 0.99.
                if (sp_count != null)
                    sp_count.value = m_tick * 10 / 100;
            }
            else
            {
                // Clearing m_lastTime first stops OnUpdate from switching panels again on the next
                // frame.
                m_lastTime = 0;
                if (sp_count != null)
                    sp_count.gameObject.SetActive(false);
                SwtichToResultPanel();
            }
        }
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active == true)
        {
            // Each activation commits the finished run's coins, score, items, rolls and jumps into
            // saved game data before the screen is built.
            GameData.AddGameTimeOnce();
            GameData.RefleshCoins(Singleton<KupaoData>.Instance.GetTotalCoins(true));
            GameData.RefleshScore(Singleton<KupaoData>.Instance.GetTotalScore(true));
            GameData.PickUpItem(Singleton<KupaoData>.Instance.itemDatas);
            GameData.AddRoll(Singleton<KupaoData>.Instance.numRolls);
            GameData.AddJump(Singleton<KupaoData>.Instance.numJumps);

            GameData.globalData.bless_task = 0;

            // timeScale goes back to 1 so the scaled WaitForSeconds delays in the coroutines below
            // advance at normal speed.
            Time.timeScale = 1;
            Init();
        }
    }

    public void Init()
    {
        // The star count must be known first, because the box list depends on it.
        CheckCurrentDungeonStar();
        // The loop indexes entries 0 to 2, so the list returned for any star count needs at least
        // three entries.
        List<ConfigTreasureboxData> boxs = ConfigTreasureboxDataMgr.GetFinalBoxList(CurDungeonStar);
        for (int i = 0; i < 3; i++)
        {
            // Box i goes to x = -233 + 227 * i.
            m_ItemPrefab[i].transform.localPosition = new Vector3(startX + intervalX * i, 0, 0);
            boxList.Add(new BoxItem(m_ItemPrefab[i], boxs[i], i));
        }

        // GetNum gives the starting point of the score count-up; a score of 4567 starts the
        // animation at 100.
        StartScore = GetNum(Singleton<KupaoData>.Instance.GetTotalScore(true));
        EndScore = Singleton<KupaoData>.Instance.GetTotalScore(true);
        EndGoldNum = Singleton<KupaoData>.Instance.GetTotalCoins(true);

        //关卡中获得的金币算进总钱数需要先于任务
        GameData.gold += EndGoldNum;
        // The level's coins are reported to the plugin after they have been added to the gold
        // total.
        PluginRequest.Instance.GetItem("2", "金币", EndGoldNum, "关卡中获得");

        // Zero stars skip the box stage entirely and go straight to the background and fail panel.
        if (CurDungeonStar == 0)//任务关失败
        {
            PluginRequest.Instance.FailLevel(MapWindow.curDungeonId.ToString(), "关卡星数不足");

            m_bgPanel.SetActive(false);
            SwtichToResultPanel();
            ReturnToMap = false;
        }
        else//过关
        {
            PluginRequest.Instance.CompleteLevel(MapWindow.curDungeonId.ToString());

            // Only the box reward panel is visible. The countdown, prices, all-get button and
            // leave button stay hidden until StartGameTimeout and the first box click show them.
            m_ResultPanel.SetActive(false);
            m_RewardPanel.SetActive(true);
            m_FailPanel.SetActive(false);
            m_bgPanel.SetActive(false);
            ClickTime = 0;
            // With ClickTime 0 this hides the price labels and sets the all-get label to the sum
            // of all three box costs.
            UpdateClickPay(ClickTime);
            ShowCountSp(false);
            ShowRewardPriceSp(false);
            ShowLeftSp(false);
            ReturnToMap = false;//任务关退到下一任务关直接返回过关选地图界面

            SoundManager.PlayAudio("huode");
            StartCoroutine(StartGameTimeout());
        }
    }

    void CheckCurrentDungeonStar()
    {
        // Stars count the met objectives from index 0 until the first unmet one. Met, met, unmet
        // gives 2; all three met gives 3; an unmet first objective gives 0, whatever follows it.
        for (int i = 0; i < 3; i++)
        {
            if (Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().CheckObjectiveStatus(i) == false)
            {
                CurDungeonStar = i;
                break;
            }
            else if (i == 2)
            {
                CurDungeonStar = 3;
            }
        }
    }

    int GetNum(int num)
    {
        // Returns one tenth of the largest power of ten not above num. For 4567 that is 1000 / 10
        // = 100, for 45 it is 1, and any one-digit value gives 0 through integer division.
        int count = 1;
        while (num / 10 != 0)
        {
            num = num / 10;
            count *= 10;
        }

        return count / 10;
    }

    //检查关卡星级，储存
    void SaveDungeonStarInfo()
    {
        // The stored star count only ever rises here: a worse result leaves the saved value alone,
        // and the guide check runs only on an improvement.
        if (GameData.GetDungeonStar(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id) < curDungeonStar)
        {
            GameData.SetDungeonStar(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id, curDungeonStar);
            GuideWindow.CheckSavePassDungeon();
        }
    }

    public void _OnClickAllGet(GameObject go)//一键抽取所有宝箱的奖励
    {
        SoundManager.PlayBtnClickSnd();

        // Sums the cost of the boxes not yet opened. With ClickTime 1 it is box_cost_2 +
        // box_cost_3, matching the label set by UpdateClickPay.
        int all_cost = 0;
        for (int i = ClickTime; i < 3; i++)
            all_cost += ConfigConstantDataMgr.GetInt(string.Format("box_cost_{0}", i + 1));
        int hx = GameData.GetItemNum((int)BagItemId.Hx);
        // When the Hx item count is short, a purchase offer or a shop prompt is shown instead of
        // opening the boxes.
        if (hx < all_cost)
        {
            // The countdown is paused only before any box is opened, because OnClickBox stops it
            // after the first one. Each dialog's close callback resumes it under the same
            // condition.
            if (ClickTime == 0)
                onPause();
            // The purchase is looked up by the shortfall: a cost of 30 with 12 held asks for 18.
            int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, all_cost - hx);
            ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchaseId);
            // A bound purchase is offered only inside the configured time window and only when
            // both the id and the data resolve; otherwise the not-enough dialog opens.
            if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds)
                && purchaseId != 0 && data != null)
            {
                // sdk_logic picks the flow: 0 shows a confirm dialog, 1 shows the dialog and also
                // schedules DelayClickBoxAll, and 2 purchases at once without a dialog.
                if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                {
                    ConfigTipsData tipsData = ConfigTipsDataMgr.Get((int)TipsTag.Commercialize);
                    MessageBox.Open(tipsData.caption, string.Format(tipsData.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"),
                               string.Format("￥ {0}元", data.price / 100), null, MessageBox.Mode.Ok, arr =>
                               {
                                   ConfigPurchaseDataMgr.CurPurchaseData = data;
                                   // The purchase action tells the response side which reward flow
                                   // this purchase belongs to.
                                   PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBoxAll;
                                   PluginRequest.Instance.Purchase(data);
                               }, null, () =>
                               {
                                   if (ClickTime == 0)
                                       onResume();
                               });
                }
                else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                {
                    ConfigTipsData tipsData = ConfigTipsDataMgr.Get((int)TipsTag.Commercialize);
                    MessageBox.Open(tipsData.caption, string.Format(tipsData.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"),
                               string.Format("￥ {0}元", data.price / 100), null, MessageBox.Mode.Ok, arr =>
                               {
                                   ConfigPurchaseDataMgr.CurPurchaseData = data;
                                   PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBoxAll;
                                   PluginRequest.Instance.Purchase(data);
                               }, null, () =>
                               {
                                   if (ClickTime == 0)
                                       onResume();
                               }, ConfigGiftDefaultDataMgr.sdk_logic);
                    ConfigPurchaseDataMgr.CurPurchaseData = data;
                    // Whichever result window is open gets the delayed call, which after 1.6 s
                    // sends the purchase if a MessageBox is still showing.
                    if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
                        SingletonWindow<LevelResultWindow>.Instance.DelayClickBoxAll();
                    else if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
                        SingletonWindow<KupaoResultWindow>.Instance.DelayClickBoxAll();
                }
                else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                {
                    // This mode opens no dialog, so no close callback resumes the countdown in
                    // this branch.
                    ConfigPurchaseDataMgr.CurPurchaseData = data;
                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBoxAll;
                    PluginRequest.Instance.Purchase(data);
                }
            }
            else
            {
                var tipsData = ConfigTipsDataMgr.Get((int)TipsTag.Diamond_Not_Enough);
                string tips_box_title = tipsData.caption;
                string tips_box_desc = tipsData.content;
                int tips_box_mode = 1;//两个按钮

                // Confirm jumps to the diamond tab of the shop, switching tabs if the shop is
                // already open. Closing the dialog resumes the countdown if no box has been
                // opened.
                MessageBox.Open(tips_box_title, tips_box_desc, (MessageBox.Mode)tips_box_mode, arr =>
                {
                    //跳转到购买钻石界面
                    if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                    }
                    else if (SingletonWindow<ShopWindow>.Instance != null)
                    {
                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                    }
                }, null, () =>
                {
                    if (ClickTime == 0)
                        onResume();
                });
            }
        }
        else
        {
            // With enough currency, all three boxes open at once and their icons appear 0.45 s
            // later. The all-get button is hidden so it cannot be used twice.
            for (int i = 0; i < 3; i++)
                boxList[i].OpenTreasureBox();
            StartCoroutine(StartOpenBoxAll());
            btn_allget.gameObject.SetActive(false);
        }
    }

    public void _OnClickLeftBoxPanel(GameObject go)//前往结算界面
    {
        SoundManager.PlayBtnClickSnd();

        // The countdown stops before the switch so that OnUpdate cannot trigger the same switch
        // again.
        m_lastTime = 0;
        SwtichToResultPanel();
    }

    //重新来一遍
    public void _OnClickStartAgain(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        // Goes back to the main state with the map opening on this level's detail; curDungeonId is
        // left unchanged, unlike the next-level branch of _OnClickStrong.
        Close();
        Logger.Debug("_OnClickStartAgain");
        ReturnToMap = true;
        KupaoResultWindow.ReturnToMain = false;
        MapWindow.openWithDetail = true;
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
    }

    /// <summary>
    /// Entry point for callers that have no clicked object to pass.
    /// </summary>
    public void OnClickBack()
    {
        this._OnClickBack(null);
    }

    public void _OnClickBack(GameObject go)//返回到任务关
    {
        SoundManager.PlayBtnClickSnd();

        // Returns to the main state with ReturnToMap still as Init left it, false.
        Close();
        Logger.Debug("_OnClickBack");
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
    }

    /// <summary>
    /// Entry point for callers that have no clicked object to pass.
    /// </summary>
    public void OnClickStrong()
    {
        this._OnClickStrong(null);
    }

    public void _OnClickStrong(GameObject go)//继续挑战
    {
        SoundManager.PlayBtnClickSnd();

        Logger.Debug("_OnClickStrong");

        //若关卡中星级为0则代表失败，变更为点击增强强化战力
        if (curDungeonStar != 0)
        {
            // Advances to the next level before the state change, so the map opens that level's
            // detail.
            MapWindow.curDungeonId = ConfigDungeonDataMgr.GetNextDungeonId(MapWindow.curDungeonId);
            ReturnToMap = true;
            KupaoResultWindow.ReturnToMain = false;
            MapWindow.openWithDetail = true;
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
        }
        else
        {
            // On a failure the button helps the current character grow: at max level it opens the
            // strengthen window, and below max it runs the level-up flow.
            int MaxLv = ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId);
            if (GameData.GetPlayerLevel(GameData.globalData.curPlayerId) >= MaxLv)
            {
                SingletonWindow<StrengthenWindow>.Instance.Open();
            }
            else
            {
                CharacterWindow.OnMaxLevelup(GameData.globalData.curPlayerId);
            }
        }
    }

    IEnumerator StartGameTimeout()
    {
        // Staged box intro: after 0.5 s the boxes show, after 1.2 s more they change state and
        // animate, and after 1.45 s more the countdown starts and clicks are enabled, about 3.15 s
        // in all.
        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < boxList.Count; i++)
        {
            boxList[i].ShowOpenBox(true);
        }
        yield return new WaitForSeconds(1.2f);
        for (int i = 0; i < boxList.Count; i++)
        {
            boxList[i].ChangeState(true);
            boxList[i].StartAni();
        }
        yield return new WaitForSeconds(1.45f);

        // The tick values start at 9.9 and 9, so no tick sound plays until less than 9 seconds
        // remain.
        m_tick = TimeMax;
        m_tick_2 = Mathf.FloorToInt(TimeMax);
        m_advanceTime = 0;
        // Setting m_lastTime starts the countdown in OnUpdate.
        m_lastTime = Time.realtimeSinceStartup;
        ShowCountSp(true);
        for (int i = 0; i < boxList.Count; i++)
        {
            boxList[i].ChangeClickState(true);
            boxList[i].ResetAni();
        }
    }

    IEnumerator StartOpenBox()
    {
        yield return new WaitForSeconds(0.45f);
        // Reveals only the box at clickBoxIndex; the leave button appears once at least one box
        // has been opened.
        boxList[clickBoxIndex].ShowIcon();
        ShowLeftSp(clickTime >= 1);
    }

    IEnumerator StartOpenBoxAll()
    {
        yield return new WaitForSeconds(0.45f);
        // Reveals all three icons after the same 0.45 s delay as the single-box reveal.
        for (int i = 0; i < 3; i++)
            boxList[i].ShowIcon();
    }

    IEnumerator StartShowBg()
    {
        yield return new WaitForSeconds(0.6f);
        // Pass or fail here follows the mode's numStars, not curDungeonStar. The 0.4 s wait lets
        // the background and effect appear before the result or fail panel.
        levelBgPanel.ShowPassOrFail(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().numStars > 0);
        PlayEffect(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().numStars > 0);
        yield return new WaitForSeconds(0.4f);
        ShowPassOrFail();
    }

    void SwtichToResultPanel()
    {
        SoundManager.PlayAudio("jiesuan");

        // Hides the box panel and resets the box animations before the background shows. It is
        // reached from countdown expiry, the leave button and the zero-star path in Init.
        m_RewardPanel.SetActive(false);
        for (int i = 0; i < 3; i++)
            boxList[i].ResetAni();
        m_bgPanel.SetActive(true);
        levelBgPanel.ShowBg(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().numStars > 0);
        StartCoroutine(StartShowBg());
    }

    public void ShowCountSp(bool isShow)
    {
        // The countdown slider and the all-get button are shown and hidden together.
        sp_count.gameObject.SetActive(isShow);
        btn_allget.gameObject.SetActive(isShow);//一键领取
    }

    public void ShowRewardPriceSp(bool isShow)
    {
        lb_reward_price.gameObject.SetActive(isShow);
        lb_tips.gameObject.SetActive(isShow);
    }

    public void ShowLeftSp(bool isShow)
    {
        btn_left.gameObject.SetActive(isShow);
    }

    public void ShowPassOrFail()
    {
        // On a pass, the score animation runs and saves the star count at its end, and
        // OpenBoxReward shows the background buttons later. On a fail, the buttons show at once
        // and a gift offer may follow.
        if (Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().numStars > 0)
        {
            m_ResultPanel.SetActive(true);
            m_FailPanel.SetActive(false);
            StartCoroutine(scoreAni());
        }
        else
        {
            m_ResultPanel.SetActive(false);
            m_FailPanel.SetActive(true);
            levelFailPanel.RefreshTaskData();
            levelBgPanel.ShowBtn(true);

            // A newly used character (not the current player, and at level 1 or below) gets a
            // character gift chosen by the HUD player id; any other id leaves the data null for
            // CheckOpen.
            int runModeActiveRoleId = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().activeRoleId;
            Logger.Debug("curPlayerId = " + runModeActiveRoleId);
            if (runModeActiveRoleId != GameData.globalData.curPlayerId && GameData.GetPlayerLevel(runModeActiveRoleId) <= 1)
            {
                GiftBagWindow.GiftDefaultData giftDefalutData = null;
                if (SingletonWindow<HUDWindow>.Instance.PlayerId == 10001)
                {
                    giftDefalutData = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_SY_DaWa);
                }
                else if (SingletonWindow<HUDWindow>.Instance.PlayerId == 10004)
                {
                    giftDefalutData = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_SY_SiWa);
                }
                else if (SingletonWindow<HUDWindow>.Instance.PlayerId == 10005)
                {
                    giftDefalutData = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_SY_WuWa);
                }

                if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftDefalutData))
                {
                    SingletonWindow<GiftBagWindow>.Instance.Open();
                }
            }
            else if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Count > 0)
            {
                // Otherwise a level-result gift is picked from a shuffled copy of the configured
                // list and opened only if CheckOpen allows it.
                List<GiftBagWindow.GiftDefaultData> totalGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
                for (int i = 0; i < ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas.Count; i++)
                {
                    totalGiftDatas.Add(ConfigGiftDefaultDataMgr.LevelResultDefaultGiftDatas[i]);
                }

                GiftBagWindow.GiftDefaultData retGiftData = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList<GiftBagWindow.GiftDefaultData>(totalGiftDatas));
                if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(retGiftData))
                {
                    SingletonWindow<GiftBagWindow>.Instance.Open();
                }
            }
        }
    }

    IEnumerator scoreAni()
    {
        SoundManager.PlayAudio("jisuan");
        // StartTime steps by 0.01 up to RunTime 0.5, about 51 steps. Each WaitForSeconds lasts at
        // least one frame, so the real duration depends on the frame rate.
        while (StartTime <= RunTime)
        {
            // Example: StartScore 100, EndScore 4567 and StartTime 0.25 give 100 + ceil(0.5 *
            // 4467) = 2334; gold counts up from 0 in the same way.
            int RunScore = StartScore + Mathf.CeilToInt((StartTime / RunTime) * (EndScore - StartScore));
            levelPassPanel.RefreshScore(RunScore.ToString());
            int RunGoldNum = 0 + Mathf.CeilToInt((StartTime / RunTime) * EndGoldNum);
            levelPassPanel.RefreshGoldNum(RunGoldNum.ToString());
            StartTime = StartTime + 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
        // The final values are set exactly, because the float steps may stop just short of 0.5.
        levelPassPanel.RefreshScore(EndScore.ToString());
        levelPassPanel.RefreshGoldNum(EndGoldNum.ToString());
        // Reset so the next run of the animation starts from zero.
        StartTime = 0;
        yield return new WaitForSeconds(0.5f);
        // The first-pass reward refreshes first, and SaveDungeonStarInfo stores the star count
        // only at the very end.
        RefreshFirstPassReward();
        //刷新过关信息停留到最后才进行
        SaveDungeonStarInfo();
    }

    /// <summary>
    /// Queue of rewards filled by AddBoxReward and drained one at a time by OpenBoxReward.
    /// </summary>
    List<ItemData> datas = new List<ItemData>();

    //过关结算显示任务首次过关奖励
    public void ShowAfterFirstPassReward()
    {
        OpenBoxReward();
    }

    public void AddBoxReward(int baseId, int num)
    {
        ItemData data = new ItemData();
        data.id = baseId;
        data.num = num;
        datas.Add(data);
    }

    public void OpenBoxReward()
    {
        // Shows the first queued reward, removes it, and calls itself again from the reward
        // window's close handler, so rewards appear one window at a time in the order they were
        // added.
        if (datas.Count > 0)
        {
            List<ItemData> temp = new List<ItemData>();
            // The reward window gets a copy of the entry, not the list item that is removed.
            ItemData data = new ItemData();
            data.id = datas[0].id;
            data.num = datas[0].num;
            temp.Add(data);
            datas.Remove(datas[0]);
            SingletonWindow<RewardWindow>.Instance.OpenByType(6, temp);
            SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
            {
                OpenBoxReward();
            });
        }
        else
        {
            // Once the queue is empty, the background buttons appear and the same gift checks as
            // the fail path run, drawing from the level-pass list instead.
            levelBgPanel.ShowBtn(true);
            int runModeActiveRoleId = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().activeRoleId;
            if (runModeActiveRoleId != GameData.globalData.curPlayerId && GameData.GetPlayerLevel(runModeActiveRoleId) <= 1)
            {
                GiftBagWindow.GiftDefaultData giftDefalutData = null;
                if (SingletonWindow<HUDWindow>.Instance.PlayerId == 10001)
                {
                    giftDefalutData = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_SY_DaWa);
                }
                else if (SingletonWindow<HUDWindow>.Instance.PlayerId == 10004)
                {
                    giftDefalutData = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_SY_SiWa);
                }
                else if (SingletonWindow<HUDWindow>.Instance.PlayerId == 10005)
                {
                    giftDefalutData = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_SY_WuWa);
                }

                if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftDefalutData))
                {
                    SingletonWindow<GiftBagWindow>.Instance.Open();
                }
            }
            else if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas.Count > 0)
            {
                List<GiftBagWindow.GiftDefaultData> totalGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
                for (int i = 0; i < ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas.Count; i++)
                {
                    totalGiftDatas.Add(ConfigGiftDefaultDataMgr.LevelPassDefaultGiftDatas[i]);
                }

                GiftBagWindow.GiftDefaultData retGiftData = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList<GiftBagWindow.GiftDefaultData>(totalGiftDatas));
                if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(retGiftData))
                {
                    SingletonWindow<GiftBagWindow>.Instance.Open();
                }
            }
        }
    }

    public void RefreshLastHighScore()
    {
        levelPassPanel.RefreshLastHighScore();
    }

    public void RefreshFirstPassReward()
    {
        levelPassPanel.RefreshFirstPassReward();
    }

    //点击宝箱购买次数
    public void UpdateClickPay(int _clickIndex)
    {
        int num = 0;
        //当超过3时默认取第三个消耗
        if (_clickIndex < 3)
            num = ConfigConstantDataMgr.GetInt(string.Format("box_cost_{0}", _clickIndex + 1));
        else
            num = ConfigConstantDataMgr.GetInt(string.Format("box_cost_{0}", 3));
        // A zero cost shows text 58; any other cost is formatted into text 59.
        if (num == 0)
        {
            lb_reward_price.text = ConfigMultilingualDataMgr.Get(58).value;
        }
        else
        {
            lb_reward_price.text = string.Format(ConfigMultilingualDataMgr.Get(59).value, num);
        }
        // No price is shown before the first box is opened.
        if (_clickIndex == 0)
        {
            lb_reward_price.gameObject.SetActive(false);
            lb_tips.gameObject.SetActive(false);
        }
        else
        {
            lb_reward_price.gameObject.SetActive(true);
            lb_tips.gameObject.SetActive(true);
        }

        //一键消耗
        int all_cost = 0;
        // Same remaining-cost sum as in _OnClickAllGet; at index 3 the loop adds nothing and the
        // button is hidden.
        for (int i = _clickIndex; i < 3; i++)
            all_cost += ConfigConstantDataMgr.GetInt(string.Format("box_cost_{0}", i + 1));
        lb_allget_cost.text = string.Format("{0}", all_cost);
        if (_clickIndex == 3)//最后一个全部开启后就直接把3放下
            btn_allget.gameObject.SetActive(false);
    }

    //当对宝箱点击后进行动画操作
    public void OnClickBox()
    {
        // The reveal starts on every call, but the countdown, slider and first tip are removed
        // only once ClickTime is at least 1.
        StartCoroutine(StartOpenBox());
        if (ClickTime >= 1)
        {
            m_lastTime = 0;
            sp_count.gameObject.SetActive(false);
            lb_firsttips.gameObject.SetActive(false);
        }
    }

    public void onPause()
    {
        // Saves how long the countdown has run and stops it; onResume moves m_lastTime back by
        // that amount so the countdown continues from where it paused.
        diff_Time = Time.realtimeSinceStartup - m_lastTime;
        m_lastTime = 0;
    }

    public void onResume()
    {
        m_lastTime = Time.realtimeSinceStartup - diff_Time;
    }

    public void RewardForPurchase(ConfigPurchaseData data)
    {
        // After a single-box purchase the reward window opens, and the clicked box opens once that
        // window closes.
        SingletonWindow<RewardWindow>.Instance.Open(3);
        SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
        {
            //领取奖励
            boxList[clickBoxIndex].OpenTreasureBox();
        });
    }

    public void RewardForBoxAll(ConfigPurchaseData data)
    {
        // Does the same as the enough-currency path of _OnClickAllGet, but only when the reward
        // window closes.
        SingletonWindow<RewardWindow>.Instance.Open(3);
        SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
        {
            //领取奖励
            for (int i = 0; i < 3; i++)
                boxList[i].OpenTreasureBox();
            StartCoroutine(StartOpenBoxAll());
            btn_allget.gameObject.SetActive(false);
        });
    }

    public void ChangeBtnState(bool state)
    {
        // Enables or disables clicking on every box in boxList.
        for (int i = 0; i < boxList.Count; i++)
        {
            boxList[i].ChangeClickState(state);
        }
    }

    public void PlayEffect(bool isShow)
    {
        // Only a true argument does anything: the first call loads the effect and attaches it to
        // the window root, and later calls just reactivate it.
        if (isShow)
        {
            if (effect == null)
            {
                Singleton<AssetMgr>.Instance.LoadEffect("ui_guankajiesuancg_effect01", prefab =>
                {
                    // The load completes through a callback, so the window instance is checked
                    // again before the effect is attached.
                    if (SingletonWindow<LevelResultWindow>.Instance != null)
                    {
                        effect = Utils.Instantiate(prefab, SingletonWindow<LevelResultWindow>.Instance.m_wnd.transform);
                        effect.SetActive(true);
                    }
                }, false);
            }
            else
            {
                effect.SetActive(true);
            }
        }
    }

    public void ShowTopPanel(bool isShow)
    {
        // Shows or hides the whole AnchorTop area, which holds the background, result and fail
        // panels.
        top_Panel.SetActive(isShow);
        if (isShow)
        {
            levelBgPanel.RefreshLabel();//入陷阱的时候宝箱购买界面可能要隐藏掉顶部面板种类标签
        }
    }

    public void DelayMessageBoxClick()
    {
        StartCoroutine(ClickMessageBox());
    }

    IEnumerator ClickMessageBox()
    {
        // If a MessageBox is still open 1.6 s later, this sends the current purchase with the
        // single-box action.
        yield return new WaitForSeconds(1.6f);
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBox;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData);
        }
    }

    public void DelayClickBoxAll()
    {
        StartCoroutine(ClickBoxAll());
    }

    IEnumerator ClickBoxAll()
    {
        // Same delayed check as ClickMessageBox, but with the all-boxes action.
        yield return new WaitForSeconds(1.6f);
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBoxAll;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData);
        }
    }

    public void DelayClickLevelUpMax()
    {
        StartCoroutine(ClickLevelUpMax());
    }

    IEnumerator ClickLevelUpMax()
    {
        // Same delayed check as ClickMessageBox, but with the level-up-max action.
        yield return new WaitForSeconds(1.6f);
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUpMax;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData);
        }
    }

    public void RefreshLvMax()
    {
    }
}
