using UnityEngine;

/// <summary>
/// 跑酷输入：触屏/鼠标滑动和方向键转为上下左右
/// </summary>
public class InputController : MonoBehaviour
{
    public enum DirectionTypes
    {
        Up,
        Down,
        Left,
        Right,
    }

    public delegate void OnSwipeEvent(DirectionTypes direction);

    public static InputController Instance;

    // 判定为滑动的最小距离（像素）
    public float swipeDistance = 40f;

    private bool m_touchEnabled = false;
    private OnSwipeEvent m_onSwipe;

    private bool m_touching = false;
    private bool m_swiped = false;
    private Vector3 m_touchStartPos;

    void Awake()
    {
        Instance = this;
    }

    public void EnableTouchInput(bool enable)
    {
        m_touchEnabled = enable;
        ClearInput();
    }

    public void RegisterSwipe(OnSwipeEvent onSwipe)
    {
        m_onSwipe += onSwipe;
    }

    public void ClearRegisteredInputs()
    {
        m_onSwipe = null;
    }

    /// <summary>
    /// 重置当前手势
    /// </summary>
    public void ClearInput()
    {
        m_touching = false;
        m_swiped = false;
    }

    /// <summary>
    /// 调试用的滑动轨迹（不绘制）
    /// </summary>
    public void TouchDraw()
    {
    }

    void Update()
    {
        if (!m_touchEnabled || Time.timeScale == 0)
        {
            return;
        }

        UpdateKeys();
        UpdateTouch();
    }

    private void UpdateKeys()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            Swipe(DirectionTypes.Up);
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            Swipe(DirectionTypes.Down);
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            Swipe(DirectionTypes.Left);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            Swipe(DirectionTypes.Right);
        }
    }

    private void UpdateTouch()
    {
        if (!Input.GetKey(KeyCode.Mouse0))
        {
            m_touching = false;
            return;
        }

        Vector3 pos = Input.mousePosition;
        if (!m_touching)
        {
            m_touching = true;
            m_touchStartPos = pos;
            // 按在UI上的不算滑动
            m_swiped = UICamera.Raycast(pos);
            return;
        }
        if (m_swiped)
        {
            return;
        }

        Vector3 delta = pos - m_touchStartPos;
        if (delta.magnitude < swipeDistance)
        {
            return;
        }
        // 每次按下只触发一次，取位移较大的方向
        m_swiped = true;
        if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
        {
            Swipe(delta.x > 0 ? DirectionTypes.Right : DirectionTypes.Left);
        }
        else
        {
            Swipe(delta.y > 0 ? DirectionTypes.Up : DirectionTypes.Down);
        }
    }

    private void Swipe(DirectionTypes direction)
    {
        OnSwipeEvent onSwipe = m_onSwipe;
        if (onSwipe != null)
        {
            onSwipe(direction);
        }
    }
}
