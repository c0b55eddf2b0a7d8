/*
 * Forwards game requests to the Android activity through JNI and reports play events to an
 * analytics library. Awake publishes the instance, initialises the default gift config and asks
 * the activity for its channel id. Purchase, ExitGame and ShowMoreGame each call one activity
 * method, while the level, task, item, coin, payment, event and login methods each make one
 * analytics call, most with a debug log first. Instance is null before Awake and after OnDestroy.
 */
using UnityEngine;

public class PluginRequest : MonoBehaviour
{
    private static PluginRequest _instance;

    public static PluginRequest Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        // Instance refers to the most recently awakened component.
        _instance = this;

		ConfigGiftDefaultDataMgr.InitConfig();

		// Each using block disposes the Java class and activity proxies, which releases their JNI
		// references once the call returns.
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("GetOwnChannelId");
			}
		}
    }

    private void OnDestroy()
    {
        _instance = null;

        Logger.Debug("haha OnDestory");
    }
    //购买道具
    public void Purchase(ConfigPurchaseData m_cpd, string orderId = "")
    {
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// Calls a static method through the activity object with product id, price, name,
				// description and config id, in that order.
				jo.CallStatic("onPurchase",m_cpd.app_product_id,m_cpd.price,m_cpd.name,m_cpd.desc,m_cpd.id);
			}
		}
    }
    //退出游戏
    public void ExitGame()
    {
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("ExitGame");
			}
		}
    }
    //跳转到其它游戏
    public void ShowMoreGame()
    {
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("ShowGameCenter");
			}
		}
    }


	public void BeginLevel (string levelId)
	{
		Logger.Debug("关卡 " + levelId + " 开始");
		DCLevels.begin(levelId);
	}
	
	public void CompleteLevel (string levelId) 
	{
		Logger.Debug ("关卡 " + levelId + " 完成");
		DCLevels.complete(levelId);
	}
	
	public void FailLevel(string levelId,string reason)
	{
		Logger.Debug("关卡 " + levelId + " 失败原因： " + reason);
		DCLevels.fail (levelId, reason);
	}
	
	/// <summary>
	/// Cancels are reported as a custom event with the level id in the label, not through the level
	/// tracker.
	/// </summary>
	public void CancelLevel(string levelId)
	{
		Logger.Debug("关卡 " + levelId + " 取消");
		DCEvent.onEvent("玩家退出", "关卡id："+levelId);
	}

	/// <summary>
	/// Task type defaults to daily when the caller gives none.
	/// </summary>
	public void BeginTask(string taskId,DCTaskType type = DCTaskType.DC_Daily)
	{
		DCTask.begin (taskId,type);
	}
	
	public void CompleteTask(string taskId)
	{
		DCTask.complete (taskId);
	}
	
	public void FailTask(string taskId,string reason)
	{
		DCTask.fail (taskId,reason);
	}
	
	public void BuyItem(string itemId,string itemType,int itemCnt,int vituralCurrency,string currencyType,string consumePoint)
	{
		Logger.Debug("物品购买: id = " + itemId + " name = " + itemType + " 数量 = " + itemCnt + " 消耗虚拟币数量 = "+ vituralCurrency + " 消耗虚拟币类型 = " + currencyType + " 途径 = " + consumePoint);
		DCItem.buy (itemId,itemType,itemCnt,vituralCurrency,currencyType,consumePoint);
	}
	
	public void GetItem(string itemId,string itemType,int itemCnt,string reason)
	{
		Logger.Debug("物品获得: id = " + itemId + " name = " + itemType + " 数量 = " + itemCnt + " 途径 = " + reason);
		DCItem.get (itemId,itemType,itemCnt,reason);
	}
	
	public void ConsumeItem(string itemId,string itemType,int itemCnt,string reason)
	{
		Logger.Debug("物品消耗: id = " + itemId + " name = " + itemType + " 数量 = " + itemCnt + " 途径 = " + reason);
		DCItem.consume (itemId,itemType,itemCnt,reason);
	}
	
	public void paymentSuccess(string orderId,string iapId,double currencyAmount)
	{
		Logger.Debug("付费统计: 订单号 = " + orderId + " 计费点id = " + iapId + " 价格: " + currencyAmount);
		// Currency is always CNY with a fixed payment type label; PurchaseSuc passes the config
		// price divided by 100.
		DCVirtualCurrency.paymentSuccess (orderId,iapId,currencyAmount,"CNY","短代支付");
	}
	
	public void SetCoinNum(long coinNum,string coinType)
	{
		DCCoin.setCoinNum (coinNum,coinType);
	}
	
	public void GainCoin(string reason,string coinType,long gain,long left)
	{
		DCCoin.gain (reason,coinType,gain,left);
	}
	
	public void LostCoin(string reason,string coinType,long lost,long left)
	{
		DCCoin.lost (reason,coinType,lost,left);
	}
	// 自定义事件
	public void OnEvent(string eventId)
	{
		Logger.Debug("自定义事件 " + eventId);
		DCEvent.onEvent (eventId);
	}
	
	// 自定义事件 含label
	public void OnEvent(string eventId, string label)
	{
		Logger.Debug("自定义事件 " + eventId + " label == " + label);
		DCEvent.onEvent (eventId,label);
	}
	
	// 玩家登入
	public void Login()
	{
		Logger.Debug("玩家登入");
		// The device's unique identifier serves as the account id.
		DCAccount.login (SystemInfo.deviceUniqueIdentifier);
	}
}
