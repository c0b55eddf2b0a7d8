using System.Collections.Generic;

/// <summary>
/// 定时事件，单位毫秒，按游戏时间推进（暂停时冻结）；由 Framework 每帧驱动
/// </summary>
public static class Scheduler
{
    private class Event
    {
        public string name;
        public float remain;
        public FunctionPointer callback;
    }

    private static List<Event> m_events = new List<Event>();

    public static void RegisterEvent(float delay, FunctionPointer callback)
    {
        m_events.Add(new Event { remain = delay, callback = callback });
    }

    // 同名事件只保留最后一次
    public static void RegisterNamedEvent(string name, float delay, FunctionPointer callback)
    {
        m_events.RemoveAll(e => e.name == name);
        m_events.Add(new Event { name = name, remain = delay, callback = callback });
    }

    public static void Clear()
    {
        m_events.Clear();
    }

    public static void Update(float deltaMs)
    {
        foreach (Event e in m_events.ToArray())
        {
            e.remain -= deltaMs;
            if (e.remain > 0 || !m_events.Remove(e))
                continue;
            e.callback();
        }
    }
}
