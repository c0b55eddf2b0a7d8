/*
 * Holds the default gift bag placements and the SDK switches that shape how they are shown.
 * ClassifySystemConfig reads the sdk_debug and sdk_config constants into twenty per-slot flag
 * arrays and a few global values, and InitConfig zeroes them again. ClassifyDefaultGiftBagData
 * expands each default-gift row into one GiftDefaultData per location and files them into static
 * per-screen lists. Button and price style come from the flag arrays through the gift bag UI row's
 * purchase_id, so the SDK config should be parsed first. GetData, GetDefaultData and HasGiftData
 * then pick, find or refresh entries in those lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
//加载界面文件
public class ConfigGiftDefaultDataMgr{	
	/// <summary>
	/// Running id given to each generated entry. It is reset to 1 by every
	/// ClassifyDefaultGiftBagData, so ids are only unique within one classification pass.
	/// </summary>
	public static int giftDefaultLocalId = 1;
	public static List<GiftBagWindow.GiftDefaultData> CityWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
	public static List<GiftBagWindow.GiftDefaultData> CharacterDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
	public static List<GiftBagWindow.GiftDefaultData> PetsWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
	public static List<GiftBagWindow.GiftDefaultData> ResultWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
	public static List<GiftBagWindow.GiftDefaultData> LevelWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
	public static List<GiftBagWindow.GiftDefaultData> MapWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
    public static List<GiftBagWindow.GiftDefaultData> PKMatchWindowDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
	public static List<GiftBagWindow.GiftDefaultData> DiamondSceneDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
	public static List<GiftBagWindow.GiftDefaultData> GoldSceneDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
	public static List<GiftBagWindow.GiftDefaultData> TiliSceneDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
	public static List<GiftBagWindow.GiftDefaultData> LevelResultDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
	public static List<GiftBagWindow.GiftDefaultData> FlyAwayDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
	public static List<GiftBagWindow.GiftDefaultData> LevelPassDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
	public static List<GiftBagWindow.GiftDefaultData> PurchaseDefaultGiftDatas = new List<GiftBagWindow.GiftDefaultData>();
	public static List<GiftBagWindow.GiftDefaultData> giftDatas = new List<GiftBagWindow.GiftDefaultData>();

	private static Dictionary<int,ConfigGiftDefaultData> _giftDefaultData;	
	public static bool ClasssifyForServer = false;
	public static int all_probability = 0;
	public static int all_pay_max_flag = 0;
	public static int all_item_default_flag = 0;
	/// <summary>
	/// Twenty slots, indexed by slot number minus one. The B entries of sdk_config fill them, and
	/// the purchase lookups read them at app_product_id - 1, so slot numbers run from 1 to 20.
	/// </summary>
	public static int[] gift_fuzzy_flags = new int[20];
	public static int[] gift_btn_flags = new int[20];	
	public static int[] gift_sdk_logics = new int [20];
	/// <summary>
	/// Set from sdk_debug; while it is false, ClassifySystemConfig returns early and leaves every
	/// flag as it was.
	/// </summary>
	public static bool NewClasssifyForServer = false;
	public static int sdk_logic = 0;
	/// <summary>
	/// Resets every SDK slot and global value to 0. It does not touch NewClasssifyForServer or the
	/// classified lists.
	/// </summary>
	public static void InitConfig()
	{
		for(int i=0; i<20;i++)
		{
            gift_fuzzy_flags[i] = 0;
            gift_btn_flags[i] = 0;
			gift_sdk_logics[i] = 0;
		}
		all_probability = 0;
		all_pay_max_flag = 0;
		all_item_default_flag = 0;
		sdk_logic = 0;
	}
	
	public static void ClassifySystemConfig()
	{
		ConfigConstantData constantData;
		int firstIndex;
        ConfigConstantData constantDebug = ConfigConstantDataMgr.Get("sdk_debug");
        if (constantDebug != null)
        {
            // Only the value 1 turns parsing on and any other number turns it off; a missing
            // constant keeps the previous setting.
            NewClasssifyForServer = int.Parse(constantDebug.value) == 1 ? true : false;
        }
        if (!NewClasssifyForServer)
        {
            return;
        }
		constantData = ConfigConstantDataMgr.Get("sdk_config");
		string paramsData = constantData.value;
		// sdk_config is a '#'-separated list of entries, each a one-letter tag followed by its
		// value, e.g. "A30#B01120#C1".
		string[] mainData = paramsData.Split('#');
		for(int i=0;i<mainData.Length;i++)
		{
				string mainConstant = mainData[i].Substring(0,1);
				string secondConstant = mainData[i].Substring(1,mainData[i].Length-1);
				Logger.Debug("firstChar " +mainConstant);
				switch(mainConstant)
				{
				case "A":
					all_probability = int.Parse(secondConstant);
					break;
				case "B":
					Logger.Debug("secondChar.Length  = " + secondConstant.Length);
					// B values carry a slot number followed by three single digits: fuzzy flag,
					// button flag and SDK logic. Five characters mean a two-digit slot, e.g.
					// "12101" sets slot 12 (index 11) to 1, 0, 1. Four characters mean a one-digit
					// slot, e.g. "3011" sets slot 3 (index 2) to 0, 1, 1. Other lengths are
					// ignored.
					if(secondConstant.Length == 5)
					{
						firstIndex = int.Parse(secondConstant.Substring(0,2));
						gift_fuzzy_flags[firstIndex-1] = int.Parse(secondConstant.Substring(2,1));
						gift_btn_flags[firstIndex-1] = int.Parse(secondConstant.Substring(3,1));
						gift_sdk_logics[firstIndex-1] = int.Parse(secondConstant.Substring(4,1));
					}else if(secondConstant.Length == 4)
					{
                        firstIndex = int.Parse(secondConstant.Substring(0, 1));
						gift_fuzzy_flags[firstIndex-1] = int.Parse(secondConstant.Substring(1,1));
						gift_btn_flags[firstIndex-1] = int.Parse(secondConstant.Substring(2,1));
						gift_sdk_logics[firstIndex-1] = int.Parse(secondConstant.Substring(3,1));
					}
					break;				
				case "C":
					all_pay_max_flag = int.Parse(secondConstant);
					break;
				case "D":
					all_item_default_flag = int.Parse(secondConstant);
					break;
				default:
					// Unknown tags are only logged and parsing continues with the next entry.
					Logger.Error("类型"+mainConstant+"解析异常");
					break;									
				}
						
		}
		for(int i=0;i<20;i++)
		{
            Logger.Debug("gift_fuzzy_flags_" + (i + 1) + " : " + gift_fuzzy_flags[i] + ",  " + gift_btn_flags[i] + ",  " + gift_sdk_logics[i]);
		}
	}
	
	/// <summary>
	/// Draws a number from 0 to 99 and returns true when it is below all_probability, so the value
	/// acts as a percentage. For example, 30 passes about three times in ten, 0 never passes and
	/// 100 or more always passes.
	/// </summary>
	public static bool IsVaild ()
	{
		System.Random random = new System.Random();
		int probabilityNum = random.Next(0,100);
		Logger.Debug("probabilityNum == " + probabilityNum);
		if(probabilityNum <all_probability)
			return true;
		return false;
	}
	
	//获取前端显示信息
	//根据purchaseId获取 
	public static int GetFuzzyFlagByPurchaseId(int purchaseId)
	{
		// Maps a purchase row to its SDK slot through app_product_id, parsed as a 1-based slot
		// number; e.g. "3" reads gift_fuzzy_flags[2]. A missing row or an empty product id gives
		// 0, the same as an unset flag.
		ConfigPurchaseData purchaseDatao = ConfigPurchaseDataMgr.Get(purchaseId);
		if(purchaseDatao == null || purchaseDatao.app_product_id.ToString() == string.Empty)
		{
			return 0;
		}
		return gift_fuzzy_flags[int.Parse(purchaseDatao.app_product_id)-1]; ;
	}
	//根据purchaseId获取 
	public static int GetBtnFlagByPurchaseId(int purchaseId)
	{
		// Same slot lookup as GetFuzzyFlagByPurchaseId, reading the button flag array.
		ConfigPurchaseData purchaseDatao = ConfigPurchaseDataMgr.Get(purchaseId);
		if(purchaseDatao == null || purchaseDatao.app_product_id == string.Empty)
		{
			return 0;
		}
		return gift_btn_flags[int.Parse(purchaseDatao.app_product_id)-1]; ;
	}
	public static int GetSdkLogicByPurchaseId(int purchaseId)
	{
		// Same slot lookup, reading the SDK logic array.
		ConfigPurchaseData purchaseDatao = ConfigPurchaseDataMgr.Get(purchaseId);
		if(purchaseDatao == null || purchaseDatao.app_product_id.ToString() == string.Empty)
		{
			return 0;
		}
		return gift_sdk_logics[int.Parse(purchaseDatao.app_product_id)-1]; ;
	}
	
	/// <summary>
	/// Lazily creates the dictionary; a row whose id is already present replaces the old one.
	/// </summary>
	public static void Add(ConfigGiftDefaultData data)
	{
		if(_giftDefaultData == null)
		{
			_giftDefaultData = new Dictionary<int, ConfigGiftDefaultData>();
		}
		if(_giftDefaultData.ContainsKey(data.id))
		{
			_giftDefaultData[data.id] = data;
		}else{
			_giftDefaultData.Add(data.id,data);
		}
	}
	
	/// <summary>
	/// Looks up by the enum's integer value, so GiftBagType values must equal config row ids.
	/// </summary>
	public static ConfigGiftDefaultData Get(GiftBagWindow.GiftBagType type) { return Get((int)type); }

	public static ConfigGiftDefaultData Get(int id)
	{
		if(_giftDefaultData==null)
		{
			Load();
		}
		if(_giftDefaultData.ContainsKey(id)){
			return _giftDefaultData[id];
		}
		return null;
	}
	
	/// <summary>
	/// Scans for the row whose id equals the type and builds one entry from it, with fixed
	/// LocationId 16, PopupFreq 3 and Valid 1. Unlike the classified entries, Id is the bundle_id
	/// rather than a local id. Returns null when no row matches.
	/// </summary>
	public static GiftBagWindow.GiftDefaultData GetGiftDefaultData(GiftBagWindow.GiftBagType giftDefaultId)
	{
		if(_giftDefaultData==null)
		{
			Load();
		}
		foreach(KeyValuePair<int, ConfigGiftDefaultData> item in _giftDefaultData)
		{
			if(item.Value.id == (int)giftDefaultId)
			{
				GiftBagWindow.GiftDefaultData giftDefault = new GiftBagWindow.GiftDefaultData();
				giftDefault.Id = item.Value.bundle_id;
				giftDefault.LocationId = 16;
				giftDefault.PopupFreq = 3;
				giftDefault.LocationArgs = item.Value.location_args;
				giftDefault.BundleId = item.Value.bundle_id;
				giftDefault.Valid =  1;//是否有效后端返回
				// The UI row is looked up by bundle_id; its purchase_id is what ties this gift to
				// an SDK slot.
				ConfigGiftBagUIData giftUIDatao = ConfigGiftBagUIDataMgr.Get(item.Value.bundle_id);
                //0: 常驻按钮
                if (GetBtnFlagByPurchaseId(giftUIDatao.purchase_id) == 0)     
                {
                    giftDefault.ButtonStyle = 1;
                }
                else
                {
                    giftDefault.ButtonStyle = 2;  //1:往外挣扎按钮 2：往里挣扎按钮
                }              		
				giftDefault.PriceStyle = GetFuzzyFlagByPurchaseId(giftUIDatao.purchase_id);//显示钱多或者钱少
				giftDefault.Priority = item.Value.priority;
				// Only the first level requirement is used, so open_lv must hold at least one
				// value.
				giftDefault.Open_lv = item.Value.open_lv[0];
				return giftDefault;
			}
		}		
		return null;
	}
	
	/// <summary>
	/// Built the same way as GetGiftDefaultData but matched by bundle_id, taking the first matching
	/// row in dictionary order. Open_lv is set to 0 here.
	/// </summary>
	public static GiftBagWindow.GiftDefaultData GetGiftDefaultDataById(int bundle_id)
	{
		if(_giftDefaultData==null)
		{
			Load();
		}
		foreach(KeyValuePair<int, ConfigGiftDefaultData> item in _giftDefaultData)
		{
			if(item.Value.bundle_id == bundle_id)
			{
				GiftBagWindow.GiftDefaultData giftDefault = new GiftBagWindow.GiftDefaultData();
				giftDefault.Id = item.Value.bundle_id;
				giftDefault.LocationId = 16;
				giftDefault.PopupFreq = 3;
				giftDefault.LocationArgs = item.Value.location_args;
				giftDefault.BundleId = item.Value.bundle_id;
				giftDefault.Valid =  1;//是否有效后端返回
				ConfigGiftBagUIData giftUIDatao = ConfigGiftBagUIDataMgr.Get(item.Value.bundle_id);
				//0: 常驻按钮
                if (GetBtnFlagByPurchaseId(giftUIDatao.purchase_id) == 0)     
                {
                    giftDefault.ButtonStyle = 1;
                }
                else{
                    giftDefault.ButtonStyle = 2;  //1:往外挣扎按钮 2：往里挣扎按钮
                }
				giftDefault.PriceStyle = GetFuzzyFlagByPurchaseId(giftUIDatao.purchase_id);//显示钱多或者钱少
				giftDefault.Priority = item.Value.priority;
				giftDefault.Open_lv = 0;
				return giftDefault;
			}
		}		
		return null;
	}
	
	/// <summary>
	/// Rebuilds every per-screen list from scratch, making one entry per index of location_id.
	/// popup_freq and open_lv are read at the same index, so they must be at least as long as
	/// location_id. For example, a row with location_id [1,8] gives two entries with consecutive
	/// local ids: one in CityWindowDefaultGiftDatas and one in DiamondSceneDefaultGiftDatas.
	/// </summary>
	public static void ClassifyDefaultGiftBagData()
	{
		if(_giftDefaultData==null)
		{
			Load();
		}
		CityWindowDefaultGiftDatas.Clear();
		CharacterDefaultGiftDatas.Clear();
		PetsWindowDefaultGiftDatas.Clear();
		ResultWindowDefaultGiftDatas.Clear();
		LevelWindowDefaultGiftDatas.Clear();
		MapWindowDefaultGiftDatas.Clear();
		PKMatchWindowDefaultGiftDatas.Clear();
		DiamondSceneDefaultGiftDatas.Clear();
		GoldSceneDefaultGiftDatas.Clear();
		TiliSceneDefaultGiftDatas.Clear();
		LevelResultDefaultGiftDatas.Clear();
		FlyAwayDefaultGiftDatas.Clear();
		LevelPassDefaultGiftDatas.Clear();
		PurchaseDefaultGiftDatas.Clear();
		// Ids from an earlier pass may point to different entries after this restart.
		giftDefaultLocalId = 1;
		foreach(KeyValuePair<int, ConfigGiftDefaultData> item in _giftDefaultData)
		{
			for(int i=0; i<item.Value.location_id.Length; i++)
			{
				GiftBagWindow.GiftDefaultData giftDefault = new GiftBagWindow.GiftDefaultData();
				giftDefault.Id = giftDefaultLocalId;
				giftDefault.LocationId = item.Value.location_id[i];
				giftDefault.PopupFreq = item.Value.popup_freq[i];
				giftDefault.LocationArgs = item.Value.location_args;
				giftDefault.BundleId = item.Value.bundle_id;
				giftDefault.Priority = item.Value.priority;
				giftDefault.Open_lv = item.Value.open_lv[i];
				// Valid here carries all_probability from the SDK config instead of the fixed 1
				// used by the single-entry builders.
				giftDefault.Valid =  all_probability;//是否有效后端返回	
				ConfigGiftBagUIData giftUIDatao = ConfigGiftBagUIDataMgr.Get(item.Value.bundle_id);
				//0: 常驻按钮
                if (GetBtnFlagByPurchaseId(giftUIDatao.purchase_id) == 0)     
                {
                    giftDefault.ButtonStyle = 1;
                }
                else{
                    giftDefault.ButtonStyle = 2;  //1:往外挣扎按钮 2：往里挣扎按钮
                }
				giftDefault.PriceStyle = GetFuzzyFlagByPurchaseId(giftUIDatao.purchase_id);//显示钱多或者钱少
				Logger.Debug("BundleId = " + giftDefault.BundleId + " PriceStyle == " + giftDefault.PriceStyle);
				//按位置分类
				switch (item.Value.location_id[i])
				{
					case 1:
					//主界面
						CityWindowDefaultGiftDatas.Add(giftDefault);
						break;
					case 2:
					//角色界面
						CharacterDefaultGiftDatas.Add(giftDefault);
						break;
					case 3:
					//宠物界面
						PetsWindowDefaultGiftDatas.Add(giftDefault);
						break;
					case 4:
					//战斗结算界面
						ResultWindowDefaultGiftDatas.Add(giftDefault);
						break;
					case 5:
					//关卡界面
						LevelWindowDefaultGiftDatas.Add(giftDefault);
						break;
					case 6:
					//冒险界面
						MapWindowDefaultGiftDatas.Add(giftDefault);
						break;
                case 7:
                    //PK竞技界面
                    PKMatchWindowDefaultGiftDatas.Add(giftDefault);
                        break;
					case 8:
					//点击钻石不足提示
						DiamondSceneDefaultGiftDatas.Add(giftDefault);
						break;
					case 9:
					//点击金币不足提示
						GoldSceneDefaultGiftDatas.Add(giftDefault);
						break;
					case 10:
					//点击体力不足提示
						TiliSceneDefaultGiftDatas.Add(giftDefault);
						break;
					case 11://任务完成奖励
					LevelResultDefaultGiftDatas.Add(giftDefault);
						break;
				case 12:
					//浮空岛第一个挑战完成后的奖励
						FlyAwayDefaultGiftDatas.Add(giftDefault);
						break;		
				case 13:
					//关卡通过
						LevelPassDefaultGiftDatas.Add(giftDefault);
						break;
				case 14:
					//商品界面
						PurchaseDefaultGiftDatas.Add(giftDefault);
						break;
				case 15:
						break;
				case 16:
						break;
					case 17:
						break;
				case 20:
					//时间礼包
						break;
					default:
						Logger.Error("{0}位置配置不正确，请重新配置",item.Value.id);
						break;
				}
				// Incremented for every location, including ones not stored, so ids in the lists
				// can have gaps.
				giftDefaultLocalId++;
			}
			
			
		}
	}
	
	/// <summary>
	/// Sorts the caller's list in place, highest Priority first, and returns the first entry that
	/// GiftBagWindow.CheckOpen accepts. Rejected entries are removed before recursing, so the list
	/// passed in shrinks, and an empty or fully rejected list gives null. For example, priorities
	/// [5,9,7] with the 9 entry rejected return the 7 entry and leave [7,5].
	/// </summary>
	public static GiftBagWindow.GiftDefaultData GetData(List<GiftBagWindow.GiftDefaultData> giftDefaultData)
	{		
		GiftBagWindow.GiftDefaultData giftBagShow = null;
		if(giftDefaultData.Count > 0)
		{	
			giftDefaultData.Sort ((left, right) => {
			return right.Priority - left.Priority;});
			if(SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftDefaultData[0]))
			{
				giftBagShow = giftDefaultData[0];
				return giftBagShow;
			}else{						
				//移除
				giftDefaultData.Remove(giftDefaultData[0]);
				giftBagShow = GetData(giftDefaultData);		
			}
				
		}
		return giftBagShow;
	}
	
	//通过ID获取数据
	public static GiftBagWindow.GiftDefaultData GetDefaultData(int id)
	{
		// Searches the per-screen lists in a fixed order and returns the first entry with this
		// local id, or null when no list holds it.
		GiftBagWindow.GiftDefaultData giftDefaultData = null;
		for(int i=0; i<CityWindowDefaultGiftDatas.Count; i++)
		{
			if(CityWindowDefaultGiftDatas[i].Id == id)
			{
				return CityWindowDefaultGiftDatas[i];
			}
		}
		for(int i=0; i<CharacterDefaultGiftDatas.Count; i++)
		{
			if(CharacterDefaultGiftDatas[i].Id == id)
			{
				return CharacterDefaultGiftDatas[i];
			}
		}
		for(int i=0; i<PetsWindowDefaultGiftDatas.Count; i++)
		{
			if(PetsWindowDefaultGiftDatas[i].Id == id)
			{
				return PetsWindowDefaultGiftDatas[i];
			}
		}
		for(int i=0; i<ResultWindowDefaultGiftDatas.Count; i++)
		{
			if(ResultWindowDefaultGiftDatas[i].Id == id)
			{
				return ResultWindowDefaultGiftDatas[i];
			}
		}
		for(int i=0; i<LevelWindowDefaultGiftDatas.Count; i++)
		{
			if(LevelWindowDefaultGiftDatas[i].Id == id)
			{
				return LevelWindowDefaultGiftDatas[i];
			}
		}
		for(int i=0; i<MapWindowDefaultGiftDatas.Count; i++)
		{
			if(MapWindowDefaultGiftDatas[i].Id == id)
			{
				return MapWindowDefaultGiftDatas[i];
			}
		}
        for (int i = 0; i < PKMatchWindowDefaultGiftDatas.Count; i++)
        {
            if (PKMatchWindowDefaultGiftDatas[i].Id == id)
            {
                return PKMatchWindowDefaultGiftDatas[i];
            }
        }
		for(int i=0; i<DiamondSceneDefaultGiftDatas.Count; i++)
		{
			if(DiamondSceneDefaultGiftDatas[i].Id == id)
			{
				return DiamondSceneDefaultGiftDatas[i];
			}
		}
		for(int i=0; i<GoldSceneDefaultGiftDatas.Count; i++)
		{
			if(GoldSceneDefaultGiftDatas[i].Id == id)
			{
				return GoldSceneDefaultGiftDatas[i];
			}
		}
		for(int i=0; i<TiliSceneDefaultGiftDatas.Count; i++)
		{
			if(TiliSceneDefaultGiftDatas[i].Id == id)
			{
				return TiliSceneDefaultGiftDatas[i];
			}
		}
		for(int i=0; i<LevelResultDefaultGiftDatas.Count; i++)
		{
			if(LevelResultDefaultGiftDatas[i].Id == id)
			{
				return LevelResultDefaultGiftDatas[i];
			}
		}
		for(int i=0; i<FlyAwayDefaultGiftDatas.Count; i++)
		{
			if(FlyAwayDefaultGiftDatas[i].Id == id)
			{
				return FlyAwayDefaultGiftDatas[i];
			}
		}
		for(int i=0; i<LevelPassDefaultGiftDatas.Count; i++)
		{
			if(LevelPassDefaultGiftDatas[i].Id == id)
			{
				return LevelPassDefaultGiftDatas[i];
			}
		}
		for(int i=0; i<PurchaseDefaultGiftDatas.Count; i++)
		{
			if(PurchaseDefaultGiftDatas[i].Id == id)
			{
				return PurchaseDefaultGiftDatas[i];
			}
		}
		return giftDefaultData;
	}
	
	//判断某个礼包存不存在
	public static bool HasGiftData(List<GiftBagWindow.GiftDefaultData> giftDataList, GiftBagWindow.GiftDefaultData data)
	{
		// Matches on LocationId and BundleId together and stops at the first match. The stored
		// entry is swapped for data, which moves it to the end of the list. With no match, the
		// list is untouched and false is returned.
		bool flag = false;
		for(int i=0; i<giftDataList.Count; i++)
		{
			if(data.LocationId == giftDataList[i].LocationId && data.BundleId == giftDataList[i].BundleId)
			{
				flag = true;
				//因为时间在变化 所以重新赋值
				giftDataList.Remove(giftDataList[i]);
				giftDataList.Add(data);
				break;
			}
		}
		return flag;
	}

	/// <summary>
	/// Builds a shuffled copy and leaves the input list unchanged. Each item is inserted at a
	/// random position from 0 to the current count, so any order can result. For example, with
	/// [a,b,c], b lands before or after a, then c goes into one of three slots.
	/// </summary>
	public static List<T> RandomSortList<T>(List<T> ListT)
    {
        System.Random random = new System.Random();

        List<T> newList = new List<T>();
        foreach (T item in ListT)
        {
            newList.Insert(random.Next(newList.Count + 1), item);
        }
        return newList;
    }
	
	/// <summary>
	/// Fills only while the cache is null; an empty or missing table leaves it null and only logs.
	/// </summary>
	public static void Load(){
		if (_giftDefaultData == null) {
			ConfigGiftDefaultData[] array = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigGiftDefaultData>();
			if (array != null && array.Length > 0) {
				for (int i = 0; i < array.Length; ++i) {
					Add (array [i]);
				}
			} else {
				Logger.Debug ("ConfigGiftDefaultData为null。");
			}

		}
	}
}

/// <summary>
/// One default-gift config row. The arrays location_id, popup_freq and open_lv describe one
/// placement per index, and the two time checks compare the current hour with configured windows.
/// </summary>
public class ConfigGiftDefaultData:ConfigBase
{
	public int id;
	public int bundle_id;
	public int valid;
	public int priority;
	public int[] location_id;
	public int[] location_args;
	public int[] popup_freq;
    public string open_time;
    public int[] open_lv;
    public string anniu_time;

	public int times;
	public enum SDKIntercept { NoIntercept = 0, Singal = 1, SDK = 2 }
    //返回是否在配置的销售时间类别里
    public bool IsShowBuy()
    {
        DateTime dt;

        // Uses the synchronized server clock when available and falls back to the device's local
        // time otherwise.
        if (Singleton<Clock>.Instance.IsTimeSynchronized())
        {
            dt = Singleton<Clock>.Instance.GetTime((int)Singleton<Clock>.Instance.seconds);
        }
        else
        {
            dt = DateTime.Now;
        }

        // open_time is a ';'-separated list of "start,end" hour pairs. A window includes its start
        // hour and excludes its end, so "10,12;20,22" is true from 10:00 to 11:59 and from 20:00
        // to 21:59.
        string[] strArray = open_time.Split(';');
        bool result = false;

        for (int i = 0; i < strArray.Length; i++)
        {
            string[] timeArray = strArray[i].Split(',');
            int startTime = int.Parse(timeArray[0]);
            int endTime = int.Parse(timeArray[1]);

            Logger.Debug("startTime = " + startTime + " endTime = " + endTime + "  dt.Hour = " + dt.Hour);

            if (dt.Hour >= startTime && dt.Hour < endTime)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    public bool IsShowAnniu()
    {
        DateTime dt;

        if (Singleton<Clock>.Instance.IsTimeSynchronized())
        {
            dt = Singleton<Clock>.Instance.GetTime((int)Singleton<Clock>.Instance.seconds);
        }
        else
        {
            dt = DateTime.Now;
        }

        // anniu_time is one "start,end" hour pair with the same inclusive start and exclusive end
        // as open_time.
        string[] timeArray = anniu_time.Split(',');
        int startTime = int.Parse(timeArray[0]);
        int endTime = int.Parse(timeArray[1]);

        if (dt.Hour >= startTime && dt.Hour < endTime)
        {
            return true;
        }
        return false;
    }
}
