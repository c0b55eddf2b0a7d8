// Stand-in for NGUI (Unity UI library): scroll views, springs, grids and tables.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    bool mStartKnown;
    Vector3 mStartPos;
    Vector2 mStartOffset;

    protected void Awake()
    {
        RememberStart();
    }

    void RememberStart()
    {
        if (mStartKnown) return;
        mStartKnown = true;
        mStartPos = transform.localPosition;
        UIPanel panel = NGUIFind.On<UIPanel>(gameObject);
        mStartOffset = panel != null ? panel.clipOffset : Vector2.zero;
    }

    // 滚回起始位置 (面板位置和裁剪偏移一起还原)
    public void ResetPosition()
    {
        RememberStart();
        DisableSpring();
        transform.localPosition = mStartPos;
        UIPanel panel = NGUIFind.On<UIPanel>(gameObject);
        if (panel != null) panel.clipOffset = mStartOffset;
    }

    public void DisableSpring()
    {
        SpringPanel sp = NGUIFind.On<SpringPanel>(gameObject);
        if (sp != null) sp.enabled = false;
    }
}

// 拖动松手后的回弹; 没有拖动就没有回弹, 关掉或销毁即停止
public class SpringPanel : MonoBehaviour
{
}

public class UIGrid : MonoBehaviour
{
    const float CellWidth = 200f;
    const float CellHeight = 200f;

    protected void Start()
    {
        Reposition();
        enabled = false;
    }

    // 启用后下一帧排一次, 然后关掉自己
    protected void Update()
    {
        Reposition();
        enabled = false;
    }

    // 激活的子物体按顺序横排
    void Reposition()
    {
        int x = 0;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf) continue;
            t.localPosition = new Vector3(CellWidth * x, 0f, t.localPosition.z);
            ++x;
        }
    }
}

public class UITable : MonoBehaviour
{
    // 激活的子物体按控件宽度依次横排
    public void Reposition()
    {
        float x = 0f;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeSelf) continue;
            t.localPosition = new Vector3(x, 0f, t.localPosition.z);
            UIWidget[] ws = t.GetComponentsInChildren<UIWidget>(true);
            x += ws.Length > 0 ? ws[0].width : 0;
        }
    }
}
