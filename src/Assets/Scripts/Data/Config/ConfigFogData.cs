/*
 * Fog config rows are plain data cached by id in a static dictionary. Get fills the dictionary on
 * first use through Load, which creates it before fetching. An empty table is therefore logged
 * once, and afterwards Get returns null instead of retrying.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigFogData : ConfigBase
{
    public int id;
    public int[] rgba;
    public int mode;
    public float density;
    public int start;
    public int end;
    public int[] cam_rgba;
}

public static class ConfigFogDataMgr
{
    static Dictionary<int, ConfigFogData> _fogDataDict = null;
    public static void Add(ConfigFogData data)
    {
        if (null == _fogDataDict)
        {
            _fogDataDict = new Dictionary<int, ConfigFogData>();
        }

        // A duplicate id overwrites the earlier row.
        if (_fogDataDict.ContainsKey(data.id))
        {
            _fogDataDict[data.id] = data;
        }
        else
        {
            _fogDataDict.Add(data.id, data);
        }
    }

    public static ConfigFogData Get(int id)
    {
        if (null == _fogDataDict)
        {
            Load();
        }

        if (_fogDataDict.ContainsKey(id))
        {
            return _fogDataDict[id];
        }

        return null;
    }

    public static void Load()
    {
        // Any earlier Add also makes the dictionary non-null, which stops Load from fetching the
        // table.
        if (null == _fogDataDict)
        {
            _fogDataDict = new Dictionary<int, ConfigFogData>();
            ConfigFogData[] configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigFogData>();
            if (null != configs && configs.Length > 0)
            {
                for (int i = 0; i < configs.Length; i++)
                {
                    Add(configs[i]);
                }
            }
            else
            {
                Logger.Debug("雾效配置表数据为null");
            }
        }
    }
}
