/*
 * Caches buff config rows in a static dictionary keyed by id. The first Get or Loop fills it
 * through Load, which pulls every row from the ConfigManager singleton and passes each one through
 * Add. Add overwrites an existing id, so when ids repeat, the last row read wins.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ConfigBuffDataMgr
{
    private static Dictionary<int, ConfigBuffData> _buffDataDict = null;

    public static void Add(ConfigBuffData data)
    {
        if (null == _buffDataDict)
        {
            _buffDataDict = new Dictionary<int, ConfigBuffData>();
        }

        if (_buffDataDict.ContainsKey(data.id))
        {
            _buffDataDict[data.id] = data;
        }
        else
        {
            _buffDataDict.Add(data.id, data);
        }
    }

    public static ConfigBuffData Get(int id)
    {
        if (null == _buffDataDict)
        {
            Load();
        }

        if (_buffDataDict.ContainsKey(id))
        {
            return _buffDataDict[id];
        }

        return null;
    }

    /// <summary>
    /// Visits cached rows in dictionary enumeration order and stops at the first row for which func
    /// returns true.
    /// </summary>
    public static void Loop(System.Predicate<ConfigBuffData> func)
    {
        if (null == _buffDataDict)
        {
            Load();
        }

        foreach (KeyValuePair<int, ConfigBuffData> kvp in _buffDataDict)
        {
            if (func(kvp.Value))
            {
                break;
            }
        }
    }

    public static void Load()
    {
        // Runs only while the dictionary is null. An earlier Add call, or an earlier Load that
        // found no rows, leaves the dictionary non-null, so later calls do not fetch the table
        // again.
        if (null == _buffDataDict)
        {
            _buffDataDict = new Dictionary<int, ConfigBuffData>();
            ConfigBuffData[] configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigBuffData>();
            if (null != configs && configs.Length > 0)
            {
                for (int i = 0; i < configs.Length; i++)
                {
                    Add(configs[i]);
                }
            }
            else
            {
                Logger.Debug("BUFF信息配置表数据为null。");
            }
        }
    }
}
