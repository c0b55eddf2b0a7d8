/*
 * Describes player config rows and indexes the displayed ones. Load keeps only rows whose display
 * is non-zero, runs Init on each to parse the bound and return-conversion JSON strings into
 * fields, and then adds them by id. Two lists are derived from that dictionary on first use and
 * cached: Players in dictionary order and PlayerLists sorted by sort_id. Lookups by icon, fragment
 * id and star cost walk these lists.
 */
using System.Collections.Generic;
using System.Globalization;
using CodeTitans.JSon;

/// <summary>
/// Parsed form of a player's return_conversion JSON, filled by
/// ConfigPlayerData.GetReturnConversion.
/// </summary>
public class ReturnConversion {
    public int base_id;
    public int num;
    public int fragment_num;

    public  ReturnConversion (int base_id,int num,int fragment_num){
            this.base_id = base_id;
            this.num = num;
            this.fragment_num = fragment_num;
    }
}

public class ConfigPlayerData : ConfigBase
{  
    public int     	    id		        ;
    public string 		name		    ;
    public string 		eng_name	    ;
    public int     	    get_way         ;
    public int     	    can_get_from_shop;
    public int[]   	    cost		    ;
    public int     	    fragment_id     ;
    public string       return_conversion;
    public string 	    avatar	        ;
    public string 	    hulu	        ;
    public string 	    icon	        ;
    public string 	    icon_gray       ;
    public string 	    model	        ;
    public string 	    city_model	        ;
    public string 	    propeller_effect;
    public string 	    jet_effect      ;
    public string 	    jet_effect2     ;
    public string 	    desc	        ;
    public string 	    bound1	        ;
    public string 	    bound2	        ;
    public float[] 	    city_offset		;
    public int     	    display         ;
    public int     	    sort_id		    ;
    public int[] 	    save_cost		;
    public int     	    save_flag		;
    public string 	    save_icon	    ;

    public UnityEngine.Vector3  bound1_center;
    public float                bound1_radius;    
    public UnityEngine.Vector3  bound2_center;
    public float                bound2_radius;

    public int                  statu;
    public ReturnConversion     returnConversion;

    /// <summary>
    /// Must run after the row's string fields are filled; Load calls it once per displayed row,
    /// before Add.
    /// </summary>
    public void Init()
    {
        this.GetBound(this.bound1, ref this.bound1_center, ref this.bound1_radius);
        this.GetBound(this.bound2, ref this.bound2_center, ref this.bound2_radius);
        this.GetReturnConversion();
        // For fragment and limited-forever acquisition, the first cost entry is taken as the
        // fragment id and overwrites any configured fragment_id; GetByFragmentId relies on this
        // for those get_way values.
        if (get_way == (int)PlayerManager.PING_STORE_TYPE.FRAGMENT || get_way == (int)PlayerManager.PING_STORE_TYPE.LIMIT_FOREVER) {
            fragment_id = this.cost[0];
        }
    }

    public void GetReturnConversion()
    {
        IJSonObject root = new JSonReader().ReadAsJSonObject(return_conversion);
            // All three keys are required; otherwise returnConversion is left untouched, which is
            // null for a fresh row.
            if (root.Contains("base_id")
                && root.Contains("num")
                && root.Contains("fragment_num"))
            {
                this.returnConversion = new ReturnConversion(root["base_id"].Int32Value, root["num"].Int32Value, root["fragment_num"].Int32Value);
            }
    }

    private void GetBound(string json, ref UnityEngine.Vector3 center, ref float radius)
    {
        IJSonObject root = new JSonReader().ReadAsJSonObject(json);
        if (root.Contains("center"))
        {
            // center is a comma-separated string, so "1.5,0,-2" gives x 1.5, y 0 and z -2. Parsing
            // uses the invariant culture, so a dot decimal separator works under any device
            // locale, and a part that fails to parse leaves that component 0.
            string[] c = root["center"].StringValue.Split(',');
            float.TryParse(c[0], NumberStyles.Float, CultureInfo.InvariantCulture, out center.x);
            float.TryParse(c[1], NumberStyles.Float, CultureInfo.InvariantCulture, out center.y);
            float.TryParse(c[2], NumberStyles.Float, CultureInfo.InvariantCulture, out center.z);
        }
        // A missing key leaves the caller's center or radius unchanged.
        if (root.Contains("radius"))
        {
            float.TryParse(root["radius"].StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out radius);
        }
    }
}

public static class ConfigPlayerDataMgr
{  
    /// <summary>
    /// Only rows with non-zero display are ever added, so hidden players are absent from every
    /// lookup in this class.
    /// </summary>
    private static Dictionary<int, ConfigPlayerData> _playerDataDict = null;
    private static List<ConfigPlayerData> _players;
    private static List<ConfigPlayerData> _playerLists;
    
