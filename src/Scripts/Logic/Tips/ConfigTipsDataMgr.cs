/*
 * Keeps tip rows keyed by id, loaded on first use, and builds per-type lists of content strings
 * that are cached in _type2tipsDict after the first request. A row's type array lists every type
 * it belongs to, so one row can appear in several lists. The GetRandom helpers each pass a fixed
 * type code and pick one string from that list.
 */
using System.Collections.Generic;

public static class ConfigTipsDataMgr
{
	static Dictionary<int, ConfigTipsData>				_tipsDataDict;
	static Dictionary<int, List<string>> 				_type2tipsDict = new Dictionary<int, List<string>> ();

	#region 增删改查
	public static void Add(ConfigTipsData data)
	{
		if (null == _tipsDataDict)
		{
			_tipsDataDict = new Dictionary<int, ConfigTipsData>();
		}

		if (_tipsDataDict.ContainsKey(data.id))
		{
			_tipsDataDict[data.id] = data;
		}
		else
		{
			_tipsDataDict.Add(data.id, data);
		}
	}

	public static ConfigTipsData Get(int id)
	{	
		if (_tipsDataDict == null)
		{
			Load();
		}

		if (_tipsDataDict.ContainsKey(id))
		{
			return _tipsDataDict[id];
		}
		else
		{
			return null;
		}
	}

	public static List<string> GetTipsByType(int type)
	{
		if (_tipsDataDict == null)
		{
			Load();
		}

		// Cache当前提示
		if (_type2tipsDict.ContainsKey(type))
		{
			return _type2tipsDict[type];
		}

		List<string> tipsList = new List<string>();
		foreach (var data in _tipsDataDict.Values)
		{
			// Each row's type array must be non-null; a row listing the requested type twice adds
			// its content twice.
			for (int i = 0; i < data.type.Length; ++i)
			{
				if (data.type[i] == type)
				{
					tipsList.Add(data.content);
				}
			}
		}

		// An empty result is neither cached nor returned as a list, so each request for a type
		// with no tips returns null and scans every row again.
		if (tipsList.Count > 0)
		{
			_type2tipsDict.Add(type, tipsList);

			return tipsList;
		}
		return null;
	}
	public static string GetRandomLoadingTip(int type)
	{
		List<string> tips = GetTipsByType(type);
		if (tips != null && tips.Count > 0)
		{
			// A '^' in the stored text becomes a newline, so "A^B" shows as two lines; when there
			// are no tips the result is an empty string.
			return tips[Utils.Rnd(0, tips.Count)].Replace('^', '\n');
		}
		return string.Empty;
	}
	public static string GetRandomLevelLoadingTip()
	{
		return GetRandomLoadingTip (11);
	}
	public static string GetRandomChallengeLoadingTip()
	{
		return GetRandomLoadingTip (12);
	}
	public static string GetRandomQualifyingLoadingTip()
	{
		return GetRandomLoadingTip (13);
	}
	public static string GetRandomPKLoadingTip()
	{
		return GetRandomLoadingTip (15);
	}
	public static string GetRandomTreasureLoadingTip()
	{
		return GetRandomLoadingTip (14);
	}
	#endregion
	#region 加载内存
	public static void Load()
	{
		if (null == _tipsDataDict)
		{						
			ConfigTipsData[]	configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigTipsData>();			
			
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
