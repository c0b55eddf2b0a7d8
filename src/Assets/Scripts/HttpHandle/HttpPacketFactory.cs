using CodeTitans.JSon;

/// <summary>
/// 由服务器应答的JSON创建应答包
/// </summary>
public abstract class HttpPacketFactory
{
    public abstract HttpPacketBase Create(IJSonObject json);

    public abstract string GetPacketAction();
}
