/*
 * Holds per-level player stats, keyed by an id that GetData builds as baseId * 1000 + lv, and
 * answers level questions from that table. GetMaxLv probes levels upward from 1, and GetMaxStar
 * and the level-up gold total use its result. GetMaxLife and GetMaxPoint scan every row but count
 * only players that ConfigPlayerDataMgr holds and that are displayed. The table loads lazily on
 * first use and keeps the last row for a duplicate id.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigPlayerLvData : ConfigBase
{
    public int		id		            ;
	public int		base_id		        ;
	public int		lv           		;
	public int		gold         		;
	public int		life         		;
	public int		point        		;
	public int		star         		;
	public float	jet_time    		;
	public float	magnet    		    ;
	public float	double_gold_time    ;
	public float	double_score_time   ;
    public float    conv_time           ;   /*转换时间*/
    public int      condition_levelid   ;
    public float    discount;

    public class ItemAddTime
    {
        public int type;
        public float value;

        public ItemAddTime(int _type, float _value) {
            type = _type;
            value = _value;
        }
    }
    
    /// <summary>
    /// Picks one timed bonus by fixed priority. When both double gold and double score are set, the
    /// result is type 0 with the double gold time; otherwise jet comes first, then magnet, then
    /// double gold, then double score, and null is returned when none is positive. For example,
    /// with jet_time 0, magnet 4 and double_gold_time 3, the result is the magnet item with value
    /// 4.
    /// </summary>
    public ItemAddTime GetItemChange()
    {        
        if (this.double_gold_time > 0 && this.double_score_time > 0)
        {
            return new ItemAddTime(0, this.double_gold_time);
        }
        else if (this.jet_time > 0)
        {
            return new ItemAddTime((int)ItemType.SpurtItem, this.jet_time);            
        }
        else if (this.magnet > 0)
        {
            return new ItemAddTime((int)ItemType.MagnetItem, this.magnet);            
        }
        else if (this.double_gold_time > 0)
        {
            return new ItemAddTime((int)ItemType.DoubleGold, this.double_gold_time);            
        }
        else if (this.double_score_time > 0)
        {
            return new ItemAddTime((int)ItemType.DoubleScore, this.double_score_time);            
        }
        return null;
    }

    public void Init()
    {
        
    }

}

public static class ConfigPlayerLvDataMgr
{  
    private static Dictionary<int, ConfigPlayerLvData> _playerLvDataDict = null;
    public static int GetMaxLv(int playerId) {
        if (_playerLvDataDict == null)
            Load();

        ConfigPlayerLvData lvData = null;
        int lv = 1;
        // Stops at the first missing level, so with rows for levels 1 to 5 it returns 5. A gap
        // after level 2 returns 2, and a missing level 1 row returns 0.
        while (true){
            lvData = GetData(playerId,lv);
            if (lvData == null) {
                return --lv;
            }
            ++lv;
        }
    }

    public static void Add(ConfigPlayerLvData data)
    {
        if (_playerLvDataDict == null)
            _playerLvDataDict = new Dictionary<int, ConfigPlayerLvData>();

        if (_playerLvDataDict.ContainsKey(data.id))
        {
            _playerLvDataDict[data.id] = data;
        }
        else
        {
            _playerLvDataDict.Add(data.id, data);
        }
    }

    public static ConfigPlayerLvData Get(int id)
    {
        if (_playerLvDataDict == null)
            Load();

        if (_playerLvDataDict.ContainsKey(id))
            return _playerLvDataDict[id];

        return null;
    }
    
    public static ConfigPlayerLvData GetData(int baseId, int lv)
    {
        if (_playerLvDataDict == null)
            Load();

        // Row ids must follow this formula: base 12 at level 3 gives 12003, so a level of 1000 or
        // more would run into the next base id.
        int id = (baseId * 1000 + lv);
        if (_playerLvDataDict.ContainsKey(id))
            return _playerLvDataDict[id];

        return null;
    }

    /// <summary>
    /// 全角色中生命值中的最大值
    /// </summary>
    public static int GetMaxLife()
    {
        if (_playerLvDataDict == null)
            Load();

        int maxLife = 0;
        List<ConfigPlayerLvData> values = new List<ConfigPlayerLvData>(_playerLvDataDict.Values);
        ConfigPlayerData configPlayerData = null;
        for (int i = 0; i < values.Count; ++i) {
            configPlayerData = ConfigPlayerDataMgr.Get(values[i].base_id);

            // Rows of unknown or hidden players are ignored, and a result of 0 means no counted
            // row had a positive life.
            if (configPlayerData == null || configPlayerData.display == 0)
                continue;

            if (values[i].life > maxLife)
                maxLife = values[i].life;
        }
        return maxLife;
    }

    /// <summary>
    /// 所有配置表中，最大的point（金币倍率）
    /// </summary>
    /// <returns></returns>
    public static int GetMaxPoint()
    {
        if (_playerLvDataDict == null)
            Load();

        int maxPoint = 0;
        List<ConfigPlayerLvData> values = new List<ConfigPlayerLvData>(_playerLvDataDict.Values);
        ConfigPlayerData configPlayerData = null;
        for (int i = 0; i < values.Count; ++i)
        {
            configPlayerData = ConfigPlayerDataMgr.Get(values[i].base_id);

            // Uses the same filter as GetMaxLife, so only rows of displayed players take part.
            if (configPlayerData == null || configPlayerData.display == 0)
                continue;

            if (values[i].point > maxPoint)
                maxPoint = values[i].point;
        }
       return maxPoint;
    }

    public static int GetMaxStar(int baseId) {
        int lv = GetMaxLv(baseId);
        // When GetMaxLv is 0, this looks up level 0; -1 is returned whenever that row does not
        // exist.
        ConfigPlayerLvData configPlayer = GetData(baseId,lv);
        if (configPlayer != null) {
            return configPlayer.star;
        }

        return -1;
    }

    public static void GetCanMaxLevelupLevelAndGold(int playerId,int curLevel,System.Action<int,int,int> cb) {
        int maxLv = GetMaxLv(playerId);
        ConfigPlayerLvData configPlayer = null;
        int needGold = 0;    
        // Sums gold from curLevel through maxLv inclusive, so at level 3 with a max of 5 it adds
        // the gold of levels 3, 4 and 5. If curLevel is above maxLv, the sum stays 0.
        for (int i = curLevel;i <= maxLv;i++){
            configPlayer = GetData(playerId,i);
            needGold += configPlayer.gold;
        }
        // The callback receives the max level, the gold total and a constant 0 as its third
        // argument.
        cb(maxLv,needGold,0);
    }

    public static bool hasPassLevel(int level) {
        return GameData.GetDungeonStar(level) > 0;                
    }

    public static void Load()
    {
        if (_playerLvDataDict == null)
        {
            ConfigPlayerLvData[] datas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigPlayerLvData>();
            if (datas != null && datas.Length > 0)
            {
                for (int i = 0; i < datas.Length; ++i)
                {
                     datas[i].Init();
                    Add(datas[i]);
                }
            }
            else
            {
                Logger.Debug("角色等级信息配置表数据为null。");
            }
        }
    }
}
