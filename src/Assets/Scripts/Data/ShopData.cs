/// <summary>
/// 商店 (存档)
/// </summary>
public class ShopData
{
}
