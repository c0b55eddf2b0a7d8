using UnityEngine;

// 三次贝塞尔曲线
public class BezierCurve
{
    public Vector3 p0, p1, p2, p3;

    public Vector3 GetPoint(float t)
    {
        t = Mathf.Clamp01(t);
        float u = 1f - t;
        return p0 * (u * u * u) + p1 * (3f * u * u * t) + p2 * (3f * u * t * t) + p3 * (t * t * t);
    }
}

// 沿贝塞尔曲线运动，走到终点后停住
public class BezierAnimator
{
    private BezierCurve m_bezier = new BezierCurve();
    private float m_duration;
    private float m_elapsed;

    public BezierCurve bezier { get { return m_bezier; } }

    // 进度 0..1
    public float time
    {
        get { return m_duration > 0f ? Mathf.Clamp01(m_elapsed / m_duration) : 1f; }
    }

    // 当前所在的点（绝对位置）
    public Vector3 deltaPosition
    {
        get { return m_bezier.GetPoint(time); }
    }

    public void SetParms(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float duration)
    {
        m_bezier.p0 = p0;
        m_bezier.p1 = p1;
        m_bezier.p2 = p2;
        m_bezier.p3 = p3;
        m_duration = duration;
        m_elapsed = 0f;
    }

    public void SetParms(Vector3[] points, float duration)
    {
        SetParms(points[0], points[1], points[2], points[3], duration);
    }

    public void Update()
    {
        m_elapsed = Mathf.Min(m_elapsed + Time.deltaTime, m_duration);
    }
}
