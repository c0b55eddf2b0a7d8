/*
 * Keeps ConfigStrengthenData rows in a static dictionary keyed by id, loaded from ConfigManager on
 * first use, and reads each id as itemId * 1000 + level. Per-item lists, summed values and maximum
 * levels all come from that encoding. strengthenPropIdList is separate static state: a list of
 * distinct item_id values filled by GetStrengthenDataCount and exposed through
 * StrengthenPropIdList.
 */
using System.Collections.Generic;

public static class ConfigStrengthenDataMgr
{
	static Dictionary<int, ConfigStrengthenData>	_strengthensDataDict;
	
	static List<int> strengthenPropIdList = new List<int>();
	
	#region 增删改查
	public static void Add(ConfigStrengthenData data)
	{
		if (null == _strengthensDataDict)
		{
			_strengthensDataDict = new Dictionary<int, ConfigStrengthenData>();
		}

		if (_strengthensDataDict.ContainsKey(data.id))
		{
			_strengthensDataDict[data.id] = data;
		}
		else
		{
			_strengthensDataDict.Add(data.id, data);
		}
	}
	
	public static void SaveData()
	{
	}

	public static ConfigStrengthenData Get(int id)
	{	
		if (_strengthensDataDict == null)
		{
			Load();
		}
		
		if (_strengthensDataDict.ContainsKey(id))
		{
			return _strengthensDataDict[id];
		}
		else
		{
			return null;
		}
	}
	
	public static List<ConfigStrengthenData> GetStrengthenDataByItemId(int itemId)
	{
		if (_strengthensDataDict == null)
		{
			Load();
		}
		
		List<ConfigStrengthenData> dataList = new List<ConfigStrengthenData>();
		
		List<ConfigStrengthenData> list = new List<ConfigStrengthenData> (_strengthensDataDict.Values);
		
		for (int i = 0; i < list.Count; i++)
		{
			// Integer division drops the level part, so id 2005 yields 2 and belongs to item 2.
			if(list[i].id / 1000 == itemId)
			{
				dataList.Add(list[i]);
			}
		}
		
		return dataList;
	}
	
	public static ConfigStrengthenData GetStrengthenData(int itemId, int lv)
	{	
		if (_strengthensDataDict == null)
		{
			Load();
		}
		
		// Item 2 at level 5 gives key 2005; lv must stay between 0 and 999 for a key to stay
		// within its item.
		int id = itemId * 1000 + lv;
		
		if (_strengthensDataDict.ContainsKey(id))
		{
			return _strengthensDataDict[id];
		}
		else
		{
			return null;
		}
	}
	
	public static float GetStrengthenValue(int itemId, int lv)
	{
		if (_strengthensDataDict == null)
		{
			Load();
		}
		
		float value = 0.0f;
		
		// Sums value for levels 0 through lv inclusive; lv 2 adds keys itemId*1000, +1 and +2, and
		// every level in that range needs a row here.
		for (int i = 0; i <= lv; i++)
		{
			value += GetStrengthenData(itemId, i).value;
		}
		
		return value;
	}
	
	public static int GetStrengthenDataCount()
	{
		if (_strengthensDataDict == null)
		{
			Load();
		}
		
		List<ConfigStrengthenData> list = new List<ConfigStrengthenData> (_strengthensDataDict.Values);
		
		// Appends each item_id not yet listed; the list is kept across calls, so repeat calls add
		// only new ids and the count stays the number of distinct item_ids.
		for (int i = 0; i < list.Count; i++)
		{
			if (!HasItemId(list[i].item_id))
			{
				strengthenPropIdList.Add(list[i].item_id);
			}
		}
			
		return strengthenPropIdList.Count;
	}
	
	public static List<int> StrengthenPropIdList
	{
		get{return strengthenPropIdList;}
	}
	
	public static bool HasItemId(int item_id)
	{
		bool b = false;
		for(int i = 0; i < strengthenPropIdList.Count; i++)
		{	
			if(strengthenPropIdList[i] == item_id)
			{
				b = true;
				break;
			}
		}
		
		return b;
	}	

	public static int GetMaxStrengthenLv(int id)
	{
		if (_strengthensDataDict == null)
		{
			Load();
		}
		
		// 先从1级开始寻找
		ConfigStrengthenData data = null;
		
		// Probes level 1, 2, 3, and so on until a key is missing, so a gap ends the count: levels
		// 1, 2, 4 give 2, and no level 1 gives 0.
		int lv = 1;
		while(true)
		{
			data = GetStrengthenData(id, lv);
			if (data == null)
			{
				return lv - 1;
			}
			
			lv += 1;
		}
	}
	#endregion
	
	#region 加载内存
	public static void Load()
	{
		if (null == _strengthensDataDict)
		{						
			ConfigStrengthenData[]	configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigStrengthenData>();			
			
			if (null != configs && configs.Length > 0)
			{
				for (int i = 0; i < configs.Length; ++i)
				{
					Add(configs[i]);
				}
			}
			else
			{
				Logger.Debug("道具强化表为null。");
			}
		}
	}
	#endregion
}
