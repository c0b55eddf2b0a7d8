/*
 * Handles the "currentTime" response by closing the busy window; on error code 0 it sets the game
 * clock from the server timestamp, opens the sign-in gift window and returns true, otherwise it
 * returns false.
 */
using UnityEngine;

public class SyncTimeHandle : HttpHandleBase
{
    public override bool Excute(HttpPacketBase packet)
    {
        BusyWindow.Instance.Close();
        SyncTimePktAck pkt = packet as SyncTimePktAck;
        if (pkt.error_code != 0)
        {
            return false;
        }
        Clock.Instance.SetGameTime(pkt.timestamp);
        SignGiftWindow.Instance.Open();
        return true;
    }

    public override string GetAction()
    {
        return "currentTime";
    }
}
