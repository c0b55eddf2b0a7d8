/*
 * Handles the modifyname? reply: it closes BusyWindow, returns false for any nonzero error_code,
 * and refreshes SetNameWindow's name only when the reply reports success.
 */
using CodeTitans.JSon;

public class ModifyNameHandle : HttpHandleBase
{
    public ModifyNameHandle()
    : base()
    { }

    public override bool Excute(HttpPacketBase packet)
    {
        BusyWindow.Instance.Close();

        ModifyNamePktAck ack = packet as ModifyNamePktAck;
        
        if (ack.error_code != 0)
        {
            return false;
        }

        if (ack.is_modify_succeed == true)
        {
            SetNameWindow.Instance.RefreshNewName();
        }
        return true;
    }
    
    public override string GetAction()
    {
        return "modifyname?";
    }
}
