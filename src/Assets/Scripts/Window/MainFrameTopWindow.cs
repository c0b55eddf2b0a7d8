/*
 * Runs the main frame's top bar, which shows gold, diamonds, the player name, the scoring multiple
 * and tili with a regeneration countdown. OnStart finds the widgets, wires the three add buttons,
 * reads the regen interval and the cap from constants, initializes lastAddTiliTime and subscribes
 * to GameAction events; OnDestroy unsubscribes them. OnUpdate throttles to once per second of
 * unscaled time and calls HeartBeat, and AddTili credits whole elapsed intervals into GameData
 * while carrying the remainder forward. Each add button may offer a gift bag first and then opens
 * or switches the shop to the matching purchase type.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainFrameTopWindow : SingletonWindow<MainFrameTopWindow>
{
    GameObject BtnFuhuoAdd;
    GameObject BtnGoldAdd;
    UILabel LabGoldNum;
    UILabel LabFuhuoNum;
    UILabel LabName;
    UILabel LabLevel;
    UISprite SprTili;
    /// <summary>
    /// Unscaled time of the last heartbeat. It starts at 0, so the first heartbeat fires once
    /// unscaledTime reaches 1 second.
    /// </summary>
    float lastRefleshTime = 0;
    UILabel LabTili;
    GameObject BtnTiliAdd;

    /// <summary>
    /// Visible only when tili is finite and below the cap. AddTili uses its active state as the
    /// on/off switch for regeneration.
    /// </summary>
    UILabel LabTiliCountdown;

    public MainFrameTopWindow()
        : base(WindowDef.LayerType.Panel4)
    {
    }
    public override string Bundle
    {
        get { return "MainFrameTopWindow"; }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the same three handlers that OnStart adds.
        GameAction.itemChangeAction -= ItemChange;
        GameAction.tiliChangeAction -= TiliChange;        
        GameAction.scoringMultipleChangeAction -= RefleshScoringMultiple;
    }

    protected override void OnStart()
    {
        base.OnStart();

        BtnFuhuoAdd = Find("AnchorTL/fuhuo/BTN-Add");
        BtnGoldAdd = Find("AnchorTL/gold/BTN-Add");
        BtnTiliAdd = Find("AnchorTL/tili/BTN-Add");

        Register(BtnFuhuoAdd).onClick = OnClickFuhuoAdd;
        Register(BtnGoldAdd).onClick = OnClickGoldAdd;
        Register(BtnTiliAdd).onClick = OnClickTiliAdd;
        LabGoldNum = Find<UILabel>("AnchorTL/gold/num");
        LabFuhuoNum = Find<UILabel>("AnchorTL/fuhuo/num");
        LabName = Find<UILabel>("AnchorTL/Name");
        LabLevel = Find<UILabel>("AnchorTL/LevelBg/Level");
        LabTili = Find<UILabel>("AnchorTL/tili/num");
        LabTiliCountdown = Find<UILabel>("AnchorTL/tili/countdown");
        SprTili = Find<UISprite>("AnchorTL/tili/icon");

        add_tili_per_second = ConfigConstantDataMgr.GetInt("add_tili_per_second");
        tili_max = ConfigConstantDataMgr.GetInt("tili_max");

        // The timestamp is reset when it is unset (0) or later than now, so the elapsed time
        // AddTili computes starts at zero rather than from a missing or future value.
        if (GameData.globalData.lastAddTiliTime == 0 
            || GameData.globalData.lastAddTiliTime > GetNowSeconds()
            )
        {
            GameData.globalData.lastAddTiliTime = GetNowSeconds();
        }

    	GameAction.itemChangeAction += ItemChange;
        GameAction.tiliChangeAction += TiliChange;
        GameAction.scoringMultipleChangeAction += RefleshScoringMultiple;
    }

    void ItemChange(int itemId, int num)
    {
        // Events can arrive while Wnd is null; the widget fields are not touched then.
        if (Wnd == null)
            return;

        // The diamond count is shown on the fuhuo label. Item ids other than diamond and gold are
        // ignored.
        if (itemId == Constant.DIAMOND_ITEM_BASE_ID)
        {
            LabFuhuoNum.text = num.ToString();
        }
        else if (itemId == Constant.GOLD_ITEM_BASE_ID)
        {
            LabGoldNum.text = num.ToString();
        }
    }

    void TiliChange(int tili, int tili_infinite)
    {
        if (Wnd == null)
            return;

        // tili_infinite of 0 means a finite count with the item_3 icon. Any other value shows icon
        // item_5s and text 80 instead of a number.
        if (tili_infinite == 0)
        {
            SprTili.spriteName = "item_3"; 
            LabTili.text = string.Empty + tili;
        }
        else
        {
            SprTili.spriteName = "item_5s";            
            LabTili.text = ConfigMultilingualDataMgr.Get(80).value;
        }

        // This must run before AddTili below, because AddTili reads this visibility to decide
        // whether to regenerate and show the countdown.
        LabTiliCountdown.gameObject.SetActive(tili_infinite == 0 && tili < tili_max);

        // The number label moves right when the countdown is hidden, taking its place.
        LabTili.transform.localPosition = (tili_infinite != 0 
            || tili >= tili_max) ? new Vector3(36.7f, -1.0f, 0) : new Vector3(-41.6f, -1, 0);

        AddTili();
    }
        
    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            Reflesh();
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        // Throttles HeartBeat to at most once per second of unscaled time, so pausing the time
        // scale does not stop it.
        if (UnityEngine.Time.unscaledTime - lastRefleshTime < 1.0f)
        {
            return;
        }
        lastRefleshTime = UnityEngine.Time.unscaledTime;

        HeartBeat();
    }

    void HeartBeat()
    {
        TaskWindow.CheckData();
        AddTili();
    }

    //初始化所有显示数据
    public void Reflesh()
    {
        RefleshGoldNum();
        RefleshResurrectionNum();
        RefleshName();
        RefleshScoringMultiple();
        RefleshTili();

        AddTili();
    }

    public void RefleshGoldNum()
    {
        LabGoldNum.text = GameData.gold.ToString();
    }

    public void RefleshResurrectionNum()
    {
        LabFuhuoNum.text = GameData.diamond.ToString();
    }

    public void RefleshScoringMultiple()
    {
        if (Wnd == null)
            return;

        LabLevel.text = GameData.globalData.scoringMultiple.ToString();
    }

    public void RefleshName()
    {
        LabName.text = GameData.globalData.name;
    }

    public void RefleshTili()
    {
        TiliChange(GameData.globalData.tili, GameData.globalData.tili_infinite);
    }

    private void OnClickGoldAdd(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        Logger.Debug("ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas.Count = " + ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas.Count);

        // This handler and the two after it share one shape. Copy the scene's default gift list,
        // shuffle it with RandomSortList and pick an entry with GetData. If GiftBagWindow accepts
        // it, open the gift bag with a callback that reaches the shop; otherwise go to the shop at
        // once. In every path the shop opens on the Gold type when closed, switches to Gold when
        // already open, and does nothing if ShopWindow.Instance is null.
        if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas.Count > 0)
        {
            List<GiftBagWindow.GiftDefaultData> defaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
            for (int i = 0; i < ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas.Count; i++)
            {
                defaultGiftDatas.Add(ConfigGiftDefaultDataMgr.GoldSceneDefaultGiftDatas[i]);
            }

            GiftBagWindow.GiftDefaultData provideGift = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(defaultGiftDatas));
            
        	if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(provideGift))
        	{
	            SingletonWindow<GiftBagWindow>.Instance.Open(
	                () => {

	                    if (ShopWindow.Instance != null && !ShopWindow.Instance.IsOpened)
	                    {
	                        ShopWindow.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
	                    }
	                    else if (ShopWindow.Instance != null && ShopWindow.Instance.IsOpened)
	                    {
	                        ShopWindow.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Gold);
	                    }

	                });
        	}
        	else
        	{
	            if (ShopWindow.Instance != null && !ShopWindow.Instance.IsOpened)
	            {
	                ShopWindow.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
	            }
	            else if (ShopWindow.Instance != null && ShopWindow.Instance.IsOpened)
	            {
	                ShopWindow.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Gold);
	            }
	        }
        }
	    else
	    {
            if (ShopWindow.Instance != null && !ShopWindow.Instance.IsOpened)
            {
                ShopWindow.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
            }
            else if (ShopWindow.Instance != null && ShopWindow.Instance.IsOpened)
            {
                ShopWindow.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Gold);
            }
        }
    }

    /// <summary>
    /// Same flow as the gold button, but it uses the diamond gift list and the Diamond purchase
    /// type.
    /// </summary>
    private void OnClickFuhuoAdd(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        Logger.Debug("ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas.Count = " + ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas.Count);

        if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas.Count > 0)
        {
            List<GiftBagWindow.GiftDefaultData> defaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
            for (int i = 0; i < ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas.Count; i++)
            {
                defaultGiftDatas.Add(ConfigGiftDefaultDataMgr.DiamondSceneDefaultGiftDatas[i]);
            }

            GiftBagWindow.GiftDefaultData provideGift = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(defaultGiftDatas));
            
			if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(provideGift))
        	{
	            SingletonWindow<GiftBagWindow>.Instance.Open(
	                () => {

	                    if (ShopWindow.Instance != null && !ShopWindow.Instance.IsOpened)
	                    {
	                        ShopWindow.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
	                    }
	                    else if (ShopWindow.Instance != null && ShopWindow.Instance.IsOpened)
	                    {
	                        ShopWindow.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
	                    }

	                });
        	}
        	else
        	{
	            if (ShopWindow.Instance != null && !ShopWindow.Instance.IsOpened)
	            {
	                ShopWindow.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
	            }
	            else if (ShopWindow.Instance != null && ShopWindow.Instance.IsOpened)
	            {
	                ShopWindow.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
	            }
	        }
        }
   		else
	    {
            if (ShopWindow.Instance != null && !ShopWindow.Instance.IsOpened)
            {
                ShopWindow.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
            }
            else if (ShopWindow.Instance != null && ShopWindow.Instance.IsOpened)
            {
                ShopWindow.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
            }
        }
    }

    /// <summary>
    /// Same flow again, with the tili gift list and the Tili purchase type; this handler writes no
    /// debug log.
    /// </summary>
    private void OnClickTiliAdd(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas.Count > 0)
        {
            List<GiftBagWindow.GiftDefaultData> defaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
            for (int i = 0; i < ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas.Count; i++)
            {
                defaultGiftDatas.Add(ConfigGiftDefaultDataMgr.TiliSceneDefaultGiftDatas[i]);
            }

            GiftBagWindow.GiftDefaultData provideGift = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(defaultGiftDatas));
            
			if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(provideGift))
        	{
	            SingletonWindow<GiftBagWindow>.Instance.Open(
	                () => {

	                    if (ShopWindow.Instance != null && !ShopWindow.Instance.IsOpened)
	                    {
	                        ShopWindow.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Tili);
	                    }
	                    else if (ShopWindow.Instance != null && ShopWindow.Instance.IsOpened)
	                    {
	                        ShopWindow.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Tili);
	                    }

	                });
        	}
        	else
        	{
	            if (ShopWindow.Instance != null && !ShopWindow.Instance.IsOpened)
	            {
	                ShopWindow.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Tili);
	            }
	            else if (ShopWindow.Instance != null && ShopWindow.Instance.IsOpened)
	            {
	                ShopWindow.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Tili);
	            }
	        }
        }
	    else
	    {
            if (ShopWindow.Instance != null && !ShopWindow.Instance.IsOpened)
            {
                ShopWindow.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Tili);
            }
            else if (ShopWindow.Instance != null && ShopWindow.Instance.IsOpened)
            {
                ShopWindow.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Tili);
            }
        }
    }

    /// <summary>
    /// Seconds per regenerated point of tili, read from constants in OnStart. AddTili divides by
    /// it.
    /// </summary>
    int add_tili_per_second;
    /// <summary>
    /// Upper bound for regeneration, also used for the countdown's visibility and the label
    /// position.
    /// </summary>
    int tili_max;

    void AddTili()
    {
        //只有当非无限体力时才自动回复
        if (LabTiliCountdown.gameObject.activeSelf && GetNowSeconds() > (add_tili_per_second + GameData.globalData.lastAddTiliTime))
        {
            // Whole intervals elapsed. For example, interval 300 and 750 s elapsed give 2 points;
            // with tili 9 and cap 10 this is trimmed to 1. The strict > check above means exactly
            // one elapsed interval is only credited on a later heartbeat.
            int add_tili_value = (Mathf.Clamp(GetNowSeconds() - GameData.globalData.lastAddTiliTime, 0, int.MaxValue)) / add_tili_per_second;

            if (GameData.globalData.tili + add_tili_value > tili_max)
            {
                add_tili_value = tili_max - GameData.globalData.tili;
            }

            // The anchor moves back by the leftover, for example now − 750 % 300 = now − 150, so
            // the partial 150 s counts toward the next point. It advances this way even when the
            // gain was trimmed at the cap.
            GameData.globalData.lastAddTiliTime = GetNowSeconds() - (Mathf.Clamp(GetNowSeconds() - GameData.globalData.lastAddTiliTime, 0, int.MaxValue)) % add_tili_per_second;
            GameData.globalData.tili += add_tili_value;
        }

        //显示倒计时
        if (LabTiliCountdown.gameObject.activeSelf)
        {
            // Seconds left until the next point, clamped to 0..interval. For example, 300 − 150 =
            // 150 is shown as "02:30".
            int add_tili_cd = add_tili_per_second-(Mathf.Clamp(GetNowSeconds() - GameData.globalData.lastAddTiliTime, 0, add_tili_per_second));
            LabTiliCountdown.text = string.Format("{0}:{1}", (add_tili_cd / 60).ToString("00"), (add_tili_cd % 60).ToString("00"));
        }
    }

    /// <summary>
    /// Whole Unix seconds from Utils.UnixNowTicksInSecond; all tili timing in this class uses this
    /// clock.
    /// </summary>
    public static int GetNowSeconds()
    {
        return Utils.UnixNowTicksInSecond();
    }
}
