/*
 * Star reward rows pair a star count with a JSON reward string and are cached by id in a static
 * dictionary that loads lazily from the ConfigManager singleton. Load creates the dictionary
 * before fetching, so an empty table leaves an empty cache. Get then returns null and GetCount
 * returns 0, with no reload.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeTitans.JSon;

public class ConfigDungeonStarRewardData : ConfigBase
{
	public int id;
	public int star;
	public string reward;

	/// <summary>
	/// 读取星级奖励内容数据
	/// </summary>
	/// <returns>The reward list.</returns>
	public List<ItemData> GetRewardList()
	{
		List<ItemData> ret = new List<ItemData>();

        IJSonObject jsonResult = new JSonReader().ReadAsJSonObject(this.reward);
		for (int i = 0; i < jsonResult.Count; i++)
		{
			ItemData tmp = new ItemData();
            tmp.id = jsonResult[i]["base_id"].Int32Value;
            tmp.num = jsonResult[i]["num"].Int32Value;
			ret.Add(tmp);
		}
		return ret;
	}
}

public class ConfigDungeonStarRewardDataMgr
{
    private static Dictionary<int, ConfigDungeonStarRewardData> _dungeonStarRewardDataDict = null;

    public static void Add(ConfigDungeonStarRewardData data)
    {
        if (null == _dungeonStarRewardDataDict)
        {
            _dungeonStarRewardDataDict = new Dictionary<int, ConfigDungeonStarRewardData>();
        }

        // Duplicate ids overwrite the earlier row, so the last row read wins.
        if (_dungeonStarRewardDataDict.ContainsKey(data.id))
        {
            _dungeonStarRewardDataDict[data.id] = data;
        }
        else
        {
            _dungeonStarRewardDataDict.Add(data.id, data);
        }
    }

    public static ConfigDungeonStarRewardData Get(int id)
    {
        if (null == _dungeonStarRewardDataDict)
        {
            Load();
        }

        if (_dungeonStarRewardDataDict.ContainsKey(id))
        {
            return _dungeonStarRewardDataDict[id];
        }

        return null;
    }

    public static int GetCount()
    {
        if (null == _dungeonStarRewardDataDict)
        {
            Load();
        }

        return _dungeonStarRewardDataDict.Count;
    }

    public static void Load()
    {
        if (null == _dungeonStarRewardDataDict)
        {
            _dungeonStarRewardDataDict = new Dictionary<int, ConfigDungeonStarRewardData>();
            ConfigDungeonStarRewardData[] configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigDungeonStarRewardData>();
            if (null != configs && configs.Length > 0)
            {
                for (int i = 0; i < configs.Length; i++)
                {
                    Add(configs[i]);
                }
            }
            else
            {
                Logger.Debug("ConfigDungeonStarRewardData列表数据为null。");
            }
        }
    }
}
