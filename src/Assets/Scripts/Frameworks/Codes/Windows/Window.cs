using System.Collections;
using UnityEngine;

/// <summary>
/// 窗口基类：第一次打开时同步加载界面（Bundle 同名），OnStart 只调用一次
/// </summary>
public abstract class Window : WindowDef
{
    protected GameObject m_wnd;
    private LayerType m_layer;
    private bool m_activating;

    protected Window(LayerType layer)
    {
        m_layer = layer;
        Singleton<WindowManager>.Instance.Register(this);
    }

    public abstract string Bundle { get; }

    public GameObject Wnd
    {
        get { return m_wnd; }
    }

    public bool IsOpened { get; private set; }

    // 界面已加载并且 OnStart 已执行
    public bool Done { get; private set; }

    // 已打开时再次 Open 重新执行 OnActive(true) 作为刷新，但 OnActive 里面再调用 Open 不会重入
    public virtual void Open()
    {
        if (m_activating)
            return;
        if (!Done)
        {
            Singleton<AssetMgr>.Instance.LoadUI(Bundle, prefab =>
            {
                m_wnd = Utils.Instantiate(prefab, Singleton<WindowManager>.Instance.GetLayerRoot(m_layer));
            });
            Utils.SetNGUIPanelDepth(m_wnd, (int)m_layer);
            OnStart();
            Done = true;
        }
        m_wnd.SetActive(true);
        IsOpened = true;
        m_activating = true;
        try
        {
            OnActive(true);
        }
        finally
        {
            m_activating = false;
        }
    }

    public virtual void Close()
    {
        if (!IsOpened)
            return;
        IsOpened = false;
        m_wnd.SetActive(false);
        OnActive(false);
    }

    // 只显示或隐藏界面，不改变状态
    public void Active(bool active)
    {
        if (Done)
            m_wnd.SetActive(active);
    }

    // 状态退出时销毁，不调用 Close
    public void Destroy()
    {
        OnDestroy();
        if (m_wnd != null)
            Object.Destroy(m_wnd);
        m_wnd = null;
        Done = IsOpened = false;
        Singleton<WindowManager>.Instance.Unregister(this);
        ClearInstance();
    }

    internal abstract void ClearInstance();

    public void Update()
    {
        if (Done && IsOpened)
            OnUpdate();
    }

    // 协程放在常驻对象上，窗口关闭后仍然可以运行
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        return Framework.Instance.StartCoroutine(routine);
    }

    protected virtual void OnStart() { }

    protected virtual void OnActive(bool active) { }

    protected virtual void OnUpdate() { }

    protected virtual void OnDestroy() { }

    protected GameObject Find(string path)
    {
        Transform t = m_wnd.transform.Find(path);
        return t != null ? t.gameObject : null;
    }

    protected T Find<T>(string path) where T : Component
    {
        GameObject go = Find(path);
        return go != null ? go.GetComponent<T>() : null;
    }

    protected UIEventListener Register(string path)
    {
        return UIEventListener.Get(Find(path));
    }

    protected UIEventListener Register(GameObject go)
    {
        return UIEventListener.Get(go);
    }

    protected void SetUILabel(string path, string text)
    {
        Find<UILabel>(path).text = text;
    }

    protected static void Destroy(Object obj)
    {
        Object.Destroy(obj);
    }
}
