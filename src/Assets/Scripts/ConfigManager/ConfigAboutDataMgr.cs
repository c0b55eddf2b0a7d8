/*
 * Caches about-screen rows in a static dictionary keyed by id, loaded lazily from the config
 * manager on first lookup, and finds the row for a given platform value. Load creates the
 * dictionary before reading, so an empty table leaves an empty cache and lookups return null
 * without reloading.
 */
using System.Collections.Generic;

/// <summary>
/// 关于表
/// </summary>
public class ConfigAboutData :ConfigBase
{
    public int id;
    public int platform;
    public int Xspacing;
    public int Yspacing;
    public string content;
    public int initY;
}

public class ConfigAboutDataMgr
{
    private static Dictionary<int, ConfigAboutData> _aboutDataDict;
    /// <summary>
    /// A later row with the same id replaces the earlier one. Calling Add before any lookup creates
    /// the dictionary, so Load then skips the table.
    /// </summary>
    public static void Add(ConfigAboutData data)
    {
        if (_aboutDataDict == null)
        {
            _aboutDataDict = new Dictionary<int, ConfigAboutData>();
        }

        if (_aboutDataDict.ContainsKey(data.id))
        {
            _aboutDataDict[data.id] = data;
        }
        else
        {
            _aboutDataDict.Add(data.id, data);
        }
    }

    public static ConfigAboutData Get(int id)
    {
        if (_aboutDataDict == null)
        {
            Load();
        }

        if (_aboutDataDict.ContainsKey(id))
        {
            return _aboutDataDict[id];
        }
        return null;
    }

    public static ConfigAboutData GetAboutData(long ChannelId)
    {
        if (_aboutDataDict == null)
        {
            Load();
        }

        // Returns the first row whose int platform equals ChannelId after widening to long. With
        // several matches, which one is returned follows dictionary enumeration order.
        foreach(KeyValuePair<int, ConfigAboutData> kv in _aboutDataDict)
        {
            if(kv.Value.platform == ChannelId)
            {
                return kv.Value;
            }
        }
        
        return null;
    }

    public static void Load()
    {
        if (_aboutDataDict == null)
        {
           _aboutDataDict = new Dictionary<int, ConfigAboutData>();
           ConfigAboutData[] aboutData = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigAboutData>();
           if(aboutData != null && aboutData.Length > 0)
           {
               for (int index = 0; index < aboutData.Length; ++index)
               {
                   ConfigAboutDataMgr.Add(aboutData[index]);
               }
           }
           else
           {
                Logger.Debug("关于表为null。");
           }
        }
    }
}
