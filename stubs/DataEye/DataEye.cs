// Stand-in for the DataEye analytics SDK: every report is written to the log.
using System;
using UnityEngine;

static class DCLog
{
    public static void Write(string call, params object[] args)
    {
        Debug.Log("[DataEye] " + call + "(" + string.Join(", ", args) + ")");
    }
}

public class DCAgent
{
    static DCAgent s_instance;

    public static DCAgent getInstance()
    {
        if (s_instance == null) s_instance = new DCAgent();
        return s_instance;
    }

    public void initWithAppIdAndChannelId(string appId, string channelId)
    {
        DCLog.Write("DCAgent.initWithAppIdAndChannelId", appId, channelId);
    }
}

public static class DCAccount
{
    public static void login(string accountId)
    {
        DCLog.Write("DCAccount.login", accountId);
    }
}

public static class DCLevels
{
    public static void begin(string levelId)
    {
        DCLog.Write("DCLevels.begin", levelId);
    }

    public static void complete(string levelId)
    {
        DCLog.Write("DCLevels.complete", levelId);
    }

    public static void fail(string levelId, string failPoint)
    {
        DCLog.Write("DCLevels.fail", levelId, failPoint);
    }
}

// 任务类型 DCTaskType 随游戏源码提供
public static class DCTask
{
    public static void begin(string taskId, Enum taskType)
    {
        DCLog.Write("DCTask.begin", taskId, taskType);
    }

    public static void complete(string taskId)
    {
        DCLog.Write("DCTask.complete", taskId);
    }

    public static void fail(string taskId, string reason)
    {
        DCLog.Write("DCTask.fail", taskId, reason);
    }
}

public static class DCItem
{
    public static void buy(string itemId, string itemType, int itemCount, int virtualCurrency, string currencyType, string consumePoint)
    {
        DCLog.Write("DCItem.buy", itemId, itemType, itemCount, virtualCurrency, currencyType, consumePoint);
    }

    public static void get(string itemId, string itemType, int itemCount, string reason)
    {
        DCLog.Write("DCItem.get", itemId, itemType, itemCount, reason);
    }

    public static void consume(string itemId, string itemType, int itemCount, string reason)
    {
        DCLog.Write("DCItem.consume", itemId, itemType, itemCount, reason);
    }
}

public static class DCVirtualCurrency
{
    public static void paymentSuccess(string orderId, string iapId, double currencyAmount, string currencyType, string paymentType)
    {
        DCLog.Write("DCVirtualCurrency.paymentSuccess", orderId, iapId, currencyAmount, currencyType, paymentType);
    }
}

public static class DCCoin
{
    public static void setCoinNum(long total, string coinType)
    {
        DCLog.Write("DCCoin.setCoinNum", total, coinType);
    }

    public static void gain(string reason, string coinType, long gain, long left)
    {
        DCLog.Write("DCCoin.gain", reason, coinType, gain, left);
    }

    public static void lost(string reason, string coinType, long lost, long left)
    {
        DCLog.Write("DCCoin.lost", reason, coinType, lost, left);
    }
}

public static class DCEvent
{
    public static void onEvent(string eventId)
    {
        DCLog.Write("DCEvent.onEvent", eventId);
    }

    public static void onEvent(string eventId, string label)
    {
        DCLog.Write("DCEvent.onEvent", eventId, label);
    }
}
