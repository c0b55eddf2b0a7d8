/// <summary>
/// 状态码定义
/// </summary>
public static class StatusCodeDef
{
	/// <summary>
	/// 玩家在排行榜的前10名
	/// </summary>
	public const int OnRankingTop = 101;

	/// <summary>
	/// 玩家在排行榜名单里
	/// </summary>
	public const int OnRanking = 102;

	/// <summary>
	/// 玩家不在排行榜名单里
	/// </summary>
	public const int NotOnRanking = 103;

	/// <summary>
	/// 改名成功
	/// </summary>
	public const int ModifyNameSucceed = 104;

	/// <summary>
	/// 改名失败
	/// </summary>
	public const int MOdifyNameFailed = 105;
}
