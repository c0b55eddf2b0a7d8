/// <summary>
/// Keeps one run's results in a singleton: picked-up item counts, a PlayerInfo per character id,
/// buff multipliers, and jump and roll counters. PlayerInfo clamps hp and energy, and it scales
/// score and coins by the singleton's ratios at the moment each amount is added, so a later buff
/// change does not rescale earlier gains. The Get-total methods sum over every registered player.
/// Reset clears the lists and counters and swaps in fresh buff and item parameter objects, so
/// objects fetched earlier through buffParms or itemParms no longer affect the run.
/// </summary>
public class KupaoData : Singleton<KupaoData> {
    /// <summary>
    /// Per-character run stats; id is the key that FindPlayer matches.
    /// </summary>
    public class PlayerInfo {
        public int id;
        public int level;
        public float hp;
        public float hpEx;
        public float hpMax;
        public float energy;
        public float score;
        public float coins;
        public int treasure;
        public float distance;
        /// <summary>
        /// Only id, level and hpMax are filled here; hp, hpEx and the other stats start at 0. hpMax
        /// is the level's configured life plus the global life bonus.
        /// </summary>
        public PlayerInfo(int _id, int _level) {
            id = _id;
            level = _level;
            hpMax = ConfigPlayerLvDataMgr.GetData(_id, _level).life + GameData.globalData.allPlayerAddLife;
        }
        public bool energyFull {
            get {
                return energy >= ENERGY_MAX;
            }
        }
        public float energyPercent {
            get {
                return energy / ENERGY_MAX;
            }
        }
        /// <summary>
        /// Damage drains the extra pool hpEx first and carries any excess into hp. For example,
        /// with hpEx 5 and val -8, hpEx becomes -3, hp drops by 3, and hpEx is reset to 0. Healing,
        /// or damage while hpEx is 0, goes straight to hp.
        /// </summary>
        public float AddHp(float val) {
            if (val < 0f && hpEx > 0f) {
                hpEx += val;
                if (hpEx < 0f) {
                    hp += hpEx;
                    hpEx = 0f;
                }
            } else {
                hp += val;
            }
            // hp ends in [0, hpMax]; hpEx is never capped here.
            hp = UnityEngine.Mathf.Max(UnityEngine.Mathf.Min(hp, hpMax), 0f);
            return hp;
        }
        public float AddEnergy(float val) {
            energy += val;
            // Kept within [0, ENERGY_MAX]; for example, 95 + 10 gives 100 and 3 - 10 gives 0.
            energy = UnityEngine.Mathf.Max(UnityEngine.Mathf.Min(energy, ENERGY_MAX), 0f);
            return energy;
        }
        public float AddScore(float val) {
            // The ratio is read at call time, so each gain keeps the multiplier that was active
            // when it was earned.
            score += val * Singleton<KupaoData>.Instance.totalScoreRatio;
            return score;
        }
        public float AddCoins(float val) {
            coins += val * Singleton<KupaoData>.Instance.totalCoinsRatio;
            return coins;
        }
        public int AddTreasure(int val) {
            treasure += val;
            return treasure;
        }
        public float AddDistance(float val) {
            distance += val;
            return distance;
        }
    }
    /// <summary>
    /// The unsuffixed ratios default to 1 and multiply the total, while the 2 and 3 variants
    /// default to 0 and are added to a global base, as totalScoreRatio and totalCoinsRatio show.
    /// </summary>
    public class BuffParms {
        public float scoreRatio = 1f;
        public float coinsRatio = 1f;
        public float hpRatio = 1f;
        public float scoreRatio2;
        public float scoreRatio3;
        public float coinsRatio2;
        public BuffParms() {
        }
    }
    public class ItemParms {
        /// <summary>
        /// Reset builds a new ItemParms, so each run starts back at RAINBOW_RND_MIN.
        /// </summary>
        public int rainbowRnd = RAINBOW_RND_MIN;
        public ItemParms() {
        }
    }
    public const float ENERGY_MAX = 100f;
    public const int RAINBOW_RND_MIN = 20;
    private int m_numJumps;
    private int m_numRolls;
    private System.Collections.Generic.List<ItemData> m_itemDatas = new System.Collections.Generic.List<ItemData>();
    private System.Collections.Generic.List<KupaoData.PlayerInfo> m_playerInfos = new System.Collections.Generic.List<KupaoData.PlayerInfo>();
    private KupaoData.BuffParms m_buffParms = new KupaoData.BuffParms();
    private KupaoData.ItemParms m_itemParms = new KupaoData.ItemParms();
    public KupaoData() {
    }
    public System.Collections.Generic.List<ItemData> itemDatas {
        get {
            return m_itemDatas;
        }
    }
    public KupaoData.BuffParms buffParms {
        get {
            return m_buffParms;
        }
    }
    public KupaoData.ItemParms itemParms {
        get {
            return m_itemParms;
        }
    }
    public int numJumps {
        get {
            return m_numJumps;
        }
        set {
            m_numJumps = value;
        }
    }
    public int numRolls {
        get {
            return m_numRolls;
        }
        set {
            m_numRolls = value;
        }
    }
    public float totalScoreRatio {
        get {
            // For example, scoringMultiple 1, scoreRatio2 0.5, scoreRatio3 0 and scoreRatio 2 give
            // (1 + 0.5 + 0) * 2 = 3.
            return (GameData.globalData.scoringMultiple + m_buffParms.scoreRatio2 + m_buffParms.scoreRatio3) * m_buffParms.scoreRatio;
        }
    }
    public float totalCoinsRatio {
        get {
            return (GameData.globalData.doublegold_infinite + m_buffParms.coinsRatio2) * m_buffParms.coinsRatio;
        }
    }
    /// <summary>
    /// An unseen id gets one entry starting at 0, so repeated calls for the same id accumulate on a
    /// single entry.
    /// </summary>
    public void AddItems(int itemId, int num) {
        ItemData item = FindItem(itemId);
        if (item == null) {
            item = new ItemData(itemId, 0);
            m_itemDatas.Add(item);
        }
        item.num += num;
    }
    /// <summary>
    /// A missing id yields false even when num is 0 or negative.
    /// </summary>
    public bool HasItems(int itemId, int num) {
        ItemData item = FindItem(itemId);
        if (item == null) {
            return false;
        }
        return item.num >= num;
    }
    public ItemData FindItem(int itemId) {
        for (int i = 0; i < m_itemDatas.Count; i++) {
            if (m_itemDatas[i].id == itemId) {
                return m_itemDatas[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Only the first entry with the id is changed; it is dropped once its count reaches 0 or
    /// below, and an unknown id does nothing.
    /// </summary>
    public void RemoveItems(int itemId, int num) {
        for (int i = 0; i < m_itemDatas.Count; i++) {
            if (m_itemDatas[i].id == itemId) {
                m_itemDatas[i].num -= num;
                if (m_itemDatas[i].num <= 0) {
                    m_itemDatas.RemoveAt(i);
                }
                break;
            }
        }
    }
    /// <summary>
    /// Returns the existing record if one is found. Otherwise the stats come from the owned
    /// player's id and level, or, for a character not in GameData, from baseId at the highest
    /// configured level.
    /// </summary>
    public KupaoData.PlayerInfo AddPlayer(int baseId) {
        KupaoData.PlayerInfo info = FindPlayer(baseId);
        if (info != null) {
            return info;
        }
        PlayerData playerData = GameData.FindPlayer(baseId);
        if (playerData != null) {
            info = new KupaoData.PlayerInfo(playerData.id, playerData.level);
        } else {
            info = new KupaoData.PlayerInfo(baseId, ConfigPlayerLvDataMgr.GetMaxLv(baseId));
        }
        m_playerInfos.Add(info);
        return info;
    }
    public KupaoData.PlayerInfo FindPlayer(int baseId) {
        for (int i = 0; i < m_playerInfos.Count; i++) {
            if (m_playerInfos[i].id == baseId) {
                return m_playerInfos[i];
            }
        }
        return null;
    }
    public void Reset() {
        m_itemDatas.Clear();
        m_playerInfos.Clear();
        m_buffParms = new KupaoData.BuffParms();
        m_itemParms = new KupaoData.ItemParms();
        m_numJumps = 0;
        m_numRolls = 0;
    }
    /// <summary>
    /// Distance counts toward score unscaled while score is already scaled; the float sum is
    /// truncated, for example 120.7 + 30.6 = 151.3 gives 151.
    /// </summary>
    public int GetTotalScore(bool hasRatio = true) {
        float total = 0f;
        for (int i = 0; i < m_playerInfos.Count; i++) {
            total += m_playerInfos[i].distance + m_playerInfos[i].score;
        }
        return (int)total;
    }
    /// <summary>
    /// Coins are scaled when added, so this only sums them and truncates toward zero.
    /// </summary>
    public int GetTotalCoins(bool hasRatio = true) {
        float total = 0f;
        for (int i = 0; i < m_playerInfos.Count; i++) {
            total += m_playerInfos[i].coins;
        }
        return (int)total;
    }
    public float GetTotalDistance() {
        float total = 0f;
        for (int i = 0; i < m_playerInfos.Count; i++) {
            total += m_playerInfos[i].distance;
        }
        return total;
    }
    public int GetTotalTreasure() {
        int total = 0;
        for (int i = 0; i < m_playerInfos.Count; i++) {
            total += m_playerInfos[i].treasure;
        }
        return total;
    }
}
