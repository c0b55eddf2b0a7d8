/*
 * Caches gift bag UI config rows in a static dictionary keyed by id. The dictionary is filled
 * lazily from ConfigManager the first time any lookup finds it null. Get returns one row or null.
 * GetGiftsByMainWindowGiftType filters rows by mainwindow_show and returns their ids ordered by
 * mainwindow_show_order. CanGetGift decides from player state whether a bag may be offered. Add
 * replaces any row that has the same id, so a later duplicate wins.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//加载界面文件
public class ConfigGiftBagUIDataMgr{
	/// <summary>
	/// Stays null until Load or Add runs; every reader checks for null and calls Load first.
	/// </summary>
	private static Dictionary<int,ConfigGiftBagUIData> _giftBagUIData;

	public static void Add(ConfigGiftBagUIData data)
	{
		if(_giftBagUIData == null)
		{
			_giftBagUIData = new Dictionary<int, ConfigGiftBagUIData>();
		}
		if(_giftBagUIData.ContainsKey(data.id))
		{
			_giftBagUIData[data.id] = data;
		}else{
			_giftBagUIData.Add(data.id,data);
		}
	}
	
	public static ConfigGiftBagUIData Get(int id)
	{
		if(_giftBagUIData==null)
		{
			Load();
		}
		if(_giftBagUIData.ContainsKey(id)){
			return _giftBagUIData[id];
		}
		return null;
	}
    /// <summary>
    /// 根据列表位置去获取这些个礼包数据
    /// </summary>
    /// <returns>The gifts by main window gift type.</returns>
    /// <param name="type">0=主城界面 1=角色界面 2=宠物界面 3=战斗结算界面 4关卡界面 5=冒险界面 6=PK匹配时界面</param>
    public static List<int> GetGiftsByMainWindowGiftType(int type){
        if(_giftBagUIData==null)
        {
            Load();
        }
        List<int> result = new List<int>();
        // Works on a copy of the values; since Dictionary enumeration order is not defined, only
        // the sort below fixes the output order.
        List<ConfigGiftBagUIData> data = new List<ConfigGiftBagUIData>(_giftBagUIData.Values);
        List<ConfigGiftBagUIData> currentData = new List<ConfigGiftBagUIData>();
        for(int i=0;i<data.Count;i++){
            if(data[i].mainwindow_show == type){
                currentData.Add(data[i]);
            }
        }
        //排序
        currentData.Sort ((left, right) => {
            return left.mainwindow_show_order - right.mainwindow_show_order;
        });
        for(int i=0;i<currentData.Count;i++){
            result.Add(currentData[i].id);
        }
        return result;
    }

    //判断是否符合礼包展示的条件
    public static bool CanGetGift(int giftBagId) {
        if(_giftBagUIData==null)
        {
            Load();
        }
        ConfigGiftBagUIData configGiftBagUIData = ConfigGiftBagUIDataMgr.Get(giftBagId);
        bool flag = false;
        // This one id is judged only by the global tili_infinite flag and is allowed just while
        // that flag is 0.
        if (giftBagId == 10004) {
            flag = GameData.globalData.tili_infinite == 0 ? true : false;
        }
        else 
        {
            // Any other bag is allowed if at least one listed item has player level 0 or below.
            // For example, items with levels 2 and 0 give true. An empty item list always allows
            // the bag.
            if (configGiftBagUIData.item.Length > 0)
            {
                for (int i = 0; i < configGiftBagUIData.item.Length; i++)
                {
                    if (GameData.GetPlayerLevel(configGiftBagUIData.item[i]) <= 0)
                    {
                        flag = true;
                        break;
                    }                    
                }
            }
            else
            {
                flag = true;
            }
        }
        return flag;
    }
	
	public static void Load(){
		if (_giftBagUIData == null) 
		{
			// Fills only while the cache is null. If the table is missing or empty, nothing is
			// added, the dictionary is left null and only a debug line is logged.
			ConfigGiftBagUIData[] array = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigGiftBagUIData>();   
			if (array != null && array.Length > 0) 
			{
				for (int i = 0; i < array.Length; ++i) 
				{
					Add (array [i]);
				}
			} else 
			{
				Logger.Debug ("ConfigGiftBagUIData为null。");
			}
		}
	}
}
