/// <summary>
/// 角色相关定义
/// </summary>
public static class PlayerManager
{
    /// <summary>
    /// 角色获得方式（ConfigPlayerData.get_way）
    /// </summary>
    public enum PING_STORE_TYPE
    {
        FRAGMENT        = 4,    // 碎片或货币，cost[0]为碎片id
        STAR            = 5,    // 通关解锁，cost[0]为副本id
        LIMIT_FOREVER   = 6,    // 碎片或现金，cost[0]为碎片id
    }
}
