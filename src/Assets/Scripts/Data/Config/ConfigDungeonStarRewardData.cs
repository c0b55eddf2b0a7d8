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
    private static Dictionary<int, ConfigDungeonStarRewardData> _dungeonStarShopDataDict = null;

    public static void Add(ConfigDungeonStarRewardData data)
    {
        if (null == _dungeonStarShopDataDict)
        {
            _dungeonStarShopDataDict = new Dictionary<int, ConfigDungeonStarRewardData>();
        }

        if (_dungeonStarShopDataDict.ContainsKey(data.id))
        {
            _dungeonStarShopDataDict[data.id] = data;
        }
        else
        {
            _dungeonStarShopDataDict.Add(data.id, data);
        }
    }

    public static ConfigDungeonStarRewardData Get(int id)
    {
        if (null == _dungeonStarShopDataDict)
        {
            Load();
        }

        if (_dungeonStarShopDataDict.ContainsKey(id))
        {
            return _dungeonStarShopDataDict[id];
        }

        return null;
    }

    public static int GetCount()
    {
        if (null == _dungeonStarShopDataDict)
        {
            Load();
        }

        return _dungeonStarShopDataDict.Count;
    }

    public static void Load()
    {
        if (null == _dungeonStarShopDataDict)
        {
            _dungeonStarShopDataDict = new Dictionary<int, ConfigDungeonStarRewardData>();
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
