/*
 * Runs a gift-bag popup: it decides whether a configured gift may appear, builds what it shows,
 * and carries out the purchase. A caller first passes a GiftDefaultData to CheckOpen, which stores
 * it as _giftDefaultData and _currId, and then opens the window. On activation,
 * _OpenByPurchaseData resolves the UI config and the purchase config into a GiftContent, lays it
 * out through Refresh, and calls the counting Open override. The OK button sends cost_type 0 gifts
 * to a platform purchase and other gifts to a spend of item 1's balance. The success handlers
 * grant rewards, and Close runs the caller's close callback and destroys the spawned item views.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Class that stores a GiftBagWindow.
/// </summary>
public class GiftBagWindow : SingletonWindow<GiftBagWindow> {
	public enum GiftBagType
	{
		GiftBagType_DoubleGold = 1,
		GiftBagType_XinShou =2,
		GiftBagType_Daily = 3,
		GiftBagType_Super = 4,
		GiftBagType_Vip = 5,
		GiftBagType_ShuiWa = 6,
		GiftBagType_YinDao = 7,
		GiftBagType_SY_DaWa = 8,
		GiftBagType_SY_SiWa = 9,
		GiftBagType_SY_WuWa = 10,
		GiftBagType_SY_Super = 11,
		GiftBagType_SY_Vip = 12,
		GiftBagType_SY_DoubleSpeed = 13,
		GiftBagType_SY_Magnet = 14,
		GiftBagType_SY_DoubleScore = 15,
		GiftBagType_SY_DoubleGold = 16,
		GiftBagType_SY_JueSe = 17,
		GiftBagType_SY_SuperJueSe = 18,
		GiftBagType_SY_MaxLvFast = 23,
		GiftBagType_SY_MaxPlayer = 23,
		GiftBagType_SY_MaxStrengthenFast = 24,

	}
	/// <summary>
	/// Initialises this instance.
	/// </summary>
	public static void Init()
	{
		// The default gift data is classified first. Then, if a window exists, the PopupFreq 1
		// open counters are zeroed through OnDestroy, so those gifts can pop once more.
		ConfigGiftDefaultDataMgr.ClassifyDefaultGiftBagData ();
		if (Instance != null) {
			Instance.OnDestroy ();
		}
	}
	/// <summary>
	/// Free this instance.
	/// </summary>
	public static void Free()
	{
		// Zeroes the same per-session counters as Init, without reclassifying config data.
		if (Instance != null) {
			Instance.OnDestroy ();
		}
	}

	/// <summary>
	/// The same string is passed to GuideWindow.DoGuiGuide when a newbie guide is pending.
	/// </summary>
	public override string Bundle {
		get {
			return "GiftBagWindow";
		}
	}

	public GiftBagWindow() : base(WindowDef.LayerType.Panel5) {
	}

	public override void Open ()
	{
		base.Open ();
		// Popup history is kept per gift id and device. With PopupFreq 1 every open adds one to
		// the count, and CheckOpen blocks the gift once the count is at least 1. With PopupFreq 2
		// the count only grows on the same day; otherwise the record restarts. PopupFreq 3 records
		// nothing.
		if (_giftDefaultData.PopupFreq == 1) {
			// The key is "<gift id>_<device id>", so gift 7 on device X uses "7_X". CheckOpen
			// reads the same key.
			string giftbagId = string.Format("{0}_{1}", _currId,SystemInfo.deviceUniqueIdentifier);
			Logger.Debug("Open giftbadid == "+giftbagId);
			GiftBagData data = GameData.GetGiftBagDataById(giftbagId);
			if(data != null)
			{
				data.open_times = data.open_times+1;
				Logger.Debug("data.open_times == "+data.open_times);
				GameData.SetGiftBagData(giftbagId,data.open_times);
			}
			else
			{
				// The first open stores the current clock seconds as the timestamp and 1 as the
				// count.
				GameData.SetGiftBagData(giftbagId,(int)Singleton<Clock>.Instance.seconds,1);
			}
		}
		else if(_giftDefaultData.PopupFreq == 2)
		{
			string giftbagId = string.Format("{0}_{1}", _currId,SystemInfo.deviceUniqueIdentifier);
			GiftBagData data = GameData.GetGiftBagDataById(giftbagId);
			if(data != null)
			{
				// A record from an earlier day is rewritten with a fresh timestamp and a count of
				// 1, so the daily limit starts over.
				if(GameMgr.DiffDay(data.open_timestamp) == 0)
				{
					data.open_times = data.open_times+1;
					GameData.SetGiftBagData(giftbagId,data.open_times);
				}
				else
				{
					GameData.SetGiftBagData(giftbagId,(int)Singleton<Clock>.Instance.seconds,1);
				}
			}
			else
			{
				GameData.SetGiftBagData(giftbagId,(int)Singleton<Clock>.Instance.seconds,1);
			}
		}
		// This needs _currGift, so it only works after _OpenByPurchaseData has built the content.
		PluginRequest.Instance.OnEvent ("礼包_" + _currGift._uiData.gift_name + "弹出");
	}

	/// <summary>
	/// Set by CheckOpen from the gift's Id. It forms the first part of the popup-history key.
	/// </summary>
	private int _currId;
	/// <summary>
	/// Invoked at most once by Close, and then cleared. It is skipped when a purchase completed
	/// through BuyGiftBagSuc.
	/// </summary>
	private System.Action _onClose;
	/// <summary>
	/// Only runs after a successful purchase, when the RewardWindow that BuyGiftBagSuc opens is
	/// closed.
	/// </summary>
	private System.Action _onSuc;

	private List<GiftContent> _giftContentList = new List<GiftContent>();

	/// <summary>
	/// CheckOpen sets this and Close nulls it. OnActive closes the window at once when it is null,
	/// so every showing needs a fresh CheckOpen.
	/// </summary>
	private GiftDefaultData _giftDefaultData;
	/// <summary>
	/// Null until _OpenByPurchaseData builds it. It holds the formatted prices, the button text and
	/// the tip assets that Refresh and the buy handlers read.
	/// </summary>
	private GiftContent _currGift;
	/// <summary>
	/// Null for gifts without a purchase config. Refresh uses that to choose the single-player
	/// layout.
	/// </summary>
	private ConfigPurchaseData _purchaseData;
	private UILabel lb_price;
	private UILabel lb_init_price;
	private UILabel lb_price_new;
	private UILabel lab_title;
	private UILabel lb_ok;
	private UISprite sp_tip;
	private UISprite sp_free;
	private UITexture sp_tex;
	private UITexture sp_tex2;
	private UITexture sp_tex3;
	private GameObject btn_ok;
	private GameObject btn_close;
	private GameObject sp_box;
	private GameObject sp_bg;
	private GameObject m_effect;
	private GameObject itemTemplate;
	/// <summary>
	/// A positive value starts the OnUpdate countdown that reveals the close button.
	/// </summary>
	private float m_lastTime;
	/// <summary>
	/// Cleared on every activation. It is set only by BuyGiftBagSuc.
	/// </summary>
	private bool isPurchaseSuc;
	/// <summary>
	/// Every item view spawned by Refresh is collected here, so Close can destroy the views and the
	/// next Refresh starts from an empty panel.
	/// </summary>
	private List<RewardWindow.RewardItem> rewardItemList =  new List<RewardWindow.RewardItem>();


	/// <summary>
	/// Start positions, indexed by the number of rows minus one: one, two, or three or more gift
	/// items.
	/// </summary>
	Vector3[] initPos =new Vector3[]{new Vector3(-80,105,0),
								    new Vector3(-50,180,0),
									new Vector3(-50,240,0)
	};
	/// <summary>
	/// The offset per row (y) and per column (x), matched by index with initPos. A column step of 0
	/// means items past the third overlap the first column.
	/// </summary>
	Vector2[] interval = new Vector2[]{new Vector2(0,0),
										new Vector2(0,-135),
										new Vector2(0,-135),
	};

	/// <summary>
	/// Seconds of real time before the close button is shown.
	/// </summary>
	float TimeMax = 3.0f;
	protected override void OnStart()
	{
		base.OnStart ();
		Logger.Debug("OnStart");
		// The template stays hidden. Refresh only shows clones of it.
		itemTemplate = Find ("AnchorCenter/Panel/Item");
		itemTemplate.SetActive (false);
		lb_price = this.Find<UILabel> ("AnchorCenter/Panel/lb_price");
		lb_init_price = this.Find<UILabel> ("AnchorCenter/Panel/lb_init_price");
		lb_price_new = this.Find<UILabel> ("AnchorCenter/Panel/lb_price_new");
		lab_title = this.Find<UILabel> ("AnchorCenter/Panel/Sprite/lab_title");
		lb_ok = this.Find<UILabel> ("AnchorCenter/Panel/BtnOk/Label");
		sp_tip = this.Find<UISprite> ("AnchorCenter/Panel/Bg/sp_tip");	
		sp_free = this.Find<UISprite> ("AnchorCenter/Panel/Bg/sp_free");
		sp_tex = this.Find<UITexture> ("AnchorCenter/Panel/Bg/sp_tex");	
		sp_tex2 = this.Find<UITexture> ("AnchorCenter/Panel/Bg/sp_tex2");	
		sp_tex3 = this.Find<UITexture> ("AnchorCenter/Panel/Bg/sp_tex3");	
		sp_box = Find ("AnchorCenter/Panel/Bg/sp_box");	
		sp_bg = Find ("AnchorCenter/Panel/Bg/bg");	
		btn_ok = Find ("AnchorCenter/Panel/BtnOk");
		btn_close = Find ("AnchorCenter/Panel/btn_close");
		Register (btn_ok).onClick = OnBuy;
		// The close button is registered by its path, and the OK button by the object that was
		// found.
		Register ("AnchorCenter/Panel/btn_close").onClick = OnClose;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate ();
		// Uses realtimeSinceStartup, so time scaling does not affect it. Resetting m_lastTime to 0
		// makes the reveal happen only once.
		if (m_lastTime > 0) {
			float nowTime = Time.realtimeSinceStartup - m_lastTime;
			if (nowTime >= TimeMax) {
				m_lastTime = 0;
				ShowCloseBtn ();
			}
		}
	}

	private void OnBuy(GameObject go)
	{
		SoundManager.PlayBtnClickSnd ();
		Logger.Debug("onBuy");
		// cost_type 0 goes through a platform purchase. Any other value spends the balance of item
		// 1, using the UI config price.
		if(_currGift._uiData.cost_type == 0)
		{
			BuyGiftBag();
		}
		else
		{
			BuyGiftByDiamond();

		}
	}
	public void BuyGiftBag()
	{
		// This purchase id is completed locally: the rewards are granted and the window is closed
		// without calling the purchase plugin.
		if(_purchaseData.id == 40060701)
		{
			ConfigPurchaseDataMgr.CurPurchaseData = _purchaseData;
			BuyGiftBagSuc();
			Close();
		}
		else
		{
			// CurPurchaseData and purchaseAction are set before Purchase. Every purchase path in
			// this class sets this pair first.
			ConfigPurchaseDataMgr.CurPurchaseData = _purchaseData;
			PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyGiftBag;
			PluginRequest.Instance.Purchase(_purchaseData,string.Empty);
		}
	}
	public void BuyGiftByDiamond()
	{
		Logger.Debug("_giftDefaultData.id == "+_giftDefaultData.Id +" price = "+_currGift._uiData.price);
		int num = GameData.GetItemNum(1);
		// The price string is divided by 100 before the compare. A price of "1200" needs 12, so a
		// balance of 15 pays directly and a balance of 8 does not.
		if(num>=int.Parse(_currGift._uiData.price)/100)
		{
			BuyPlayerBagSuc();
			Close();
		}
		else
		{
			ConfigTipsData m_ConfigData ;
			m_ConfigData = null;
			m_ConfigData = ConfigTipsDataMgr.Get(10024);
			// Looks up a bind purchase for the shortfall. With price "1200" and a balance of 8,
			// that is GetPurchaseId(1, 4).
			int m_purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1,int.Parse(_currGift._uiData.price)/100-num);
			ConfigPurchaseData configPurchaseData = ConfigPurchaseDataMgr.Get(m_purchaseId);
			// A bind purchase is only offered inside the configured time window, and only when
			// both the id and its config resolve. Otherwise the plain tip box is shown.
			if(ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && m_purchaseId != 0 &&configPurchaseData!= null)
			{

				ConfigMultilingualData m=ConfigMultilingualDataMgr.Get(19);
				// With sdk_logic 0, a dialog with the pack name, item count and price/100 is
				// shown, and the purchase starts when OK is pressed. Literal "\n" sequences in the
				// tip text become line breaks.
				if(ConfigGiftDefaultDataMgr.sdk_logic == 0){
					MessageBox.Open(m_ConfigData.caption,string.Format(m_ConfigData.content,configPurchaseData.name,configPurchaseData.name,configPurchaseData.GetFirstItemNum()).Replace("\\n","\n"),
						string.Format("￥ {0}{1}",configPurchaseData.price/100,m.value),null,MessageBox.Mode.Ok,
						(Array arr)=>{
							ConfigPurchaseDataMgr.CurPurchaseData = configPurchaseData;
							PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayerBag;

							PluginRequest.Instance.Purchase(configPurchaseData,string.Empty);
						});
				}else if(ConfigGiftDefaultDataMgr.sdk_logic == 1){
					// With sdk_logic 1, the same dialog is shown without the line-break
					// replacement, and a purchase of CurPurchaseData also starts on its own after
					// 1.6 seconds through DelayClickBuyPlayerBag.
					MessageBox.Open(m_ConfigData.caption,string.Format(m_ConfigData.content,configPurchaseData.name,configPurchaseData.name,configPurchaseData.GetFirstItemNum()),
						string.Format("￥ {0}{1}",configPurchaseData.price/100,m.value),null,MessageBox.Mode.Ok,
						(Array arr)=>{
							ConfigPurchaseDataMgr.CurPurchaseData = configPurchaseData;
							PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayerBag;

							PluginRequest.Instance.Purchase(configPurchaseData,string.Empty);
						});
					ConfigPurchaseDataMgr.CurPurchaseData = configPurchaseData;
					DelayClickBuyPlayerBag();
				}else if(ConfigGiftDefaultDataMgr.sdk_logic == 2)
				{
					// With sdk_logic 2, there is no dialog: the purchase is requested at once.
					ConfigPurchaseDataMgr.CurPurchaseData = configPurchaseData;
					PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayerBag;
					PluginRequest.Instance.Purchase(configPurchaseData,string.Empty);
				}
			}
			else
			{
				// This OkCancel box switches an open ShopWindow to its Diamond tab, or opens the
				// shop on that tab if an instance exists.
				MessageBox.Open(m_ConfigData.caption,m_ConfigData.content,
					MessageBox.Mode.OkCancel,
					(Array arr) => {
						if(SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
						{
							SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
						}
						else if (SingletonWindow<ShopWindow>.Instance != null)
						{
							SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
						}
					});
			}


		}
	}

	public void BuyGiftBagSuc()
	{
		// Setting this stops Close from running _onClose, because success is handled through
		// _onSuc instead.
		isPurchaseSuc = true;
		PluginRequest.Instance.OnEvent ("礼包_" + _currGift._uiData.gift_name + "购买成功");
		// The buy count is keyed by the bare BundleId. CheckOpenContent reads that key to enforce
		// quota type 1.
		GameData.SetGiftBagDataBuyNum(string.Format("{0}",_giftDefaultData.BundleId), 1);
		ConfigPurchaseData cpd = ConfigPurchaseDataMgr.CurPurchaseData;
		// With price_type 2, every gift item is granted, and price/100 is taken from item 1's
		// balance and also passed to AddSpeedDiamond.
		if(cpd.price_type == 2)
		{
			List<ConfigPurchaseData.GiftData> gifts = cpd.GetGiftItems();
			if(gifts!=null)
			{
				for(int i = 0;i<gifts.Count;i++)
				{
					ConfigPurchaseData.GiftData data = gifts[i];
					GameData.AddItem(data.base_id,gifts[i].num);
				}
			}
			GameData.SetItemNum(1,GameData.GetItemNum(1)-cpd.price/100);
			GameData.AddSpeedDiamond(cpd.price/100);
		}
		if(cpd.GetGiftItems()!= null)
		{
			// Only the first gift entry is checked. Base id 12 sets doublegold_infinite to 2,
			// which is the value CheckOpenContent tests before showing gifts of item 12.
			ConfigPurchaseData.GiftData data = cpd.GetGiftItems()[0];
			if(data.base_id==12){
				GameData.globalData.doublegold_infinite = 2;
			}
		}

		if(cpd.id == 40060303 || cpd.id == 40060801)//无限体力（钻石版）
		{
			// tili_infinite > 0 is what CheckOpenContent and _OpenByPurchaseData test to suppress
			// gifts of item 11. An open shop is refreshed so it shows the new state.
			GameData.globalData.tili_infinite = 1;
			if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
			{
				SingletonWindow<ShopWindow>.Instance.RefreshAll();
			}
		}
		else if(cpd.id == 40060305)
		{
			PluginRequest.Instance.OnEvent("角色购买","购买水娃成功");
		}
		if(cpd.id == 40060701)
		{
			//goldGift 
			List<ConfigPurchaseData.GiftData> list = cpd.GetGiftItems();
			if(list!=null)
			{
				// The loop starts at index 1 because the first entry is treated as a player id and
				// unlocked at level 1, not added as an item.
				for(int i =1;i<list.Count;i++)
				{
					ConfigPurchaseData.GiftData item = list[i];
					GameData.AddItem(list[i].base_id,list[i].num);
				}
				GameData.SetPlayerLevel(cpd.GetFirstItemId(),1);
			}
		}
		else if(cpd.id != 40060306 && cpd.id != 40060307)
		{
			// Quota purchases keep a daily count, updated like the popup history: the same day
			// adds one, otherwise the count restarts at 1. CheckOpenContent compares it with
			// quota_num for quota type 2.
			if(cpd.quota!=0)
			{
				PurchaseData data = GameData.GetPurchaseDataById(cpd.id);
				if(data != null)
				{
					if(GameMgr.DiffDay(data.buy_timestamp) == 0)
					{
						data.buy_num = data.buy_num+1;
						GameData.SetPurchaseData(data.purchase_id,data.buy_num);
					}
					else
					{
						GameData.SetPurchaseData(data.purchase_id,(int)Singleton<Clock>.Instance.seconds,1);
					}
				}
				else
				{
					GameData.SetPurchaseData(cpd.id,(int)Singleton<Clock>.Instance.seconds,1);
				}
			}
			if(cpd.id == 40060901)
			{
				// The old level is read before the player is raised to the max level, so the
				// level-up window can show the jump. SwitchWindow is preferred when it exists.
				int oldLevel = GameData.GetPlayerLevel(GameData.globalData.curPlayerId);
				int newLevel = ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId);
				GameData.SetPlayerLevel(GameData.globalData.curPlayerId,newLevel);

				if (SingletonWindow<SwitchWindow>.Instance != null)
				{
					SingletonWindow<SwitchWindow>.Instance.ShowLevelupEffect();
				}
				else if (SingletonWindow<LevelupWindow>.Instance != null)
				{
					SingletonWindow<LevelupWindow>.Instance.ShowLevelUp(GameData.globalData.curPlayerId,oldLevel,newLevel);
				}

			}
			else
			{

				// Mode 3 with no data. _onSuc runs when this reward window closes.
				SingletonWindow<RewardWindow>.Instance.Open(3,null,"");
				SingletonWindow<RewardWindow>.Instance.AddCloseHandle (()=>{
					if (_onSuc != null) {
						_onSuc ();
					}
				});
				if(cpd.id == 40060902)
				{
					// Every strengthen prop in StrengthenPropIdList is set to its own max level.
					// Open strengthen and main windows are then refreshed.
					int count = ConfigStrengthenDataMgr.GetStrengthenDataCount()	;
					for(int i = 0;i<count;i++)
					{
						GameData.SetPropStrengthenData(ConfigStrengthenDataMgr.StrengthenPropIdList[i],ConfigStrengthenDataMgr.GetMaxStrengthenLv(ConfigStrengthenDataMgr.StrengthenPropIdList[i]));
					}
					if(SingletonWindow<StrengthenWindow>.Instance != null && SingletonWindow<StrengthenWindow>.Instance.IsOpened)
					{
						SingletonWindow<StrengthenWindow>.Instance.RefreshAll();
					}
					if(SingletonWindow<MainWindow>.Instance != null && SingletonWindow<MainWindow>.Instance.IsOpened)
					{
						SingletonWindow<MainWindow>.Instance.ShowStrengthenTips(false);
					}

				}

			}
		}
		else if(cpd.id == 40060306 || cpd.id == 40060307)
		{
			List<ConfigPurchaseData.GiftData> list = cpd.GetGiftItems();
			if(list!=null)
			{
				for(int i =0;i<list.Count;i++)
				{
					ConfigPurchaseData.GiftData item = list[i];
					// Player ids are unlocked at level 1 only when they are not already owned.
					// Other entries are added as items and reported with the item config name.
					if(ConfigPlayerDataMgr.IsPlayer(list[i].base_id))
					{
						if(GameData.GetPlayerLevel(list[i].base_id) <= 0)
						{
							GameData.SetPlayerLevel(list[i].base_id,1);
						}
					}
					else
					{
						GameData.AddItem(list[i].base_id,list[i].num);
						ConfigItemData cid = ConfigItemDataMgr.Get(list[i].base_id);
						PluginRequest.Instance.GetItem(list[i].base_id.ToString(),cid.name,list[i].num,"充值获得");
					}
				}
			}
			// Buy_Player_Flag is set as soon as any type 1 login reward names a player the user
			// now owns.
			List<ConfigLoginRewardData> m_reward = ConfigLoginRewardDataMgr.GetPlayerOrPetReward();
			for(int i=0;i<m_reward.Count;i++)
			{
				if(m_reward[i].type== 1 && GameData.GetPlayerLevel(m_reward[i].item_id) >= 1)
				{
					GameData.signData.Buy_Player_Flag = 1;
					break;
				}
			}

		}
		// Listeners are notified after all granting is finished, whatever the purchase id.
		if (GameAction.giftBagChangeAction != null) {
			GameAction.giftBagChangeAction ();
		}
	}

	public void BuyPlayerBagSuc(){
		
		// The price string over 100 is taken from item 1's balance. For example, "600" takes 6.
		// This path does not set isPurchaseSuc, so Close still runs _onClose.
		GameData.SetItemNum(1,GameData.GetItemNum(1)-int.Parse(_currGift._uiData.price)/100);
		GameData.AddSpeedDiamond(int.Parse(_currGift._uiData.price)/100);
		PluginRequest.Instance.ConsumeItem("1","钻石",int.Parse(_currGift._uiData.price)/100,"友情角色购买");

		// The first entry of the UI item list is the player being bought. A player the user
		// already has keeps its level.
		int playerId = _currGift._uiData.item[0];

		if(GameData.GetPlayerLevel(playerId) <= 0)
		{
			GameData.SetPlayerLevel(playerId,1);
		}
		ConfigPlayerData cpd = ConfigPlayerDataMgr.Get(playerId);
		if(cpd != null)
		{
			PluginRequest.Instance.OnEvent("角色购买","购买" +cpd.name+"成功");
		}
		// A one-entry reward list, with count 1 for that player, is shown in RewardWindow mode 1.
		pbRewardItemList data = new pbRewardItemList ();
		pbRewardItem item = new pbRewardItem ();
		item.base_id = _currGift._uiData.item[0];
		item.num = 1;
		data.reward_list.Add (item);
		SingletonWindow<RewardWindow>.Instance.Open(1,data,"");

	}
	public void ReveiceForBuyPlayerBag(ConfigPurchaseData m_cpd)
	{
		
		// The bind pack's items are granted before BuyPlayerBagSuc, so its deduction from item 1
		// sees the topped-up balance. Items without config are still added, but not reported.
		List<ConfigPurchaseData.GiftData> items = m_cpd.GetGiftItems();
		if(items!=null)
		{
			for(int i = 0;i<items.Count;i++)
			{
				ConfigPurchaseData.GiftData data = items[i];
				GameData.AddItem(data.base_id,items[i].num);
				ConfigItemData cid = ConfigItemDataMgr.Get(data.base_id);
				if(cid != null){

					PluginRequest.Instance.GetItem(items[i].base_id.ToString(),cid.name,items[i].num,"充值获得");
				}
			}
		}				


		BuyPlayerBagSuc();
	}

	private void OnClose(GameObject go)
	{
		SoundManager.PlayBtnClickSnd ();
		Logger.Debug("OnClose()");
		// Only the close button sends this event. Closing after a purchase or from a check does
		// not.
		PluginRequest.Instance.OnEvent ("礼包_" + _currGift._uiData.gift_name + "关闭");
		Close();
	}

	public override void Close()
	{
		base.Close ();
		Logger.Debug ("Close()");
		// _onClose is nulled after it runs, so a second Close cannot run it again.
		if (_onClose != null && !isPurchaseSuc) {
			Logger.Debug ("_onClose()");
			_onClose ();
			_onClose = null;
		}
		// Destroys every item view that Refresh spawned and unloads assets no longer in use.
		if (rewardItemList.Count > 0)
		{
			for (int i = 0; i < rewardItemList.Count; i++)
			{
				rewardItemList[i].Destroy();
			}
			rewardItemList.Clear();
			Resources.UnloadUnusedAssets();
		}
		// Forces the next activation to close itself unless CheckOpen supplies new data first.
		_giftDefaultData = null;
	}

	public void OnDestroy()
	{
		Logger.Debug ("OnDestroy");
		// Loops indices 0 to giftDefaultLocalId - 1 and writes an open count of 0 for each entry
		// with PopupFreq 1. The key uses the loop index in the first part.
		for(int i=0,num = ConfigGiftDefaultDataMgr.giftDefaultLocalId;i<num;i++){
			GiftDefaultData giftData	 = ConfigGiftDefaultDataMgr.GetDefaultData(i);
			if(giftData != null && giftData.PopupFreq == 1){
				Logger.Debug("giftbadid == "+string.Format("{0}_{1}",i,SystemInfo.deviceUniqueIdentifier));
				GameData.SetGiftBagData(string.Format("{0}_{1}",i,SystemInfo.deviceUniqueIdentifier),0);
			}
		}
	}

	public void Open(System.Action onClose,System.Action onSuc)
	{
		// _onSuc is stored before delegating, because the one-argument overload only sets
		// _onClose.
		_onSuc = onSuc;
		_onClose = onClose;
		Open (_onClose);
	}
	public void Open(System.Action onClose)
	{
		_onClose = onClose;
		// This calls the base Open, not the counting override. Popup history is written later,
		// when _OpenByPurchaseData calls Open().
		base.Open ();
	}
	protected override void OnActive (bool active)
	{
		base.OnActive (active);

		if (active)
		{
			// Cleared each time the window is shown, so one past success does not suppress the
			// next close callback.
			isPurchaseSuc = false;
			// Without data from CheckOpen there is nothing to show, so the window closes at once.
			// The button effect coroutine is started on every activation.
			if (_giftDefaultData != null)
			{
				Logger.Debug("_giftDefaultData.BundleId == "+_giftDefaultData.BundleId);
				ConfigGiftBagUIData uiData = ConfigGiftBagUIDataMgr.Get(_giftDefaultData.BundleId);
				_OpenByPurchaseData();
					StartCoroutine(PlayButtonEffect());
				// A pending newbie guide runs for this window's bundle unless a guide is already
				// active.
				if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive){
					GuideWindow.DoGuiGuide(Bundle);
				}
			}
			else
			{
				Close();
			}
		}
	}

	private void _OpenByPurchaseData()
	{
		// A cost_type 0 gift with no purchase config closes at once. Otherwise the gift item is
		// chosen, a GiftContent is built (type 1 for player content, 0 for the rest), and then
		// Refresh and the counting Open run, unless the player is already owned.
		ConfigGiftBagUIData uiData = ConfigGiftBagUIDataMgr.Get(_giftDefaultData.BundleId);
		_purchaseData = ConfigPurchaseDataMgr.Get(uiData.purchase_id);

		if (_purchaseData == null && uiData.cost_type == 0) {
			Logger.Warning("purchaseData == null, ConfigGiftBagData id is {0}", _giftDefaultData.Id);
			Close ();
			return;
		}
		bool isOwn = true;
		int itemId = 0;
		_currGift = null;
		if (_purchaseData != null && uiData.cost_type == 0)
		{
			// Non-player content must be a "normal_gift" purchase. An item 11 gift closes when
			// tili_infinite is already set.
			if (uiData.content_type != 1)
			{
				string itemIdStr = _purchaseData.GetItemIdToString();
				if (itemIdStr == "normal_gift")
				{
					itemId = _purchaseData.GetFirstItemId();
					if (itemId == 11 && GameData.globalData.tili_infinite > 0)
					{
						Logger.Warning("已经拥有无限体力");
						Close();

						return;
					}
				}
				else
				{
					Logger.Warning("{0} 不是normal_gift ", _giftDefaultData.BundleId);
					Close ();

					return;
				}
			}
			else if(uiData.content_type == 1)
			{
				// The loop overwrites itemId, so it ends on the last unowned player. With items
				// [101,102,103] and only 102 owned, it picks 103. If all are owned, itemId stays
				// 0.
				for (int j = 0; j < uiData.item.Length;j++)
				{
					if(GameData.GetPlayerLevel(uiData.item[j]) <= 0)
					itemId = uiData.item[j];
				}
			}
		}
		else if (uiData.cost_type == 1 && uiData.content_type == 1)
		{
			// Diamond-priced player gifts always take the first listed player. The ownership check
			// below can still close the window.
			itemId = uiData.item [0];
		}
		else
		{
				if (uiData.content_type == 1)
				{ 
					for (int j = 0; j < uiData.item.Length; j++)
					{
						if (GameData.GetPlayerLevel (uiData.item [j]) <= 0)
							itemId = uiData.item [j];
					}
				} 
		}

		// For player content, the gift only shows when the chosen player has level 0 or less.
		// Other content always shows.
		if (uiData.content_type == 1)
		{ 
			if (GameData.GetPlayerLevel (itemId) <= 0)
			{
				isOwn = false;
				_currGift = new GiftContent(itemId, uiData.purchase_id, 1,0, uiData,_giftDefaultData.ButtonStyle,_giftDefaultData.PriceStyle);
			}

		}
		else
		{
			isOwn = false;
			_currGift = new GiftContent(itemId, uiData.purchase_id, 0,0, uiData,_giftDefaultData.ButtonStyle,_giftDefaultData.PriceStyle);
		}
		if (isOwn == false)
		{
			Refresh();
			Open ();
		}
		else
		{
			Logger.Warning("已拥有:{0}", _giftDefaultData.Id);

			Close ();
		}
	}

	/// <summary>
	/// Refresh this instance.
	/// </summary>
	public void Refresh()
	{
		// With a purchase config, one item view is spawned per gift entry and both price labels
		// are shown. Without one, a single player view is shown with lb_price_new.
		if (_purchaseData != null) 
		{
			int tmpCount = _purchaseData.GetGiftItems ().Count;
			// index is min(count, 3) - 1. Two items give index 1, and five items give index 2.
			int index = tmpCount >= 3 ? 2 : tmpCount-1;

			// These two purchase ids spawn no item views, but their title and price labels are
			// still set.
			if (_purchaseData.id != 40060307 && _purchaseData.id != 40060305)
			{
				for (int i = 0; i < tmpCount; i++)
				{
					GameObject itemObj = Utils.Instantiate(itemTemplate, itemTemplate.transform.parent);
					itemObj.name = string.Format("Item{0}", i);
					// x moves by interval.x every three items, and y moves by interval.y within
					// each group of three. With three items, index 2 gives y values 240, 105 and
					// -30 at x = -50.
					itemObj.transform.localPosition = new Vector3(initPos[index].x + interval[index].x * (i/3), initPos[index].y + interval[index].y * (i % 3), initPos[index].z);
					itemObj.SetActive(true);
					pbRewardItem rewardData = new pbRewardItem();
					rewardData.base_id = _purchaseData.GetGiftItems()[i].base_id;
					rewardData.num = _purchaseData.GetGiftItems()[i].num;
					RewardWindow.RewardItem rewardItem = new RewardWindow.RewardItem(itemObj,rewardData);
					rewardItemList.Add(rewardItem);
				}
			}
			lab_title.text = _purchaseData.name;
			// An empty price string hides the label. price_flag 0 shows it fully opaque, 1 dims it
			// to 50/255 alpha, and 2 hides it even when it has text.
			if(_currGift.lb_price == string.Empty){
				lb_price.gameObject.SetActive(false);
			}else{
				
				lb_price.gameObject.SetActive(true);
				lb_price.text = _currGift.lb_price;
				if(_currGift.price_flag == 0){
					lb_price.alpha = 1;
				}
				if(_currGift.price_flag == 1){
					lb_price.alpha = 50.0f/255.0f;
				}else if(_currGift.price_flag == 2){
					lb_price.gameObject.SetActive(false);
				
				}
			}
			if(_currGift.lb_init_price == string.Empty){
				lb_init_price.gameObject.SetActive(false);
			}else{
				lb_init_price.text = _currGift.lb_init_price;
				lb_init_price.gameObject.SetActive(true);
				Logger.Debug("_currGift.price_flag = "+_currGift.price_flag);
				if(_currGift.price_flag == 0){
					lb_init_price.alpha = 1;
				}
				if(_currGift.price_flag == 1){
					lb_init_price.alpha = 50.0f/255.0f;
				}else if(_currGift.price_flag == 2){
					lb_init_price.gameObject.SetActive(false);

				}
			}
			lb_price_new.gameObject.SetActive(false);
		}else{
			// A single view for the first UI item, with count 1. The title comes from that
			// player's config.
			for(int i = 0;i<1;i++)
			{
				GameObject itemObj = Utils.Instantiate(itemTemplate, itemTemplate.transform.parent);
				itemObj.name = string.Format("Item{0}", i);
				itemObj.transform.localPosition = new Vector3(initPos[0].x + interval[0].x * (i/3), initPos[0].y + interval[0].y * (i % 3), initPos[0].z);
				itemObj.SetActive(true);
				pbRewardItem rewardData = new pbRewardItem();
				rewardData.base_id = _currGift._uiData.item[0];
				rewardData.num = 1;
				RewardWindow.RewardItem rewardItem = new RewardWindow.RewardItem(itemObj,rewardData);
				rewardItemList.Add(rewardItem);
			}
			ConfigPlayerData cpd = ConfigPlayerDataMgr.Get(_currGift._uiData.item[0]);

			lab_title.text = cpd.name;
			// lb_price_new holds price/100 from the UI config, or is empty when the price is 0.
			// price_flag 2 also hides it.
			if(_currGift.lb_price_new == string.Empty){
				lb_price_new.gameObject.SetActive(false);
			}else{
				lb_price_new.gameObject.SetActive(true);
				lb_price_new.text = _currGift.lb_price_new;
			}
			lb_price.gameObject.SetActive(false);
			lb_init_price.gameObject.SetActive(false);
			if(_currGift.price_flag == 2){
				lb_price_new.gameObject.SetActive(false);
			}
		}
		// The button text comes from ButtonStyle: text 23 for style 1, text 17 for any other
		// style.
		lb_ok.text = _currGift.sp_btn;
		sp_free.gameObject.SetActive (_currGift.free_flag == 1);
		// Each tip or character asset is only shown when its string is non-empty, placed at the
		// x,y pair the UI config gives for it.
		if(_currGift.tip_1 != string.Empty)
		{
			sp_tip.spriteName = _currGift.tip_1;
			sp_tip.MakePixelPerfect();
			sp_tip.gameObject.SetActive(true);
			sp_tip.transform.localPosition  = new Vector3(_currGift._uiData.GetTipPosition1()[0],_currGift._uiData.GetTipPosition1()[1],0);
		}else{
			sp_tip.gameObject.SetActive(false);
		}
		sp_box.gameObject.SetActive(_currGift._uiData.box_flag == 1);
		sp_bg.gameObject.SetActive(_currGift._uiData.bg_flag == 1);
		if(_currGift.character_str!= string.Empty)
		{
			Utils.SetUITexture(sp_tex,_currGift.character_str);
			sp_tex.gameObject.SetActive(true);
			sp_tex.transform.localPosition  = new Vector3(_currGift._uiData.GetCharacterPosition()[0],_currGift._uiData.GetCharacterPosition()[1],0);
		}else
		{
			sp_tex.gameObject.SetActive(false);
		}
		if(_currGift.tip_3!= string.Empty)
		{
			Utils.SetUITexture(sp_tex3,_currGift.tip_3);
			sp_tex3.gameObject.SetActive(true);
			sp_tex3.transform.localPosition  = new Vector3(_currGift._uiData.GetTipPosition3()[0],_currGift._uiData.GetTipPosition3()[1],0);
		}else{
			sp_tex3.gameObject.SetActive(false);
		}
		if(_currGift.tip_2!= string.Empty)
		{
			Utils.SetUITexture(sp_tex2,_currGift.tip_2);
			sp_tex2.gameObject.SetActive(true);
			sp_tex2.transform.localPosition  = new Vector3(_currGift._uiData.GetTipPosition2()[0],_currGift._uiData.GetTipPosition2()[1],0);
		}else{
			sp_tex2.gameObject.SetActive(false);
		}
		// Any btn_flag other than 1 dims the close button to 85/255 and disables its UIButton. It
		// stays visible, but clicks do nothing.
		if(_currGift.btn_flag != 1)
		{
			btn_close.GetComponent<UISprite> ().alpha = 85f / 255f;
			btn_close.GetComponent<UIButton>().enabled = false;
		}
		else
		{
			btn_close.GetComponent<UIButton>().enabled = true;
			btn_close.GetComponent<UISprite>().alpha = 255f/255f;
		}
	}

	IEnumerator PlayButtonEffect()
	{
		// The loop never ends by itself, so the OK button animation plays every 5 seconds for as
		// long as the coroutine runs.
		while (true)
		{
			yield return new WaitForSeconds(5.0f);
			PlayBtnEffect();
		}
	}
	IEnumerator BuyGiftBagDelay()
	{
		// Waits 0.6 seconds, then runs the normal platform purchase flow.
		yield return new WaitForSeconds(0.6f);
		BuyGiftBag ();
	}
	public void PlayBtnEffect()
	{
		// Plays the default animation on the OK button's object.
		btn_ok.animation.Play();
	}


	public bool CheckOpen(GiftDefaultData data)
	{
		// Null data or Valid 0 blocks the gift before any state is touched.
		if (data == null || data.Valid == 0)
		{
			return false;
		}

		// The data is stored before any check, so a rejected gift still replaces _giftDefaultData
		// and _currId.
		_giftDefaultData = data;
		_currId = data.Id;
		bool open = false;

		string giftBagId = string.Format("{0}_{1}", _currId,SystemInfo.deviceUniqueIdentifier);
		GiftBagData giftdata = GameData.GetGiftBagDataById(giftBagId);
		Logger.Debug("CheckOpen giftBagId == "+giftBagId);
		// PopupFreq 1 allows one popup until the counters are reset through Init, Free or
		// OnDestroy.
		if (data.PopupFreq == 1) 
		{
			if(giftdata != null && giftdata.open_times>=1)
			{
				Logger.Debug("giftData.open_times = "+giftdata.open_times+" "+data.BundleId+" 每次登录弹一次 已弹过!");
				return false;
			}
			else
			{
				if(CheckOpenContent(data))
				{
					open = true;
					return true;
				}
				else
					return false;
			}
		}
		else if(data.PopupFreq == 2)
		{
			// PopupFreq 2 allows one popup per day, judged by the stored timestamp. A record from
			// another day passes.
			if (giftdata != null && GameMgr.DiffDay(giftdata.open_timestamp) == 0) 
			{
				Logger.Debug("每天登录弹一次 已弹过!");
				return false;
			}
			else
			{
				if(CheckOpenContent(data))
				{
					open = true;
					return true;
				}
				else
					return false;
			}
		}
		else if(data.PopupFreq == 3)
		{
			// PopupFreq 3 has no frequency limit. Only the content checks apply.
			if(CheckOpenContent(data))
			{
				open = true;
				return true;
			}
			else
				return false;
		}
		// Any other PopupFreq value never opens.
		return false;
	}

	public bool CheckOpenContent(GiftDefaultData data)
	{
		bool open  = true;
		// Returns true only when every content rule passes: a purchase config for cost_type 0,
		// quotas not used up, enough dungeon progress, no already-owned unlimited item, at least
		// one unowned player for player content, the location restriction, and for 40060901 the
		// current player not yet at max level.
		ConfigGiftBagUIData uiData = ConfigGiftBagUIDataMgr.Get(data.BundleId);
		ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(uiData.purchase_id);

		List<ConfigPurchaseData> cpdList = new List<ConfigPurchaseData> ();
		Logger.Debug ("uiData.cost_type == " +uiData.cost_type);
		// A cost_type 0 gift cannot be bought without a purchase config, so it is rejected.
		if(purchaseData == null && uiData.cost_type == 0)
		{
			Logger.Debug ("没有该计费点!");
			return false;
		}

		string giftBundleId = string.Format("{0}",data.BundleId);


		// This record is keyed by the bare BundleId, the key BuyGiftBagSuc writes to. Quota 1
		// allows one purchase ever.
		GiftBagData giftdata = GameData.GetGiftBagDataById(giftBundleId);
		if(giftdata != null && giftdata.buy_num>=1 && purchaseData.quota==1)
		{
			Logger.Debug("已购买过限购类型为1的该礼包! "+giftBundleId);
			return false;

		}
		int itemId = 0;

		if(purchaseData != null)
		{
			PurchaseData PData = GameData.GetPurchaseDataById(purchaseData.id);
			
			// Quota 2 compares the daily purchase record with quota_num. For example, quota_num 3
			// with 3 buys today rejects the gift.
			if(PData != null && purchaseData.quota==2 && PData.buy_num>=purchaseData.quota_num)
			{
				Logger.Debug("已购买过限购类型为2的该礼包! "+giftBundleId);

				return false;

			}
			int minLevel = 0;
			int maxLevel = 0;

			// The highest dungeon reached must be strictly above Open_lv. An Open_lv of 5 with
			// maxLevel 5 rejects, and 6 passes.
			GameData.GetDungeonMinMax(ref minLevel,ref maxLevel);
			if(maxLevel <= data.Open_lv){
				Logger.Debug("没通关对应关卡!");

				return false;
			}

			string itemIdStr = purchaseData.GetItemIdToString();

			// Item 11 is rejected once tili_infinite > 0, and item 12 once doublegold_infinite is
			// 2. Both flags are set by BuyGiftBagSuc.
			if (itemIdStr == "normal_gift")
			{
				
				itemId = purchaseData.GetFirstItemId();
				if (itemId == 11)
				{
					if (GameData.globalData.tili_infinite > 0)
					{
						Logger.Debug("已购买过无限体力!");

						return false;
					}
				}
				else if(itemId ==12){
					if (GameData.globalData.doublegold_infinite == 2)
					{
						Logger.Debug("已购买过双倍金币!");

						return false;
					}
				}
			}
			else
			{
				Logger.Debug("{0} 不是normal_gift", data.BundleId);
			}

			bool itemIsOwn = true;
			// For player content, one unowned player, meaning level 0 or less, is enough to keep
			// the gift. Non-player content always counts as unowned.
			if(uiData.content_type == 1)
			{ 
				for(int i =0;i<uiData.item.Length;i++){
					itemId = uiData.item[i];
					if(GameData.GetPlayerLevel (itemId) <= 0)
					{
						itemIsOwn = false;
						cpdList.Add(purchaseData);
					}
				}
			}
			else
			{
				itemIsOwn = false;
				cpdList.Add(purchaseData);
			}

			//和商品里已有的东西做比较，如果全部都已拥有，就不弹
			if (!itemIsOwn)
			{
					if(uiData.content_type != 1 && uiData.content_type != 2)
					{
						open = true;
					}
					else
						open = true;

			}
			else
			{
				Logger.Debug("isOwn is true!"+uiData.purchase_id);

				return false;
			}
			// Location 5 with arguments limits the gift to the listed dungeon ids. open becomes
			// true only when MapWindow.curDungeonId is in the list.
			if(data.LocationArgs.Length > 0 && data.LocationId == 5)
			{
				bool isLevelId = false;
				for (int i = 0; i < data.LocationArgs.Length; i++)
				{ 
					if (MapWindow.curDungeonId == data.LocationArgs[i])
					{
						isLevelId = true;
						break;
					}
				}
				open = isLevelId;
				Logger.Debug("isLevelId is "+ isLevelId);
			}
			// The 40060901 purchase raises the current player to the max level, so it is hidden
			// once that level is reached.
			if(purchaseData.id == 40060901 && GameData.GetPlayerLevel(GameData.globalData.curPlayerId) >= ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId))
			{
				return false;
			}

		}
		else
		{
			// Without a purchase config, only ownership is checked. open starts true, so the gift
			// shows unless every listed player is owned.
			bool itemIsOwn = true;
			if(uiData.content_type == 1)
			{ 
				for(int i =0;i<uiData.item.Length;i++){
					itemId = uiData.item[i];
					if(GameData.GetPlayerLevel (itemId) <= 0)
					{
						itemIsOwn = false;
					}
				}
			}
			else
				itemIsOwn = false;
			//和商品里已有的东西做比较，如果全部都已拥有，就不弹
			if (!itemIsOwn)
			{
				if(uiData.content_type != 1 && uiData.content_type != 2)
				{
					open = true;

				}

			}
			else
			{
				Logger.Debug("isOwn is true!");

				return false;
			}
		}
		return open;
	}
	/// <summary>
	/// Used by the OnUpdate countdown.
	/// </summary>
	private void ShowCloseBtn(){
		btn_close.SetActive (true);
	}
	/// <summary>
	/// The message box in sdk_logic mode 1 uses this to start a purchase with no tap.
	/// </summary>
	public void DelayClickBuyPlayerBag()
	{
		StartCoroutine(ClickBuyPlayerBag());
	}
	IEnumerator ClickBuyPlayerBag()
	{
		// Buys whatever CurPurchaseData holds after 1.6 seconds. Anything that changes it in that
		// time changes what is bought.
		yield return new WaitForSeconds(1.6f);
		PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayerBag;
		PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData,string.Empty);
	}

	/// <summary>
	/// Holds the display data for one gift: price strings formatted from the purchase config,
	/// button text chosen by ButtonStyle, and tip and character assets from the UI config. Refresh
	/// reads it, and the buy handlers read _uiData from it.
	/// </summary>
	private class GiftContent {
		public int baseId;
		public int purchaseId;
		public int type;
		public int[] num;
		public string[] icon;
		public string lb_price;
		public string lb_init_price;
		public string lb_price_new;
		public string sp_btn;
		public string texture;
		public string tip_1;
		public string tip_2;
		public string tip_3;
		public string character_str;

		public int free_flag;
		public int forceBuy;
		public int anniu_flag;
		public int price_flag;


		public int btn_flag;
		public ConfigGiftBagUIData _uiData;

		public GiftContent(int _id, int _purchaseId, int _type,int _forceBuy, ConfigGiftBagUIData uiData,int button_style,int price_style) {
			baseId = _id;
			purchaseId = _purchaseId;
			type = _type;
			forceBuy = _forceBuy;
			_uiData = uiData;
			ConfigMultilingualData originalPriceConfigData = ConfigMultilingualDataMgr.Get(25);
			ConfigMultilingualData RMBConfigData = ConfigMultilingualDataMgr.Get(19);
			ConfigMultilingualData discountConfigData = ConfigMultilingualDataMgr.Get(78);
			ConfigPurchaseData cpd = ConfigPurchaseDataMgr.Get(uiData.purchase_id);

			if(cpd != null)
			{
				// Prices are formatted from integer units. 600 becomes "6", 650 also "6" because
				// of integer division, 50 becomes "0.5", 5 becomes "0.05", and 0 becomes empty,
				// which hides the label.
				if(cpd.price == 0){
					lb_price = string.Empty;
				}else if(cpd.price >= 100)
				{
					lb_price = string.Format("{0}: {1}{2}", discountConfigData.value,cpd.price/100,RMBConfigData.value);
				}
				else if(cpd.price >= 10)
				{
					lb_price = string.Format("{0}: 0.{1}{2}", discountConfigData.value,cpd.price/10,RMBConfigData.value);
				}
				else
				{
					lb_price = string.Format("{0}: 0.0{1}{2}", discountConfigData.value,cpd.price,RMBConfigData.value);
				}
				if(cpd.init_price == 0){
					lb_init_price = string.Empty;
				}else if(cpd.init_price >= 100)
				{
					lb_init_price = string.Format("{0}: {1}{2}", originalPriceConfigData.value,cpd.init_price/100,RMBConfigData.value);
				}
				else if(cpd.init_price >= 10)
				{
					lb_init_price = string.Format("{0}: 0.{1}{2}", originalPriceConfigData.value,cpd.init_price/10,RMBConfigData.value);
				}
				else
				{
					lb_init_price = string.Format("{0}: 0.0{1}{2}", originalPriceConfigData.value,cpd.init_price,RMBConfigData.value);
				}
				lb_price_new = string.Empty;
				// At most three gift entries are recorded, and the unused slots are padded with
				// empty names and 0. An entry without item config keeps null and 0.
				icon = new string[3];
				num = new int[3];
				List<ConfigPurchaseData.GiftData> gifts = cpd.GetGiftItems();
				int m_count = gifts != null ? gifts.Count : 0;
				if(m_count > 3)
				{
					m_count = 3;
				}
				if(gifts!=null)
				{
					for(int i = 0;i<m_count;i++)
					{
						ConfigPurchaseData.GiftData data = gifts[i];
						ConfigItemData cid = ConfigItemDataMgr.Get(data.base_id);
						if(cid != null )
						{
							icon[i] = cid.name;
							num[i] = gifts[i].num;
						}
					
					}
					for(int i = m_count;i<3;i++)
					{
						icon[i] = string.Empty;
						num[i] = 0;
					}
				}else
				{
					for(int i = 0;i<3;i++)
					{
						icon[i] = string.Empty;
						num[i] = 0;
					}
				}
			}else
			{
				// Without a purchase config, only lb_price_new is filled, from the UI price over
				// 100. icon and num stay null in this branch.
				if(int.Parse(_uiData.price) == 0){
					lb_price_new =  string.Empty;
				}else{
					lb_price_new = string.Format("{0}",int.Parse(_uiData.price)/100); 
				}
				lb_price = string.Empty;
				lb_init_price = string.Empty;
			}
			Logger.Debug("button_style == "+button_style);
			// btn_flag keeps the style, so Refresh can dim the close button for any style other
			// than 1.
			btn_flag = button_style;
			if(button_style == 1)
			{
				ConfigMultilingualData rechargeNowConfigData = ConfigMultilingualDataMgr.Get(23);
				sp_btn = rechargeNowConfigData.value;
			}
			else
			{
				ConfigMultilingualData buyNowConfigData = ConfigMultilingualDataMgr.Get(17);
				sp_btn = buyNowConfigData.value;
			}
			tip_1 = uiData.tip1_list;
			tip_2 = uiData.tip2_list;
			character_str = uiData.character_list;
			tip_3 = uiData.tip3_list;
			Logger.Debug("character_str = "+character_str+ " tip_1 = "+tip_1 +" tip_2 = "+tip_2 +" tip_3 = "+tip_3);
			free_flag = 0;
			// free_flag is always 0 here, so Refresh keeps sp_free hidden.
			price_flag = price_style;
		}

		/// <summary>
		/// Resets the ids, icons, counts and text. The three-slot loop expects icon and num to
		/// exist.
		/// </summary>
		public void Clear() {
			baseId = 0;
			purchaseId = 0;
			type = 0;
			forceBuy = 0;

			for (int i = 0; i < 3; i++) {
				icon[i] = string.Empty;
				num[i] = 0;
			}
			lb_price = string.Empty;
			lb_init_price = string.Empty;
			sp_btn = string.Empty;
			texture = string.Empty;
		}

	}

	/// <summary>
	/// Per-gift popup settings, read by CheckOpen, CheckOpenContent and the window's display code.
	/// </summary>
	public class GiftDefaultData
	{
		private int id;
		private int bundle_id;
		private int valid;
		private int priority;
		private int location_id;
		private int[] location_args;
		private int popup_freq;
		private int button_style;
		private int open_lv;
		private int anniu_style;
		private int cost_type;
		private int price_style;

		public GiftDefaultData()
		{

		}

		public int Id
		{
			get { return id; }
			set { id = value; }
		}

		public int BundleId
		{
			get { return bundle_id; }
			set { bundle_id = value; }
		}

		/// <summary>
		/// A value of 0 makes CheckOpen reject the gift at once.
		/// </summary>
		public int Valid
		{
			get { return valid; }
			set { valid = value; }
		}

		public int Priority
		{
			get { return priority; }
			set { priority = value; }
		}

		/// <summary>
		/// Value 5 together with a non-empty LocationArgs limits the popup to the listed dungeon
		/// ids.
		/// </summary>
		public int LocationId
		{
			get { return location_id; }
			set { location_id = value; }
		}

		public int[] LocationArgs
		{
			get { return location_args; }
			set { location_args = value; }
		}

		/// <summary>
		/// 1 means once until the counters are reset, 2 means once per day, 3 means no limit. Any
		/// other value never opens.
		/// </summary>
		public int PopupFreq
		{
			get { return popup_freq; }
			set { popup_freq = value; }
		}

		public int ButtonStyle
		{
			get { return button_style; }
			set { button_style = value; }
		}

		/// <summary>
		/// CheckOpenContent requires the highest dungeon reached to be strictly above this value.
		/// </summary>
		public int Open_lv
		{
			get { return open_lv; }
			set { open_lv = value; }
		}
		public int AnniuStyle
		{
			get { return anniu_style; }
			set { anniu_style = value; }
		}
		public int PriceStyle
		{
			get { return price_style; }
			set { price_style = value; }
		}

	}
}
