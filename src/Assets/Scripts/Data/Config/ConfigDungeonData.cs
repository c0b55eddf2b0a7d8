/*
 * Loads dungeon level config rows, caches them by id, and derives from their JSON string fields
 * the data the level code asks for. Load calls Init on every row before Add. Init parses star_1 to
 * star_3 into three Condition objects, builds reward lists from star_1, and reads base and delta
 * speed from speed. The description, target and revive helpers take the objective type from the
 * first star's condition and the arguments from the requested star index, scaling fly-distance
 * arguments by k_of_Fly_distance.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeTitans.JSon;
using System.Globalization;

public static class ConfigDungeonDataMgr
{
    private static Dictionary<int, ConfigDungeonData> _dungeonDataDict = null;

    public static void Add(ConfigDungeonData data)
    {
        if (null == _dungeonDataDict)
        {
            _dungeonDataDict = new Dictionary<int, ConfigDungeonData>();
        }

        if (_dungeonDataDict.ContainsKey(data.id))
        {
            _dungeonDataDict[data.id] = data;
        }
        else
        {
            _dungeonDataDict.Add(data.id, data);
        }
    }

    public static ConfigDungeonData Get(int id)
    {
        if (null == _dungeonDataDict)
        {
            Load();
        }

        if (_dungeonDataDict.ContainsKey(id))
        {
            return _dungeonDataDict[id];
        }

        return null;
    }

    public static List<ConfigDungeonData> GetLevelListByBlockID(int BlockID)
    {
        if (null == _dungeonDataDict)
        {
            Load();
        }

        List<ConfigDungeonData> ret = new List<ConfigDungeonData>();

        // Collects rows whose category_id equals BlockID, in dictionary enumeration order. An
        // empty list means no row matched.
        foreach (KeyValuePair<int, ConfigDungeonData> kvp in _dungeonDataDict)
        {
            if (kvp.Value.category_id == BlockID)
            {
                ret.Add(kvp.Value);
            }
        }
        return ret;
    }

    /// <summary>
    /// 根据类型取关卡列表
    /// </summary>
    public static List<ConfigDungeonData> GetPTDugeonList(int type)
    {
        if (null == _dungeonDataDict)
        {
            Load();
        }

        List<ConfigDungeonData> ret = new List<ConfigDungeonData>();

        // Applies the same filter as GetLevelListByBlockID, but on type.
        foreach (KeyValuePair<int, ConfigDungeonData> kvp in _dungeonDataDict)
        {
            if (kvp.Value.type == type)
            {
                ret.Add(kvp.Value);
            }
        }
        return ret;
    }

    /// <summary>
    /// 根据当前关卡获取下一独立关卡Id
    /// </summary>
    /// <returns></returns>
    public static int GetNextDungeonId(int curDungeonId)
    {
        // Stays 0 when curDungeonId is not in the cache.
        int ret = 0;
        if (null == _dungeonDataDict)
        {
            Load();
        }

        // Next means the following entry in dictionary enumeration order, not next_id or id order.
        // For example, with rows enumerated as 101, 102, 103, id 102 gives 103, and the last one,
        // 103, gives itself.
        List<ConfigDungeonData> list = new List<ConfigDungeonData>(_dungeonDataDict.Values);

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].id == curDungeonId)
            {
                if (i == (list.Count-1))
                {
                    ret = list[i].id;
                }
                else
                {
                    ret = list[i + 1].id;
                }
                break;
            }
        }

        return ret;
    }

    public static void Load()
    {
        if (null == _dungeonDataDict)
        {
            ConfigDungeonData[] configs = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigDungeonData>();
            if (null != configs && configs.Length > 0)
            {
                for (int i = 0; i < configs.Length; i++)
                {
                    configs[i].Init();
                    Add(configs[i]);
                }
            }
            else
            {
                Logger.Debug("Dungeon列表数据为null。");
            }
        }
    }
}

public class ConfigDungeonData : ConfigBase
{
    public enum InforType
    {
        Description = 0,
        TargetDes = 1,
    }

    public enum RewardType
    {
        FirstSuccess = 0,
        NormalSuccess,
        Failed,
    }

    public struct Reward
    {
        public int item_id;
        public int count;
    }
    public struct CostStruct
    {
        public int type;
        public int num;
    }

    /// <summary>
    /// One star objective parsed from a star_N JSON string. arg1 and arg2 are the first two
    /// objective_args, and completeValue is the target count derived from them according to type.
    /// </summary>
    public class Condition
    {
        public ObjectiveTypes type;
        public int arg1;
        public int arg2;
        public int completeValue;
        public Condition()
        { }
    }

    /// <summary>
    /// Scale applied to fly-distance objective arguments; for example, arg1 1000 gives a target of
    /// 500. It is static and writable, so a change affects every row's later GetTargetNum, GetDesc2
    /// and GetDetail results, but not any completeValue already set by Init.
    /// </summary>
    public static float k_of_Fly_distance = 0.5f;
    
    // Config fields
    public int id;
    public int category_id;
    public int type;                  // @DungeonType
    public int next_id;
    public string name;
    public int block;
    public int title;
    public string goalicon;

    public string star_1;
    public string description_1;
    public string description_2;
    public string target_des_1;
    public string star_2;
    public string star_3;
    public string scenes;
	public string speed;
    public int recommend_tili;
    public string[] music;
    public float map_lenth;

    public int open;
    public int use_flag;
    public int[] tip_ids;
    public int bigdunzi;

    // Temp fields
    public string icon_1;
    public string revive_desc;
    public int item_gift_flags;

    /// <summary>
    /// Slots 0 to 2 hold the conditions for star_1 to star_3.
    /// </summary>
    private ConfigDungeonData.Condition[] m_conds = new ConfigDungeonData.Condition[3];

    // Add fields
    private List<Reward>[] m_reward = new List<Reward>[3];

	public float damage_mul;

    //CSpeed 记录在管理器实际加载速度配置后启动速度
    private float m_base_speed;
    private float m_delta_speed;

    /// <summary>
    /// Conditions must exist before any description or target helper runs, because those helpers
    /// index m_conds. Speeds are parsed once here and then served by BaseSpeed and DeltaSpeed.
    /// </summary>
    public void Init()
    {
		InitConditions();
		InitRewardList();

		m_base_speed = GetBaseSpeedInternal();
		m_delta_speed = GetDeltaSpeedInternal();
    }

    /// <summary>
    /// 获取关卡通关条件
    /// </summary>
    public ConfigDungeonData.Condition[] Conds
    {
        get { return m_conds; }
    }

    /// <summary>
    /// 通过星级获取通关条件
    /// </summary>
    /// <returns>The condition by star.</returns>
    /// <param name="star">Star.</param>
    public ConfigDungeonData.Condition GetConditionByStar(int star)
    {
        // The star index is zero-based, and anything outside 0 to 2 returns null instead of
        // throwing.
        if (star >= m_conds.Length || star < 0)
            return null;

        return m_conds[star];
    }

    /// <summary>
    /// 通过类型获取奖励列表
    /// </summary>
    /// <returns>The reward list by type.</returns>
    /// <param name="rewardType">Reward type.</param>
    public List<Reward> GetReward(ConfigDungeonData.RewardType rewardType)
    {
        // The slots are null before Init. After Init each slot is a list, which is empty when
        // star_1 had no matching key.
        return m_reward[(int)rewardType];
    }

	public List<Reward>[] Rewards
	{
		get { return m_reward; }
	}

    /// <summary>
    /// 通过type，获取在scenes里配置的id
    /// </summary>
    /// <returns>The scene by type.</returns>
    /// <param name="type">Type.</param>
    public int GetSceneByType(SceneController.Types type)
    {
        string key = string.Empty;
        // Parses scenes on every call. Terrain, Rainbow and Boss read keys sid1, sid2 and sid3;
        // any other type returns 0 without parsing.
        switch (type)
        {
            case SceneController.Types.Terrain:
                key = "sid1";
                break;
            case SceneController.Types.Rainbow:
                key = "sid2";
                break;
            case SceneController.Types.Boss:
                key = "sid3";
                break;
            default:
                return 0;
        }

        IJSonObject jsonResult = new JSonReader().ReadAsJSonObject(this.scenes);
        if (jsonResult.Contains(key))
        {
            int result = 0;
            // A value TryParse cannot read yields 0. For example, {"sid2":"7"} with Rainbow gives
            // 7.
            int.TryParse(jsonResult[key].StringValue, out result);
            return result;
        }
        return 0;
    }

    /// <summary>
    /// 获取开始的场景类型
    /// </summary>
    /// <returns>The start scene.</returns>
    public SceneController.Types GetStartScene()
    {
        string key = string.Empty;
        IJSonObject jsonResult = new JSonReader().ReadAsJSonObject(this.scenes);
        // A missing start key leaves key empty, which falls through to Types.None.
        if (jsonResult.Contains("start"))
        {
            key = jsonResult["start"].StringValue;
        }
        switch (key)
        {
            case "sid1":
                return SceneController.Types.Terrain;
            case "sid2":
                return SceneController.Types.Rainbow;
            case "sid3":
                return SceneController.Types.Boss;
        }

        return SceneController.Types.None;
    }

    public float BaseSpeed
    {
        get { return m_base_speed; }
    }

    public float DeltaSpeed
    {
        get { return m_delta_speed; }
    }

    /// <summary>
    /// 获取图标名称
    /// </summary>
    /// <returns>The icon.</returns>
    public string GetIcon()
    {
        return this.icon_1;
    }

    /// <summary>
    /// 获取关卡描述
    /// </summary>
    /// <returns>The desc.</returns>
    public string GetDesc()
    {
        string strDesc = string.Empty;
        // Only PickupItems fills a placeholder, using the name of the item whose id is star 1's
        // arg1. Score and Fly_distance return description_1 unchanged, and other types give an
        // empty string.
        switch (m_conds[0].type)
        {
            case ObjectiveTypes.PickupItems:
                strDesc = string.Format(this.description_1, ConfigItemDataMgr.Get(m_conds[0].arg1).name);
                break;
            case ObjectiveTypes.Score:
                strDesc = this.description_1;
                break;
			case ObjectiveTypes.Fly_distance:
				strDesc = this.description_1;
				break;
            default:
                break;
        }
        return strDesc;
    }

    /// <summary>
    /// 获取关卡描述2
    /// </summary>
    /// <returns>The desc2.</returns>
    public string GetDesc2(int starIndex)
    {
        string strDesc2 = string.Empty;
        switch (m_conds[0].type)
        {
            case ObjectiveTypes.PickupItems:
                // The type comes from star 1 while the arguments come from starIndex. For
                // Fly_distance, an arg1 of 1000 fills the placeholder with 500.
                strDesc2 = string.Format(this.description_2, ConfigItemDataMgr.Get(m_conds[starIndex].arg1).name, m_conds[starIndex].arg2);
                break;
            case ObjectiveTypes.Score:
                strDesc2 = string.Format(this.description_2, m_conds[starIndex].arg1);
                break;
			case ObjectiveTypes.Fly_distance:
				strDesc2 = string.Format(this.description_2, (int)(m_conds[starIndex].arg1 * k_of_Fly_distance));
				break;
            default:
                break;
        }
        return strDesc2;
    }

    public string GetReviveDesc(int starIndex, int value)
    {
        // This is the amount still needed; for example, completeValue 500 with value 320 gives
        // 180. It goes negative once value passes the goal.
        int curValue = m_conds[starIndex].completeValue - value;
        switch (m_conds[0].type)
        {
            case ObjectiveTypes.PickupItems:
                // The item name uses star 1's arg1 whatever starIndex is.
                return string.Format(this.revive_desc, ConfigItemDataMgr.Get(m_conds[0].arg1).name, curValue);
            case ObjectiveTypes.Score:
                return string.Format(this.revive_desc, curValue);
			case ObjectiveTypes.Fly_distance:
				return string.Format(this.revive_desc,curValue);
           default:
                return string.Empty;
        }
    }

    /// <summary>
    /// 获取目标数
    /// </summary>
    /// <returns>The target number.</returns>
    /// <param name="starIndex">Star index.</param>
    public int GetTargetNum(int starIndex)
    {
        // Gives the same numbers InitConditionCompleteValue stored, but reads k_of_Fly_distance at
        // call time. The two can therefore differ if the scale changes after Init.
        switch (m_conds[0].type)
        {
            case ObjectiveTypes.PickupItems:
                return m_conds[starIndex].arg2;
            case ObjectiveTypes.Score:
                return m_conds[starIndex].arg1;
			case ObjectiveTypes.Fly_distance:
				return (int)(m_conds[starIndex].arg1 * k_of_Fly_distance);
            default:
                return 0;
        }
    }

    public string GetDetail(int starIndex, int curNum)
    {
        string strDesc = string.Empty;
        switch (m_conds[0].type)
        {
            case ObjectiveTypes.PickupItems:
                // target_des_1 receives the target as {0} and curNum as {1}.
                strDesc = string.Format(this.target_des_1, m_conds[starIndex].arg2, curNum);
                break;
            case ObjectiveTypes.Score:
                strDesc = string.Format(this.target_des_1, m_conds[starIndex].arg1, curNum);
                break;
			case ObjectiveTypes.Fly_distance:
				strDesc = string.Format(this.target_des_1, (int)(m_conds[starIndex].arg1 * k_of_Fly_distance), curNum);
				break;
            default:
                break;
        }
        return strDesc;
    }

    private void InitConditions()
    {
        for (int i = 0; i < this.m_conds.Length; i++)
        {
            m_conds[i] = new ConfigDungeonData.Condition();

            string star = string.Empty;
            switch (i)
            {
                case 0:
                    star = this.star_1;
                    break;
                case 1:
                    star = this.star_2;
                    break;
                case 2:
                    star = this.star_3;
                    break;
                default:
                    Logger.Error(string.Format("ConfigDungeonData : {0}的第{1}目标个数配置错误", id, i));
                    continue;
            }
            // Each star string must be JSON with objective_type. objective_args is optional, and
            // both args stay 0 when it is absent.
            IJSonObject jsonResult = new JSonReader().ReadAsJSonObject(star);
            m_conds[i].type = (ObjectiveTypes)jsonResult["objective_type"].Int32Value;
            if (jsonResult.Contains("objective_args"))
            {
                // One argument sets arg1 and clears arg2. Two or more take the first two; for
                // example, [5,30] gives arg1 5 and arg2 30.
                if (jsonResult["objective_args"].Count == 1)
                {
                    m_conds[i].arg1 = jsonResult["objective_args"][0].Int32Value;
                    m_conds[i].arg2 = 0;
                }
                else
                {
                    m_conds[i].arg1 = jsonResult["objective_args"][0].Int32Value;
                    m_conds[i].arg2 = jsonResult["objective_args"][1].Int32Value;
                }
            }
            InitConditionCompleteValue(m_conds[i]);
        }
    }

    /// <summary>
    /// 读取配置在Reward的内容
    /// </summary>
    private void InitRewardList()
    {
        string[] strRewards = { "reward_first", "reward_other", "reward_fail" };
        // All three reward lists come from star_1's JSON, not from star_2 or star_3.
        IJSonObject jsonResult = new JSonReader().ReadAsJSonObject(star_1);
        for (int i = 0; i < m_reward.Length; i++)
        {
            m_reward[i] = new List<Reward>();
            // A missing key leaves that slot as an empty list, so GetReward returns a non-null
            // list after Init.
            if (jsonResult.Contains(strRewards[i]))
            {
                IJSonObject jsonRewards = jsonResult[strRewards[i]];
                for (int j = 0; j < jsonRewards.Count; j++)
                {
                    Reward tmp = new Reward();
                    // Each reward entry needs both base_id and num.
                    tmp.item_id = jsonRewards[j]["base_id"].Int32Value;
                    tmp.count = jsonRewards[j]["num"].Int32Value;

                    m_reward[i].Add(tmp);
                }
            }
        }
    }

	/// <summary>
	/// 从配置中直接读取的base 速度
	/// </summary>
	private float GetBaseSpeedInternal()
	{
		float speed = 0.0f;

		IJSonObject jsonResult = new JSonReader().ReadAsJSonObject(this.speed);
		// A missing base key leaves speed at 0. The value is read as a string and parsed with the
		// invariant culture, so "1.5" works in any locale.
		if (jsonResult.Contains("base"))
		{
			float.TryParse(jsonResult["base"].StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out speed);
		}

		return speed; 
	}

	/// <summary>
	/// CSpeed 从配置中读取的delta 速度
	/// </summary>
	private float GetDeltaSpeedInternal()
	{
		float speed = 0.0f;
		
		IJSonObject jsonResult = new JSonReader().ReadAsJSonObject(this.speed);
		// Follows the same rules as the base speed, but reads delta. For example,
		// {"base":"10","delta":"0.5"} gives 10 and 0.5.
		if (jsonResult.Contains("delta"))
		{
			float.TryParse(jsonResult["delta"].StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out speed);
		}

		return speed; 
	}

    /// <summary>
    /// 计算通关条件状态结果
    /// </summary>
    /// <param name="targetCondition">Target condition.</param>
    private void InitConditionCompleteValue(ConfigDungeonData.Condition targetCondition)
    {
        if (null == targetCondition)
            return;

        // Score targets arg1, and PickupItems targets arg2, since arg1 is the item id that GetDesc
        // looks up. Fly_distance targets arg1 scaled and truncated, so 999 gives 499. Other types
        // leave completeValue at 0.
        switch (targetCondition.type)
        {
            case ObjectiveTypes.Score:
                targetCondition.completeValue = targetCondition.arg1;
                break;
            case ObjectiveTypes.PickupItems:
                targetCondition.completeValue = targetCondition.arg2;
                break;
 			case ObjectiveTypes.Fly_distance:
				targetCondition.completeValue = (int)(targetCondition.arg1 * k_of_Fly_distance);
				break;
        }
    }
}
