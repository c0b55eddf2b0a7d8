/*
 * Keeps ConfigTerrainData rows in a static dictionary keyed by id, filled from ConfigManager on
 * first use, and offers lookup by id or by name. Name lookup walks the rows through Loop, which
 * stops as soon as its predicate returns true.
 */
using System.Collections.Generic;

public static class ConfigTerrainDataMgr
{
	static Dictionary<int, ConfigTerrainData>	_terrainDataDict;

	#region 增删改查
	public static void Add(ConfigTerrainData data)
	{
		if (null == _terrainDataDict)
		{
			_terrainDataDict = new Dictionary<int, ConfigTerrainData>();
		}

		if (_terrainDataDict.ContainsKey(data.id))
		{
			// A repeated id replaces the earlier row, so the last one loaded wins.
			_terrainDataDict[data.id] = data;
		}
		else
		{
			_terrainDataDict.Add(data.id, data);
		}
	}

	public static ConfigTerrainData Get(int id)
	{	
		if (_terrainDataDict == null)
		{
			Load();
		}

		if (_terrainDataDict.ContainsKey(id))
		{
			return _terrainDataDict[id];
		}
		else
		{
			return null;
		}
	}
	/// <summary>
	/// Returns the first row whose name matches in dictionary enumeration order, or null if none
	/// does; with duplicate names, whichever comes first is returned.
	/// </summary>
	public static ConfigTerrainData Get(string name)
	{	
		ConfigTerrainData terrainData = null;
		
		Loop(delegate(ConfigTerrainData ctd)
		{									
			if (ctd.name == name)
			{
				terrainData = ctd;
				return true;
			}
			
			return false;
		});
		
		return terrainData;
	}
	
	public static void Loop(System.Predicate<ConfigTerrainData>	func)
	{
		if (null == _terrainDataDict)
		{
			Load();
		}

		foreach (var kvp in _terrainDataDict)
		{
			if (func(kvp.Value))
			{
				break;
			}
		}
   }
   #endregion
	
	#region 加载内存
	public static void Load()
	{
		if (null == _terrainDataDict)
		{						
			ConfigTerrainData[]	configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigTerrainData>();
			
			if (null != configs && configs.Length > 0)
			{
				for (int i = 0; i < configs.Length; ++i)
				{
					Add(configs[i]);
				}
			}
			else
			{
				Logger.Debug("地形配置表数据为null。");
			}
		}
	}
	#endregion
}