    public static void Add(ConfigPlayerData data)
    {
        if (_playerDataDict == null)
            _playerDataDict = new Dictionary<int, ConfigPlayerData>();

        if (_playerDataDict.ContainsKey(data.id))
        {
            _playerDataDict[data.id] = data;
        }
        else
        {
            _playerDataDict.Add(data.id, data);
        }
    }

    public static ConfigPlayerData Get(int id)
    {
        if (_playerDataDict == null)
            Load();

        if (_playerDataDict.ContainsKey(id))
            return _playerDataDict[id];

        return null;
    }

    public static Dictionary<int, ConfigPlayerData> GetAllData() {
        if (_playerDataDict == null)
            Load();
        return _playerDataDict;
    }
    
    public static List<ConfigPlayerData> Players
    {
        get {
            // Built once from the dictionary values; later Add calls do not refresh it.
            if (_players == null)
                _players = new List<ConfigPlayerData>(GetAllData().Values);
            return _players;
        }
    }
    public static List<ConfigPlayerData> PlayerLists
    {
        get {
            if (_playerLists == null) {
                if (_playerDataDict == null)
                    Load();

                List<ConfigPlayerData> values = new List<ConfigPlayerData>(_playerDataDict.Values);
                values.Sort(delegate (ConfigPlayerData a,ConfigPlayerData b) {
                    // Sorts by ascending sort_id using subtraction: sort_id 3 against 7 gives -4,
                    // so the row with 3 comes first.
                    return a.sort_id - b.sort_id;
                    }
                );
                _playerLists = values;
            }
            return _playerLists;
        }
    }

    public static int GetPlayerMinID() {
        // Takes the first and last entries of Players, so the result follows dictionary
        // enumeration order rather than a numeric comparison of ids.
        return Players[0].id;
    }

    public static int GetPlayerMaxID() {
        return Players[Players.Count-1].id;
    }

    public static int GetPlayerIdByIcon(string icon) {
        if (_playerDataDict == null)
            Load();
        List<ConfigPlayerData> configPlayers = Players;
        for (int i = 0;i < configPlayers.Count;i++) {
            // Matches either the normal or the gray icon and returns the first hit in Players
            // order; 0 means no match.
            if (configPlayers[i].icon.Equals(icon) || configPlayers[i].icon_gray.Equals(icon)) {
                return configPlayers[i].id;
            }
        }
        return 0;
    }

    public static ConfigPlayerData GetByFragmentId(int id) {
        if (_playerDataDict == null)
            Load();

        List<ConfigPlayerData> configPlayers = PlayerLists;
        for (int i = 0;i < configPlayers.Count;i++) {
            if (configPlayers[i].fragment_id == id) {
                // A matching fragment_id counts only for fragment and limited-forever rows, the
                // same get_way values for which Init copied cost[0] into fragment_id. The first
                // hit in sort_id order wins, and null means none.
                if (configPlayers[i].get_way == (int)PlayerManager.PING_STORE_TYPE.FRAGMENT || configPlayers[i].get_way == (int)PlayerManager.PING_STORE_TYPE.LIMIT_FOREVER) {
                    return configPlayers[i];
                }                
            }
        }

        return null;
    }

    public static Dictionary<int,int> GetLevelPlayer() {
        if (_playerDataDict == null)
            Load();
        Dictionary<int,int> levelPlayers = new Dictionary<int, int>();
        List<ConfigPlayerData> configPlayers = PlayerLists;
        for (int i = 0;i < configPlayers.Count;i++) {
            if (configPlayers[i].get_way == (int)PlayerManager.PING_STORE_TYPE.STAR) {
                // Maps each star-unlocked player's cost[0] to its id; two STAR rows that share
                // cost[0] would make Dictionary.Add throw ArgumentException.
                levelPlayers.Add(configPlayers[i].cost[0],configPlayers[i].id);    
            }
        }

        return levelPlayers;
    }

    public static bool IsPlayer(int playerId) {
        // Checks only loaded players, so the ids of hidden rows return false.
        List<ConfigPlayerData> configPlayerDatas = PlayerLists;
        if (configPlayerDatas != null) {
            for (int i = 0;i < configPlayerDatas.Count;i++) {
                if(configPlayerDatas[i].id == playerId) {
                    return true;
                }
            }
        }

        return false;
    }

    public static void Load()
    {
        if (_playerDataDict == null)
        {
            ConfigPlayerData[] playerDatas = Singleton<ConfigManager>.Instance.GetAllConfig<ConfigPlayerData>();
            if (playerDatas != null && playerDatas.Length > 0)
            {
                for (int i = 0; i < playerDatas.Length; ++i)
                {
                    // Hidden rows are skipped before Init, so their JSON fields are never parsed.
                    if (playerDatas[i].display == 0)
                    {
                        continue;
                    }

                    playerDatas[i].Init();
                    Add(playerDatas[i]);
                }
            }
            else
            {
                Logger.Debug("角色信息配置表数据为null。");
            }
        }
    }
}
