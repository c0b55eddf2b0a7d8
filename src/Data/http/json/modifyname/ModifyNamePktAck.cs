/*
 * Reply packet for modifyname?, carrying the success flag that the factory sets.
 */
using CodeTitans.JSon;

public class ModifyNamePktAck : HttpPacketBase
{
    public bool is_modify_succeed;
    public ModifyNamePktAck()
    : base()
    {
        action_ = "modifyname?";
    }
}
