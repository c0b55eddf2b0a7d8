/*
 * Keeps ConfigSkillData rows in a static dictionary keyed by id, filled from ConfigManager on
 * first use, and answers lookups by id or by a linear scan through Loop. Loop hands each row to a
 * predicate and stops as soon as it returns true. Add lets a later duplicate id replace the
 * earlier row.
 */
using System.Collections.Generic;

public static class ConfigSkillDataMgr
{	
	static Dictionary<int, ConfigSkillData>	_skillDataDict;

	#region 增删改查
	public static void Add(ConfigSkillData data)
	{
		if (null == _skillDataDict)
		{
			_skillDataDict = new Dictionary<int, ConfigSkillData>();
		}

		if (_skillDataDict.ContainsKey(data.id))
		{
			_skillDataDict[data.id] = data;
		}
		else
		{
			_skillDataDict.Add(data.id, data);
		}
	}

	public static ConfigSkillData Get(int id)
	{	
		if (_skillDataDict == null)
		{
			Load();
		}

		if (_skillDataDict.ContainsKey(id))
		{
			return _skillDataDict[id];
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// The predicate always returns false, so Loop visits every row and each one with this job is
	/// collected.
	/// </summary>
	public static List<ConfigSkillData> GetByJob(int job)
	{
		List<ConfigSkillData> skillDataList = new List<ConfigSkillData>();
	
		Loop(delegate(ConfigSkillData csd)
		{
			if (csd.job == job)
			{
				skillDataList.Add(csd);
			}
			
			return false;
		});
		
		return skillDataList;
	}
	
	public static ConfigSkillData GetByJob_Lv(int job, int lv)
	{
		// Starts from a new row with default fields, so a caller gets that non-null object, not
		// null, when no row matches both job and open_lv.
		ConfigSkillData data = new ConfigSkillData();
		
		Loop(delegate(ConfigSkillData csd)
		{
			if (csd.job == job && csd.open_lv == lv)
			{
				data = csd;
				return true;
			}
			
			return false;
		});
		
		return data;
	}

	public static void Loop(System.Predicate<ConfigSkillData>	func)
	{
		if (null == _skillDataDict)
		{
			Load();
		}

		foreach (var kvp in _skillDataDict)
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
		if (null == _skillDataDict)
		{						
			ConfigSkillData[]	configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigSkillData>();		
			
			if (null != configs && configs.Length > 0)
			{
				for (int i = 0; i < configs.Length; ++i)
				{
					Add(configs[i]);
				}
			}
			else
			{
				Logger.Debug("技能信息配置表数据为null。");
			}
		}
	}
	#endregion
}
