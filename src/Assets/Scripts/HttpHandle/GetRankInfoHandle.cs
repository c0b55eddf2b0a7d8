/*
 * Handles the rank reply: it closes the busy window, stores the rank list and the player's rank in
 * GameData, then opens RankWindow.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetRankInfoHandle : HttpHandleBase
{
    public override bool Excute(HttpPacketBase packet)
    {
        BusyWindow.Instance.Close();
        GetRankInfoPktAck ack = packet as GetRankInfoPktAck;
        // A new list is built from the reply, so GameData does not hold the packet's own list.
        GameData.SetRankDatas(new List<RankInfo>(ack.rank_list));
        GameData.globalData.lastRank = ack.player_rank ;
        SingletonWindow<RankWindow>.Instance.Open();
        return true;
    }
    public override string GetAction()
    {
        return "getrank?";
    }
}
