// Stand-in for NGUI (Unity UI library): UI camera events, event listeners and buttons.
using System;
using System.Reflection;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    // 界面相机 (最近启用的 UICamera 所在的 Camera)
    public static Camera currentCamera;

    // 最近一次命中的界面碰撞体
    public static RaycastHit lastHit;

    protected void Awake()
    {
        Camera cam = NGUIFind.On<Camera>(gameObject);
        if (cam == null) cam = gameObject.AddComponent<Camera>();
        currentCamera = cam;
    }

    // 没有渲染, 屏幕坐标碰不到任何界面元素
    public static bool Raycast(Vector3 inPos)
    {
        lastHit = new RaycastHit();
        return false;
    }

    // 像 SendMessage 一样按方法名把事件发给 go 上的组件
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            MethodInfo m = FindMethod(mb.GetType(), funcName);
            if (m == null) continue;
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { obj };
            try
            {
                m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }

    static MethodInfo FindMethod(Type type, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(flags))
                if (m.Name == name && m.GetParameters().Length <= 1) return m;
        }
        return null;
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VoidDelegate onDragStart;
    public VoidDelegate onDragEnd;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = NGUIFind.On<UIEventListener>(go);
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }

    // 禁用的按钮或关掉的碰撞体收不到触摸
    bool Blocked
    {
        get
        {
            UIButton btn = NGUIFind.On<UIButton>(gameObject);
            if (btn != null && !btn.isEnabled) return true;
            Collider col = gameObject.collider;
            return col != null && !col.enabled;
        }
    }

    void OnClick()
    {
        if (onClick != null && !Blocked) onClick(gameObject);
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null && !Blocked) onPress(gameObject, isPressed);
    }

    void OnDragStart()
    {
        if (onDragStart != null && !Blocked) onDragStart(gameObject);
    }

    void OnDragEnd()
    {
        if (onDragEnd != null && !Blocked) onDragEnd(gameObject);
    }
}

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    static readonly Color HoverColor = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    static readonly Color PressedColor = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    static readonly Color DisabledColor = Color.grey;

    bool mInitDone;
    Color mDefaultColor;
    State mState = State.Normal;

    public Color defaultColor
    {
        get { Init(); return mDefaultColor; }
        set { Init(); mDefaultColor = value; SetState(mState); }
    }

    public State state
    {
        get { return mState; }
        set { SetState(value); }
    }

    // 默认颜色取自同一物体上的控件
    void Init()
    {
        if (mInitDone) return;
        mInitDone = true;
        UIWidget w = NGUIFind.On<UIWidget>(gameObject);
        mDefaultColor = w != null ? w.color : Color.white;
    }

    protected virtual void SetState(State s)
    {
        Init();
        mState = s;
        UIWidget w = NGUIFind.On<UIWidget>(gameObject);
        if (w == null) return;
        switch (s)
        {
            case State.Hover: w.color = HoverColor; break;
            case State.Pressed: w.color = PressedColor; break;
            case State.Disabled: w.color = DisabledColor; break;
            default: w.color = mDefaultColor; break;
        }
    }
}

public class UIButton : UIButtonColor
{
    string mNormalSprite;

    // 有碰撞体时开关碰撞体, 否则开关组件本身
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = gameObject.collider;
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value) return;
            Collider col = gameObject.collider;
            if (col != null) col.enabled = value;
            else enabled = value;
            SetState(value ? State.Normal : State.Disabled);
        }
    }

    public string normalSprite
    {
        get { return mNormalSprite; }
        set
        {
            mNormalSprite = value;
            if (state == State.Normal) SetSprite(value);
        }
    }

    protected override void SetState(State s)
    {
        base.SetState(s);
        if (s == State.Normal && !string.IsNullOrEmpty(mNormalSprite)) SetSprite(mNormalSprite);
    }

    void SetSprite(string sp)
    {
        UISprite sprite = NGUIFind.On<UISprite>(gameObject);
        if (sprite != null && !string.IsNullOrEmpty(sp)) sprite.spriteName = sp;
    }
}
