/*
 * Reads every name filter row from ConfigManager and hands their name_filter strings, in table
 * order, to the StopWordFilter singleton's Init. Nothing is cached here, so each Load call passes
 * the full list to Init again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigNameFilterData : ConfigBase {
    public int id;
    public string name_filter;
}

public static class ConfigNameFilterDataMgr {
    public static void Load() {
        ConfigNameFilterData[] filterDatas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigNameFilterData>();
        if (filterDatas != null && filterDatas.Length > 0) {
            List<string> strFilters = new List<string>();
            for (int i = 0; i < filterDatas.Length; i++) {
                strFilters.Add(filterDatas[i].name_filter);
            }
            Singleton<StopWordFilter>.Instance.Init(strFilters);
        }
        else {
            Logger.Debug("filterDatas is null");
        }
    }
}
