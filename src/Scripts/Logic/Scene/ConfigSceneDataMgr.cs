/*
 * Caches ConfigSceneData rows in a static dictionary keyed by id, filled from ConfigManager the
 * first time Get or Loop finds it null. Load calls Init on each row before adding it, so curved
 * parameters are parsed. Add replaces a row whose id is already present, so the last duplicate
 * wins.
 */
using System.Collections.Generic;

public class ConfigSceneDataMgr
{
	static Dictionary<int, ConfigSceneData>	_sceneDataDict;

	#region 增删改查
	public static void Add(ConfigSceneData data)
	{
		if (null == _sceneDataDict)
		{
			_sceneDataDict = new Dictionary<int, ConfigSceneData>();
		}

		if (_sceneDataDict.ContainsKey(data.id))
		{
			_sceneDataDict[data.id] = data;
		}
		else
		{
			_sceneDataDict.Add(data.id, data);
		}
	}

	public static ConfigSceneData Get(int id)
	{	
		if (_sceneDataDict == null)
		{
			Load();
		}

		if (_sceneDataDict.ContainsKey(id))
		{
			return _sceneDataDict[id];
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// Hands each row to func and stops at the first one for which it returns true.
	/// </summary>
	public static void Loop(System.Predicate<ConfigSceneData>	func)
	{
		if (null == _sceneDataDict)
		{
			Load();
		}

		foreach (var kvp in _sceneDataDict)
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
		if (null == _sceneDataDict)
		{						
			ConfigSceneData[]	configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigSceneData>();			
			
			if (null != configs && configs.Length > 0)
			{
				for (int i = 0; i < configs.Length; ++i)
				{
					configs[i].Init();
					Add(configs[i]);
				}
			}
			else
			{
				Logger.Debug("场景列表数据为null");
			}
		}
	}
	#endregion
}
