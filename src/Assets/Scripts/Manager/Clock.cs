using System;

/// <summary>
/// 游戏时钟
/// 设备的UTC时间加上与服务器的时间差，同步前即为设备时间
/// </summary>
public class Clock : Singleton<Clock>
{
    // 服务器时间 - 设备时间（秒）
    private long m_offset = 0;
    private bool m_synchronized = false;

    /// <summary>
    /// 当前Unix时间（秒）
    /// </summary>
    public long seconds
    {
        get { return Utils.UnixNowTicksInSecond() + m_offset; }
    }

    /// <summary>
    /// 当前本地时间
    /// </summary>
    public DateTime dateTime
    {
        get { return GetTime((int)seconds); }
    }

    /// <summary>
    /// 用服务器时间校准
    /// </summary>
    public void SetGameTime(int serverTime)
    {
        m_offset = serverTime - Utils.UnixNowTicksInSecond();
        m_synchronized = true;
    }

    public bool IsTimeSynchronized()
    {
        return m_synchronized;
    }

    /// <summary>
    /// Unix时间（秒）转本地时间
    /// </summary>
    public DateTime GetTime(int unixTime)
    {
        return Utils.ConvertIntToDateTime(unixTime);
    }
}
