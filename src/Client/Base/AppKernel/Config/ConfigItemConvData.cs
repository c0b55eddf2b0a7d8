/*
 * Caches item conversion rows by id, loading them from ConfigManager on first lookup. Get returns
 * null for unknown ids, and a duplicate id replaces the earlier row. Each row can turn its infos
 * strings into a list of Vector3 positions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

//转换数据管理
public static class ConfigItemConvDataMgr
{
	private static Dictionary<int,ConfigItemConvData> _itemConvDataDict;
	
	public static void Add(ConfigItemConvData data)
	{
		if(_itemConvDataDict == null)
		{
			_itemConvDataDict = new Dictionary<int, ConfigItemConvData>();
		}
		if(_itemConvDataDict.ContainsKey(data.id))
		{
			_itemConvDataDict[data.id] = data;
		}
		else
		{
			_itemConvDataDict.Add(data.id,data);
		}
	}
	
	public static ConfigItemConvData Get(int id)
	{
		if(_itemConvDataDict==null)
		{
			Load();
		}
		if(_itemConvDataDict.ContainsKey(id)){
			return _itemConvDataDict[id];
		}
		return null;
	}

	public static void Load()
	{
		if (_itemConvDataDict == null) 
		{
			// Created before reading, so an empty table still counts as loaded and Load is not
			// retried.
			_itemConvDataDict = new Dictionary<int, ConfigItemConvData>();
			ConfigItemConvData[] array = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigItemConvData>();   
			if (array != null && array.Length > 0) 
			{
				for (int i = 0; i < array.Length; ++i) 
				{
					Add (array [i]);
				}
			} 
			else 
			{
				Logger.Debug ("物品转换表数据为null");
			}

		}
	}
}

//物品转换表
public class ConfigItemConvData:ConfigBase
{
	public int id;				//ID
	public int item_id;			//转换物品ID
	public string[] infos;		//转换物品信息
	public float scale;			//外框缩放比

	public List<Vector3> GetConvPosList()
	{
		List<Vector3> result = new List<Vector3>();
		for (int i = 0; i < infos.Length; i++) 
		{
			// Each infos entry is "x,y,z", parsed with the invariant culture so '.' is the decimal
			// point on any device locale; e.g. "1.5,-2,0" gives (1.5, -2, 0). A component that
			// fails to parse stays 0, and an entry with fewer than three parts makes the indexing
			// throw.
			string[] data = infos[i].Split(',');
			Vector3 item = new Vector3();
			float.TryParse(data[0], NumberStyles.Float, CultureInfo.InvariantCulture, out item.x);
			float.TryParse(data[1], NumberStyles.Float, CultureInfo.InvariantCulture, out item.y);
			float.TryParse(data[2], NumberStyles.Float, CultureInfo.InvariantCulture, out item.z);
			result.Add(item);
		}
		
		return result;
	}
}
