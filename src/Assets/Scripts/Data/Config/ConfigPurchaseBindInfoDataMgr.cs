/*
 * Maps a purchase type and a balance to a purchase id. Each row is stored twice: by id, where a
 * later duplicate replaces the earlier one, and in a list per type, where every row is appended in
 * load order. GetPurchaseId first checks ConfigGiftDefaultDataMgr.all_pay_max_flag, which can
 * force fixed ids for types 1 and 2, and otherwise takes the first row of the type whose balance
 * range holds the balance.
 */
using System.Collections.Generic;

public class ConfigPurchaseBindInfoData : ConfigBase
{
    public int   	id		            ;
    public int   	type		        ;
    public int[]	balance_range		;
    public int   	purchase_id		    ;

}

public static class ConfigPurchaseBindInfoDataMgr
{
    private static Dictionary<int, ConfigPurchaseBindInfoData> _bindDataDict = null;
    /// <summary>
    /// Type lists are only ever appended to, so a duplicate id keeps both the old and the new row
    /// here.
    /// </summary>
    private static Dictionary<int, List<ConfigPurchaseBindInfoData>> _type2dataMap = null;

    public static void Add(ConfigPurchaseBindInfoData data)
    {
        if (_bindDataDict == null)
            _bindDataDict = new Dictionary<int, ConfigPurchaseBindInfoData>();

        if (_bindDataDict.ContainsKey(data.id))
        {
            _bindDataDict[data.id] = data;
        }
        else
        {
            _bindDataDict.Add(data.id, data);
        }

        if (_type2dataMap == null)
            _type2dataMap = new Dictionary<int, List<ConfigPurchaseBindInfoData>>();

        if (_type2dataMap.ContainsKey(data.type))
        {
            _type2dataMap[data.type].Add(data);
        }
        else
        {
            _type2dataMap.Add(data.type, new List<ConfigPurchaseBindInfoData>() { data });
        }
    }

    public static ConfigPurchaseBindInfoData Get(int id)
    {
        if (_bindDataDict == null)
            Load();

        if (_bindDataDict.ContainsKey(id))
            return _bindDataDict[id];

        return null;
    }

    public static int GetPurchaseId(int type, int balance)
    {
        if (_bindDataDict == null)
            Load();

        if (ConfigGiftDefaultDataMgr.all_pay_max_flag == 1)
        {
            if (type == 1) {
                ConfigPurchaseData config_purchase_data = ConfigPurchaseDataMgr.Get(40060106);
                // Chooses between the two fixed ids by comparing the balance with the first gift
                // quantity of purchase 40060106: a larger balance gives 40060107, and an equal or
                // smaller one gives 40060106.
                if (balance > config_purchase_data.GetFirstItemNum()) {
                    return 40060107;
                }
                else {
                    return 40060106;
                }
            }
            else if (type == 2) {
                ConfigPurchaseData config_purchase_data = ConfigPurchaseDataMgr.Get(40060102);
                if (balance > config_purchase_data.GetFirstItemNum()) {
                    return 40060103;
                }
                else {
                    return 40060102;
                }
            }
        }
        else if (ConfigGiftDefaultDataMgr.all_pay_max_flag == 2)
        {
            if (type == 1)
            {                
                return 40060107;
            }
            else if (type == 2)
            {                
                return 40060103;
            }
        }

        // Types 1 and 2 under flag 1 or 2 never reach this line. For every other case, the type
        // must have at least one row, because the indexer throws KeyNotFoundException on an absent
        // key.
        List<ConfigPurchaseBindInfoData> datas = _type2dataMap[type];
        if (datas != null && datas.Count > 0)
        {
            for (int i = 0; i < datas.Count; ++i)
            {
                ConfigPurchaseBindInfoData data = datas[i];
                // The lower bound is exclusive and the upper inclusive, so a range of 100 and 500
                // matches balances 101 through 500. The first matching row in load order wins, and
                // 0 means no range matched.
                if (balance > data.balance_range[0] && balance <= data.balance_range[1])
                {
                    return data.purchase_id;
                }
            }
        }
        return 0;
    }

    public static void Load()
    {
        if (_bindDataDict == null)
        {
            ConfigPurchaseBindInfoData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigPurchaseBindInfoData>();
            if (datas != null && datas.Length > 0)
            {
                for (int i = 0; i < datas.Length; ++i)
                {
                    Add(datas[i]);
                }
            }
            else
            {
                Logger.Debug("ConfigPurchaseBindInfo表为null。");
            }
        }
    }
}
