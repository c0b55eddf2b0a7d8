/*
 * Holds name rows by id and builds random names from them. GetRandomName takes one non-empty name1
 * and one non-empty name2 from across all rows and joins them. Every reader loads the
 * ConfigManager table lazily while the dictionary is still null, and Add keeps the last row seen
 * for a duplicate id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ConfigNameData : ConfigBase
{
	public	int				id		        ;
	public	string	    name1	        ;	
	public	string	    name2    		;

}

public static class ConfigNameDataMgr 
{
	private static Dictionary<int, ConfigNameData> _nameDataDict = null;

	public static void Add(ConfigNameData data)
	{
		if (_nameDataDict == null)
			_nameDataDict = new Dictionary<int, ConfigNameData>();

		if (_nameDataDict.ContainsKey(data.id))
		{
			_nameDataDict[data.id] = data;
		}
		else
		{
			_nameDataDict.Add(data.id, data);
		}
	}

	public static ConfigNameData Get(int id)
	{
		if (_nameDataDict == null)
			Load();

		if (_nameDataDict.ContainsKey(id))
			return _nameDataDict[id];

		return null;
	}

    public static string GetRandomName()
    {
        List<string> names1 = GetFirstNameList();
        // The index comes from Utils.Rnd with bounds 0 and Count, so each list needs at least one
        // entry; the two picks are independent and may come from different rows.
        string name1 = names1[Utils.Rnd(0,names1.Count)];
        List<string> names2 = GetLastNameList();
        string name2 = names2[Utils.Rnd(0, names2.Count)];
        // The parts are joined with no separator, so name1 "A" and name2 "B" give "AB".
        return name1+name2;
    }

    public static List<string> GetFirstNameList()
    {
        if (_nameDataDict == null)
            Load();

        List<string> lists = new List<string>();
        foreach (ConfigNameData data in _nameDataDict.Values) {
            // Null or empty name1 cells are skipped, so rows that carry only a name2 add no blanks
            // to this list.
            if (!string.IsNullOrEmpty(data.name1))
                lists.Add(data.name1);
        }

        return lists;
    }

    public static List<string> GetLastNameList()
    {
        if (_nameDataDict == null)
            Load();

        List<string> lists = new List<string>();
        foreach (ConfigNameData data in _nameDataDict.Values) {
            if (!string.IsNullOrEmpty(data.name2))
                lists.Add(data.name2);
        }
        return lists;
    }

	public static void Load()
	{
		if (_nameDataDict == null)
		{
			ConfigNameData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigNameData>();
			if (datas != null && datas.Length > 0) {
                for (int i = 0; i < datas.Length; ++i) {
                    Add(datas[i]);
                }
			}
			else {
                Logger.Debug("名字表为null。");
			}
		}
	}
}
