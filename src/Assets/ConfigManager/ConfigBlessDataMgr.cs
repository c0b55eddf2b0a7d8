/*
 * Caches bless rows in a static dictionary keyed by id, loaded lazily from the config manager, and
 * picks a buff id for an item by weighted random choice among rows with that item id. Load builds
 * the dictionary before reading, so an empty table leaves an empty cache instead of causing
 * repeated loads.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 护符
/// </summary>
public class ConfigBlessData : ConfigBase
{
    public int id;
    public int item_id;           //符文id
    public int buffId;          //符文状态id
    public int weight;          //权重
}

public static class ConfigBlessDataMgr
{
    private static Dictionary<int, ConfigBlessData> _blessDataDict;
    /// <summary>
    /// The last row with a given id wins. Calling Add before any lookup creates the dictionary, and
    /// Load then skips the table.
    /// </summary>
    public static void Add(ConfigBlessData data)
    {
        if (null == _blessDataDict)
        {
            _blessDataDict = new Dictionary<int, ConfigBlessData>();
        }
        if (_blessDataDict.ContainsKey(data.id))
        {
            _blessDataDict[data.id] = data;
        }
        else
        {
            _blessDataDict.Add(data.id, data);
        }
    }

    public static ConfigBlessData Get(int id)
    {
        if (null == _blessDataDict)
        {
            Load();
        }
        if (_blessDataDict.ContainsKey(id))
        {
            return _blessDataDict[id];
        }
        return null;
    }

    public static int GetRandomBuffIdByItemId(int itemId)
    {
        if (null == _blessDataDict)
        {
            Load();
        }

        // Filters a copy, walking backwards so RemoveAt keeps the remaining indices valid.
        List<ConfigBlessData> tempList = new List<ConfigBlessData>(_blessDataDict.Values);
        int totalW = 0;

        for (int k = tempList.Count - 1; k >= 0; k--)
        {
            if (tempList[k].item_id != itemId)
            {
                tempList.RemoveAt(k);
            }
            else
            {
                totalW += tempList[k].weight;
            }
        }

        // rdValue lies in [0, totalW). Example: weights 30 and 70 give 100; rdValue 45 passes the
        // first (45 - 30 = 15) and picks the second since 15 < 70.
        int rdValue = UnityEngine.Random.Range(0, totalW);
        for (int i = 0; i < tempList.Count; i++)
        {
            if (rdValue < tempList[i].weight)
            {
                return tempList[i].buffId;
            }
            else
            {
                rdValue -= tempList[i].weight;
            }
        }

        // Reached when no row has this item id.
        return 0;
    }

    public static void Load()
    {
        if (_blessDataDict == null)
        {
            _blessDataDict = new Dictionary<int, ConfigBlessData>();
            ConfigBlessData[] allBless = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigBlessData>();
            if (allBless != null && allBless.Length > 0)
            {
                for (int i = 0; i < allBless.Length; i++)
                {
                    Add(allBless[i]);
                }
            }
            else
            {
                Logger.Debug("提示表为null。");
            }
        }
    }
}
