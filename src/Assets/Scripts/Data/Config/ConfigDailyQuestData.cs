/*
 * Caches daily quest rows by id, loading them lazily from the ConfigManager singleton. Load calls
 * Init on each row, so its JSON trigger_args are already expanded into trigger_args_list by the
 * time Get returns it. GetMax then picks the goal count out of that list according to the trigger
 * name.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ConfigDailyQuestDataMgr
{
    private static Dictionary<int, ConfigDailyQuestData> _dailyQuestDataDict = null;

    public static void Add(ConfigDailyQuestData data)
    {
        if (null == _dailyQuestDataDict)
        {
            _dailyQuestDataDict = new Dictionary<int, ConfigDailyQuestData>();
        }

        if (_dailyQuestDataDict.ContainsKey(data.id))
        {
            _dailyQuestDataDict[data.id] = data;
        }
        else
        {
            _dailyQuestDataDict.Add(data.id, data);
        }
    }

    public static ConfigDailyQuestData Get(int id)
    {
        if (null == _dailyQuestDataDict)
        {
            Load();
        }

        if (_dailyQuestDataDict.ContainsKey(id))
        {
            return _dailyQuestDataDict[id];
        }

        return null;
    }

    /// <summary>
    /// Returns a fresh list of the cached ids, so callers can change it without touching the cache.
    /// The order follows dictionary enumeration.
    /// </summary>
    public static List<int> GetAll()
    {
        if (null == _dailyQuestDataDict)
        {
            Load();
        }

        List<int> ret = new List<int>();
        foreach (int id in _dailyQuestDataDict.Keys)
        {
            ret.Add(id);
        }

        return ret;
    }

    public static void Load()
    {
        if (null == _dailyQuestDataDict)
        {
            ConfigDailyQuestData[] configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigDailyQuestData>();
            if (null != configs && configs.Length > 0)
            {
                for (int i = 0; i < configs.Length; i++)
                {
                    configs[i].Init();
                    Add(configs[i]);
                }
            }
            else
            {
                Logger.Debug("物品转换表数据为null");
            }
        }
    }
}

public class ConfigDailyQuestData : ConfigBase
{
    public int id;
    public string desc;
    public int type;
    public string trigger;
    public string trigger_args;
    public int open;
    public int sort_key;
    public List<int> trigger_args_list = new List<int>();

    /// <summary>
    /// Appends to trigger_args_list, so a second Init on the same row would duplicate its entries.
    /// Example: trigger_args "[3,10]" gives [3, 10]. If the reader returns null, the list stays
    /// empty.
    /// </summary>
    public void Init()
    {
        var json = new CodeTitans.JSon.JSonReader().ReadAsJSonObject(trigger_args);
        if (null != json)
        {
            for (int i = 0; i < json.Count; i++)
            {
                trigger_args_list.Add(json[i].Int32Value);
            }
        }
    }

    /// <summary>
    /// Item-pickup triggers keep the target count in the second argument, so [3,10] gives 10; every
    /// other listed trigger keeps it in the first. An unlisted trigger returns 0. The index being
    /// read must exist in trigger_args_list.
    /// </summary>
    public int GetMax()
    {
        switch (trigger)
        {
            case "challenge_score":
                return trigger_args_list[0];
            case "get_coins":
                return trigger_args_list[0];
            case "per_get_coins":
                return trigger_args_list[0];
            case "jump_times":
                return trigger_args_list[0];
            case "ski_times":
                return trigger_args_list[0];
            case "fly_times":
                return trigger_args_list[0];
            case "use_gold":
                return trigger_args_list[0];
            case "use_diamond":
                return trigger_args_list[0];
            case "pick_up_item":
                return trigger_args_list[1];
            case "per_pick_up_item":
                return trigger_args_list[1];

            default:
                return 0;
        }
    }
}
