using UnityEngine;

/// <summary>
/// 不受timeScale影响的时间
/// </summary>
public static class TimeMgr
{
    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }

    public static float time
    {
        get { return Time.unscaledTime; }
    }
}
