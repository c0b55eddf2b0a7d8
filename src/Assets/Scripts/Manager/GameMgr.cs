/// <summary>
/// 游戏通用逻辑
/// </summary>
public static class GameMgr
{
    /// <summary>
    /// 从时间戳到现在相隔的自然天数（0为同一天）
    /// </summary>
    public static int DiffDay(int unixTime)
    {
        Clock clock = Singleton<Clock>.Instance;
        return (clock.GetTime((int)clock.seconds).Date - clock.GetTime(unixTime).Date).Days;
    }
}
