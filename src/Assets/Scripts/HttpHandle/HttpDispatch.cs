using System.Collections.Generic;
using CodeTitans.JSon;

/// <summary>
/// 按 action 把应答JSON交给对应的工厂和处理
/// </summary>
public class HttpDispatch
{
    private Dictionary<string, HttpPacketFactory> factorys_ = new Dictionary<string, HttpPacketFactory>();
    private Dictionary<string, HttpHandleBase> handles_ = new Dictionary<string, HttpHandleBase>();

    public void Register(HttpPacketFactory factory, HttpHandleBase handle)
    {
        factorys_[factory.GetPacketAction()] = factory;
        handles_[handle.GetAction()] = handle;
    }

    public bool Dispatch(string action, IJSonObject json)
    {
        HttpPacketFactory factory;
        HttpHandleBase handle;
        if (!factorys_.TryGetValue(action, out factory) || !handles_.TryGetValue(action, out handle))
        {
            Logger.Error("no http handle for " + action);
            return false;
        }
        return handle.Excute(factory.Create(json));
    }
}
