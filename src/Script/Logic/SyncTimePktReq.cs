/// <summary>
/// Request for the "currentTime" action, sending the base class request body unchanged.
/// </summary>
public class SyncTimePktReq:HttpPacketBase
{
    public SyncTimePktReq()
    {
        action_ = "currentTime";
    }
    public override string GetRequire()
    {
        return base.GetRequire();
    }
}
