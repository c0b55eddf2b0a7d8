using System.Collections.Generic;

/**
 * 游戏状态基类：进入时创建本状态的窗口，退出时销毁 */
public abstract class GameState
{
    protected List<string> window_list_ = new List<string>();

    public abstract string Name();

    public virtual bool IsState(string name)
    {
        return Name() == name;
    }

    public virtual void OnEnter()
    {
        window_list_.Clear();
        AddWindowList();
        foreach (string name in window_list_)
            Singleton<WindowManager>.Instance.Create(name);
    }

    public virtual void OnExit()
    {
        foreach (string name in window_list_)
            Singleton<WindowManager>.Instance.Destroy(name);
    }

    public abstract void Update();

    protected abstract void AddWindowList();
}
