/*
 * Caches guide config rows by id, loading them from ConfigManager on first access and running each
 * row's Init before storing it. While adding, it tracks three values over rows with id below 5000:
 * the largest next_id overall, the largest next_id among type 1 rows, and the id of the last type
 * 3 row added. The three properties trigger Load just like Get does.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CodeTitans.JSon;

public static class ConfigGuideDataMgr{
	private static Dictionary<int,ConfigGuideData> _guideDataDict;
	//萌新次链最大下标
	private static int _newbieGuideCeilId;
	//飞行挑战最大下标
	private static int _flyingGuideCeilId;
	//海魔挑战最大下标
	private static int _hamaGuideCeilId;
	//获取萌新链条中最大下标
	public static int NewbieGuideCeilId
	{
		get {
			if (_guideDataDict == null) 
			{
				Load();
			}
			return _newbieGuideCeilId;
		}
	}

	//获取飞行挑战中最大下标
	public static int GuideFlyingCeilId
	{
		get {
			if (_guideDataDict == null) 
			{
				Load();
			}
			return _flyingGuideCeilId;
		}
	}

	//获取海魔挑战中最大下标
	public static int GuideHamaCeilId
	{
		get {
			if (_guideDataDict == null) 
			{
				Load();
			}
			return _hamaGuideCeilId;
		}
	}

	public static void Add(ConfigGuideData data)
	{
		if(_guideDataDict == null)
		{
			_guideDataDict = new Dictionary<int, ConfigGuideData>();
		}
		if(_guideDataDict.ContainsKey(data.id))
		{
			_guideDataDict[data.id] = data;
		}else{
			_guideDataDict.Add(data.id,data);
		}

		//方便获取飞行挑战,萌新战斗描绘最大ID
		if(data.id < 5000) 
		{
			// These two are running maxima of next_id, e.g. rows with next_id 3, 7, 5 leave 7. The
			// type 3 value instead takes whichever matching row is added last.
			if(_newbieGuideCeilId < data.next_id)
			{
				_newbieGuideCeilId = data.next_id;
			}

			if(data.type == 1 && _flyingGuideCeilId < data.next_id)
			{
				_flyingGuideCeilId = data.next_id;
			}

			if(data.type == 3)
			{
				_hamaGuideCeilId = data.id;
			}
		}

	}
	
	public static ConfigGuideData Get(int id)
	{
		if(_guideDataDict==null)
		{
			Load();
		}
		if(_guideDataDict.ContainsKey(id)){
			return _guideDataDict[id];
		}
		return null;
	}

	//获取起始引导符，因为上层字典是无序的
	public static ConfigGuideData GetFirstGuide()
	{
		if(_guideDataDict==null)
		{
			Load();
		}
		List<int> rtnList = new List<int>(_guideDataDict.Keys);

		return ConfigGuideDataMgr.Get(rtnList[0]);   
	}

	//获取结束标志，因为上层字典是无序的
	public static ConfigGuideData GetLastGuide()
	{
		if(_guideDataDict==null)
		{
			Load();
		}
		List<int> rtnList = new List<int>(_guideDataDict.Keys);
		
		return ConfigGuideDataMgr.Get(rtnList[rtnList.Count-1]);
	}
	
	public static void Load(){
		if (_guideDataDict == null) {
			// The dictionary is created before reading, so an empty table still counts as loaded
			// and is not read again.
			_guideDataDict = new Dictionary<int, ConfigGuideData>();
			ConfigGuideData[] array = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigGuideData>();   
			if (array != null && array.Length > 0) {
				for (int i = 0; i < array.Length; ++i) {
					// Init runs before Add so that ignore_type, ignore_count and ignore_id are
					// settled when the row is stored.
					array [i].Init ();
					Add (array [i]);
				}
			} else {
				Logger.Debug ("新手引导数据为null。");
			}
		}
	}
}

public class ConfigGuideData:ConfigBase
{
    //全局唯一标识
    public int id;
    //触发下一个完成的引导编号
    public int next_id;
    //记录表ID
    public int record_id;
    //功能开启记录表
    public int record_id2;
    //引导类型
    //1：开场飞行战斗
    //2：萌新战斗
    //3：海魔小队战斗
    //4：陷阱
    //5：冲关
    public int type;
    //开启条件
    //id = record_id 		功能已开启 无需开启条件
    public int condition;
    //id = record_id2			功能未开启 需要开启条件
    public int[] cond_value;

    //1,4--role_id 角色
    //2,5--base_id
    //3--level_id  关卡
    public int  ignore_type; 
    //ignore_type(数字)---string 字段如：{"num":1,"role_id":10006} 
    public string ignore_value;

	//触发界面
	public string trigger_wnd;
	//引导进行的对应函数
    public string trigger_func;
	//触发方式
    public int trigger_type;
	//遮罩资源句柄
    public string mask;
	//光标资源句柄
    public string cursor;
	//对话配置信息
    public string conversation;
	//对话气泡弹出动作
    public float []msg_tr;
	//引导奖励 格式12002,1;20001,1
	public string award;
    public int pause;

    //跳过的ID
    public int ignore_id;

    //跳过条件
    public int ignore_count;
    //初始化数据
    public void Init()
    {
        //数据格式检查
        if (ignore_type <= 0 || ignore_type > 6)
        {
            ignore_type = 0;
            return;
        }
        if (string.IsNullOrEmpty(ignore_value))
        {
            UnityEngine.Debug.Log("新手引导配置中，配置了ignore_type，但未配置ignore_value！");
            return;
        }

        IJSonObject j = new JSonReader().ReadAsJSonObject(ignore_value);
        //resId是跳过Key
        string resId = string.Empty;
        // Types 1 and 4 read role_id, 2 and 5 read base_id, and 3 reads level_id. Type 6 passes
        // the range check but gets no key name, so only num applies.
        switch (ignore_type)
        {
            case 1:
            case 4:resId = "role_id"; break;
            case 2:
            case 5:resId = "base_id"; break;
            case 3:resId = "level_id"; break;
            default: break;
        }
        // With type 1, for example, {"num":1,"role_id":10006} gives ignore_count 1 and ignore_id
        // 10006. A missing field only logs and keeps the field's current value.
        if (j.Contains("num"))
        {
            ignore_count = j["num"].Int32Value;
        }
        else
        {
            Logger.Debug("新手引导配置中，未能找到跳过条件的num!");
        }

        if (j.Contains(resId))
        {
            ignore_id = j[resId].Int32Value;
        }
        else
        {
            Logger.Debug("新手引导配置中，未能找到跳过条件的id: " + ignore_id);
        }

    }
}
