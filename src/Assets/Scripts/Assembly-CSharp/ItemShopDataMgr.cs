/*
 * Builds two static maps from item id to whether that shop item starts out selected, one for task
 * mode and one for infinite mode. Each init creates its dictionary on first use or clears it, then
 * walks that mode's config item list, skipping null entries. For task mode, a dungeon with a
 * nonzero use_flag selects items the player owns; otherwise each item's use_flag picks a slot from
 * a three-slot default table. The dictionaries stay null until their init has run.
 */
using System.Collections.Generic;

public class ItemShopDataMgr
{
    public static Dictionary<int, bool> TaskStartUsingItemDict;
    public static Dictionary<int, bool> InfiniteStartUsingItemDict;
    #region 常规模式（任务）
    public static void InitTaskStartUsingItemDict(int dungeonId)
    {
        if (TaskStartUsingItemDict == null)
        {
            TaskStartUsingItemDict = new Dictionary<int, bool>();
        }
        else
        {
            TaskStartUsingItemDict.Clear();
        }
        // FlyAway stays 0 when dungeonId is 0, so no dungeon is looked up and the default table
        // decides.
        int FlyAway = 0;
        if (dungeonId != 0)
        {
            ConfigDungeonData kDungeon = ConfigDungeonDataMgr.Get(dungeonId);
            FlyAway = kDungeon.use_flag;
        }
        List<ConfigItemShopData> itemsList = ConfigItemShopDataMgr.GetFlyAwayItemsList(IKupaoMode.Types.Task);
        for (int i = 0; i < itemsList.Count; i++)
        {
            if (itemsList[i] != null)
            {
                bool UseFlag = false;
                if (FlyAway == 0)
                {
                    if (itemsList[i].use_flag > 0)
                    {
                        List<int> ItemCheck = GetItemCheck();
                        // use_flag is a 1-based index into the three slots, so valid values are 1
                        // to 3; with default flag 1 the table is [0,0,1], so use_flag 3 selects
                        // and use_flag 1 does not.
                        UseFlag = ItemCheck[itemsList[i].use_flag - 1] != 0;
                    }
                }
                else
                {
                    // Here selection means the player holds at least one of the item.
                    UseFlag = GameData.GetItemNum(itemsList[i].GetItemId()) > 0;
                }
                // Add throws if two list entries share an item id.
                TaskStartUsingItemDict.Add(itemsList[i].GetItemId(), UseFlag);
            }
        }
    }
  
    /// <summary>
    /// Maps the global default flag to three on/off slots: 0 turns none on, 1 only the third, 2
    /// only the first, and any other value all three.
    /// </summary>
    private static List<int> GetItemCheck()
    {
        List<int> ItemCheck = new List<int>();
        int defaultFlag = ConfigGiftDefaultDataMgr.all_item_default_flag;
        if (defaultFlag == 0)
        {
            ItemCheck.Add(0);
            ItemCheck.Add(0);
            ItemCheck.Add(0);
        }
        else if (defaultFlag == 1)
        {
            ItemCheck.Add(0);
            ItemCheck.Add(0);
            ItemCheck.Add(1);
        }
        else if (defaultFlag == 2)
        {
            ItemCheck.Add(1);
            ItemCheck.Add(0);
            ItemCheck.Add(0);
        }
        else
        {
            ItemCheck.Add(1);
            ItemCheck.Add(1);
            ItemCheck.Add(1);
        }

        return ItemCheck;
    }
    #endregion
    #region 无尽

    public static void InitInfiniteStartUsingItemDict()
    {
        if (InfiniteStartUsingItemDict == null)
        {
            InfiniteStartUsingItemDict = new Dictionary<int, bool>();
        }
        else
        {
            InfiniteStartUsingItemDict.Clear();
        }

        List<ConfigItemShopData> itemsList = ConfigItemShopDataMgr.GetFlyAwayItemsList(IKupaoMode.Types.Infinite);
        for (int i = 0; i < itemsList.Count; i++)
        {
            if (itemsList[i] != null)
            {
                bool UseFlag = false;
                // Infinite mode never checks owned counts; only the default table applies.
                if (itemsList[i].use_flag > 0)
                {
                    List<int> ItemCheck = GetItemCheck();
                    UseFlag = ItemCheck[itemsList[i].use_flag - 1] != 0;
                }
                InfiniteStartUsingItemDict.Add(itemsList[i].GetItemId(), UseFlag);
            }
        }
    }
    #endregion
}
