/*
 * Keeps ConfigSignGiftData rows in a static dictionary keyed by id, loaded from ConfigManager the
 * first time Get or Count finds it null. Add overwrites a row whose id is already present.
 */
using System.Collections.Generic;

public class ConfigSignGiftDataMgr
{
	static Dictionary<int, ConfigSignGiftData> _signGiftDataDict;

	#region 增删改查
	public static void Add(ConfigSignGiftData data)
	{
		if (null == _signGiftDataDict)
		{
			_signGiftDataDict = new Dictionary<int, ConfigSignGiftData>();
		}

		if (_signGiftDataDict.ContainsKey(data.id))
		{
			_signGiftDataDict[data.id] = data;
		}
		else
		{
			_signGiftDataDict.Add(data.id, data);
		}
	}

	public static ConfigSignGiftData Get(int id)
	{	
		if (_signGiftDataDict == null)
		{
			Load();
		}

		if (_signGiftDataDict.ContainsKey(id))
		{
			return _signGiftDataDict[id];
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Counts distinct ids, because duplicate ids in the table were merged by Add; with ids 1, 2, 2
	/// this gives 2.
	/// </summary>
	public static int Count
	{
		get
		{
			if (_signGiftDataDict == null)
			{
				Load();
			}

			List<ConfigSignGiftData> list = new List<ConfigSignGiftData> (_signGiftDataDict.Values);

			return list.Count;
		}
	}

	#endregion
	
	#region 加载内存
	public static void Load()
	{
		// Only fills a null cache; once built, later calls do nothing.
		if (null == _signGiftDataDict)
		{						
			ConfigSignGiftData[] configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigSignGiftData>();
			
			if (null != configs && configs.Length > 0)
			{
				for (int i = 0; i < configs.Length; ++i)
				{
					Add(configs[i]);
				}
			}
			else
			{
				Logger.Debug("登陆签到表数据为null");
			}
		}
	}
	#endregion
}
