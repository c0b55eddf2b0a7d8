/// <summary>
/// 单例窗口：构造时登记为 Instance，销毁后为 null；全局窗口在第一次使用时创建
/// </summary>
public abstract class SingletonWindow<T> : Window where T : SingletonWindow<T>, new()
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null && WindowManager.IsGlobal(typeof(T).Name))
                new T();
            return _instance;
        }
    }

    protected SingletonWindow(LayerType layer)
        : base(layer)
    {
        _instance = (T)this;
    }

    internal override void ClearInstance()
    {
        if (_instance == this)
            _instance = null;
    }
}
