/*
 * Describes shop entries whose item and end_time fields hold JSON text, and caches them in a
 * static dictionary keyed by id that is loaded on first use. The entry getters parse item again on
 * every call with the CodeTitans JSON reader. The manager's list queries filter the cached entries
 * by type, by the valid flag and by type_mode, and GetFlyAwayItemsList and GetInGameShopItemData
 * build on GetShopDataByType. CurShopItemData is a static slot that any caller can read or
 * replace.
 */
using System.Collections.Generic;
using CodeTitans.JSon;

public class ConfigItemShopData : ConfigBase
{
    public int id;
    public int type;
    public int bless;
    public int type_inf;
    public int type_mode;
    public int price_type;
    public int price;

    public string price_icon;
    public string desc;
    public string name;
    public string item;
    public string icon;
    public string hot_icon;

    public string begin_time;
    public string end_time;

    public string caption;
    public int sort_index;
    public int can_buy;
    public int use_flag;
    public int valid;

    /// <summary>
    /// An entry counts as valid only when valid equals 1; any other value hides it from
    /// GetShopDataByType and the queries built on it.
    /// </summary>
    public bool Valid()
    {
        return valid == 1;
    }

    public string GetRewardByBaseID()
    {
        var reader = new JSonReader();

        // item must be JSON object text; base_id comes back as its string value, or as an empty
        // string when the key is absent.
        IJSonObject jsonObj = reader.ReadAsJSonObject(item);
        if (jsonObj.Contains("base_id"))
        {
            return jsonObj["base_id"].StringValue;
        }

        return string.Empty;
    }

    public int GetItemId()
    {
        var reader = new JSonReader();

        IJSonObject jsonObj = reader.ReadAsJSonObject(item);
        if (jsonObj.Contains("base_id"))
        {
            int itemId = 0;
            // Returns 0 both when base_id is missing and when its text is not an integer, so
            // callers cannot tell these cases apart from an id of 0.
            if (int.TryParse(jsonObj["base_id"].StringValue, out itemId))
            {
                return itemId;
            }
           
        }

        return 0;
    }

    public int GetItemNum()
    {
        var reader = new JSonReader();

        IJSonObject jsonObj = reader.ReadAsJSonObject(item);
        // A missing num means a quantity of 1.
        if (jsonObj.Contains("num"))
        {
            return jsonObj["num"].Int32Value;
        }

        return 1;
    }

    public bool IsCharacterLibao(int baseId)
    {
        var reader = new JSonReader();
        IJSonObject jsonObj = reader.ReadAsJSonObject(item);
        // Expects item to hold an "item" array of objects with base_id; returns true on the first
        // element whose base_id equals baseId, and false when none match or the array is absent.
        if (jsonObj.Contains("item"))
        {
            IJSonObject items = jsonObj["item"];
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i]["base_id"].Int32Value == baseId)
                    return true;
            }
            return false;
        }
        
        return false;
    }

    public int GetEndTimestamp()
    {
        if (!string.IsNullOrEmpty(end_time))
        {
            var reader = new JSonReader();
            // end_time is a JSON array of six integers read by position as year, month, day, hour,
            // minute and second (element 3 is the hour) and handed to Utils.TimestampInSecond; a
            // null or empty end_time gives 0.
            IJSonObject jsonObj = reader.ReadAsJSonObject(end_time);
            int year = jsonObj[0].Int32Value; 
            int month = jsonObj[1].Int32Value;  
            int day = jsonObj[2].Int32Value; 
            int hour = jsonObj[3].Int32Value;  
            int minute = jsonObj[4].Int32Value;
            int second = jsonObj[5].Int32Value;
			return Utils.TimestampInSecond(year, month, day, hour, minute, second);
        }
		return 0;
    }

    public void Init()
    {
        
    }
}

public static class ConfigItemShopDataMgr
{
    private static Dictionary<int, ConfigItemShopData> _itemShopDataDict;

    /// <summary>
    /// Plain shared holder with no loading or checks of its own; it returns whatever was last set,
    /// and null until then.
    /// </summary>
    private static ConfigItemShopData curShopItemData;
    public static ConfigItemShopData CurShopItemData
    {
        get
        {
            return curShopItemData;
        }
        set
        {
            curShopItemData = value;
        }
    }

