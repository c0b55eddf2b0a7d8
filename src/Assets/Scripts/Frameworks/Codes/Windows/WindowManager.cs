using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 窗口管理：按类名登记窗口，创建/销毁状态窗口，每帧更新打开的窗口，每层一个父节点
/// </summary>
public class WindowManager
{
    // 不属于任何状态、随时可用的窗口
    private static readonly string[] s_globals =
    {
        "MessageBox", "TipsWindow", "BusyWindow", "RewardWindow", "GiftBagWindow", "GuideWindow", "FragmentExchangeWindow", "LevelupWindow",
    };

    private Dictionary<string, Window> m_windows = new Dictionary<string, Window>();
    private Dictionary<WindowDef.LayerType, Transform> m_layers = new Dictionary<WindowDef.LayerType, Transform>();

    public static bool IsGlobal(string name)
    {
        return Array.IndexOf(s_globals, name) >= 0;
    }

    public Window Find(string name)
    {
        Window window;
        m_windows.TryGetValue(name, out window);
        return window;
    }

    public void Register(Window window)
    {
        m_windows[window.GetType().Name] = window;
    }

    public void Unregister(Window window)
    {
        if (Find(window.GetType().Name) == window)
            m_windows.Remove(window.GetType().Name);
    }

    public Window Create(string name)
    {
        return Find(name) ?? (Window)Activator.CreateInstance(Type.GetType(name));
    }

    public void Destroy(string name)
    {
        Window window = Find(name);
        if (window != null)
            window.Destroy();
    }

    // 打开的窗口每帧 OnUpdate，不受 timeScale 影响
    public void Update()
    {
        foreach (Window window in new List<Window>(m_windows.Values))
            window.Update();
    }

    public Transform GetLayerRoot(WindowDef.LayerType layer)
    {
        Transform root;
        if (!m_layers.TryGetValue(layer, out root) || root == null)
        {
            root = new GameObject(layer.ToString()).transform;
            root.parent = GameObject.Find("GUI").transform;
            m_layers[layer] = root;
        }
        return root;
    }
}
