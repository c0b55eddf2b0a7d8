/// <summary>
/// 常量
/// </summary>
public static class Constant
{
    public const int DIAMOND_ITEM_BASE_ID   = 1;    // 钻石
    public const int GOLD_ITEM_BASE_ID      = 2;    // 金币
}
