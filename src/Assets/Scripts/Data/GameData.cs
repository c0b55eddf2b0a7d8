/*
 * Holds the player's saved progress as static state, so Init must run before any other member is
 * used. Init reads each single record and each list from DataMgr under its key, then InitData
 * fills defaults and checks dungeon progress. Each section (items, prop strengthening, players,
 * tasks, dungeons, purchases, ranks, gift bags) edits its in-memory list by id, updating the first
 * match or appending a new entry, then writes the whole list back through its Save method. Several
 * sections also raise GameAction callbacks so listeners can refresh. Item changes run
 * CheckFragmentExchange, adding a player runs a tier lookup, and game events advance daily task
 * counters.
 */
using Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameData {

	/// <summary>
	/// Item id 1 under the name Diamond.
	/// </summary>
	public static class ItemIdType { public const int Diamond = 1; }

	/// <summary>
	/// Single-record stores loaded by Init; they stay null until Init runs, and InitData
	/// dereferences globalData and dungeonData straight away.
	/// </summary>
	public static ResultData resultData;
	public static SignData signData;
	public static DungeonData dungeonData;
	public static GlobalData globalData;
	public static TaskData taskData;
	public static ShopData shopData;
	public static GuideData guideData;

	/// <summary>
	/// Unlike the other lists this one has no initializer, so every item method depends on Init
	/// having assigned it.
	/// </summary>
	private static List<ItemData> itemDatas;
	private static List<PropStrengthenData> propStrengthenDatas = new List<PropStrengthenData>();
	private static List<PlayerData> playerDatas = new List<PlayerData>();
	private static List<TaskItemData> taskSubItemDatas = new List<TaskItemData>();
	private static List<DungeonSubData> dungeonSubDatas = new List<DungeonSubData>();
	private static List<PurchaseData> purchaseDatas = new List<PurchaseData>();
	private static List<RankInfo> rankDatas = new List<RankInfo>();
	private static List<GiftBagData> giftBagDatas = new List<GiftBagData>();

	public static void Init()
	{
		// Each record or list is read under the key its Save method writes to, so a key changed
		// here must also change in the matching Save call.
		signData = DataMgr.GetData<SignData>(DataKeyDef.kPlayerSignDayFlag);
		propStrengthenDatas = DataMgr.GetDatas<PropStrengthenData>(DataKeyDef.kPlayerPropStrengthenDatasFlag);//道具强化
		dungeonData = DataMgr.GetData<DungeonData>(DataKeyDef.kPlayerDungeonDataFlag);
		globalData = DataMgr.GetData<GlobalData>(DataKeyDef.kPlayerMainDataFlag);
		taskData = DataMgr.GetData<TaskData>(DataKeyDef.kPlayerTaskDataFlag);
		itemDatas = DataMgr.GetDatas<ItemData>(DataKeyDef.kPlayerItemDatasFlag);
		resultData = DataMgr.GetData<ResultData>(DataKeyDef.kPlayerResultDataFlag);
		playerDatas = DataMgr.GetDatas<PlayerData>(DataKeyDef.kPlayerPlayerDatasFlag);
		taskSubItemDatas = DataMgr.GetDatas<TaskItemData>(DataKeyDef.kPlayerTaskSubDatasFlag);
		dungeonSubDatas = DataMgr.GetDatas<DungeonSubData>(DataKeyDef.kPlayerDungeonSubDatasFlag);
		purchaseDatas = DataMgr.GetDatas<PurchaseData>("Player_PurchaseDataFlag");
		shopData = DataMgr.GetData<ShopData>(DataKeyDef.kPlayerShopDataFlag);
		rankDatas = DataMgr.GetDatas<RankInfo>(DataKeyDef.kPlayerRankDataFlag);
		giftBagDatas = DataMgr.GetDatas<GiftBagData>("Player_GiftBagDataFlag");
		guideData = DataMgr.GetData<GuideData>(DataKeyDef.kPlayerGuideDataFlag);

		// Defaults run only after every store is loaded, because InitData reads playerDatas and
		// dungeonSubDatas as well as globalData.
		InitData();
	}

	private static void InitData()
	{
		// The guide state is set up first because the re-login player choice below reads
		// GuideWindow.HasNewbieGuide.
		GuideWindow.Init();

		// A current player id of zero gets the configured default. Otherwise a random id from
		// "login_again_player_id" plus 10000 may replace it, but only when no newbie guide is
		// pending, the player count is below the number of configured players and the gift
		// probability total is not zero.
		if (globalData.curPlayerId == 0) {
			globalData.curPlayerId = ConfigConstantDataMgr.GetInt("main_default_player_id");
		} else {
			Logger.Debug("ConfigGiftDefaultDataMgr.probability = " + ConfigGiftDefaultDataMgr.all_probability);
			if(!GuideWindow.HasNewbieGuide && playerCount < ConfigPlayerDataMgr.PlayerLists.Count && ConfigGiftDefaultDataMgr.all_probability != 0){
				List<int> lists = ConfigConstantDataMgr.GetInts ("login_again_player_id");
				Logger.Debug("lists.count == " + lists.Count);
				if (lists.Count > 0) {
					// Unity's integer Random.Range excludes its upper bound, so the index is
					// always in 0..Count-1. For example, a list of {3, 5} gives 10003 or 10005.
					globalData.curPlayerId = 10000 + lists[UnityEngine.Random.Range (0, lists.Count)];
				}
			}
		}

		// With no player entries at all, tili starts at the configured maximum.
		if (playerDatas.Count <= 0) {
			globalData.tili = ConfigConstantDataMgr.GetInt("tili_max");
		}

		// An empty or null name is replaced with multilingual text entry 31.
		if (globalData.name == null || globalData.name.Equals(string.Empty)) {
			globalData.name = ConfigMultilingualDataMgr.Get(31).value;
		}

		// A zero value is raised to 1, so after InitData this field is never 0.
		if (globalData.doublegold_infinite == 0) {
			globalData.doublegold_infinite = 1;
		}

		// Runs last so the dungeon records loaded above are checked, or reset, before any caller
		// reads them.
		CheckDungeon ();
	}

	// ItemData
	#region ItemData

	//gold
	public static int gold
	{
        get { return GetItemNum(Constant.GOLD_ITEM_BASE_ID); }
        set { SetItemNum(Constant.GOLD_ITEM_BASE_ID, value); }
    }
    /// <summary>
    /// Gold and diamond counts live in itemDatas under their base ids. Assigning either goes
    /// through SetItemNum, which fires the change event, runs the fragment check and saves.
    /// </summary>
    public static int diamond {
        get { return GetItemNum(Constant.DIAMOND_ITEM_BASE_ID); }
        set { SetItemNum(Constant.DIAMOND_ITEM_BASE_ID, value); }
    }

	/// <summary>
	/// Returns the first entry with this id, or null when none is stored.
	/// </summary>
	public static ItemData FindItem(int itemId)
	{return itemDatas.Find(item=>item.id == itemId);}

	/// <summary>
	/// Ignores ids with no item config. Otherwise adds num to the stored count, or creates an
	/// entry, and passes the new total to itemChangeAction. Negative num lowers the count without
	/// any floor.
	/// </summary>
	public static void AddItem(int itemId, int num)
	{
        if (ConfigItemDataMgr.Get(itemId) == null) {
            return;
        }
        // Item 3 is not kept in itemDatas; it adds straight to globalData.tili. This path fires no
        // item event, runs no fragment check and saves nothing.
        if (itemId == 3) {
            globalData.tili += num;
            return;
        }
		bool spare = false;
		for (int j = 0; j < itemDatas.Count; ++j)
			if (itemDatas[j].id == itemId)
			{
            	itemDatas[j].num = itemDatas[j].num + num;
				spare = true;
                if (GameAction.itemChangeAction != null) {
                    GameAction.itemChangeAction(itemId, itemDatas[j].num);
                }
                break;
			}
		if (!spare)
		{
			itemDatas.Add(new ItemData(itemId, num));
            if (GameAction.itemChangeAction != null) {
                GameAction.itemChangeAction(itemId, num);
            }
        }
        // Runs after the count changes so a fragment surplus is converted right away.
        // CheckFragmentExchange itself calls AddItem and SetItemNum, so these calls can nest.
        CheckFragmentExchange(itemId);
        SaveItemDatas();
	}

    /// <summary>
    /// An id with no entry reads as 0, the same as an entry holding 0.
    /// </summary>
    public static int GetItemNum(int itemId) {
		ItemData item = FindItem(itemId);
		if (item != null)
			return item.num;
		return 0;
	}

    /// <summary>
    /// Overwrites the count instead of adding to it, and fires itemChangeAction even when the value
    /// is unchanged. Ids with no item config are ignored.
    /// </summary>
    public static void SetItemNum(int itemId, int num) {
        if (ConfigItemDataMgr.Get(itemId) == null) {
            return;
        }
        bool spare = false;
        for (int j = 0; j < itemDatas.Count; ++j) {
            if (itemDatas[j].id == itemId) {
                itemDatas[j].num = num;
                spare = true;
                break;
            }
        }
        if (!spare) {
            itemDatas.Add(new ItemData(itemId, num));
        }
        if (GameAction.itemChangeAction != null) {
            GameAction.itemChangeAction(itemId, num);
        }
        CheckFragmentExchange(itemId);
        SaveItemDatas();
    }

    /// <summary>
    /// Batch form of AddItem: each entry merges into itemDatas with its own change event and
    /// fragment check, and the list is saved once at the end. Item 3 entries go through the single
    /// AddItem so they land in tili.
    /// </summary>
    public static void AddItem(List<ItemData> lists)
	{
        for (int i = 0; i < lists.Count; i++) {
            if (ConfigItemDataMgr.Get(lists[i].id) == null) {
                continue;
            }
            if (lists[i].id == 3) {
                AddItem(lists[i].id, lists[i].num);
                continue;
            }
            bool spare = false;
            for (int j = 0; j < itemDatas.Count; ++j) {
                if (itemDatas[j].id == lists[i].id) {
                    itemDatas[j].num = itemDatas[j].num + lists[i].num;
                    if (GameAction.itemChangeAction != null) {
                        GameAction.itemChangeAction(lists[i].id, itemDatas[j].num);
                    }
                    spare = true;
                    break;
                }
            }
            if (!spare) {
                itemDatas.Add(new ItemData(lists[i].id, lists[i].num));
                if (GameAction.itemChangeAction != null) {
                    GameAction.itemChangeAction(lists[i].id, lists[i].num);
                }
            }
            CheckFragmentExchange(lists[i].id);
        }
        SaveItemDatas();
	}
	/// <summary>
	/// Acts only when the id is some player's fragment. For an owned player (level above 0) every
	/// fragment is converted. For an unowned player only fragments above cost[1] are converted, so
	/// enough stay to unlock that player. Conversion uses integer division: with num 10,
	/// fragment_num 5, 12 fragments held and cost[1] = 7, the count drops to 7 and 10*(12-7)/5 = 10
	/// of base_id are added.
	/// </summary>
	public static void CheckFragmentExchange(int fragmentId) {
		int fragmentNum = GetItemNum (fragmentId);
		ConfigPlayerData playerData = ConfigPlayerDataMgr.GetByFragmentId (fragmentId);
		if (playerData != null) {
			int level = GetPlayerLevel (playerData.id);
			if (level > 0) {
				if (fragmentNum > 0) {
					// The SetItemNum call re-enters this method with the count now 0, so the
					// nested call finds nothing to convert and returns.
					SetItemNum (fragmentId, 0);
					int exchangeNum = playerData.returnConversion.num * fragmentNum / playerData.returnConversion.fragment_num;
					AddItem (playerData.returnConversion.base_id, exchangeNum);

					ConfigItemData configItemData = ConfigItemDataMgr.Get (playerData.returnConversion.base_id);
					if (configItemData != null) {
						// Reports the gained item to PluginRequest only when base_id has an item
						// config, since the report needs its name.
						PluginRequest.Instance.GetItem(playerData.returnConversion.base_id.ToString(), configItemData.name, exchangeNum,"角色碎片转换所得");
					}
					SingletonWindow<FragmentExchangeWindow>.Instance.Open (fragmentId, fragmentNum, playerData.returnConversion.base_id, exchangeNum);
				}
			} else {
				if (fragmentNum > playerData.cost[1]) {
					// Re-entry from this SetItemNum sees exactly cost[1] fragments, which is not
					// greater than cost[1], so no second conversion runs.
					SetItemNum (fragmentId, playerData.cost [1]);
					int exchangeNum = playerData.returnConversion.num * (fragmentNum - playerData.cost [1]) / playerData.returnConversion.fragment_num;
					AddItem (playerData.returnConversion.base_id, exchangeNum);

					ConfigItemData configItemData = ConfigItemDataMgr.Get (playerData.returnConversion.base_id);
					if (configItemData != null) {
						PluginRequest.Instance.GetItem(playerData.returnConversion.base_id.ToString(), configItemData.name, exchangeNum,"角色碎片转换所得");
					}
					SingletonWindow<FragmentExchangeWindow>.Instance.Open (fragmentId, fragmentNum, playerData.returnConversion.base_id, exchangeNum);
				}
			}
		}
	}

    /// <summary>
    /// Writes the whole item list back under the key Init read it from.
    /// </summary>
    public static void SaveItemDatas() {
        DataMgr.SetDatas(DataKeyDef.kPlayerItemDatasFlag, itemDatas);
    }

	#endregion // ItemData


	// PropStrengthenData
	#region PropStrengthenData

	public static void SetPropStrengthenData(List<PropStrengthenData> lists)
	{
		// Merges by prop_id: a matching entry gets the new level and any other entry is appended.
		// The list is saved once after the merge.
		for (int i = 0; i < lists.Count; i++) {
			bool spare = false;
			for (int j = 0; j < propStrengthenDatas.Count; ++j) {
				if (propStrengthenDatas[j].prop_id == lists[i].prop_id) {
					propStrengthenDatas [j].prop_lv = lists [i].prop_lv;
					spare = true;
					break;
				}
			}
			if (!spare) {
				propStrengthenDatas.Add (new PropStrengthenData (lists [i].prop_id, lists [i].prop_lv));
			}
		}
		SavePropStrengthenDatas();
	}

	/// <summary>
	/// Single-prop form of the merge above; it saves on every call.
	/// </summary>
	public static void SetPropStrengthenData(int prop_id, int prop_lv) {
		bool spare = false;
		for (int j = 0; j < propStrengthenDatas.Count; ++j) {
			if (propStrengthenDatas[j].prop_id == prop_id) {
				propStrengthenDatas[j].prop_lv = prop_lv;
				spare = true;
				break;
			}
		}

		if (!spare) {
			propStrengthenDatas.Add(new PropStrengthenData(prop_id, prop_lv));
		}
		SavePropStrengthenDatas();
	}

	/// <summary>
	/// A prop with no entry reads as level 0.
	/// </summary>
	public static int GetPropStrengthenLv(int prop_id) {
		PropStrengthenData data = propStrengthenDatas.Find (prop=>prop.prop_id == prop_id);

		if (data != null)
			return data.prop_lv;
		return 0;
	}

	/// <summary>
	/// Resets the level to 0 but keeps the entry. The list is saved even when no entry matched.
	/// </summary>
	public static void ClearStrengthenData(int propId)
	{
		PropStrengthenData data = propStrengthenDatas.Find (prop=>prop.prop_id == propId);

		if (data != null)
			data.prop_lv = 0;
		SavePropStrengthenDatas();
	}

	/// <summary>
	/// Resets every stored level to 0 but keeps the entries, so GetPropStrengthenLv returns 0 for
	/// all props.
	/// </summary>
	public static void ClearAllStrengthenDatas()
	{
		for(int i=0; i<propStrengthenDatas.Count; i++)
		{
			propStrengthenDatas [i].prop_lv = 0;
		}
		SavePropStrengthenDatas();
	}

    public static void SavePropStrengthenDatas() {
        DataMgr.SetDatas(DataKeyDef.kPlayerPropStrengthenDatasFlag, propStrengthenDatas);
    }
	#endregion // PropStrengthenData

	// PlayerData
	#region PlayerData

	public static int playerCount {
		// Counts stored entries, including any whose level is 0.
		get{return playerDatas.Count;}
	}

	public static PlayerData GetPlayer(int index)
	{
		// Only the upper bound is checked: an index at or past Count returns null, and a negative
		// index throws from the list indexer.
		if (index >= playerDatas.Count)
			return null;
		return playerDatas[index];
	}

	public static PlayerData FindPlayer(int playerId)
	{return playerDatas.Find(player=>player.id == playerId);}

	/// <summary>
	/// An entry with level 0 counts as not owned.
	/// </summary>
	public static bool HasPlayer(int playerId)
	{
		PlayerData data = FindPlayer(playerId);
		return data != null && data.level > 0;
	}

	public static int GetPlayerLevel(int playerId) {
		PlayerData data = FindPlayer(playerId);
		if (data != null)
			return data.level;
		return 0;
	}

	/// <summary>
	/// Clamps the level to 1..max level for that player. For example, with a max of 30, a request
	/// for 50 stores 30 and a request for 0 on an existing entry stores 1. A new entry is created
	/// only for a level above 0, and creation also runs AddPlayer.
	/// </summary>
	public static void SetPlayerLevel(int playerId, int level)
	{
        if (ConfigPlayerDataMgr.Get(playerId) == null) {
            return;
        }
		PlayerData result = null;
		bool spare = false;
		for (int j = 0; j < playerDatas.Count; ++j)
			if (playerDatas[j].id == playerId)
			{
				playerDatas[j].level = Mathf.Clamp(level, 1, ConfigPlayerLvDataMgr.GetMaxLv(playerId));
				result = playerDatas[j];
				spare = true;
                // The list is saved before playerChangeAction fires, so listeners that reload the
                // data see the new level.
                SavePlayerDatas();
                if (GameAction.playerChangeAction != null) {
                    GameAction.playerChangeAction(playerId, result.level);
                }
                break;
			}
        if (!spare && level > 0 && ConfigPlayerDataMgr.Get(playerId) != null) {
            result = new PlayerData(playerId, Mathf.Clamp(level, 1, ConfigPlayerLvDataMgr.GetMaxLv(playerId)));
            playerDatas.Add(result);
            // Runs after playerDatas.Add so playerCount already includes the new player when
            // AddPlayer looks up its tier.
            AddPlayer(true, playerId);
            SavePlayerDatas();
            if (GameAction.playerChangeAction != null) {
                GameAction.playerChangeAction(playerId, result.level);
            }
        }
	}

	/// <summary>
	/// Gives level 1 to every configured player without a positive level. Each one goes through
	/// SetPlayerLevel, so new entries open BornWindow and run the tier check one by one.
	/// </summary>
	public static void GetAllPlayer()
	{
		List<int> list = new List<int> (ConfigPlayerDataMgr.GetAllData().Keys);

		for (int i = 0; i < list.Count; i++) {
			if (GetPlayerLevel (list [i]) <= 0) {
				SetPlayerLevel (list [i], 1);
			}
		}
	}

	/// <summary>
	/// Removes only the first entry with this id. The save and the tier check run even when no
	/// entry matched.
	/// </summary>
	public static void RemovePlayer (int playerId) {
		for (int j = 0; j < playerDatas.Count; ++j) {
			if (playerDatas [j].id == playerId) {
				playerDatas.RemoveAt (j);
				break;
			}
		}
		SavePlayerDatas();
		AddPlayer (false, playerId);
	}

    /// <summary>
    /// Sorts a copy by level, highest first, and returns the top level. It expects at least one
    /// player entry, since ls[0] on an empty list throws.
    /// </summary>
    public static int GetHighestLvByPlayers() {
        List<PlayerData> ls = new List<PlayerData>();
        for (int i = 0; i < playerDatas.Count; i++) {
            ls.Add(playerDatas[i]);
        }

        ls.Sort((a, b) => b.level - a.level);
        return ls[0].level;
    }

	/// <summary>
	/// Looks up the tier for the player count that includes this player: after an add, playerCount
	/// already counts it, and after a removal it no longer does, so +1 is used. Only tier type 2
	/// does anything here, firing scoringMultipleChangeAction. tengData is dereferenced without a
	/// null check, so each reachable count needs a tier config.
	/// </summary>
	static void AddPlayer(bool add, int playerId) {
		ConfigTengData tengData = null;
		if (add) {
			tengData = ConfigTengDataMgr.Get (playerCount);
            if (SingletonWindow<BornWindow>.Instance != null) {
                SingletonWindow<BornWindow>.Instance.Open(playerId);
            }
        } else {
			tengData = ConfigTengDataMgr.Get (playerCount + 1);
		}
		switch (tengData.type) {
		case 1:
			break;
		case 2:
			if (GameAction.scoringMultipleChangeAction != null) {
				GameAction.scoringMultipleChangeAction ();
			}
			break;
		case 3:
			break;
		case 4:
			break;
		}
	}

    public static void SavePlayerDatas() {
        DataMgr.SetDatas(DataKeyDef.kPlayerPlayerDatasFlag, playerDatas);
    }
	#endregion // PlayerData

	/// <summary>
	/// Each task progress method follows one pattern. It reads the task config for every stored
	/// task, advances num for the matching trigger clamped to max, then compares the old num with
	/// the new one so CompleteTask fires only when a task first reaches its max. For
	/// "challenge_score" the best single score is kept instead of a sum.
	/// </summary>
	public static void RefleshScore(int score)
	{
		for (int i = 0; i < taskSubItemDatas.Count; i++) {
			int id = taskSubItemDatas[i].id;
			int num = taskSubItemDatas [i].num;
			ConfigDailyQuestData task = ConfigDailyQuestDataMgr.Get (id);
			if (task.trigger.Equals ("challenge_score") && taskSubItemDatas [i].num < score) {
				taskSubItemDatas [i].num = Mathf.Clamp (score, 0, taskSubItemDatas [i].max);
			}

			// For example, with max 100 and num 90, a score of 120 stores 100 and fires
			// CompleteTask. Later calls start from num 100, which is not below max, so it does not
			// fire again.
			if (num < taskSubItemDatas [i].max && taskSubItemDatas [i].num >= taskSubItemDatas [i].max) {
				PluginRequest.Instance.CompleteTask (task.desc);
				Logger.Debug ("CompleteTask " + task.desc);
			}
		}
		SaveTaskSubDatas ();
	}

	public static void RefleshCoins(int coins)
	{
		for (int i = 0; i < taskSubItemDatas.Count; i++) {
			int id = taskSubItemDatas [i].id;
			int num = taskSubItemDatas [i].num;
			ConfigDailyQuestData task = ConfigDailyQuestDataMgr.Get (id);
			// "get_coins" adds up coins across calls, while "per_get_coins" keeps the largest
			// single amount. Both are clamped to max.
			if (task.trigger.Equals ("get_coins")) {
				taskSubItemDatas [i].num = Mathf.Clamp (taskSubItemDatas [i].num + coins, 0, taskSubItemDatas [i].max);
			}
			if (task.trigger.Equals ("per_get_coins") && coins > taskSubItemDatas [i].num) {
				taskSubItemDatas [i].num = Mathf.Clamp (coins, 0, taskSubItemDatas [i].max);
			}
			if (num < taskSubItemDatas [i].max && taskSubItemDatas [i].num >= taskSubItemDatas [i].max) {
				PluginRequest.Instance.CompleteTask (task.desc);
				Logger.Debug ("CompleteTask " + task.desc);
			}
		}
		SaveTaskSubDatas ();
	}

	/// <summary>
	/// Adds jump to every "jump_times" task. For example, num 95 with max 100 and jump 10 stores
	/// 100 and reports completion.
	/// </summary>
	public static void AddJump(int jump)
	{
		for (int i = 0; i < taskSubItemDatas.Count; i++) {
			int id = taskSubItemDatas[i].id;
			int num = taskSubItemDatas [i].num;
			ConfigDailyQuestData task = ConfigDailyQuestDataMgr.Get (id);
			if (task.trigger.Equals ("jump_times")) {
				taskSubItemDatas[i].num = Mathf.Clamp (taskSubItemDatas [i].num + jump, 0, taskSubItemDatas [i].max);
			}
			if (num < taskSubItemDatas [i].max && taskSubItemDatas [i].num >= taskSubItemDatas [i].max) {
				PluginRequest.Instance.CompleteTask (task.desc);
				Logger.Debug ("CompleteTask " + task.desc);
			}
		}
		SaveTaskSubDatas ();
	}

	/// <summary>
	/// Adds roll to every "ski_times" task, using the same completion check.
	/// </summary>
	public static void AddRoll(int roll)
	{
		for (int i = 0; i < taskSubItemDatas.Count; i++) {
			int id = taskSubItemDatas[i].id;
			int num = taskSubItemDatas [i].num;
			ConfigDailyQuestData task = ConfigDailyQuestDataMgr.Get (id);
			if (task.trigger.Equals ("ski_times")) {
				taskSubItemDatas[i].num = Mathf.Clamp (taskSubItemDatas [i].num + roll, 0, taskSubItemDatas [i].max);
			}
			if (num < taskSubItemDatas [i].max && taskSubItemDatas [i].num >= taskSubItemDatas [i].max) {
				PluginRequest.Instance.CompleteTask (task.desc);
				Logger.Debug ("CompleteTask " + task.desc);
			}
		}
		SaveTaskSubDatas ();
	}

	/// <summary>
	/// Adds exactly one to every "fly_times" task per call.
	/// </summary>
	public static void AddGameTimeOnce()
	{
		for (int i = 0; i < taskSubItemDatas.Count; i++) {
			int id = taskSubItemDatas[i].id;
			int num = taskSubItemDatas [i].num;
			ConfigDailyQuestData task = ConfigDailyQuestDataMgr.Get (id);
			if (task.trigger.Equals ("fly_times")) {
				taskSubItemDatas[i].num = Mathf.Clamp (taskSubItemDatas [i].num + 1, 0, taskSubItemDatas [i].max);
			}
			if (num < taskSubItemDatas [i].max && taskSubItemDatas [i].num >= taskSubItemDatas [i].max) {
				PluginRequest.Instance.CompleteTask (task.desc);
				Logger.Debug ("CompleteTask " + task.desc);
			}
		}
		SaveTaskSubDatas ();
	}

	/// <summary>
	/// Adds the amount to every "use_gold" task, clamped to that task's max.
	/// </summary>
	public static void AddSpeedGold(int gold)
	{
		for (int i = 0; i < taskSubItemDatas.Count; i++) {
			int id = taskSubItemDatas[i].id;
			int num = taskSubItemDatas [i].num;
			ConfigDailyQuestData task = ConfigDailyQuestDataMgr.Get (id);
			if (task.trigger.Equals ("use_gold")) {
				taskSubItemDatas [i].num = Mathf.Clamp (taskSubItemDatas [i].num + gold, 0, taskSubItemDatas [i].max);
			}
			if (num < taskSubItemDatas [i].max && taskSubItemDatas [i].num >= taskSubItemDatas [i].max) {
				PluginRequest.Instance.CompleteTask (task.desc);
				Logger.Debug ("CompleteTask " + task.desc);
			}
		}
		SaveTaskSubDatas ();
	}

	/// <summary>
	/// Adds the amount to every "use_diamond" task, clamped to that task's max.
	/// </summary>
	public static void AddSpeedDiamond(int diamond)
	{
		for (int i = 0; i < taskSubItemDatas.Count; i++) {
			int id = taskSubItemDatas[i].id;
			int num = taskSubItemDatas [i].num;
			ConfigDailyQuestData task = ConfigDailyQuestDataMgr.Get (id);
			if (task.trigger.Equals ("use_diamond")) {
				taskSubItemDatas [i].num = Mathf.Clamp (taskSubItemDatas [i].num + diamond, 0, taskSubItemDatas [i].max);
			}
			if (num < taskSubItemDatas [i].max && taskSubItemDatas [i].num >= taskSubItemDatas [i].max) {
				PluginRequest.Instance.CompleteTask (task.desc);
				Logger.Debug ("CompleteTask " + task.desc);
			}
		}
		SaveTaskSubDatas ();
	}

	/// <summary>
	/// Checks each picked-up entry against every task. A task matches only when
	/// trigger_args_list[0] equals the entry's item id. "pick_up_item" sums the counts and
	/// "per_pick_up_item" keeps the largest single count.
	/// </summary>
	public static void PickUpItem(List<ItemData> items)
	{
		for (int j = 0; j < items.Count; j++) {
			for (int i = 0; i < taskSubItemDatas.Count; i++) {
				int id = taskSubItemDatas [i].id;
				// The old num is read again for each picked-up entry, so completion is judged per
				// entry and fires on the first entry that reaches max.
				int num = taskSubItemDatas [i].num;
				ConfigDailyQuestData task = ConfigDailyQuestDataMgr.Get (id);
				if (task.trigger.Equals ("pick_up_item") && items [j].id == task.trigger_args_list[0]) {
					taskSubItemDatas [i].num = Mathf.Clamp (taskSubItemDatas [i].num + items[j].num, 0, taskSubItemDatas [i].max);
				}
				if (task.trigger.Equals ("per_pick_up_item") && items [j].id == task.trigger_args_list[0] &&items [j].num > taskSubItemDatas [i].num) {
					taskSubItemDatas [i].num = Mathf.Clamp (items [j].num, 0, taskSubItemDatas [i].max);
				}
				if (num < taskSubItemDatas [i].max && taskSubItemDatas [i].num >= taskSubItemDatas [i].max) {
					PluginRequest.Instance.CompleteTask (task.desc);
					Logger.Debug ("CompleteTask " + task.desc);
				}
			}
		}
		SaveTaskSubDatas ();
	}

	#region TaskData
	/// <summary>
	/// Sets the first task with this id, clamped to 0..max. Nothing is saved or notified when no
	/// task matches.
	/// </summary>
	public static void SetTaskNum(int taskId, int num)
	{
		for (int i = 0; i < taskSubItemDatas.Count; i++) {
			if(taskSubItemDatas[i].id == taskId){
				taskSubItemDatas [i].num = Mathf.Clamp (num, 0, taskSubItemDatas [i].max);
				SaveTaskSubDatas ();
				break;
			}
		}
	}

	public static void ClearAllTasks(){
		taskSubItemDatas.Clear ();
		SaveTaskSubDatas ();
	}

	/// <summary>
	/// Appends without checking for an existing id, so duplicate task ids are possible.
	/// </summary>
	public static void AddTask(int taskId, int cur, int max, int getmask)
	{
		taskSubItemDatas.Add(new TaskItemData(taskId, cur, max, getmask));
		SaveTaskSubDatas();
	}

	/// <summary>
	/// Counts tasks whose progress has reached max.
	/// </summary>
	public static int GetFinishTaskNum()
	{
		int num = 0;
		for (int i = 0; i < taskSubItemDatas.Count; i++) {
			TaskItemData task = taskSubItemDatas [i];
			if (task.num >= task.max) {
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Indexes by list position, not by task id. A getTask value other than 0 means the reward was
	/// taken.
	/// </summary>
	public static bool IsTaskRewardHasGot(int num)
	{return taskSubItemDatas[num].getTask != 0;}

	public static void SetTaskRewardHasGot(int num)
	{
		taskSubItemDatas[num].getTask = 1;
		SaveTaskSubDatas();
	}

	public static int GetTaskNum()
	{
		return taskSubItemDatas.Count;
	}

	public static TaskItemData GetTask(int index)
	{
		return taskSubItemDatas[index];
	}

	/// <summary>
	/// Checks the reward flag of the first finishNum entries by list position. It returns true at
	/// the first entry whose reward is not yet taken.
	/// </summary>
	public static bool CanGetTaskReward()
	{
		int finishNum = GetFinishTaskNum ();
		for (int i = 0; i < finishNum; i++) {
			if (!IsTaskRewardHasGot(i)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Every task change ends here, so saving and firing taskChangeAction always happen together.
	/// </summary>
	public static void SaveTaskSubDatas()
	{
		DataMgr.SetDatas(DataKeyDef.kPlayerTaskSubDatasFlag,taskSubItemDatas);
		if (GameAction.taskChangeAction != null) {
			GameAction.taskChangeAction ();
		}
	}

	#endregion // TaskData

	// DungeonSubData
	#region DungeonSubData
	public static void CheckDungeon() {
		int min = 0;
		int max = 0;
		GetDungeonMinMax (ref min, ref max);

		if (dungeonData.cur == 0 || max < min) {
			dungeonData.cur = ConfigDungeonDataMgr.GetPTDugeonList (1) [0].id;
			ClearDungeon ();
			SetDungeonStar (dungeonData.cur, 0);
		}
	}

	/// <summary>
	/// Once records exist, only ids from the lowest recorded dungeon up to the frontier are
	/// accepted; other ids are ignored. With no records, min stays above max and the id goes
	/// straight to _SetDungeonStar.
	/// </summary>
	public static void SetDungeonStar(int dungeon, int star)
	{
		if (ConfigDungeonDataMgr.Get (dungeon) == null) {
			return;
		}

		int max = 0;
		int min = 0;
		GetDungeonMinMax(ref min, ref max);

		if (min <= max) {
			if (dungeon <= max && dungeon >= min) {
				_SetDungeonStar (dungeon, star, max);
			}
		} else {
			_SetDungeonStar (dungeon, star, max);
		}
	}

	/// <summary>
	/// Stars are clamped to 1..3 for dungeons below the frontier and to 0..3 for the frontier
	/// itself, so only the frontier can hold 0 stars. When max is int.MinValue (no records) any id
	/// is allowed and gets 0..3.
	/// </summary>
	private static void _SetDungeonStar(int dungeon, int star, int max)
	{
		if (max != int.MinValue && dungeon > max) {
			return;
		}
		bool spare = false;
		for (int j = 0; j < dungeonSubDatas.Count; ++j)
		{
			if (dungeonSubDatas [j].dung_id == dungeon) {
				dungeonSubDatas [j].dung_st = dungeon != max ? Mathf.Clamp (star, 1, 3) : Mathf.Clamp (star, 0, 3);
				spare = true;
				break;
			}
		}
		if (!spare)
			dungeonSubDatas.Add(new DungeonSubData(dungeon, dungeon != max && max != int.MinValue ? Mathf.Clamp(star, 1, 3) : Mathf.Clamp(star, 0, 3)));
		SaveDungeonSubDatas();
	}

	/// <summary>
	/// Finds the lowest and highest recorded ids. If the highest one has stars and its config names
	/// an existing next_id, max moves to that id, making it the frontier. For example, records
	/// {101:3, 102:2} with 102's next_id 103 give min 101 and max 103. With no records, min stays
	/// int.MaxValue and max stays int.MinValue.
	/// </summary>
	public static void GetDungeonMinMax(ref int min, ref int max)
	{
		min = int.MaxValue;
		max = int.MinValue;
		int star = 0;
		for(int j = 0, jmax = dungeonSubDatas.Count; j < jmax; ++j){
			if (dungeonSubDatas [j].dung_id < min) {
				min = dungeonSubDatas [j].dung_id;
			}
			if (dungeonSubDatas [j].dung_id > max) {
				max = dungeonSubDatas [j].dung_id;
				star = dungeonSubDatas [j].dung_st;
			}
		}
		int nextid = 0;
		if (max > 0) {
			nextid = ConfigDungeonDataMgr.Get (max).next_id;
		}
		if (max != int.MinValue && star > 0 && nextid > 0 && ConfigDungeonDataMgr.Get(nextid) != null) {
			max = ConfigDungeonDataMgr.Get (max).next_id;
		}
	}

	/// <summary>
	/// Returns the stars of the first matching record, or 0 when the dungeon has no record.
	/// </summary>
	public static int GetDungeonStar(int dungeonId)
	{
		for(int j = 0, jmax = dungeonSubDatas.Count; j < jmax; ++j)
		{
			if (dungeonSubDatas [j].dung_id == dungeonId) {
				return dungeonSubDatas [j].dung_st;
			}
		}
		return 0;
	}

    public static void ClearDungeon(){
		dungeonSubDatas.Clear();
		SaveDungeonSubDatas();
	}

	/// <summary>
	/// Sums the stars of every record. A frontier record holding 0 stars adds nothing.
	/// </summary>
	public static int GetAllDungeonStar(){
		int star = 0;
		for(int j = 0, jmax = dungeonSubDatas.Count; j < jmax; ++j)
		{
			star += dungeonSubDatas[j].dung_st;
		}
		return star;
	}

	/// <summary>
	/// Gives 1 star to each dungeon in list 1 that has none, in list order, because SetDungeonStar
	/// accepts an id only up to the current frontier. It then makes the last dungeon of the list
	/// current.
	/// </summary>
	public static void PassAllDungeon()
	{
		List<ConfigDungeonData> lists = ConfigDungeonDataMgr.GetPTDugeonList (1);
		for (int i = 0; i < lists.Count; i++) {
			int curStar = GetDungeonStar (lists [i].id);
			if (curStar <= 0) {
				SetDungeonStar (lists[i].id, 1);
			}
		}

		dungeonData.cur = lists[lists.Count - 1].id;
	} 

    /// <summary>
    /// Every dungeon record change ends here, so saving and firing dungeonChangeAction always
    /// happen together.
    /// </summary>
    public static void SaveDungeonSubDatas() {
        DataMgr.SetDatas(DataKeyDef.kPlayerDungeonSubDatasFlag, dungeonSubDatas);
        if (GameAction.dungeonChangeAction != null) {
            GameAction.dungeonChangeAction();
        }
    }
	#endregion // DungeonSubData

	// PurchaseData
	#region PurchaseData

	public static void SetPurchaseData(List<PurchaseData> lists)
	{
		// Merges by purchase_id: a matching entry takes both the timestamp and the count, and any
		// other entry is appended. The list is saved once after the merge.
		for (int i = 0; i < lists.Count; i++) {
			bool spare = false;
			for (int j = 0; j < purchaseDatas.Count; ++j)
			{
				if (purchaseDatas[j].purchase_id == lists[i].purchase_id) {
					purchaseDatas [j].buy_timestamp = lists [i].buy_timestamp;
					purchaseDatas [j].buy_num = lists [i].buy_num;
					spare = true;
					break;
				}
			}

			if (!spare)
			{
				purchaseDatas.Add(new PurchaseData(lists[i].purchase_id, lists[i].buy_timestamp, lists[i].buy_num));
			}
		}
		SavePurchaseDatas();
	}

	/// <summary>
	/// Updates only buy_num on an existing entry. A new entry gets the current Clock seconds as its
	/// timestamp.
	/// </summary>
	public static void SetPurchaseData(int id, int num)
	{
		bool spare = false;
		for (int j = 0; j < purchaseDatas.Count; ++j)
		{
			if (purchaseDatas[j].purchase_id == id) {
				purchaseDatas [j].buy_num = num;
				spare = true;
				break;
			}
		}

		if (!spare)
		{
			purchaseDatas.Add(new PurchaseData(id, (int)Singleton<Clock>.Instance.seconds, num));
		}
		SavePurchaseDatas();
	}

	/// <summary>
	/// Overwrites both buy_num and the timestamp, or appends an entry with both values.
	/// </summary>
	public static void SetPurchaseData(int id, int timestamp, int num)
	{
		bool spare = false;
		for (int j = 0; j < purchaseDatas.Count; ++j)
		{
			if (purchaseDatas[j].purchase_id == id) {
				purchaseDatas [j].buy_num = num;
				purchaseDatas [j].buy_timestamp = timestamp;
				spare = true;
				break;
			}
		}
		if (!spare)
		{
			purchaseDatas.Add(new PurchaseData(id, timestamp, num));
		}
		SavePurchaseDatas();
	}
	/// <summary>
	/// Returns null when no entry has this purchase id.
	/// </summary>
	public static PurchaseData GetPurchaseDataById(int id){
		PurchaseData purchase = purchaseDatas.Find (purchase => purchase.purchase_id == id);
		if (purchase != null) {
			return purchase;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Zeroes the counts and timestamps but keeps the entries.
	/// </summary>
	public static void ClearAllPurchaseDatas()
	{
		for(int i=0; i<purchaseDatas.Count; i++)
		{
			purchaseDatas [i].buy_num = 0;
			purchaseDatas [i].buy_timestamp = 0;
		}
		SavePurchaseDatas();
	}

    public static void SavePurchaseDatas() {
        DataMgr.SetDatas("Player_PurchaseDataFlag", purchaseDatas);
    }

	/// <summary>
	/// True only when the gift bag has a UI config and its purchase config's valid field is not 0.
	/// The purchase config is dereferenced without a null check.
	/// </summary>
	public static bool PurchaseUsedByBagId(int giftBagId){
		ConfigGiftBagUIData uiData = ConfigGiftBagUIDataMgr.Get (giftBagId);
		if (uiData != null) {
			if (ConfigPurchaseDataMgr.Get(uiData.purchase_id).valid != 0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true while buying is still allowed. It returns false when the bag has neither a
	/// purchase config nor a nonzero cost_type, when a quota 1 purchase has been bought once, or
	/// when a quota 2 purchase has reached quota_num. A bag with no purchase config but a nonzero
	/// cost_type skips the quota checks and returns true.
	/// </summary>
	public static bool HasBuyPurchase(int bagId){
		ConfigGiftBagUIData uiData = ConfigGiftBagUIDataMgr.Get (bagId); 
		ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get (uiData.purchase_id);
		List<ConfigPurchaseData> purchaseLists = new List<ConfigPurchaseData> ();

		Logger.Debug ("uiData.cost_type == " + uiData.cost_type);
		if (purchaseData == null && uiData.cost_type == 0) {
			Logger.Debug ("没有该计费点!");
			return false;
		} 

		// Gift bag records are keyed by the bag id as a string, so the int id is formatted to
		// match.
		string id = string.Format ("{0}", bagId);

		GiftBagData giftBagData = GetGiftBagDataById (id);
		if (giftBagData != null && giftBagData.buy_num >= 1 && purchaseData != null && purchaseData.quota == 1) {
			Logger.Debug ("已购买过限购类型为1的该礼包! " + id);
			return false;
		}

		if (purchaseData != null) {
			PurchaseData purchaseInfo = GetPurchaseDataById (purchaseData.id);
			if (purchaseInfo != null) {
				if (purchaseData.quota == 2 && purchaseInfo.buy_num >= purchaseData.quota_num) {
					Logger.Debug ("已购买过限购类型为2的该礼包! " + id);
					return false;
				}
			}
		}
		return true;
	}
    #endregion // PurchaseData  
    #region RankInfo

    /// <summary>
    /// Replaces the list reference with the caller's list and saves it, so later changes the caller
    /// makes to that list also change rankDatas.
    /// </summary>
    public static void SetRankDatas(List<RankInfo> datas) {
        rankDatas = datas;
        DataMgr.SetDatas(DataKeyDef.kPlayerRankDataFlag, rankDatas);
    }

    public static List<RankInfo> GetRankDatas() {
        return rankDatas;
    }

    /// <summary>
    /// Picks five entries around the given rank. Lists shorter than five are copied whole. If the
    /// rank is missing, the first three and last two are taken: with 10 entries, indexes 0, 1, 2,
    /// 8, 9. An index of 3 or less takes the first five, one of Count-2 or more takes the last
    /// five, and otherwise it takes index-2..index+2, so index 6 gives 4..8.
    /// </summary>
    public static List<RankInfo> GetFiveRankDatas(int rank, List<RankInfo> datas) {
        List<RankInfo> lists = new List<RankInfo>();
        if (datas.Count < 5) {
            lists.AddRange(datas);
            return lists;
        }

        int index = -1;
        for (int i = 0; i < datas.Count; i++) {
            if (rank == datas[i].rank) {
                index = i;
                break;
            }
        }
        if (index < 0) {
            for (int i = 0; i < 3; i++) {
                lists.Add(datas[i]);
            }
            for (int j = datas.Count - 2; j < datas.Count; j++) {
                lists.Add(datas[j]);
            }
        } else if (index <= 3) {
            for (int i = 0; i < 5; i++) {
                lists.Add(datas[i]);
            }
        } else if (index >= datas.Count - 2 && index <= datas.Count) {
            for (int i = datas.Count - 5; i < datas.Count; i++) {
                lists.Add(datas[i]);
            }
        } else {
            for (int i = index - 2; i < index + 3; i++) {
                lists.Add(datas[i]);
            }
        }
        return lists;
    }

    /// <summary>
    /// True unless an entry from this device has a score equal to or above the given score. With no
    /// entry from this device the result is true.
    /// </summary>
    public static bool BiggerThanLastHighScore(int score, List<RankInfo> datas) {
        bool bigger = true;
        for (int i = 0; i < datas.Count; i++) {
            if (datas[i].device_id == SystemInfo.deviceUniqueIdentifier) {
                if (score <= datas[i].score) {
                    bigger = false;
                    break;
                }
            }
        }
        return bigger;
    }

    #endregion // RankInfo

	#region GiftBagData
	/// <summary>
	/// Merges by the string giftBagId: a matching entry takes all three values, and any other entry
	/// is appended. The list is saved once after the merge.
	/// </summary>
	public static void SetGiftBagData(List<GiftBagData> lists)
	{
		for (int i = 0; i < lists.Count; i++) {
			bool spare = false;
			for (int j = 0; j < giftBagDatas.Count; ++j)
			{
				if (giftBagDatas[j].giftBagId.Equals(lists[i].giftBagId)) {
					giftBagDatas [j].open_timestamp = lists [i].open_timestamp;
					giftBagDatas [j].open_times = lists [i].open_times;
					giftBagDatas [j].buy_num = lists [i].buy_num;
					spare = true;
					break;
				}
			}

			if (!spare)
			{
				giftBagDatas.Add(new GiftBagData(lists[i].giftBagId, lists[i].open_timestamp, lists[i].open_times, lists[i].buy_num));
			}
		}
		SaveGiftBagDatas();
	}

	/// <summary>
	/// Updates only buy_num on an existing entry. A new entry starts with the current Clock seconds
	/// and an open count of 1.
	/// </summary>
	public static void SetGiftBagDataBuyNum(string id, int buy_num)
	{
		bool spare = false;
		for (int j = 0; j < giftBagDatas.Count; ++j)
		{
			if (giftBagDatas[j].giftBagId.Equals(id)) {
				giftBagDatas [j].buy_num = buy_num;
				spare = true;
				break;
			}
		}

		if (!spare)
		{
			giftBagDatas.Add(new GiftBagData(id, (int)Singleton<Clock>.Instance.seconds, 1, buy_num));
		}
		SaveGiftBagDatas();
	}
		
	/// <summary>
	/// Updates only open_times on an existing entry. A new entry gets the current Clock seconds and
	/// a buy count of 0.
	/// </summary>
	public static void SetGiftBagData(string id, int opentimes)
	{
		bool spare = false;
		for (int j = 0; j < giftBagDatas.Count; ++j)
		{
			if (giftBagDatas[j].giftBagId.Equals(id)) {
				giftBagDatas [j].open_times = opentimes;
				spare = true;
				break;
			}
		}

		if (!spare)
		{
			giftBagDatas.Add(new GiftBagData(id, (int)Singleton<Clock>.Instance.seconds, opentimes, 0));
		}
		SaveGiftBagDatas();
	}

	/// <summary>
	/// Overwrites open_times and open_timestamp, or appends an entry with a buy count of 0.
	/// </summary>
	public static void SetGiftBagData(string id, int timestamp, int opentimes)
	{
		bool spare = false;
		for (int j = 0; j < giftBagDatas.Count; ++j)
		{
			if (giftBagDatas[j].giftBagId.Equals(id)) {
				giftBagDatas [j].open_times = opentimes;
				giftBagDatas [j].open_timestamp = timestamp;
				spare = true;
				break;
			}
		}
		if (!spare)
		{
			giftBagDatas.Add(new GiftBagData(id, timestamp, opentimes, 0));
		}
		SaveGiftBagDatas();
	}
	/// <summary>
	/// Returns null when no entry has this id.
	/// </summary>
	public static GiftBagData GetGiftBagDataById(string id){
		GiftBagData giftBag = giftBagDatas.Find (giftBag => giftBag.giftBagId.Equals(id));
		if (giftBag != null) {
			return giftBag;
		} else {
			return null;
		}
	}

	/// <summary>
	/// Zeroes the timestamps, open counts and buy counts but keeps the entries, so the quota 1
	/// check in HasBuyPurchase passes again afterwards.
	/// </summary>
	public static void ClearAllGiftBagDatas()
	{
		for(int i=0; i<giftBagDatas.Count; i++)
		{
			giftBagDatas [i].open_timestamp = 0;
			giftBagDatas [i].open_times = 0;
			giftBagDatas [i].buy_num = 0;
		}
		SaveGiftBagDatas();
	}

	public static void SaveGiftBagDatas() {
		DataMgr.SetDatas("Player_GiftBagDataFlag", giftBagDatas);
	}
	#endregion // GiftBagData
}
