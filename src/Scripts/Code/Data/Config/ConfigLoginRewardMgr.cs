/*
 * Caches login reward records in a static dictionary keyed by id, loaded from the ConfigManager
 * table on first access through Get, Count or GetPlayerOrPetReward.
 */
using System.Collections.Generic;
public class ConfigLoginRewardData : ConfigBase
{
    public int id;
    public int day;
    public int item_id;
    public int item_num;
    public int type;
    public int new_id;
    public int new_num;
}

public class ConfigLoginRewardDataMgr
{
    private static Dictionary<int, ConfigLoginRewardData> _loginRewardDataDict;

    /// <summary>
    /// 添加一个签到奖励数据，如果已经存在则覆盖
    /// </summary>
    /// <param name="data"></param>
    public static void Add(ConfigLoginRewardData data)
    {
        if (_loginRewardDataDict == null)
        {
            _loginRewardDataDict = new Dictionary<int, ConfigLoginRewardData>();
        }

        // Duplicate ids keep the last record added.
        if (_loginRewardDataDict.ContainsKey(data.id))
        {
            _loginRewardDataDict[data.id] = data;
        }
        else
        {
            _loginRewardDataDict.Add(data.id, data);
        }
    }

    public static ConfigLoginRewardData Get(int id)
    {
        if (_loginRewardDataDict == null)
        {
            Load();
        }

        // Unknown ids give null.
        if (_loginRewardDataDict.ContainsKey(id))
        {
            return _loginRewardDataDict[id];
        }

        return null;
    }
    public static int Count
    {
        get
        {
            if (_loginRewardDataDict == null)
            {
                Load();
            }

            // Equals the number of distinct ids loaded; the list copy is used only to read that
            // count.
            var datalist = new List<ConfigLoginRewardData>(_loginRewardDataDict.Values);
            return datalist.Count;
        }
    }

    /// <summary>
    /// One shared list reused by every GetPlayerOrPetReward call, so a list returned earlier is
    /// cleared and refilled by the next call.
    /// </summary>
    private static List<ConfigLoginRewardData> rewardDataList = new List<ConfigLoginRewardData>();
    /// <summary>
    /// 获取所有的宠物或者玩家签到奖励
    /// </summary>
    /// <returns></returns>
    public static List<ConfigLoginRewardData> GetPlayerOrPetReward()
    {
        if (_loginRewardDataDict == null)
        {
            Load();
        }

        rewardDataList.Clear();
        
        foreach (var item in _loginRewardDataDict)
        {
            // A reward is kept only when its item_id resolves to a record in ConfigPlayerDataMgr;
            // any other item_id is skipped.
            var playerConfig = ConfigPlayerDataMgr.Get(item.Value.item_id);
            if (playerConfig != null)
            {
                rewardDataList.Add(item.Value);
            }
        }
        return rewardDataList;
    }

    public static void Load()
    {
        if (_loginRewardDataDict == null)
        {
            // Created before the table is read, so an empty table still leaves a non-null
            // dictionary and later calls do not reload.
            _loginRewardDataDict = new Dictionary<int, ConfigLoginRewardData>();
            ConfigLoginRewardData[] loginrewardarr = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigLoginRewardData>();

            if (loginrewardarr != null && loginrewardarr.Length > 0)
            {
                for (int i = 0; i < loginrewardarr.Length; ++i)
                {
                    Add(loginrewardarr[i]);
                }
            }
            else
            {
                Logger.Debug("登陆签到表数据为null");
            }
        }
    }
}
