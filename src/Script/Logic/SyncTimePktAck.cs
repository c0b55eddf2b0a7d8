/*
 * Response packet for the "currentTime" action, holding the server timestamp that
 * SyncTimePktFactory fills in.
 */
using CodeTitans.JSon;

public class SyncTimePktAck : HttpPacketBase
{
    public int timestamp;
    
    public SyncTimePktAck()
    {
        action_ = "currentTime";
    }
}
