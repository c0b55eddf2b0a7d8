using System;

/// <summary>
/// 游戏时钟
/// 设备的UTC时间加上与服务器的时间差，同步前即为设备时间
/// </summary>
public class Clock : Singleton<Clock>
{
    private static readonly DateTime s_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // 服务器时间 - 设备时间（秒）
    private long m_offset = 0;
    private bool m_synchronized = false;

    /// <summary>
    /// 当前Unix时间（秒）
    /// </summary>
    public long seconds
    {
        get { return DeviceSeconds() + m_offset; }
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
        m_offset = serverTime - DeviceSeconds();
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
        return s_epoch.AddSeconds(unixTime).ToLocalTime();
    }

    private static long DeviceSeconds()
    {
        return (long)(DateTime.UtcNow - s_epoch).TotalSeconds;
    }
}
