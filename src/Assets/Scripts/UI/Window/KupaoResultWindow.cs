/*
 * Runs the end-of-run screen for the endless mode. On activation it commits the run's coins,
 * score, items and roll/jump counts to GameData, then lays out three treasure boxes and starts a
 * countdown that OnUpdate drives from m_lastTime. When the countdown expires, or the left button
 * is pressed, SwtichToResultPanel starts a coroutine chain: show the background, animate score and
 * gold, update the high score through KupaoResultPassPanel, then show queued box rewards one at a
 * time before enabling the restart and back buttons. onPause and onResume freeze and restore the
 * countdown around purchase dialogs. The helper classes below wrap child objects found by path.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class KupaoResultWindow : SingletonWindow<KupaoResultWindow>
{
	/// <summary>
	/// Box i is placed at x = startX + intervalX * i, so the three boxes sit at -233, -6 and 221.
	/// </summary>
	private const float startX = -233;
	private const float intervalX = 227;
	/// <summary>
	/// Countdown length in seconds. The slider shows remaining/10, so a full countdown reads 0.99.
	/// </summary>
	private const float TimeMax = 9.9f;

	private GameObject m_ResultPanel;
	private GameObject m_RewardPanel;
	private GameObject m_bgPanel;
	private GameObject m_bg;

	private UILabel lb_reward_price;

	private GameObject[] m_ItemPrefab;
	private GameObject m_ItemList;

	private UISlider sp_count;
	private UISprite spr_cd;
	private UILabel lab_count;
	private GameObject btn_left;

	private UILabel lb_tips;
	private GameObject lb_firsttips;

	private UILabel lb_allget_cost;
	private GameObject btn_allget;

	/// <summary>
	/// Real-time stamp the countdown counts from. Zero means the countdown is stopped, and OnUpdate
	/// then does nothing.
	/// </summary>
	private float m_lastTime;
	/// <summary>
	/// Extra seconds added to the elapsed time. Only StartGameTimeout assigns it, setting it to 0.
	/// </summary>
	private float m_advanceTime;
	/// <summary>
	/// Remaining seconds as a float, used for the slider.
	/// </summary>
	private float m_tick;
	/// <summary>
	/// Remaining whole seconds. A change in this value triggers the tick sound once per second.
	/// </summary>
	private int m_tick_2;
	/// <summary>
	/// Elapsed countdown time captured by onPause and re-applied by onResume.
	/// </summary>
	private float diff_Time;

	private bool _clickState;
	private int _clickTime;
    public int ClickTime {
        get { return _clickTime; }
        set { _clickTime = value; }
    }
	public float clickEndTime = 11;
    /// <summary>
    /// Start of the score count-up, computed by GetNum from the final score.
    /// </summary>
    private int StartScore;
    private int EndScore;
    private int EndGoldNum;
    public static bool ReturnToMain;

    /// <summary>
    /// Progress clock for scoreAni, compared against RunTime (0.5 s).
    /// </summary>
    private float StartTime;
    private float RunTime = 0.5f;
	/// <summary>
	/// Three BoxItems built in Init, with index 0..2 matching m_ItemPrefab and clickBoxIndex.
	/// </summary>
	private List<BoxItem> boxList = new List<BoxItem>();
	/// <summary>
	/// Selects which box StartOpenBox and RewardForPurchase act on.
	/// </summary>
	public int clickBoxIndex;

	//刷新需要
	private KupaoResultBgPanel kupaoBgPanel;
	private KupaoResultPassPanel kupaoPassPanel;
	private RankPanel m_rankPanel;

    /// <summary>
    /// Places the window on the Panel2 layer.
    /// </summary>
    public KupaoResultWindow() : base(WindowDef.LayerType.Panel2) { }

	public override string Bundle { get { return "KupaoResultWindow"; } }

    public override void Open()
    {
        // Buff audio is cleared after the base open so no in-run buff sound carries into the
        // result screen.
        base.Open();
        Buff.ClearBuffAudio();
    }

    protected override void OnStart()
    {
        // Resolves all child objects and wires the buttons. Init depends on m_ItemPrefab and the
        // labels found here, so this must have run before the window is activated.
        base.OnStart();
        m_bgPanel = Find("AnchorTop/Background");
		m_ResultPanel = Find("AnchorTop/Background/SCV_Items/ResultPanel");
		m_RewardPanel = Find("AnchorCenter");

		lb_reward_price = Find<UILabel>("AnchorCenter/RewardPanel/lb_price");
		lb_tips = Find<UILabel>("AnchorCenter/RewardPanel/lb_tips");
		lb_firsttips = Find("AnchorCenter/RewardPanel/lb_firsttips");

		// The prefabs are named box_item_1..3 in the hierarchy but stored at indexes 0..2.
		m_ItemPrefab = new GameObject[3];
		for (int i =0;i < 3;i++){
			m_ItemPrefab[i] = Find(string.Format("AnchorCenter/RewardPanel/ItemList/box_item_{0}",i+1));
		}
		m_ItemList = Find("AnchorCenter/RewardPanel/ItemList");
		sp_count = Find<UISlider>("AnchorCenter/RewardPanel/ProgressBar");
		spr_cd = Find<UISprite>("AnchorCenter/RewardPanel/ProgressBar/spr_cd");
		lab_count = Find<UILabel>("AnchorCenter/RewardPanel/sp_count/lab_count");
		btn_left = Find("AnchorCenter/RewardPanel/Panel/btn_left");
		lb_allget_cost = Find<UILabel>("AnchorCenter/RewardPanel/btn_allget/Sprite/num");

		// The helper panels cache their own children at construction, so they are built only after
		// their root objects are found.
		kupaoBgPanel = new KupaoResultBgPanel(m_bgPanel);
		kupaoPassPanel = new KupaoResultPassPanel(m_ResultPanel);
		m_rankPanel = new RankPanel (Find("AnchorTop/Background/SCV_Items/RankPanel"));

        btn_allget = Find("AnchorCenter/RewardPanel/btn_allget");

        Register(btn_left).onClick = _OnClickLeftBoxPanel;
        Register(btn_allget).onClick = _OnClickAllGet;
        Register("AnchorTop/Background/SCV_Items/BTN_Restart").onClick = _OnClickStartAgain;
        Register("AnchorTop/Background/SCV_Items/BTN_Back").onClick = _OnClickBack;
    }

	/// <summary>
	/// Ticks the box-picking countdown. Example: started at 100.0, now 103.4, advance 0 → elapsed
	/// 3.4 s, remaining 6.5 s, whole seconds 6, slider 0.65. Once elapsed reaches 9.9 it is clamped
	/// to TimeMax and the else branch runs.
	/// </summary>
	protected override void OnUpdate ()
	{
		base.OnUpdate ();
		if (m_lastTime > 0) {
			float diffTime = Time.realtimeSinceStartup - m_lastTime + m_advanceTime;
			diffTime = Mathf.Min(diffTime, TimeMax);

			if (diffTime < TimeMax) {
				float tick = TimeMax - diffTime;
	
				int newTick = UnityEngine.Mathf.FloorToInt(tick);
				if (m_tick != tick) {
					m_tick = tick;
				}
				if (m_tick_2 != newTick) {
					m_tick_2 = newTick;
					// Plays only when the floored remaining value changes, so there is one tick
					// per whole second rather than one per frame.
					SoundManager.PlayAudio("jishi");
				}
                if(sp_count != null)
				    sp_count.value = m_tick * 10f / 100f;
			} else {
				// Cleared first so the switch to the result panel happens only once.
				m_lastTime = 0;
                if(sp_count != null)
				    sp_count.gameObject.SetActive (false);
                SwtichToResultPanel();
			}
		}
	}

    /// <summary>
    /// Each activation records the run into GameData before Init builds the reward screen.
    /// </summary>
    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        if (active)
        {
            GameData.AddGameTimeOnce();
			GameData.RefleshCoins(Singleton<KupaoData>.Instance.GetTotalCoins(true));
            GameData.RefleshScore(Singleton<KupaoData>.Instance.GetTotalScore(true));
            GameData.PickUpItem(Singleton<KupaoData>.Instance.itemDatas);
			GameData.AddRoll(Singleton<KupaoData>.Instance.numRolls);
			GameData.AddJump (Singleton<KupaoData>.Instance.numJumps);

            // The time scale is restored to 1 so the WaitForSeconds delays in the coroutines run
            // at normal speed.
            Time.timeScale = 1f;
            GameData.globalData.bless_infinite = 0;
			PluginRequest.Instance.OnEvent("无尽模式结算");

            Init ();
        }
    }

    /// <summary>
    /// Prepares the reward phase. It computes the score animation range, credits the run's coins to
    /// GameData.gold, builds the three boxes from the score-based box list, shows only the reward
    /// panel and hides the prices, counter, tips and left button. It then starts the staged reveal
    /// that eventually starts the countdown.
    /// </summary>
    public void Init()
    {
        StartScore=GetNum(Singleton<KupaoData>.Instance.GetTotalScore(true));
        EndScore = Singleton<KupaoData>.Instance.GetTotalScore(true);
        EndGoldNum = Singleton<KupaoData>.Instance.GetTotalCoins(true);
		GameData.gold += EndGoldNum;
		PluginRequest.Instance.GetItem ("2", "金币", EndGoldNum, "无尽中获得");

		// The list is indexed 0..2 below, so it must hold at least three entries.
		List<ConfigTreasureboxData> boxes = ConfigTreasureboxDataMgr.GetFinalBoxList(EndScore);

		for (int i = 0; i < 3; i++ ) {
			m_ItemPrefab[i].transform.localPosition = new Vector3(startX + intervalX * i, 0, 0);
			boxList.Add (new BoxItem (m_ItemPrefab[i], boxes[i], i));
		}

        m_ResultPanel.SetActive(false);
        m_RewardPanel.SetActive(true);
        m_bgPanel.SetActive(false);

		// Pick index 0 hides the price labels. UpdateClickPay also fills in the open-all cost for
		// all three boxes.
		ClickTime = 0;
		UpdateClickPay (ClickTime);
		ShowCountSp (false);
		ShowRewardSp (false);
		ShowRewardPriceSp (false);
		ShowLeftSp (false);
        ReturnToMain = false;

		StartCoroutine (StartGameTimeout ());

    }
    /// <summary>
    /// Returns 10^(digits-2) of num. For 4567, the loop runs 456→10, 45→100, 4→1000, and the method
    /// returns 1000/10 = 100. For 45 it returns 1. For any single-digit value it returns 0.
    /// </summary>
    private int GetNum(int num)
    {
        int Num = 1;
        while(num/10 != 0)
        {
            num = num / 10;
            Num = Num * 10;
        }
        return Num / 10;
    }

	/// <summary>
	/// Zeroing m_lastTime stops OnUpdate, so it cannot also call SwtichToResultPanel afterwards.
	/// </summary>
	public void _OnClickLeftBoxPanel(GameObject go)
	{
        SoundManager.PlayBtnClickSnd();
		m_lastTime = 0;
        SwtichToResultPanel();
	}

	/// <summary>
	/// Sets the return flags before the state change so the main state can read them. The back
	/// button changes to the same state without touching the flags.
	/// </summary>
	public void _OnClickStartAgain(GameObject go)
	{
        SoundManager.PlayBtnClickSnd();
        Close();

        ReturnToMain = true;
        LevelResultWindow.ReturnToMap = false;
        
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
	}

	public void _OnClickBack(GameObject go){
        SoundManager.PlayBtnClickSnd();
        Close();
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
	}

	/// <summary>
	/// Opens every remaining box at once. The cost is the sum of box_cost_N for the picks from
	/// ClickTime through 3. Example: ClickTime 1 → box_cost_2 + box_cost_3. The cost is compared
	/// with the balance of item 1.
	/// </summary>
	public void _OnClickAllGet(GameObject go){
        SoundManager.PlayBtnClickSnd();
        int nowCoin = 0;
        //计算全开消耗钻石
		for (int i = ClickTime; i < 3; i++ ) {
			nowCoin += ConfigConstantDataMgr.GetInt("box_cost_" + (i+1));
		}
		int itemNum = GameData.GetItemNum(1);
        if (itemNum < nowCoin)
        {
            //充值
            //可能不够
			onPause();
			int purchaseId;
			Logger.Debug("ConfigGiftDefaultDataMgr.sdk_logic = "+ConfigGiftDefaultDataMgr.sdk_logic);
            // Picks the purchase bound to the shortfall amount, nowCoin minus itemNum.
            purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, (nowCoin - itemNum));
            ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchaseId);
			// The sdk_logic value chooses the flow. With 0, a confirmation dialog buys on OK. With
			// 1, the same dialog is shown and DelayClickBoxAll is also scheduled on whichever
			// result window is open. With 2, the purchase starts immediately.
			if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseId != 0&&data!=null)
			{
				if(ConfigGiftDefaultDataMgr.sdk_logic == 0){
					ConfigTipsData tips =ConfigTipsDataMgr.Get(10024);
					// The button text shows the purchase price divided by 100.
					MessageBox.Open(tips.caption, string.Format(tips.content,data.name,data.name,data.GetFirstItemNum()).Replace("\\n","\n"), "￥ " + data.price / 100 + "元", null, MessageBox.Mode.Ok, 
						delegate(System.Array arr){
						ConfigPurchaseDataMgr.CurPurchaseData = data;
						// The purchase action tells the purchase response to treat this as an
						// open-all buy.
						PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBoxAll;
						PluginRequest.Instance.Purchase(data, "");
					}, null ,delegate{onResume();}, 0);
				}else if(ConfigGiftDefaultDataMgr.sdk_logic == 1){
					ConfigTipsData tips = ConfigTipsDataMgr.Get(10024);
					MessageBox.Open(tips.caption, string.Format(tips.content,data.name,data.name,data.GetFirstItemNum()).Replace("\\n","\n"), "￥ " + data.price / 100 + "元", null, MessageBox.Mode.Ok, 
						delegate(System.Array arr){
							ConfigPurchaseDataMgr.CurPurchaseData = data;
							PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBoxAll;
							PluginRequest.Instance.Purchase(data, "");
						}, null ,delegate{onResume();},ConfigGiftDefaultDataMgr.sdk_logic);
					ConfigPurchaseDataMgr.CurPurchaseData = data;
					if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
					{
						SingletonWindow<LevelResultWindow>.Instance.DelayClickBoxAll();
					}
					else if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
					{
						SingletonWindow<KupaoResultWindow>.Instance.DelayClickBoxAll();
					}
				}else if(ConfigGiftDefaultDataMgr.sdk_logic == 2){
					ConfigPurchaseDataMgr.CurPurchaseData = data;
					PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBoxAll;
					PluginRequest.Instance.Purchase(data, "");
				}
			}
			else
			{
				// Used when no bound purchase applies. On OK it switches an open shop to the
				// Diamond tab, or opens the shop on that tab.
				ConfigTipsData tips = ConfigTipsDataMgr.Get(10013);
				string title = tips.caption;
				string text = tips.content;
				MessageBox.Mode mode = MessageBox.Mode.OkCancel;
				System.Action<System.Array> func = delegate(System.Array arr)
				{
					if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
					{
						SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
					}
					else if (SingletonWindow<ShopWindow>.Instance != null)
					{
						SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
					}
				};
				MessageBox.Open(title, text, mode, func, null, delegate{onResume();});
			}
        }
        else
        {
            //开启全空
            for (int i = 0; i < 3; i++)
            {
                boxList[i].OpenTreasureBox();
            }
            StartCoroutine(StartOpenBoxAll());
            btn_allget.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Staged reveal: after 0.5 s the boxes show, 1.2 s later they switch state and animate, and
	/// 1.45 s after that (3.15 s in total) the countdown starts and the boxes become clickable.
	/// </summary>
	IEnumerator StartGameTimeout()
	{
		yield return new WaitForSeconds (0.5f);
		for (int i = 0; i < boxList.Count; i++) {
			boxList[i].ShowOpenBox(true);
		}

		yield return new WaitForSeconds (1.2f);
		//开启为开启状态
		for (int i = 0; i < boxList.Count; i++) {
			boxList[i].ChangeState(true);
			boxList[i].StartAni();
		}

		yield return new WaitForSeconds (1.45f);
		m_tick = TimeMax;
		m_tick_2 = UnityEngine.Mathf.FloorToInt(TimeMax);
		m_advanceTime = 0;
		// Starting the countdown is what makes OnUpdate begin ticking.
		m_lastTime = Time.realtimeSinceStartup;
		ShowCountSp (true);

		//开启点击状态
		for (int i = 0; i < boxList.Count; i++) {
			boxList[i].ChangeClickState(true);
			boxList[i].ResetAni();
		}
    }

    /// <summary>
    /// Counts score and gold up over RunTime. Each step advances StartTime by 0.02: score uses the
    /// value before the first increment and gold the value after. Example: StartScore 100, EndScore
    /// 4567, StartTime 0.1 → 100 + ceil(0.2 × 4467) = 994. The exact final values are then set, and
    /// after 0.5 s the high score is processed before the reward queue is shown.
    /// </summary>
    IEnumerator scoreAni()
    {
        while (StartTime <= RunTime)
        {
            int RunScore = StartScore + Mathf.CeilToInt(StartTime / RunTime * (EndScore - StartScore));
            kupaoPassPanel.RefreshScore(RunScore.ToString());
            StartTime += 0.01f;
            int RunGoldNum = 0 + Mathf.CeilToInt(StartTime / RunTime * EndGoldNum);
            kupaoPassPanel.RefreshGoldNum(RunGoldNum.ToString());
            StartTime += 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
        kupaoPassPanel.RefreshScore(EndScore.ToString());
        kupaoPassPanel.RefreshGoldNum(EndGoldNum.ToString());
        yield return new WaitForSeconds(0.5f);
        kupaoPassPanel.RefreshLastHighScore(EndScore);
        OpenBoxReward();
    }

    /// <summary>
    /// Reached from the countdown expiring or from the left button. It shows the background and
    /// hides the box panel, and the result panel follows 0.8 s later.
    /// </summary>
    void SwtichToResultPanel()
    {        
        SoundManager.PlayAudio("jiesuan");
        m_bgPanel.SetActive(true);
        m_RewardPanel.SetActive(false);
        kupaoBgPanel.ShowBg();
        StartCoroutine(StartShowBg());
    }

	/// <summary>
	/// After the background delay, it shows the score panel and rank panel, then starts the
	/// count-up.
	/// </summary>
	IEnumerator StartShowBg()
	{
		yield return new WaitForSeconds(0.8f);
        m_ResultPanel.SetActive(true);
        m_rankPanel.ShowBg();
        StartCoroutine(scoreAni());
	}

    #region 开关各个提示
    /// <summary>
    /// Toggles the same two labels as ShowRewardSp.
    /// </summary>
    public void ShowRewardPriceSp(bool isShow)
    {
        lb_reward_price.gameObject.SetActive(isShow);
        lb_tips.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// The countdown slider and the open-all button are shown and hidden together.
    /// </summary>
    public void ShowCountSp(bool isShow)
    {
        sp_count.gameObject.SetActive(isShow);
        btn_allget.gameObject.SetActive(isShow);
    }

    public void ShowRewardSp(bool isShow)
    {
        lb_reward_price.gameObject.SetActive(isShow);
        lb_tips.gameObject.SetActive(isShow);
    }

    public void ShowLeftSp(bool isShow)
    {
        btn_left.SetActive(isShow);
    }
    #endregion


    /// <summary>
    /// Shows the price of the next pick and the open-all cost. Indexes of 3 or more reuse
    /// box_cost_3. A cost of 0 shows multilingual text 58; any other cost is formatted into text
    /// 59.
    /// </summary>
    public void UpdateClickPay(int _clickIndex)
    {
        int nowCoin = 0;
        if (_clickIndex < 3)
        {
			nowCoin = ConfigConstantDataMgr.GetInt("box_cost_" + (_clickIndex + 1));
        }
        else
        {
			nowCoin = ConfigConstantDataMgr.GetInt("box_cost_" + 3);
        }
        if (nowCoin == 0)
        {
            lb_reward_price.text = ConfigMultilingualDataMgr.Get(58).value;
        }
        else
        {
            lb_reward_price.text = string.Format(ConfigMultilingualDataMgr.Get(59).value, nowCoin);
        }
        // The price labels are hidden only for pick index 0.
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

        //计算全开消耗钻石
		int totalCoin = 0;
        // Remaining cost from this pick on. Example: index 2 → box_cost_3. At index 3 the loop is
        // empty, the cost is 0 and the open-all button is hidden.
        for (int i = _clickIndex; i < 3;i++ )
        {
			totalCoin += ConfigConstantDataMgr.GetInt("box_cost_" + (i+1));
        }
		lb_allget_cost.text = string.Format("{0}", totalCoin);
		if (_clickIndex == 3) {
			btn_allget.gameObject.SetActive(false);
		}
    }


    /// <summary>
    /// Starts the icon reveal for clickBoxIndex. When ClickTime is already at least 1, the
    /// countdown is stopped and the slider and first tip are hidden.
    /// </summary>
    public void OnClickBox()
    {
        StartCoroutine(StartOpenBox());
        if(ClickTime >= 1)
        {
            m_lastTime = 0;
			sp_count.gameObject.SetActive(false);
			lb_firsttips.gameObject.SetActive(false);
        }
    }

    public void DelayMessageBoxClick()
    {
        StartCoroutine(ClickMessageBox());
    }

    /// <summary>
    /// After 1.6 s, a single-box purchase of CurPurchaseData is triggered only if a MessageBox is
    /// still open. ClickBoxAll does the same for the open-all action.
    /// </summary>
    IEnumerator ClickMessageBox()
    {
        yield return new WaitForSeconds(1.6f);
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBox;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, "");
        }
    }

    public void DelayClickBoxAll()
    {
        StartCoroutine(ClickBoxAll());
    }

    IEnumerator ClickBoxAll()
    {
        yield return new WaitForSeconds(1.6f);
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBoxAll;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, "");
        }
    }

    /// <summary>
    /// The 0.45 s delay lets the box open before its icon appears. The left button appears once
    /// ClickTime is at least 1.
    /// </summary>
    IEnumerator StartOpenBox()
    {
        yield return new WaitForSeconds(0.45f);
        boxList[clickBoxIndex].ShowIcon();
		ShowLeftSp (ClickTime >= 1);
    }

    IEnumerator StartOpenBoxAll()
    {
        yield return new WaitForSeconds(0.45f);
        for (int i = 0; i < 3; i++)
        {
            boxList[i].ShowIcon();
        }
    }

    /// <summary>
    /// After a single-box purchase, reward window type 3 is shown, and the selected box opens only
    /// when that window closes.
    /// </summary>
    public void RewardForPurchase(ConfigPurchaseData data)
    {
        SingletonWindow<RewardWindow>.Instance.Open(3, null, "");
        SingletonWindow<RewardWindow>.Instance.AddCloseHandle(delegate ()
        {
            boxList[clickBoxIndex].OpenTreasureBox();
        });
    }

    /// <summary>
    /// Mirrors the enough-balance branch of _OnClickAllGet but runs after reward window type 3 is
    /// closed.
    /// </summary>
    public void RewardForBoxAll(ConfigPurchaseData data)
    {
        SingletonWindow<RewardWindow>.Instance.Open(3, null, "");
        SingletonWindow<RewardWindow>.Instance.AddCloseHandle(delegate ()
        {
            for (int i = 0; i < 3; i++)
            {
                boxList[i].OpenTreasureBox();
            }
            StartCoroutine(StartOpenBoxAll());
            btn_allget.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Saves elapsed time and stops the countdown. Example: started at 100, paused at 104 →
    /// diff_Time 4.
    /// </summary>
    public void onPause()
    {
        diff_Time = Time.realtimeSinceStartup - m_lastTime;
        m_lastTime = 0f;
    }

    /// <summary>
    /// Backdates the start so the countdown continues from where it stopped. Example: diff_Time 4,
    /// resumed at 130 → m_lastTime 126, and 4 s are already counted.
    /// </summary>
    public void onResume()
    {
        m_lastTime = Time.realtimeSinceStartup - diff_Time;
    }

    public void ChangeBtnState(bool state)
    {
        for (int i = 0; i < boxList.Count; i++)
        {
            boxList[i].ChangeClickState(state);
        }
    }

    public void RefreshRankInfo()
    {
        m_rankPanel.RefreshData();
    }

    /// <summary>
    /// First-in-first-out queue of box rewards, filled by AddBoxReward and drained by
    /// OpenBoxReward.
    /// </summary>
    List<ItemData> datas = new List<ItemData>();

    public void AddBoxReward(int baseId,int num)
    {
        ItemData item = new ItemData();
        item.id = baseId;
        item.num = num;
        datas.Add(item);
    }

    /// <summary>
    /// Shows queued rewards one at a time. Each RewardWindow (type 6) close handler calls this
    /// method again, until the queue is empty. Then the restart and back buttons appear and a
    /// result gift bag may open.
    /// </summary>
    public void OpenBoxReward()
    {
        //依次开启奖励
        //奖励打开完成后
        //走游戏结果

        if (datas.Count > 0)
        {
            // Takes the first entry into a fresh single-item list and removes it, so each call
            // shows exactly one reward.
            List<ItemData> list = new List<ItemData>();
            ItemData item = new ItemData();
            item.id = datas[0].id;
            item.num = datas[0].num;
            list.Add(item);
            datas.Remove(datas[0]);
            SingletonWindow<RewardWindow>.Instance.OpenByType(6, list);
            SingletonWindow<RewardWindow>.Instance.AddCloseHandle(delegate ()
            {
                OpenBoxReward();
            });
        }
        else
        {
            kupaoBgPanel.ShowBtn(true);
            #region 结算提示"bg-zijin001"
            if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas.Count > 0)
            {
                // The configured result gifts are copied into a new list before GetData picks one,
                // and the gift bag window only opens when CheckOpen accepts that choice.
                List<GiftBagWindow.GiftDefaultData> resultDefaultGiftData = new List<GiftBagWindow.GiftDefaultData>();
                for (int i = 0; i < ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas.Count; i++)
                {
                    resultDefaultGiftData.Add(ConfigGiftDefaultDataMgr.ResultWindowDefaultGiftDatas[i]);
                }
                GiftBagWindow.GiftDefaultData tempData = ConfigGiftDefaultDataMgr.GetData(resultDefaultGiftData);
                if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(tempData))
                {
                    SingletonWindow<GiftBagWindow>.Instance.Open();
                }
            }
            #endregion
        }
    }
}

/// <summary>
/// Shows the score, gold and best score on the result panel, and plays a best-score effect when the
/// run ties or beats the stored best.
/// </summary>
public class KupaoResultPassPanel
{
    private GameObject m_panel;
    private UILabel lb_score;
    private UILabel lb_reward_GoldNum;
	private UILabel lb_History;
	private GameObject m_effect;
    private GameObject m_effect_target;

    public KupaoResultPassPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }

    private void Init()
    {
        lb_score = Utils.Find<UILabel>(m_panel, "Panel/LB_Score");
        lb_reward_GoldNum = Utils.Find<UILabel>(m_panel, "LB_GoldNum");
		lb_History =  Utils.Find<UILabel>(m_panel, "BG_History/LB_Content");
        m_effect_target = Utils.Find(m_panel, "LB_Score");
        // The effect anchor stays hidden until a new best is reached.
        m_effect_target.SetActive(false);
    }

    public void RefreshScore(string score)
    {
        lb_score.text = score;
    }

    /// <summary>
    /// Receives the final score. A score equal to or above the stored best becomes the new best: it
    /// is stored, timestamped, sent, and the effect plays, loaded once and reactivated afterwards.
    /// Otherwise the stored best is resent if rank data exists and BiggerThanLastHighScore holds
    /// for it; if not, the rank panel refreshes directly. The history label always shows the stored
    /// best.
    /// </summary>
    public void RefreshLastHighScore(int StartScore)
    {
		if (GameData.resultData.LastKuapoHighScore <= StartScore) {
			GameData.resultData.LastKuapoHighScore = StartScore;
			GameData.resultData.KuapoHighScoreTimestamp = (int)Singleton<Clock>.Instance.seconds;
			SendAgent.SendScoreReq (StartScore);
            if (m_effect == null)
            {
                Singleton<AssetMgr>.Instance.LoadEffect("ui_lszjjs_effect001", delegate (GameObject prefab)
                {
                    // The effect is created under the anchor on first use and kept in m_effect, so
                    // later calls only reactivate it.
                    m_effect = Utils.Instantiate(prefab, m_effect_target.transform);
                    m_effect_target.gameObject.SetActive(true);
                    m_effect.transform.localPosition = new Vector3(0f, -191f, 0);
                }, false);
            }
            else
            {
                m_effect.SetActive(true);
            }
		} else {
			if(GameData.GetRankDatas().Count > 0 && GameData.BiggerThanLastHighScore(GameData.resultData.LastKuapoHighScore, GameData.GetRankDatas()))
				SendAgent.SendScoreReq(GameData.resultData.LastKuapoHighScore);
            else
                SingletonWindow<KupaoResultWindow>.Instance.RefreshRankInfo();
		}
		lb_History.gameObject.SetActive (true);
		lb_History.text = string.Format (ConfigMultilingualDataMgr.Get(60).value, GameData.resultData.LastKuapoHighScore);
	}

    public void RefreshGoldNum(string goldNum)
    {
        lb_reward_GoldNum.text = goldNum;
        lb_reward_GoldNum.gameObject.SetActive(true);
    }
}

/// <summary>
/// Wraps the background and the restart/back buttons. Both are hidden at construction, and the
/// buttons appear only after the reward queue has been emptied.
/// </summary>
public class KupaoResultBgPanel
{
    private GameObject m_panel;
    private UILabel lb_reward_restart;
    private GameObject btn_Restart;
    private GameObject btn_Back;
    private GameObject bg;

    public KupaoResultBgPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }

    private void Init()
    {
        bg = Utils.Find(m_panel, "SCV_Items/BG");
        lb_reward_restart = Utils.Find<UILabel>(m_panel, "SCV_Items/BTN_Restart/Label");
		btn_Restart = Utils.Find(m_panel, "SCV_Items/BTN_Restart");
        btn_Back = Utils.Find(m_panel, "SCV_Items/BTN_Back");
        bg.SetActive(false);
        ShowBtn(false);
    }

    public void ShowBg()
    {
        bg.SetActive(true);
    }

    public void ShowBtn(bool isShow)
    {
        btn_Restart.SetActive(isShow);
        btn_Back.SetActive(isShow);
    }
}

/// <summary>
/// Builds rank rows under rankInfo from the rank data GameData holds.
/// </summary>
public class RankPanel
{
	private GameObject m_panel;
	private GameObject m_item_prefab;
	private GameObject m_item_target;

	private GameObject rank_bg;

	private List<ResultRankItem> rankItemList;
	
	public RankPanel(GameObject panel)
	{
		m_panel = panel;
		m_item_prefab = Utils.Find (m_panel, "RankBg/rankInfo/RankItem");
		m_item_target = Utils.Find (m_panel, "RankBg/rankInfo");
		
		rankItemList = new List<ResultRankItem> ();
	}
	
	/// <summary>
	/// Creates one row per entry of the list GetFiveRankDatas builds around lastRank. Rows are
	/// spaced 100 units apart from y = -108, so rows 0, 1 and 2 sit at -108, -208 and -308.
	/// </summary>
	public void RefreshData()
	{
		m_item_target.SetActive (true);
		if (GameData.GetRankDatas().Count > 0) {
			List<RankInfo> ranks = GameData.GetFiveRankDatas(GameData.globalData.lastRank, GameData.GetRankDatas());
			for (int i = 0; i < ranks.Count; i++) {
				GameObject obj = Utils.Instantiate (m_item_prefab, m_item_target.transform);
				obj.SetActive (true);
				obj.transform.localPosition = new Vector3 (0, -108 - 100 * i, 0);
				ResultRankItem item = new ResultRankItem (obj, ranks [i], i);
				rankItemList.Add (item);
			}
		}
	}

	public void ShowBg()
	{
		m_panel.SetActive (true);
	}

	public void SetLastRank(string rank)
    {
        Utils.Find<UILabel>("RankBg/rankInfo/lab_rank_num/Label").text = rank;
    }
}

/// <summary>
/// Fills one rank row from its RankInfo and its position index.
/// </summary>
public class ResultRankItem
{
	private GameObject container;
	private UISprite background;
	private UILabel white_point;
	
	private UISprite rank_icon;
	private UILabel rank_label;
	private UISprite player_icon;
	private UILabel player_name;
	private UILabel player_score;
	
	private GameObject m_go;
	private RankInfo m_rankData;
	private int m_index;
	
	public ResultRankItem(GameObject go, RankInfo rankData, int index)
	{
		m_go = go;
		m_index = index;
		m_rankData = rankData;
		
		container = Utils.Find (m_go, "Container");
		background = Utils.Find<UISprite> (m_go, "Container/Background");
		white_point = Utils.Find<UILabel> (m_go, "WhitePoint");
		rank_icon = Utils.Find<UISprite> (m_go, "Container/RankIcon");
		rank_label = Utils.Find<UILabel> (m_go, "Container/Rank");
		player_icon = Utils.Find<UISprite> (m_go, "Container/PlayerIcon");
		player_score = Utils.Find<UILabel> (m_go, "Container/Score");
		player_name = Utils.Find<UILabel> (m_go, "Container/Name");
		
		Init ();
	}
	
	/// <summary>
	/// When lastRank is 0, row index 2 shows only the white point and hides its content. Other rows
	/// highlight the player's own entry by device id. Ranks 1–3 use an icon whose sprite name ends
	/// in the rank; higher ranks show the number as text.
	/// </summary>
	private void Init()
	{
		if (m_index == 2 && GameData.globalData.lastRank == 0) {
			white_point.enabled = true;
			container.SetActive(false);
		} else {
			white_point.enabled = false;
			container.SetActive(true);
			
			if(m_rankData.device_id == SystemInfo.deviceUniqueIdentifier)
			{
				background.spriteName = "bg_pmdk003";
			}
			else
			{
				background.spriteName = "bg_pmdk001";
			}
			if(m_rankData.rank > 3)
			{
				rank_icon.enabled = false;
				rank_label.enabled = true;
				rank_label.text = m_rankData.rank.ToString();
			}
			else
			{
				rank_icon.enabled = true;
				rank_label.enabled = false;
				rank_icon.spriteName = "ico-paim00" + m_rankData.rank.ToString();
			}
			
			// The avatar sprite name is formed by appending image_id to a fixed prefix.
			player_icon.spriteName = "icon_tx_1000" + m_rankData.image_id;
			player_name.text = m_rankData.name;
			player_score.text = m_rankData.score.ToString();
		}
	}
}
