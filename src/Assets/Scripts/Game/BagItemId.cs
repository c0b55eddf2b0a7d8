/// <summary>
/// 背包物品id
/// </summary>
public enum BagItemId
{
    Hx  = 1,
}