    /// <summary>
    /// 添加一个道具商店数据，如果已经存在则覆盖
    /// </summary>
    /// <param name="data"></param>
    public static void Add(ConfigItemShopData data)
    {
        if (_itemShopDataDict == null)
        {
            _itemShopDataDict = new Dictionary<int, ConfigItemShopData>();
        }

        // Duplicate ids keep the last record added.
        if (_itemShopDataDict.ContainsKey(data.id))
        {
            _itemShopDataDict[data.id] = data;
        }
        else
        {
            _itemShopDataDict.Add(data.id, data);
        }
    }

    public static ConfigItemShopData Get(int id)
    {
        if (_itemShopDataDict == null)
        {
            Load();
        }

        if (_itemShopDataDict.ContainsKey(id))
        {
            return _itemShopDataDict[id];
        }

        return null;
    }

    public static List<ConfigItemShopData> GetShopDataByType(int type)
    {
        if (_itemShopDataDict == null)
        {
            Load();
        }

        List<ConfigItemShopData> list = new List<ConfigItemShopData>();

        foreach (var item in _itemShopDataDict)
        {
            // Both conditions must hold, a matching type and valid == 1; a new list is returned on
            // each call.
            if (item.Value.type == type && item.Value.Valid())
            {
                list.Add(item.Value);
            }
        }

        return list;
    }

    /// <summary>
    /// 取得某类型的所有道具列表，以type_mode区分出是冒险还是无尽模式，type_mode :1表示冒险模式 ；0表示无尽模式；2表示两种模式都显示
    /// </summary>
    /// <param name="type"></param>
    /// <param name="typemode"></param>
    /// <returns></returns>
    public static List<ConfigItemShopData> GetShopDataByTypeMode(int type, int typemode)
    {
        if (_itemShopDataDict == null)
        {
            Load();
        }
        List<ConfigItemShopData> list = new List<ConfigItemShopData>(_itemShopDataDict.Values);
        List<ConfigItemShopData> backlist = new List<ConfigItemShopData>();
        for (int i = 0; i < list.Count; i++)
        {
            // type_mode 2 matches any requested mode, e.g. typemode 1 keeps entries with type_mode
            // 1 or 2 and drops 0; unlike GetShopDataByType, valid is not checked here.
            if (list[i].type == type && (list[i].type_mode == typemode || list[i].type_mode == 2))
            {
                backlist.Add(list[i]);
            }
        }
        return backlist;
    }


    /// <summary>
    /// 获取溅屏界面道具数据
    /// </summary>
    /// <returns></returns>
    public static List<ConfigItemShopData> GetFlyAwayItemsList(IKupaoMode.Types modeType)
    {
        // Valid type 1 entries come first, followed by valid type 2 entries, and filtering keeps
        // that order.
        List<ConfigItemShopData> list = GetShopDataByType(1);     //基础
        list.AddRange(GetShopDataByType(2));                    //神秘大礼道具

        switch (modeType)
        {
            case IKupaoMode.Types.Task:

                // Walking from the end lets entries be removed without skipping the one that
                // shifts into the freed index; Task drops entries with type_mode 0.
                for (int i = list.Count - 1; i > -1; i--)
                {
                    if (list[i].type_mode == 0)
                        list.Remove(list[i]);
                }
                return list;

            case IKupaoMode.Types.Infinite:

                // Infinite drops entries with type_mode 1, keeping 0 and 2.
                for (int i = list.Count - 1; i > -1; i--)
                {
                    if (list[i].type_mode == 1)
                        list.Remove(list[i]);
                }
                return list;

        }
        // Any other mode gives null rather than an empty list.
        return null;
    }




    public static ConfigItemShopData GetInGameShopItemData(int itemId)
    {

        // Only valid type 2 entries are searched, and each candidate's item JSON is parsed to
        // compare its base_id; the first match wins, and null means none matched.
        List<ConfigItemShopData> list = GetShopDataByType(2);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].GetItemId() == itemId)
            {
                return list[i];
            }
        }
        
        return null;
    }


    public static void Load()
    {
        if (_itemShopDataDict == null)
        {
            // The dictionary is created before the table is read, so after Load it is non-null
            // even for an empty table and later lookups do not reload.
            _itemShopDataDict = new Dictionary<int, ConfigItemShopData>();
            ConfigItemShopData[] itemShopDataArr = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigItemShopData>();

            if (itemShopDataArr != null && itemShopDataArr.Length > 0)
            {
                for (int i = 0; i < itemShopDataArr.Length; ++i)
                {
                    // Init runs on each entry before it is stored.
                    itemShopDataArr[i].Init();
                    Add(itemShopDataArr[i]);
                }
            }
            else
            {
                Logger.Debug("道具商店配置表数据为null。");
            }
        }
    }
}
