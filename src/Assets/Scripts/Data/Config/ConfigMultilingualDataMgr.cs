/*
 * Keeps multilingual config rows in a static dictionary keyed by id, filled once from
 * ConfigManager on the first Get or an explicit Load. Add lets a later row with the same id
 * replace an earlier one.
 */
using System.Collections.Generic;

public static class ConfigMultilingualDataMgr
{  
    private static Dictionary<int, ConfigMultilingualData> _multilingualDataDict = null;

    public static void Add(ConfigMultilingualData data)
    {
        if (_multilingualDataDict == null)
            _multilingualDataDict = new Dictionary<int, ConfigMultilingualData>();

        if (_multilingualDataDict.ContainsKey(data.id)) {
            _multilingualDataDict[data.id] = data;
        }
        else {
            _multilingualDataDict.Add(data.id, data);
        }
    }

    public static ConfigMultilingualData Get(int id)
    {
        if (_multilingualDataDict == null)
            Load();

        if (_multilingualDataDict.ContainsKey(id))
            return _multilingualDataDict[id];

        return null;
    }

    public static void Load()
    {
        // The dictionary is created before the table is read, so an empty or null table still
        // leaves an empty dictionary; Get then returns null and does not load again.
        if (_multilingualDataDict == null) {
            _multilingualDataDict = new Dictionary<int, ConfigMultilingualData>();
            ConfigMultilingualData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigMultilingualData>();
            if (datas != null && datas.Length > 0) {
                for (int i = 0; i < datas.Length; ++i) {
                    Add(datas[i]);
                }
            }
            else {
                Logger.Debug("多语言表为null。");
            }
        }
    }
}
