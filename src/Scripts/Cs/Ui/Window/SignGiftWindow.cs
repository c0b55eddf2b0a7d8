/*
 * A daily login-reward window that can only open once the player's dungeon progress passes a
 * configured limit. OnStart builds one SignItem cell per reward row, and InitData later refreshes
 * every cell and the claim button from GameData.signData each time the window becomes active.
 * Claiming raises Login_Reward_Day, stamps the clock time, closes this window and opens
 * RewardWindow. The RealLoginRewardDay getter turns the stored day and timestamp into the current
 * cell index; the cells read it, and a single static selection effect is shared by all cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class SignGiftWindow : SingletonWindow<SignGiftWindow> {

	private int days;
	private int startIndex = 0;
	public string[] day_str = new string[] { "第一天", "第二天", "第三天", "第四天", "第五天", "第六天", "第七天", "七天后" };
	/// <summary>
	/// Grid layout values for the cells: four columns, with each row placed below the previous one.
	/// </summary>
	private float startX = -224;
	private float startY = 163;
	private float intervalX = 145;
	private float intervalY = 172;
	List<SignItem> mRewardList = new List<SignItem>();

	private GameObject RewardList;
	private GameObject RewardItemPrefab;
	private UILabel lb_reward;
	private UILabel lb_title;
	private GameObject btn_get;
	private GameObject btn_hasget;

	private int diff_day = 0;
	private int real_login_reward_day = 0;
	private bool isFirstBreak = false;

	public SignGiftWindow()
		: base(WindowDef.LayerType.Panel2) {}

	public override string Bundle {
		get {
			return "SignGiftWindow";
		}
	}

	/// <summary>
	/// The "signgift_open_limit" constant is a dungeon id. The window opens only when that id is
	/// below the highest dungeon from GetDungeonMinMax; otherwise a tip is shown naming that
	/// dungeon.
	/// </summary>
	public override void Open() {
		ConfigConstantData cconstant = ConfigConstantDataMgr.Get("signgift_open_limit");
		int maxLevel = 0;
		int minLevel = 0;
		GameData.GetDungeonMinMax(ref minLevel, ref maxLevel);
		if (int.Parse(cconstant.value) >= maxLevel) {
			ConfigTipsData tips = ConfigTipsDataMgr.Get(10041);
			MessageBox.Open(tips.caption, string.Format(tips.content, ConfigDungeonDataMgr.Get(int.Parse(cconstant.value)).name), MessageBox.Mode.Ok);
		}
		else {
			base.Open();
		}
	}

	protected override void OnActive(bool active) {
		base.OnActive(active);
		if (active) {
			Logger.Debug("OnActive");
			// InitData indexes mRewardList up to days, so the cells must already have been built
			// in OnStart.
			InitData();
		}
	}

	protected override void OnStart() {
		base.OnStart();

		RewardItemPrefab = Find("AnchorCenter/GiftItem");
		RewardList = Find("AnchorCenter/ItemList");
		lb_reward = Find("AnchorCenter/Btn_get/Label").GetComponent<UILabel>();
		lb_title = Find("AnchorCenter/Bg/tip").GetComponent<UILabel>();

		days = ConfigLoginRewardDataMgr.Count;

		for (int i = 0; i < days; i ++) {
			GameObject gift_item_Go = Utils.Instantiate(RewardItemPrefab, RewardList.transform);
			gift_item_Go.name = string.Format("RewardList{0}", i);
			// Example: i = 5 gives column 5 % 4 = 1, so x = -224 + 145 = -79, and row 5 / 4 = 1,
			// so y = 163 - 172 = -9.
			gift_item_Go.transform.localPosition = new Vector3(startX + intervalX * (i % 4), startY - intervalY * (i / 4), 0);
			SignItem item = new SignItem(gift_item_Go, i);
			mRewardList.Add(item);
		}

		// The prefab is kept as a hidden template after it has been cloned.
		RewardItemPrefab.SetActive(false);
		btn_get = Find("AnchorCenter/Btn_get");
		btn_hasget = Find("AnchorCenter/Btn_hasget");
		btn_hasget.SetActive(false);
		Register("AnchorCenter/Btn_get").onClick = OnClickReward;
		Register("AnchorCenter/Bg/Btn_close").onClick = OnClickClose;
	}
	private void InitData() {
		for (int i = 0; i < days; i ++) {
			mRewardList[i].init();
		}

		lb_title.text = ConfigMultilingualDataMgr.Get(1).value;

		// A positive day difference since the last claim means a reward can be claimed today, so
		// the get button is shown; otherwise the already-claimed button is shown.
		if (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) > 0) {
			lb_reward.text = ConfigMultilingualDataMgr.Get(17).value;
			btn_get.SetActive(true);
			btn_hasget.SetActive(false);
		}
		else {
			lb_reward.text = ConfigMultilingualDataMgr.Get(18).value;
			btn_get.SetActive(false);
			btn_hasget.SetActive(true);
		}

	}
	private void OnClickReward(GameObject go) {
		Logger.Debug("OnClickReward");
		SoundManager.PlayBtnClickSnd();
		lb_reward.text = ConfigMultilingualDataMgr.Get(18).value;
		btn_get.SetActive(false);
		btn_hasget.SetActive(true);
		SignItem.SetSelectedEffect(false);
		// RealLoginRewardDay is the count of days already in the streak. Example: the stored day
		// is 3 and the last claim was yesterday, so the getter returns 3, startIndex becomes 4 and
		// cell index 3 is marked. After a gap of two or more days the getter returns 0, so the
		// streak restarts at day 1.
		startIndex = RealLoginRewardDay + 1;
		// Login_First_Flag is set here on a first-login claim of day 2. RealLoginRewardDay checks
		// this flag before recording an interruption.
		if (startIndex == 2 && Framework.Instance.FirstLogin()) {
			GameData.signData.Login_First_Flag = 1;
		}
		// Capping at 8 keeps the stored day at the last slot, so the highest cell index touched
		// below is 7.
		if (startIndex > 8) {startIndex = 8;}
		GameData.signData.Login_Reward_Day = startIndex;
		GameData.signData.Login_Reward_TimeStamp = (int)Singleton<Clock>.Instance.seconds;
		mRewardList[startIndex - 1].updateReceivedState(true);
		Close();
		SingletonWindow<RewardWindow>.Instance.Open(2);
		// The per-day flag is read by SignItem.init, which uses it to choose the alternate reward
		// for type 1 rows.
		GameData.signData.SetDayRewardFlag(startIndex, 1);
	}
	private void OnClickClose(GameObject go) {
		SoundManager.PlayBtnClickSnd();
		Close();
	}

	/// <summary>
	/// day is the zero-based cell index, and day_str holds eight entries.
	/// </summary>
	public string GetDayName(int day) {
		return day_str[day];
	}

	public override void Close() {
		base.Close();
		// Removes the shared selection effect, so the next InitData can create a fresh one.
		SignItem.DestoryEffect();
	}

	/// <summary>
	/// The getter also writes state: after a gap of more than one day it sets Login_Interrupt when
	/// Login_First_Flag is 1. When a claim was already made today it returns the stored day minus
	/// 1, which is the index of today's claimed cell. A value given to the setter is replaced on
	/// the next read.
	/// </summary>
	public int RealLoginRewardDay {
		get {
			if (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) > 0) {
				if (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) == 1) {
					real_login_reward_day = GameData.signData.Login_Reward_Day;
				}
				else {
					if (GameData.signData.Login_First_Flag == 1) {
						GameData.signData.Login_Interrupt = 1;
					}
					real_login_reward_day = 0;
				}

			}
			else {
				real_login_reward_day = GameData.signData.Login_Reward_Day - 1;
			}
			return real_login_reward_day;
		}
		set {
			real_login_reward_day = value;
		}
	}

	/// <summary>
	/// Runs the same dungeon-limit test as Open, but shows no message.
	/// </summary>
	public bool CanOpenSignWindow() {
		bool return_var = true;
		ConfigConstantData cconstant = ConfigConstantDataMgr.Get("signgift_open_limit");
		int maxLevel = 0;
		int minLevel = 0;
		GameData.GetDungeonMinMax(ref minLevel, ref maxLevel);
		if (int.Parse(cconstant.value) >= maxLevel) {
			return_var = false;
		}
		return return_var;
	}

	public class SignItem {

		private const string selectedEffectName = "ui_qiandaoquanzi_effect01";
		private GameObject m_go;
		private UISprite icon;
		private UISprite iconBg;
		private UILabel lb_num;
		private UILabel lb_day;
		private GameObject mask;
		private GameObject m_effect;
		/// <summary>
		/// Static field, so it holds only the most recently created effect for all cells.
		/// </summary>
		private static GameObject selectedEffectGo;
		private int id;

		public SignItem(GameObject go, int index) {
			m_go = go;
			id = index;
			icon = m_go.transform.Find("Icon").GetComponent<UISprite>();
			lb_num = m_go.transform.Find("num").GetComponent<UILabel>();
			lb_day = m_go.transform.Find("day").GetComponent<UILabel>();
			mask = m_go.transform.Find("mask").gameObject;
			iconBg = m_go.transform.Find("Icon/IconBg").GetComponent<UISprite>();
		}

		public void init() {
			// Config rows are keyed from 1, while id is the zero-based cell index.
			ConfigLoginRewardData rewardData = ConfigLoginRewardDataMgr.Get(id + 1);
			if (rewardData != null) {
				Logger.Debug("rewardData.type = " + rewardData.type + " GetDayRewardFlag(id) = " + GameData.signData.GetDayRewardFlag(id + 1) + " GameData.signData.Login_Interrupt = " + GameData.signData.Login_Interrupt + " GameData.GetPlayerLevel(rewardData.item_id) = " + GameData.GetPlayerLevel(rewardData.item_id));
				// Type 1 rows show new_id and new_num, prefixed with "x", when Buy_Player_Flag is
				// set or when that day was claimed during an interrupted streak. All other rows
				// show item_id and item_num. In each case the icon is looked up in item config
				// first and then in player config.
				if (GameData.signData.Buy_Player_Flag == 1 && rewardData.type == 1) {
					ConfigItemData cItem = ConfigItemDataMgr.Get(rewardData.new_id);
					if (cItem != null) {
						icon.spriteName = cItem.icon;
					}
					else {
						ConfigPlayerData cPlayer = ConfigPlayerDataMgr.Get(rewardData.new_id);
						if (cPlayer != null) {
							icon.spriteName = cPlayer.icon;
						}
					}
					lb_num.text = string.Format("x{0}", rewardData.new_num);
				}
				else if (rewardData.type == 1 && GameData.signData.GetDayRewardFlag(id + 1) == 1 && GameData.signData.Login_Interrupt == 1) {
					ConfigItemData cItem = ConfigItemDataMgr.Get(rewardData.new_id);
					if (cItem != null) {
						icon.spriteName = cItem.icon;
					}
					else {
						ConfigPlayerData cPlayer = ConfigPlayerDataMgr.Get(rewardData.new_id);
						if (cPlayer != null) {
							icon.spriteName = cPlayer.icon;
						}
					}
					lb_num.text = string.Format("x{0}", rewardData.new_num);
				}
				else {
					ConfigItemData cItem = ConfigItemDataMgr.Get(rewardData.item_id);
					if (cItem != null) {
						icon.spriteName = cItem.icon;
					}
					else {
						ConfigPlayerData cPlayer = ConfigPlayerDataMgr.Get(rewardData.item_id);
						if (cPlayer != null) {
							icon.spriteName = cPlayer.icon;
						}
					}
					lb_num.text = string.Format("{0}", rewardData.item_num);
				}
			}
			lb_day.text = SingletonWindow<SignGiftWindow>.Instance.GetDayName(id);
			// This is read again for each cell, so the getter's side effect on Login_Interrupt
			// runs once per cell.
			int realLoginRewardDay = SingletonWindow<SignGiftWindow>.Instance.RealLoginRewardDay;
			Logger.Debug("realLoginRewardDay = " + realLoginRewardDay);
			// Cells past index 7 share the last slot, so the index is capped to match the day cap
			// of 8 in OnClickReward.
			if (realLoginRewardDay > 7) {realLoginRewardDay = 7;}
			if (id < realLoginRewardDay) {
				updateReceivedState(true);
			}
			else if (id == realLoginRewardDay && GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) <= 0) {
				updateReceivedState(true);
			}
			else {
				updateReceivedState(false);
				// Only the cell that can be claimed today gets the ring effect. It loads
				// asynchronously, and the new object overwrites the shared static reference.
				if (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) > 0 && id == realLoginRewardDay) {
					Singleton<AssetMgr>.Instance.LoadEffect(
						selectedEffectName, 
						prefab => {
						selectedEffectGo = Utils.Instantiate(
							prefab, m_go.transform);
						selectedEffectGo.transform.localPosition = Vector3.zero;
					})
					;
				}
			}
		}

		/// <summary>
		/// Received cells show the mask and have their icon and background tinted black; other
		/// cells are tinted white.
		/// </summary>
		public void updateReceivedState(bool isShow) {
			mask.SetActive(isShow);
			if (isShow) {
				icon.color = Color.black;
				iconBg.color = Color.black;
			}
			else {
				icon.color = Color.white;
				iconBg.color = Color.white;
			}
		}

		public static void SetSelectedEffect(bool show) {
			if (selectedEffectGo != null) {
				selectedEffectGo.SetActive(show);
			}
		}

		public static void DestoryEffect() {
			if (selectedEffectGo != null) {
				GameObject.Destroy(selectedEffectGo);
			}
		}
	}
}
