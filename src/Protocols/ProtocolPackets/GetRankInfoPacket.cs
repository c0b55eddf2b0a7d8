/*
 * Defines the rank request, its reply and the factory that builds replies from JSON, all using the
 * "getrank?" action.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeTitans.JSon;


/** request create**/
public class GetRankInfoPktReq : HttpPacketBase
{
    public string id;
    public GetRankInfoPktReq()
    {
        action_ = "getrank?";
    }
    public override string GetRequire()
    {
        // For an id of "abc" the query part is "id=abc".
        return "id=" + id;
    }
}

/** ack create **/
public class GetRankInfoPktAck : HttpPacketBase
{
    public List<RankInfo> rank_list;
    public int player_rank;
    public GetRankInfoPktAck()
    {
        action_ = "getrank?";
        // Starts empty so the factory can append entries directly.
        rank_list = new List<RankInfo>();
    }
}

/** factory create **/
public class GetRankInfoPktFactory : HttpPacketFactory
{
    public override HttpPacketBase Create(IJSonObject json)
    {
        GetRankInfoPktAck ack = new GetRankInfoPktAck();
        int status_code = json["status_code"].Int32Value;
        // The "data" array is read whatever the status code is.
        IJSonObject listJson = json["data"];
        // A player who is not on the ranking gets rank 0; any other status reads the "rank" field.
        if(status_code == StatusCodeDef.NotOnRanking)
        {
            ack.player_rank = 0;
        }
        else {
            ack.player_rank = json["rank"].Int32Value;
        }
        // Each element of "data" becomes one RankInfo, in array order; an empty array gives an
        // empty list.
        for (int i = 0; i < listJson.Count; i++)
        {
            IJSonObject item = listJson[i];
            RankInfo data = new RankInfo();
            data.name = item["name"].StringValue;
            data.device_id = item["device_id"].StringValue;
            data.score = item["score"].Int32Value;
            data.image_id = item["image_id"].Int32Value;
            data.rank = item["rank"].Int32Value;
            ack.rank_list.Add(data);
        }
        return ack;
    }
    public override string GetPacketAction()
    {
        return "getrank?";
    }
}
