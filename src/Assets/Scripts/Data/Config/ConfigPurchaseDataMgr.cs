/*
 * Describes purchasable products and serves filtered, ordered lists of them to the shop screens. A
 * product's item field is a JSON string that the accessors parse again on every call, reading
 * either a top-level base_id and num or an item array of gift entries. The manager keeps only rows
 * with non-zero valid, keyed by id. Its list queries keep rows of one platform value, filter them
 * by type and shop, and sort them so gift and Prop2 rows come first. CurPurchaseData is a static
 * slot that callers set and read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeTitans.JSon;

public class ConfigPurchaseData : ConfigBase
{  
	public 	int   	id		                   ;
    public  string  app_product_id            ;
    public  int     platform                   ;
	public 	int   	type		                ;   //1 金币  2 道具1 3 礼包 4钻石 5体力 6 道具2 7VIP特权 8稀有礼包 9无限体力(目前只有地图)
	public	int   	price_type	                ;   //1 人民币/话费币 2 钻石 3 积分
	public 	int   	price		                ;
	public 	int   	init_price	                ;
    public  string  first_recharge_desc     ;
	public 	string  desc		            ;
	public 	int   	desc_flag	                ;
	public 	string  name		            ;
	public 	string  discount                ;
	public 	string  item		            ;
    public  string  first_item              ;
	public 	string  icon		            ;
    public  string  hot_icon                ;
    public  int     sort_index                ;
	public 	int   	valid		                ;
    public int      quota;//限购
    public int      quota_num;//默认限购数，和配置无关

    
	/// <summary>
	/// Only valid == 1 counts here, while the manager stores any non-zero valid; a row with valid 2
	/// is kept, but Get returns null for it.
	/// </summary>
	public bool Valid()
	{
		return (valid == 1);
	}

	public string GetRewardByBaseID()
	{
		IJSonObject root = new JSonReader().ReadAsJSonObject(item);
		if (root.Contains("base_id"))
		{
		    return root["base_id"].StringValue;
		}
		return string.Empty;
	}

	public int GetItemId()
	{
	    IJSonObject root = new JSonReader().ReadAsJSonObject(item);
	    if (root.Contains("base_id"))
		{
            int num = 0;
            // base_id is read as a string and then parsed, so a non-numeric value such as
            // "random_player" gives 0, as does a missing key.
            if (int.TryParse(root["base_id"].StringValue, out num))
            {
                return num;
            }
		}
        return 0;
	} 

    /// <summary>
    /// Returns the raw base_id text, which lets callers compare it against non-numeric ids.
    /// </summary>
    public string GetItemIdToString()
    {
        IJSonObject root = new JSonReader().ReadAsJSonObject(item);
        if (root.Contains("base_id")) {
            return root["base_id"].StringValue;
        }
        return string.Empty;
    } 

	public int GetItemNum()
	{
	    IJSonObject root = new JSonReader().ReadAsJSonObject(item);
	    if (root.Contains("num"))
		{
		    // num is read directly as an integer from the top-level JSON; the method returns 0
		    // when the key is missing.
		    int test = root["num"].Int32Value;
		    return test;
		}
        return 0;
	}

    public int GetFirstItemId() {
        List<GiftData> giftDatas = GetGiftItems();
        // Assumes that an item array, when present, has at least one entry; a null list gives 0.
        if (giftDatas != null)
            return giftDatas[0].base_id;
        return 0;
    }

    public int GetFirstItemNum()
    {
        List<GiftData> giftDatas = GetGiftItems();
        if (giftDatas != null)
            return giftDatas[0].num;
        return 0;
    }

    /// <summary>
    /// Expects item to hold an item array in which each entry needs a base_id and takes num 1 when
    /// it has none. A missing item key returns null, while an empty array returns an empty list.
    /// </summary>
    public List<GiftData> GetGiftItems()
    {
        List<GiftData> list = new List<GiftData>();
        int base_id = 0;
        int num = 0;
        IJSonObject root = new JSonReader().ReadAsJSonObject(item);
        if (root.Contains("item"))
        {
            for (int i = 0; i < root["item"].Count; i++)
            {
                base_id = int.Parse(root["item"][i]["base_id"].ToString());
                if (root["item"][i].Contains("num"))
                {
                    num = int.Parse(root["item"][i]["num"].ToString());
                }
                else
                {
                    num = 1;
                }
                list.Add(new GiftData(base_id, num));
            }
            return list;
        }
        return null;
    }

	public struct GiftData
	{
		public int base_id;
		public int num;

		public GiftData(int base_id,int num)
		{
			this.base_id = base_id;
			this.num = num;
		}
	}
}
    
public class ConfigPurchaseDataMgr
{
    private static Dictionary<int, ConfigPurchaseData> _purchaseDataDict = null;
    private static ConfigPurchaseData cur_purchase_data = null;


    private static Dictionary<string, int> _purchaseIdDict = null;

    public static void Add(ConfigPurchaseData data)
    {
        if (_purchaseDataDict == null)
            _purchaseDataDict = new Dictionary<int, ConfigPurchaseData>();

        // Rows with valid 0 are dropped entirely; for other rows, a duplicate id replaces the
        // earlier one.
        if (_purchaseDataDict.ContainsKey(data.id) && data.valid != 0)
        {
            _purchaseDataDict[data.id] = data;
        }
        else if(data.valid != 0)
        {
            _purchaseDataDict.Add(data.id, data);
        }
    }

    public static int GetIdByProductId(string app_product_Id)
    {
        if (_purchaseDataDict == null)
            Load();

        foreach (var item in _purchaseDataDict)
        {
            // The first stored row whose app_product_id compares equal wins, across all platforms;
            // string.Compare here is case-sensitive and culture-aware, and 0 means no match.
            if (string.Compare(item.Value.app_product_id , app_product_Id) == 0)
                return item.Value.id;
        }
       
        return 0;   
    }

    public static ConfigPurchaseData Get(int id)
    {
        if (_purchaseDataDict == null)
            Load();

        ConfigPurchaseData config = null;

        // Unknown ids and ids whose row is not exactly valid 1 both return null.
        if (_purchaseDataDict.ContainsKey(id))
        {
            config = _purchaseDataDict[id];
            if (!config.Valid())
                return null;
        }

        return config;
    }

    //h是否有随机角色支付碎片
    public static bool IsHaveRandomPlayerPurchase() {
        List<ConfigPurchaseData> configPurchases = GetPurchaseDataByPlatform();
        if (configPurchases != null) {
            for (int i = 0;i < configPurchases.Count;i++) {
                // Looks for a product of the filtered platform whose item base_id is the literal
                // "random_player".
                if (configPurchases[i].GetItemIdToString() == "random_player") {
                    return true;
                }
            }
        }

        return false;
    }

    public static ConfigPurchaseData GetRandomPlayerPurchaseData() {
        List<ConfigPurchaseData> configPurchases = GetPurchaseDataByPlatform();
        if (configPurchases != null) {
            for (int i = 0;i < configPurchases.Count;i++) {
                if (configPurchases[i].GetItemIdToString() == "random_player") {
                    return configPurchases[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// 根据平台来分拣出该平台的商品
    /// </summary>
    public static List<ConfigPurchaseData> GetPurchaseDataByPlatform()
    {
        if (_purchaseDataDict == null)
            Load();

        List<ConfigPurchaseData> datas = new List<ConfigPurchaseData>();

        foreach (var item in _purchaseDataDict)
        {
            // Only the single Pay.PayEnum platform value compared here is kept; every list query
            // in this class ignores rows for other platforms.
            if (item.Value.platform == (int)Pay.PayEnum.appchina)
            {
               datas.Add(item.Value);
            }
        }

        return datas;
    }

    public enum PriceType { Money = 1, Diamond = 2 }

    public enum PurchaseType
    {
        Gold = 1,
        Prop1 = 2,
        Gift = 3,
        Diamond = 4,
        Tili = 5,
        Prop2 = 6,
        SuperTili = 9,
    }

    public enum ShopType
    {
        Purchase = 1,
        Shop = 2,
    }
	//商店里道具 的 显示顺序 和 商城里购买的 产品的 逻辑顺序
	public static List<ConfigPurchaseData>  GetPurchaseDataByType(PurchaseType type, ShopType shopType)
	{
        if (_purchaseDataDict == null)
            Load();

		List<ConfigPurchaseData> datas = new List<ConfigPurchaseData> ();

		foreach (var item in _purchaseDataDict)
		{
		    if (shopType == ShopType.Shop)
		    {
                if (type == PurchaseType.Tili)
                {
                    // In the shop, a request for Tili also returns SuperTili products.
                    if (item.Value.platform == (int)Pay.PayEnum.appchina && (item.Value.type == (int)type || item.Value.type == (int)PurchaseType.SuperTili))
                    {
                        if (item.Value.valid != 0)
                            datas.Add(item.Value);
                    }
                }
                else
                {
                    if (item.Value.platform == (int)Pay.PayEnum.appchina && item.Value.type == (int)type)
                    {
                        if (item.Value.valid != 0)
                            datas.Add(item.Value);
                    }
                }

		    }
		    else if (shopType == ShopType.Purchase)
		    {
		        if (type == PurchaseType.Gold)
		        {
		            // In the purchase screen, Gold gathers types 1, 5, 4 and 3, which match the
		            // Gold, Tili, Diamond and Gift enum values.
		            if (item.Value.platform == (int)Pay.PayEnum.appchina && 
                        (item.Value.type == (int)PurchaseType.Gold ||
                        item.Value.type == 5 ||
                        item.Value.type == 4 ||
                        item.Value.type == 3))
		            {
		                if (item.Value.valid != 0)
		                    datas.Add(item.Value);
		            }
		        }
		        else
		        {
		            // Any other purchase-screen type also pulls in Prop2 products.
		            if (item.Value.platform == (int)Pay.PayEnum.appchina && (item.Value.type == (int)type || 
                        item.Value.type == (int)PurchaseType.Prop2))
		            {
                        if (item.Value.valid != 0)
                            datas.Add(item.Value);
		            }
		        }
		    }
			
		}

        // The listed types cover every PurchaseType member, so every named type is sorted; only an
        // int cast to an unnamed value skips this step.
        if (type == PurchaseType.Gold || 
            type == PurchaseType.Prop1 ||
            type == PurchaseType.Prop2 ||
            type == PurchaseType.Gift ||
            type == PurchaseType.Diamond ||
            type == PurchaseType.Tili ||
            type == PurchaseType.SuperTili
            ) {
                datas.Sort(delegate(ConfigPurchaseData big, ConfigPurchaseData small) {                    
                    int biTypeTag = big.sort_index;
                    int smallTypeTag = small.sort_index;

                    // Rows that are neither Gift nor Prop2 get 100 added, so they sort after gift
                    // and Prop2 rows. A gift with sort_index 5 keys as 5 and a gold row with
                    // sort_index 1 keys as 101, so the gift comes first.
                    if (big.type != (int)PurchaseType.Gift && big.type != (int)PurchaseType.Prop2) {
                        biTypeTag = biTypeTag + 100;
                    }                    

                    if (small.type != (int)PurchaseType.Gift && small.type != (int)PurchaseType.Prop2) {
                        smallTypeTag = smallTypeTag + 100;
                    }                                        
                    
                    // Equal keys return 1 rather than 0, so the relative order of tied rows is not
                    // fixed.
                    if(biTypeTag < smallTypeTag)
                        return -1;
                    else
                        return 1;
                });
        }

        return datas;
	}

    public static ConfigPurchaseData CurPurchaseData{set{cur_purchase_data = value;} get{return cur_purchase_data;}}

    public static ConfigPurchaseData GetInGameShopItemData(int itemId)
    {
        List<ConfigPurchaseData> itemConfigs = ConfigPurchaseDataMgr.GetPurchaseDataByType(PurchaseType.Prop1, ShopType.Purchase);
        for (int i = 0; i < itemConfigs.Count; ++i)
        {
            // Matches on the first gift entry's base_id within the purchase-screen Prop1 and Prop2
            // list; rows without an item array give 0 and so match only an itemId of 0.
            if (itemConfigs[i].GetFirstItemId() == itemId)
            {
                return itemConfigs[i];
            }
        }
        return null;
    }

    public static void Load()
	{
		// The dictionary is created inside Add, so it exists after Load only if at least one
		// loaded row has a non-zero valid.
		if (_purchaseDataDict == null)
		{
			ConfigPurchaseData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigPurchaseData>();
			if (datas != null && datas.Length > 0)
			{
				for (int i = 0; i < datas.Length; ++i)
				{
					Add(datas[i]);
				}
			}
			else
			{
				Logger.Debug("Purchase列表数据为null。");
			}
		}
	}
}
