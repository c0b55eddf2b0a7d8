/*
 * Keeps ConfigTengData rows in a static dictionary keyed by id, loaded from ConfigManager on first
 * use, and sums their effect values by type. GetMaxAddLife totals type 1 over all rows. The GetCur
 * and ReFull methods count only rows whose id is at most GameData.playerCount, so ids act as
 * thresholds against that count.
 */
using System.Collections.Generic;

public static class ConfigTengDataMgr
{
	static Dictionary<int, ConfigTengData> _tengDataDict;
	
	#region 增删改查
	public static void Add(ConfigTengData data)
	{
		if (null == _tengDataDict)
		{
			_tengDataDict = new Dictionary<int, ConfigTengData>();
		}
		
		if (_tengDataDict.ContainsKey(data.id))
		{
			_tengDataDict[data.id] = data;
		}
		else
		{
			_tengDataDict.Add(data.id, data);
		}
	}
	
	public static ConfigTengData Get(int id)
	{	
		if (_tengDataDict == null)
		{
			Load();
		}

		if (_tengDataDict.ContainsKey(id))
		{
			return _tengDataDict[id];
		}
		else
		{
			return null;
		}
	}
	
	// 取到最大的加生命的数
	public static int GetMaxAddLife()
	{
		if (_tengDataDict == null)
		{
			Load();
		}
		
		int addLife = 0;
		
		// The values are copied to a list only so they can be indexed; order does not matter
		// because every type-1 row is added.
		List<ConfigTengData> list = new List<ConfigTengData> (_tengDataDict.Values);
		for(int i = 0; i < list.Count; i++)
		{
			if (list[i].type == 1)
			{
				addLife += list[i].effect;
			}
		}
		
		return addLife;
	}
	
	// 取到目前的加生命数
	public static int GetCurAddLife()
	{
		if (_tengDataDict == null)
		{
			Load();
		}
		
		int addLife = 0;
		int count = GameData.playerCount;
		
		List<ConfigTengData> list = new List<ConfigTengData> (_tengDataDict.Values);
		for(int i = 0; i < list.Count; i++)
		{
			// With playerCount 3, type-1 rows with ids 1, 2 and 3 count toward the total, while a
			// type-1 row with id 4 does not.
			if (list[i].id <= count && list[i].type == 1)
			{
				addLife += list[i].effect;
			}
		}
		
		return addLife;
	}
	
	// 获得目前的加分倍数
	public static int GetCurAddScoringMultiple()
	{
		if (_tengDataDict == null)
		{
			Load();
		}
		
		int scoringMultiple = 0;
		int count = GameData.playerCount;
		
		List<ConfigTengData> list = new List<ConfigTengData> (_tengDataDict.Values);
		for(int i = 0; i < list.Count; i++)
		{
			// Uses the same id threshold as GetCurAddLife but sums type-2 effect; the sum starts
			// at 0, so no matching rows returns 0.
			if (list[i].id <= count && list[i].type == 2)
			{
				scoringMultiple += list[i].effect;
			}
		}
		
		return scoringMultiple;
	}
	
	// 获得满血次数
	public static int GetReFullLifeTimes()
	{
		if (_tengDataDict == null)
		{
			Load();
		}
		
		int reFullLifeTimes = 0;
		int count = GameData.playerCount;
		
		List<ConfigTengData> list = new List<ConfigTengData> (_tengDataDict.Values);
		for(int i = 0; i < list.Count; i++)
		{
			// Type-4 rows under the same id threshold; their effect values add up to the returned
			// count.
			if (list[i].id <= count && list[i].type == 4)
			{
				reFullLifeTimes += list[i].effect;
			}
		}
		
		return reFullLifeTimes;
	}
	#endregion
	
	#region 加载内存
	public static void Load()
	{
		if (null == _tengDataDict)
		{						
			ConfigTengData[]	configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigTengData>();			
			
			if (null != configs && configs.Length > 0)
			{
				for (int i = 0; i < configs.Length; ++i)
				{
					Add(configs[i]);
				}
			}
			else
			{
				Logger.Debug("提示表为null。");
			}
		}
	}
	#endregion
}
