using UnityEngine;

// 窗口内的子面板（复活、暂停、购买...），节点路径相对于面板根节点
public class DialogBase
{
    protected GameObject m_panel;
    private bool m_opened;

    public DialogBase(GameObject go)
    {
        m_panel = go;
        m_panel.SetActive(false);
    }

    public bool opened
    {
        get { return m_opened; }
    }

    public virtual void Open()
    {
        m_opened = true;
        m_panel.SetActive(true);
    }

    public virtual void Close()
    {
        m_opened = false;
        m_panel.SetActive(false);
    }

    protected virtual void Refresh()
    {
    }

    protected GameObject Find(string path)
    {
        return Utils.Find(m_panel, path);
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
}
