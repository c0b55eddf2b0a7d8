/// <summary>
/// 等待服务器返回时的遮挡界面，没有按钮
/// </summary>
public class BusyWindow : SingletonWindow<BusyWindow>
{
    public BusyWindow()
        : base(WindowDef.LayerType.Full)
    {
    }

    public override string Bundle
    {
        get { return "BusyWindow"; }
    }
}
