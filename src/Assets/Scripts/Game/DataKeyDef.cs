/// <summary>
/// 数据键定义
/// </summary>
public static class DataKeyDef
{
    // 签到
	public const string kPlayerSignDayFlag            = "Player_SignDayFlag";

	/// <summary>
	/// Each constant is a lookup key string, and every value is distinct and carries the Player_
	/// prefix. Renaming a value changes which stored entry the key addresses, so edit the string
	/// with care.
	/// </summary>
	public const string kPlayerItemDatasFlag            = "Player_ItemDatasFlag";

	public const string kPlayerPropStrengthenDatasFlag  = "Player_PropStrengthenDatasFlag";
	public const string kPlayerResultDataFlag  			= "Player_ResultDataFlag";
	/// <summary>
	/// Plural "Datas" and singular "Data" forms are mixed in these keys, and strings match exactly.
	/// Keep each spelling as it stands.
	/// </summary>
	public const string kPlayerPlayerDatasFlag  		= "Player_PlayerDatasFlag";
	public const string kPlayerTaskDataFlag  			= "Player_TaskDataFlag";
	public const string kPlayerTaskSubDatasFlag  		= "Player_TaskSubDatasFlag";
	public const string kPlayerDungeonDataFlag  		= "Player_DungeonDataFlag";
	public const string kPlayerDungeonSubDatasFlag  	= "Player_DungeonSubDatasFlag";
	public const string kPlayerMainDataFlag				= "Player_MainDataFlag";
	public const string kPlayerPurchaseDataFlag			= "Player_PurchaseDataFlag";
	public const string kPlayerShopDataFlag				= "Player_ShopDataFlag";
	public const string kPlayerRankDataFlag				= "Player_RankDataFlag";
	public const string kPlayerGiftBagDataFlag			= "Player_GiftBagDataFlag";
	public const string kPlayerGuideDataFlag			= "Player_GuideDataFlag";
}
