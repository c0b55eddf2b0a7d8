/// <summary>
/// HTTP包基类: 请求拼出 action_ + GetRequire(), 应答由工厂创建
/// </summary>
public class HttpPacketBase
{
    public string action_;
    // 0 = 成功
    public int error_code;

    public HttpPacketBase()
    {
    }

    // 请求参数(不含'?')
    public virtual string GetRequire()
    {
        return "";
    }
}
