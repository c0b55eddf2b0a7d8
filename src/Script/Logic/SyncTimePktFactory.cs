/*
 * Builds SyncTimePktAck from a "currentTime" response by reading the JSON "time" field as a 32-bit
 * integer into timestamp.
 */
using CodeTitans.JSon;


public class SyncTimePktFactory:HttpPacketFactory
{
    public SyncTimePktFactory()
    {
    }
    public override HttpPacketBase Create(IJSonObject json)
    {
        SyncTimePktAck pkt = new SyncTimePktAck();
        pkt.timestamp = json ["time"].Int32Value;
        return pkt;
    }

    public override string GetPacketAction()
    {
        return "currentTime";
    }
}
