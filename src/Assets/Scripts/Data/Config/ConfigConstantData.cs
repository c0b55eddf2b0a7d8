/*
 * Caches string key/value constants by key, loading them lazily from the ConfigManager singleton
 * on the first Get. Helpers read a value as one integer, as a comma list of integers, or as a
 * per-weekday hour window.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigConstantData : ConfigBase
{
    public string key;
    public string value;
}

public class ConfigConstantDataMgr
{
    static Dictionary<string, ConfigConstantData> _constantDataDict = null;
    public static void Add(ConfigConstantData data)
    {
        if (null == _constantDataDict)
        {
            _constantDataDict = new Dictionary<string, ConfigConstantData>();
        }

        if (_constantDataDict.ContainsKey(data.key))
        {
            _constantDataDict[data.key] = data;
        }
        else
        {
            _constantDataDict.Add(data.key, data);
        }
    }

    public static ConfigConstantData Get(string key)
    {
        if (null == _constantDataDict)
        {
            Load();
        }

        if (_constantDataDict.ContainsKey(key))
        {
            return _constantDataDict[key];
        }

        return null;
    }

    /// <summary>
    /// The key must exist and hold a plain integer, because the value from Get is parsed directly.
    /// </summary>
    public static int GetInt(string key)
    {
        return int.Parse(Get(key).value);
    }

    public static List<int> GetInts(string key)
    {
        // Example: the value "1,2,3" yields [1, 2, 3].
        string[] strs = Get(key).value.Split(",".ToCharArray());
        List<int> ret = new List<int>();
        for (int i = 0; i < strs.Length; i++)
        {
            ret.Add(int.Parse(strs[i]));
        }
        return ret;
    }

    /// <summary>
    /// Picks the row named purchase_day_ plus DayOfWeek, where Sunday is 0 and Saturday is 6, and
    /// reads "start,end" hours from it. It then tests the hour of the given timestamp against both
    /// ends inclusively. For example, with "9,21" any time from 9:00 to 21:59 returns true.
    /// </summary>
    public static bool IsInPurchaseBindTime(int timestamp)
    {
        System.DateTime dateTime = Singleton<Clock>.Instance.GetTime(timestamp);
        //获取当前是星期几
        int w = (int)dateTime.DayOfWeek;
        //根据星期几取得绑定时间
        string timeStr = Get("purchase_day_" + w % 7).value;
        string[] timeSel = timeStr.Split(",".ToCharArray());
        int s = int.Parse(timeSel[0]); // 绑定起始时间
        int e = int.Parse(timeSel[1]); // 绑定结束时间

        //获取当前小时
        if (dateTime.Hour >= s && dateTime.Hour <= e)
        {
            return true;
        }
        return false;
    }

    public static void Load()
    {
        if (null == _constantDataDict)
        {
            ConfigConstantData[] configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigConstantData>();
            if (null != configs && configs.Length > 0)
            {
                for (int i = 0; i < configs.Length; i++)
                {
                    Add(configs[i]);
                }
            }
            else
            {
                Logger.Debug("关于表为null。");
            }
        }
    }
}
