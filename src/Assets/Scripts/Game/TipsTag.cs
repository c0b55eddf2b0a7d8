/// <summary>
/// 提示表id
/// </summary>
public enum TipsTag
{
    Diamond_Not_Enough  = 10013,    // 钻石不足
    Commercialize       = 10024,
}
