/// <summary>
/// 游戏版本与渠道
/// </summary>
public static class GameDef
{
    private const string VERSION = "1.0.0";

    /// <summary>
    /// 渠道号（由Android端回调设置）
    /// </summary>
    public static long ChannelId { get; set; }

    public static string GetVersion()
    {
        return VERSION;
    }
}
