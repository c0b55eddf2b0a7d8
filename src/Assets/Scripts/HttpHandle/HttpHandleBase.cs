/// <summary>
/// 应答包处理基类
/// </summary>
public abstract class HttpHandleBase
{
    public abstract bool Excute(HttpPacketBase packet);

    public abstract string GetAction();
}
