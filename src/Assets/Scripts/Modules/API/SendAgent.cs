/*
 * Static helpers that build request packets, tag them with this device's unique identifier where
 * the server needs one, and send them through the shared HttpSession. Each first opens the busy
 * window, which a response handler such as SendScoreHandle closes.
 */
using UnityEngine;

public class SendAgent
{
    /// <summary>
    /// 向服务器请求获取时间差
    /// </summary>
    public static void SendSyncTimeReq()
    {
        BusyWindow.Instance.Open();
        SyncTimePktReq req = new SyncTimePktReq();
        Singleton<HttpSession>.Instance.Send(req);
    }

    public static void SendGetRankReq()
    {
        BusyWindow.Instance.Open();
        GetRankInfoPktReq req = new GetRankInfoPktReq();
        req.id = SystemInfo.deviceUniqueIdentifier;
        Singleton<HttpSession>.Instance.Send(req);
    }

    public static void SendModifyNameReq(string name)
    {
        BusyWindow.Instance.Open();
        // With a stored high score, the rename goes out as a score upload carrying the new name,
        // so the ranking entry gets both; otherwise only the name is sent.
        if (GameData.resultData.LastKuapoHighScore > 0)
        {
            SendScorePktReq req = new SendScorePktReq();
            req.id = SystemInfo.deviceUniqueIdentifier;
            req.name = name;
            req.score = GameData.resultData.LastKuapoHighScore;
            // Only the last decimal digit of curPlayerId is sent: player 1003 gives image_id 3.
            req.image_id = GameData.globalData.curPlayerId % 10;
            Singleton<HttpSession>.Instance.Send(req);
        }
        else
        {
            ModifyNamePktReq req = new ModifyNamePktReq();
            req.id = SystemInfo.deviceUniqueIdentifier;
            req.name = name;
            req.image_id = GameData.globalData.curPlayerId % 10;
            Singleton<HttpSession>.Instance.Send(req);
        }
        
    }

    public static void SendScoreReq(int score)
    {
        BusyWindow.Instance.Open();
        SendScorePktReq req = new SendScorePktReq();
        req.id = SystemInfo.deviceUniqueIdentifier;
        req.name = GameData.globalData.name;
        req.score = score;
        req.image_id = GameData.globalData.curPlayerId % 10;
        Singleton<HttpSession>.Instance.Send(req);
    }
}
