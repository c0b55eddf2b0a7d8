/// <summary>
/// 日志，转到 UnityEngine.Debug
/// </summary>
public static class Logger
{
    public static void Debug(string format, params object[] args)
    {
        UnityEngine.Debug.Log(Format(format, args));
    }

    public static void Warning(string format, params object[] args)
    {
        UnityEngine.Debug.LogWarning(Format(format, args));
    }

    public static void Error(string format, params object[] args)
    {
        UnityEngine.Debug.LogError(Format(format, args));
    }

    // 只在有参数时格式化：很多调用拼接的文本里可能含有 '{'
    private static string Format(string format, object[] args)
    {
        return args != null && args.Length > 0 ? string.Format(format, args) : format;
    }
}
