using System;

/// <summary>
/// 模块：状态内存在的对象，Create 创建，Destroy 释放
/// </summary>
public static class Module<T> where T : class, IDisposable
{
    public static T Instance { get; private set; }

    public static T Create()
    {
        Destroy();
        Instance = (T)Activator.CreateInstance(typeof(T), true);
        return Instance;
    }

    public static void Destroy()
    {
        if (Instance == null)
            return;
        Instance.Dispose();
        Instance = null;
    }
}
