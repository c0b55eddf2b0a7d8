/*
 * Keeps ConfigMapObjectDungeonData records in their own static dictionary, filled from their own
 * config table on first use. Because the class derives from ConfigMapObjectData, it reuses that
 * class's parsing and its static text cache. Lookups go through Get or Loop, and both list queries
 * filter by group and scheme in the same way, returning the subclass type or the base type.
 */
using System.Collections.Generic;

public class ConfigMapObjectDungeonData : ConfigMapObjectData
{
    public ConfigMapObjectDungeonData() : base()
    {
    }
}

public static class ConfigMapObjectDungeonDataMgr
{
    private static Dictionary<int, ConfigMapObjectDungeonData> _mapObjectDungeonDataDict;

    /// <summary>
    /// 添加一个关卡地图对像数据，如果已经存在则覆盖
    /// </summary>
    /// <param name="data"></param>
    public static void Add(ConfigMapObjectDungeonData data)
    {
        if (_mapObjectDungeonDataDict == null)
        {
            _mapObjectDungeonDataDict = new Dictionary<int, ConfigMapObjectDungeonData>();
        }

        // Duplicate ids keep the last record added.
        if (_mapObjectDungeonDataDict.ContainsKey(data.id))
        {
            _mapObjectDungeonDataDict[data.id] = data;
        } else {
            _mapObjectDungeonDataDict.Add(data.id, data);
        }
    }

    public static ConfigMapObjectDungeonData Get(int id)
    {
        if (_mapObjectDungeonDataDict == null)
        {
            Load();
        }

        if (_mapObjectDungeonDataDict.ContainsKey(id))
        {
            return _mapObjectDungeonDataDict[id];
        }

        return null;
    }

    public static void Loop(System.Predicate<ConfigMapObjectDungeonData> func)
    {
        if (_mapObjectDungeonDataDict == null)
        {
            Load();
        }

        foreach(var item in _mapObjectDungeonDataDict)
        {
            if (func(item.Value))
            {
                break;
            }
        }
    }

    public static List<ConfigMapObjectDungeonData> GetMapObjectDungeonDataList (int group, int scheme)
    {
        List<ConfigMapObjectDungeonData> datalist = new List<ConfigMapObjectDungeonData>();
        
        // The predicate always returns false, so every record is visited.
        Loop ((ConfigMapObjectDungeonData cmod)=>{
            if (cmod.group == group && cmod.scheme == scheme)
            {
                datalist.Add(cmod);
            }

            return false;
        });

        return datalist;
    }

    public static List<ConfigMapObjectData> GetMapObjectDataList (int group, int scheme)
    {
        // Same filter as GetMapObjectDungeonDataList, but the list is typed as the base class,
        // matching what ConfigMapObjectDataMgr.GetMapObjectDataList returns.
        List<ConfigMapObjectData> datalist = new List<ConfigMapObjectData>();
        
        Loop ((ConfigMapObjectDungeonData cmod)=>{
            if (cmod.group == group && cmod.scheme == scheme)
            {
                datalist.Add(cmod);
            }

            return false;
        });

        return datalist;
    }

    public static void Load()
    {
        if (_mapObjectDungeonDataDict == null)
        {
            // Created before the table is read, so an empty table leaves an empty dictionary and
            // Load does not run again.
            _mapObjectDungeonDataDict = new Dictionary<int, ConfigMapObjectDungeonData>();
            ConfigMapObjectDungeonData[] mapObjectDungeonDataArr = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigMapObjectDungeonData>();

            if (mapObjectDungeonDataArr != null && mapObjectDungeonDataArr.Length > 0)
            {
                for (int i = 0; i < mapObjectDungeonDataArr.Length; ++i)
                {
                    // Init parses each record's text before it is stored, using the cache shared
                    // with ConfigMapObjectData records.
                    mapObjectDungeonDataArr[i].Init();
                    Add(mapObjectDungeonDataArr[i]);
                }
            }
            else
            {
                Logger.Debug("关卡地图对像列表数据为null。");
            }
        }
    }
}
