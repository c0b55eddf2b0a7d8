/*
 * Caches item config records in a static dictionary keyed by item id, filled from the
 * ConfigManager table on first use. Get, GetIdByBagType and Loop each call Load while the
 * dictionary is null, and the type/sub_type lookup runs through Loop. The fragment checks only
 * compare the id with fixed ranges and never touch the table.
 */
using System.Collections.Generic;

public class ConfigItemData : ConfigBase
{
    public int id;
    public string name;
    public int type;
    public int sub_type;
    public int score_add;
    public int gold_add;
    public int hp_add;
    public float energy_add;
    public int attract;
    public int[] buffs;
    public int conv_id;

    public string desc;
    public string model;
    public string icon;

    public int score_hud;
    public int hit_flags;
    public string hit_effect;
    public string hit_ui_effect;
    public string hit_soundfx;
    public float snd_trigger_dist;

    public int bag_type; //道具背包索引，0表示不放背包，1对应装备背包，2对应消耗背包，3契约兽
    public int bag_goto;    //如果是包裹里的道具要使用道具，跳转到道具使用界面的页数
}

public static class ConfigItemDataMgr
{
    public enum ItemType { Player = 1 }   //签到奖励类型: 1=角色
    private static Dictionary<int, ConfigItemData> _itemDataDict;   //key是道具基础ID
	private static int[] treasureIds = new int[2];
	private static int[] letterIds = new int[2];
	private static int[] wordIds = new int[4];
	private static int[] rainbowIds = new int[1];
	private static int[] treasureIds2 = new int[2];

    /// <summary>
    /// 添加一个道具数据，如果已经存在则覆盖
    /// </summary>
    /// <param name="data"></param>
    public static void Add(ConfigItemData data)
    {
        // The dictionary is created here on first Add; Load does not create it itself, so an empty
        // table leaves it null.
        if (_itemDataDict == null)
        {
            _itemDataDict = new Dictionary<int, ConfigItemData>();
        }

        // A later record with the same id replaces the earlier one, so the last duplicate in the
        // table wins.
        if (_itemDataDict.ContainsKey(data.id))
        {
            _itemDataDict[data.id] = data;
        } else {
            _itemDataDict.Add(data.id, data);
        }
    }

    public static ConfigItemData Get(int id)
    {
        if (_itemDataDict == null)
        {
            Load();
        }

        if (_itemDataDict.ContainsKey(id))
        {
            return _itemDataDict[id];
        }

        return null;
    }

    public static List<int> GetIdByBagType(int bagType)
    {
        if (_itemDataDict == null)
        {
            Load();
        }
        // A new list is built on each call and is empty when no item has the given bag_type.
        List<int> ids = new List<int>();
        foreach(var item in _itemDataDict){
            if (item.Value.bag_type == bagType)
                ids.Add(item.Value.id);
        }
        return ids;
    }

    public static ConfigItemData Get(ItemDef.Types type, ItemDef.SubTypes subType)
    {
        ConfigItemData itemData = null;

        // The predicate returns true on the first record matching both type and sub_type, which
        // stops Loop, so the result is the first match in dictionary enumeration order, or null if
        // none match.
        Loop((ConfigItemData cid)=>{
            if (cid.type == (int) type && cid.sub_type == (int) subType)
            {
                itemData = cid;
                return true;
            }

            return false;
        });

        return itemData;
    }

    public static bool IsPetFragment(int itemId)
    {
        // Inclusive range: 22008 and 22030 return true, 22031 returns false.
        if (itemId >= 22008 && itemId <= 22030)
        {
            return true;
        }
        return false;
    }

    public static bool IsPlayerFragment(int itemId)
    {
        // Two inclusive ranges are accepted, e.g. 22007 and 22101 return true while 22100 returns
        // false.
        if ((itemId >= 22006 && itemId <= 22007) ||
                (itemId >= 22101 && itemId <= 22106))
        {
            return true;
        }
        return false;
    }

    public static bool IsPartnerFragment(int itemId)
    {
        if (itemId >= 22501 && itemId <= 22599)
        {
            return true;
        }
        return false;
    }

    public static void Loop(System.Predicate<ConfigItemData> func)
    {
        if (_itemDataDict == null)
        {
            Load();
        }

        foreach(var item in _itemDataDict)
        {
            // The walk ends as soon as the predicate returns true; a predicate that always returns
            // false visits every record.
            if (func(item.Value))
            {
                break;
            }
        }
    }

    public static void Load()
    {
        // The table is read only while the dictionary is null, so records added through Add before
        // any lookup keep the table from being loaded.
        if (_itemDataDict == null)
        {
            ConfigItemData[] itemDataArr = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigItemData>();

            if (itemDataArr != null && itemDataArr.Length > 0)
            {
                for (int i = 0; i < itemDataArr.Length; ++i)
                {
                    Add(itemDataArr[i]);
                }
            } else {
                Logger.Debug("道具配置表数据为null。");
            }
        }
    }
}
