using UnityEngine;
using System;
using System.Collections.Generic;

// 循环列表的一条数据
public class ScrollItemDataEx
{
}

// 循环列表的一个条目
public class ScrollItemEx
{
    public UIWidget widget;
    internal int index = -1;
    internal ScrollItemDataEx data;
}

// 纵向循环列表：只创建可见数量 + 1 个条目，滚动时把离开裁剪区的条目重新绑定数据
public class ScrollViewEx : MonoBehaviour
{
    public GameObject template;     // 条目模板，未设置时取列表下第一个子节点
    public int initItemIndex = 0;

    private UIScrollView m_scrollView;
    private UIPanel m_panel;
    private List<ScrollItemEx> m_items;
    private List<ScrollItemDataEx> m_datas;
    private Action<ScrollItemEx, ScrollItemDataEx> m_onInitItem;
    private UIWidget m_bounds;
    private float m_itemHeight;
    private float m_viewHeight;
    private float m_top;            // 第一个条目的上沿
    private float m_x;

    public UIScrollView scrollView
    {
        get
        {
            if (m_scrollView == null)
                m_scrollView = GetComponent<UIScrollView>();
            return m_scrollView;
        }
    }

    public List<ScrollItemEx> itemsList { get { return m_items; } }

    public void Init(List<ScrollItemDataEx> datas, Action<ScrollItemEx, ScrollItemDataEx> onInitItem)
    {
        m_datas = datas;
        m_onInitItem = onInitItem;
        if (m_items == null)
            m_items = new List<ScrollItemEx>();
        if (template == null && transform.childCount > 0)
            template = transform.GetChild(0).gameObject;
        if (template == null)
        {
            Logger.Error("ScrollViewEx {0}: no item template", name);
            return;
        }
        template.SetActive(false);

        UIWidget tw = template.GetComponent<UIWidget>();
        m_itemHeight = (tw != null && tw.height > 0) ? tw.height : 100f;  // NGUI 控件默认大小
        m_panel = GetComponent<UIPanel>();
        Vector4 clip = m_panel.baseClipRegion;
        m_viewHeight = clip.w > 0 ? clip.w : Screen.height;
        m_top = clip.y + m_panel.clipOffset.y + m_viewHeight * 0.5f;
        m_x = clip.x + m_panel.clipOffset.x;

        // 复用上次的条目，多删少补
        int count = Mathf.Min(Mathf.CeilToInt(m_viewHeight / m_itemHeight) + 1, datas.Count);
        while (m_items.Count > count)
        {
            Destroy(m_items[m_items.Count - 1].widget.gameObject);
            m_items.RemoveAt(m_items.Count - 1);
        }
        while (m_items.Count < count)
        {
            GameObject go = Utils.Instantiate(template, transform);
            go.SetActive(true);
            ScrollItemEx item = new ScrollItemEx();
            item.widget = go.GetComponent<UIWidget>();
            if (item.widget == null)
                item.widget = go.AddComponent<UIWidget>();
            m_items.Add(item);
        }
        for (int i = 0; i < m_items.Count; i++)
        {
            m_items[i].index = -1;
        }

        // 滚动范围按全部数据计算
        if (m_bounds == null)
        {
            GameObject go = new GameObject("Bounds");
            go.transform.parent = transform;
            go.transform.localScale = Vector3.one;
            m_bounds = go.AddComponent<UIWidget>();
        }
        m_bounds.height = (int)(datas.Count * m_itemHeight);
        m_bounds.transform.localPosition = new Vector3(m_x, m_top - datas.Count * m_itemHeight * 0.5f, 0f);

        // 直接偏移到 initItemIndex
        float d = initItemIndex * m_itemHeight;
        Vector3 pos = transform.localPosition;
        pos.y += d;
        transform.localPosition = pos;
        Vector2 offset = m_panel.clipOffset;
        offset.y -= d;
        m_panel.clipOffset = offset;

        Refresh();
    }

    void LateUpdate()
    {
        if (m_items != null && m_panel != null)
            Refresh();
    }

    private void Refresh()
    {
        int count = m_items.Count;
        if (count == 0)
            return;
        float top = m_panel.baseClipRegion.y + m_panel.clipOffset.y + m_viewHeight * 0.5f;
        int first = Mathf.Clamp(Mathf.FloorToInt((m_top - top) / m_itemHeight), 0, m_datas.Count - count);
        // 第 i 个条目负责下标 ≡ i (mod count) 的数据
        for (int i = 0; i < count; i++)
        {
            int index = first + ((i - first) % count + count) % count;
            ScrollItemEx item = m_items[i];
            if (item.index != index)
            {
                item.index = index;
                item.data = m_datas[index];
                item.widget.name = template.name + index;   // 按数据下标命名
                item.widget.transform.localPosition = new Vector3(m_x, m_top - m_itemHeight * (index + 0.5f), 0f);
                m_onInitItem(item, item.data);
            }
        }
    }
}
