/*
 * Defines the score-upload reply and the factory that builds it from JSON. Both use the action
 * string "sendrank?", the same as the request and its handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class SendScorePktAck : HttpPacketBase
{
    public List<RankInfo> rank_list;
    public int player_rank;

    public SendScorePktAck()
    {
        action_ = "sendrank?";
        rank_list = new List<RankInfo>();
    }
}

public class SendScorePktFactory : HttpPacketFactory
{
    public override HttpPacketBase Create(CodeTitans.JSon.IJSonObject json)
    {
        SendScorePktAck pkt = new SendScorePktAck();        
        
        int statusCode = json["status_code"].Int32Value;
        CodeTitans.JSon.IJSonObject data = json["data"];
        // Not being on the ranking is stored as rank 0; otherwise the rank comes from the
        // top-level "rank" field, not from "data".
        if (statusCode == StatusCodeDef.NotOnRanking)
        {
            pkt.player_rank = 0;
        }
        else
        {
            pkt.player_rank = json["rank"].Int32Value;
        }

        // Each element of the "data" array becomes one RankInfo, added in the order the server
        // sent them.
        for (int i = 0; i < data.Count; ++i)
        {
            CodeTitans.JSon.IJSonObject ditem = data[i];
            RankInfo rankInfo = new RankInfo();
            rankInfo.name = ditem["name"].StringValue;
            rankInfo.device_id = ditem["device_id"].StringValue;
            rankInfo.score = ditem["score"].Int32Value;
            rankInfo.image_id = ditem["image_id"].Int32Value;
            rankInfo.rank = ditem["rank"].Int32Value;
            pkt.rank_list.Add(rankInfo);
        }
        return pkt;
    }

    public override string GetPacketAction()
    {
        return "sendrank?";
    }
}
