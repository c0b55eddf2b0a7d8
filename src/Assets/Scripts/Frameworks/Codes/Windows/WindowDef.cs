/// <summary>
/// 窗口定义：窗口所在的层，越靠后越在上面
/// </summary>
public class WindowDef
{
    public enum LayerType
    {
        Menu1,
        Panel1,
        Panel2,
        Panel3,
        Panel4,
        Panel5,
        Tips,
        Full,
    }
}
