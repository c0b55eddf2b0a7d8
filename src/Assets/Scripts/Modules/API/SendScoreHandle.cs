/*
 * Handles the reply to a score upload. It closes the busy window, stores the returned rank list
 * and the player's rank in GameData, then refreshes whichever window shows rankings in the current
 * scene.
 */
using UnityEngine;

public class SendScoreHandle : HttpHandleBase
{
    public override bool Excute(HttpPacketBase packet)
    {
        BusyWindow.Instance.Close();
        SendScorePktAck ack = packet as SendScorePktAck;

        GameData.SetRankDatas(new System.Collections.Generic.List<RankInfo>(ack.rank_list));
		GameData.globalData.lastRank = ack.player_rank;
		
		// In the main scene an open name dialog is refreshed, or else the rank window opens. In
		// the Kupao scene only a result window that is already open is refreshed.
		if(Singleton<SceneMgr>.Instance.CurrentSceneName == SceneDef.Main)
		{
            if (SingletonWindow<SetNameWindow>.Instance.IsOpened)
	        {
	            SingletonWindow<SetNameWindow>.Instance.RefreshNewName();
	        }
	        else
   			{
    			SingletonWindow<RankWindow>.Instance.Open();
	        }       
		}
		else if(Singleton<SceneMgr>.Instance.CurrentSceneName == SceneDef.Kupao)
        {
            if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
            {
                SingletonWindow<KupaoResultWindow>.Instance.RefreshRankInfo();
            }
        }

        return true;
    }

    public override string GetAction()
    {
        return "sendrank?";
    }
}
