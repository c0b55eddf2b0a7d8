/*
 * Receives purchase results, gift default settings and the channel id as strings, and routes them
 * into windows and config managers. PurchaseSuc reads the purchase id, looks up its purchase
 * config and, by the purchaseAction stored beforehand, hands the result to the matching window if
 * it is open. It then reports paid purchases and closes the busy and message windows. PurchaseFail
 * shows a tip and, for a revive, lets the HUD handle the failure. ClassifyDefaultInfo fills
 * ConfigGiftDefaultDataMgr's flags, and ClassifyChannelId sets GameDef.ChannelId and initialises
 * DCAgent with it.
 */
using UnityEngine;

public class PluginResponse : MonoBehaviour
{
    private static PluginResponse _instance;
    /// <summary>
    /// Shared between a purchase request and its result: the value it holds when PurchaseSuc or
    /// PurchaseFail runs decides which reward or failure path is taken.
    /// </summary>
    private PurchaseAction _purchaseAction;

    /// <summary>
    /// Each value selects one branch in PurchaseSuc; only Action_Revive also changes what
    /// PurchaseFail does.
    /// </summary>
    public enum PurchaseAction
    {
        Action_Purchase = 1,
        Action_BuyPlayer = 2,            //购买英雄
        Action_LevelUp = 3,              //英雄升级
        Action_LevelUpMax = 4,           //英雄一键升级
        Action_BuyPorp = 5,              //购买道具
        Action_TreasureBox = 6,           //开宝箱
        Action_Strengthen = 7,            //强化
        Action_StarGame = 8,              //升星
        Action_BuySkill = 9,              //购买技能
        Action_Revive = 10,                //立即复活
        Action_BuyGiftBag = 11,            //礼包
        Action_BuyFriendShip = 12,         //购买友情点
        Action_TreasureBoxAll = 13,                 //多种开宝箱方式，请求支付获得奖励
        Action_BuyPlayerBag = 14,         //购买英雄礼包
        Action_BuyBagFast = 15,           //快速购买礼包
        Action_StrengthenAll = 16,        //强化全部
    }

    public static PluginResponse Instance
    {
        get
        {
            return _instance;
        }
    }

    public PurchaseAction purchaseAction { get { return _purchaseAction; } set { _purchaseAction = value; } }

    void Awake()
    {
        // Instance refers to the most recently awakened component.
        _instance = this;

		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
			}
		}
    }

    public void PurchaseSuc(string responseMsg)
    {
        // The message is fields joined by '#' with the purchase id first, and only that field is
        // read. Example: a message starting with 12# looks up purchase config 12. A non-numeric
        // first field makes int.Parse throw.
        string[] msg = responseMsg.Split('#');
        int purchaseId = int.Parse(msg[0]);
        ConfigPurchaseData m_cpd = ConfigPurchaseDataMgr.Get(purchaseId);
        if (m_cpd != null)
        {
            // Most branches reward only through windows that exist and are open, so a result
            // arriving after that window closed grants nothing there. BuyPlayer, LevelUp,
            // LevelUpMax and BuyBagFast call static methods that need no open window.
            switch (purchaseAction)
            {
                case PurchaseAction.Action_Purchase:
                    {
                        if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<ShopWindow>.Instance.RewardForPurchase(m_cpd);
                        }
                        if (SingletonWindow<PurchaseWindow>.Instance != null && SingletonWindow<PurchaseWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<PurchaseWindow>.Instance.RewardForPurchase(m_cpd);
                        }
                    }
                    break;
                case PurchaseAction.Action_BuyPlayer:
                    {
                        CharacterWindow.RefreshCreatePlayer(m_cpd);
                    }
                    break;
                case PurchaseAction.Action_LevelUp:
                    {
                        CharacterWindow.RefreshLevelUp(m_cpd);
                    }
                    break;
                case PurchaseAction.Action_LevelUpMax:
                    {
                        CharacterWindow.RefreshLevelMaxUp(m_cpd);
                    }
                    break;
                // Prop purchases reward both the shop window and the map window if both are open.
                case PurchaseAction.Action_BuyPorp:
                    {
                        if (SingletonWindow<KupaoShopWindow>.Instance != null && SingletonWindow<KupaoShopWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<KupaoShopWindow>.Instance.RewardForPurchase(m_cpd);
                        }
                        if (SingletonWindow<MapWindow>.Instance != null && SingletonWindow<MapWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<MapWindow>.Instance.RewardForPurchase(m_cpd);
                        }
                    }
                    break;
                // Box openings go to the run result window and the level result window, each
                // checked independently for being open.
                case PurchaseAction.Action_TreasureBox:
                    {
                        if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<KupaoResultWindow>.Instance.RewardForPurchase(m_cpd);
                        }
                        if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<LevelResultWindow>.Instance.RewardForPurchase(m_cpd);
                        }
                    }
                    break;
                case PurchaseAction.Action_Strengthen:
                    {
                        if (SingletonWindow<StrengthenWindow>.Instance != null && SingletonWindow<StrengthenWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<StrengthenWindow>.Instance.RewardForPurchase(m_cpd);
                        }
                    }
                    break;
                case PurchaseAction.Action_StarGame:
                    {
                        if (SingletonWindow<MapWindow>.Instance != null && SingletonWindow<MapWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<MapWindow>.Instance.RewardForPurchase(m_cpd);
                        }
                    }
                    break;
                case PurchaseAction.Action_BuySkill:
                    {
                        if (SingletonWindow<HUDWindow>.Instance != null && SingletonWindow<HUDWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<HUDWindow>.Instance.RewardForPurchase(m_cpd);
                        }
                    }
                    break;
                case PurchaseAction.Action_Revive:
                    {
                        if (SingletonWindow<HUDWindow>.Instance != null && SingletonWindow<HUDWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<HUDWindow>.Instance.ReviveForPurchase(m_cpd);
                        }
                    }
                    break;
                // The gift bag window is told of the success and then closed; nothing happens if
                // it is not open.
                case PurchaseAction.Action_BuyGiftBag:
                    {
                        if (SingletonWindow<GiftBagWindow>.Instance != null && SingletonWindow<GiftBagWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<GiftBagWindow>.Instance.BuyGiftBagSuc();
                            SingletonWindow<GiftBagWindow>.Instance.Close();
                        }
                    }
                    break;
                case PurchaseAction.Action_BuyFriendShip:
                    {
                        if (SingletonWindow<HUDWindow>.Instance != null && SingletonWindow<HUDWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<HUDWindow>.Instance.ReveiceForFriendShip(m_cpd);
                        }
                    }
                    break;
                case PurchaseAction.Action_TreasureBoxAll:
                    {
                        if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<KupaoResultWindow>.Instance.RewardForBoxAll(m_cpd);
                        }
                        if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<LevelResultWindow>.Instance.RewardForBoxAll(m_cpd);
                        }
                    }
                    break;
                case PurchaseAction.Action_BuyPlayerBag:    //购买英雄礼包
                    {
                        if (SingletonWindow<GiftBagWindow>.Instance != null && SingletonWindow<GiftBagWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<GiftBagWindow>.Instance.ReveiceForBuyPlayerBag(m_cpd);
                            SingletonWindow<GiftBagWindow>.Instance.Close();
                        }
                    }
                    break;
                case PurchaseAction.Action_BuyBagFast:      //快速购买礼包
                    {
                        MainWindow.FastBuyGiftBagSuc(m_cpd);
                    }
                    break;
                case PurchaseAction.Action_StrengthenAll:
                    { 
                        if(SingletonWindow<StrengthenWindow>.Instance !=null && SingletonWindow<StrengthenWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<StrengthenWindow>.Instance.RewardForStrengthenAllSuc(m_cpd);
                        }
                    }
                    break;
            }


            // Only price_type 1 is reported as a payment. The order id is the clock's seconds as
            // text, and the price is divided by 100, so 600 is reported as 6.0.
            if (m_cpd.price_type == 1)
            {
                PluginRequest.Instance.paymentSuccess(Singleton<Clock>.Instance.seconds.ToString(), m_cpd.name.ToString(), m_cpd.price / 100f);
            }
            // The busy and message windows close only on this branch; an unknown purchase id just
            // logs an error and leaves them as they are.
            BusyWindow.Instance.Close();
            if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
            {
                SingletonWindow<MessageBox>.Instance.Close();
            }
        }
        else
        {
            Logger.Error("the purchaseId {0} is not pass!", purchaseId);
        }
    }

    /// <summary>
    /// Closes the busy window and shows tip 10037 in OkCancelMiddle mode. The callback reads
    /// purchaseAction when it runs, so a revive failure reaches the HUD only if the action is still
    /// Action_Revive at that moment.
    /// </summary>
    public void PurchaseFail(string msg)
    {
        Logger.Debug("msg = " + msg);
        BusyWindow.Instance.Close();
        ConfigTipsData tips = ConfigTipsDataMgr.Get(10037);
        MessageBox.Open(tips.caption, tips.content, MessageBox.Mode.OkCancelMiddle, delegate(System.Array args)
        {
            //原地复活被取消，则打开失败界面
            if (SingletonWindow<HUDWindow>.Instance != null && SingletonWindow<HUDWindow>.Instance.IsOpened && purchaseAction == PurchaseAction.Action_Revive)
            {
                SingletonWindow<HUDWindow>.Instance.PurchaseForReviveFail();
            }
        }, null, null);
    }


    /// <summary>
    /// The message is '#'-separated segments, each a one-letter type followed by its value. A, C
    /// and D each set a single integer, and B sets one gift slot's three flags from a 1-based slot
    /// number. ClassifyDefaultGiftBagData runs once, after all segments, so it sees the final
    /// values.
    /// </summary>
    public void ClassifyDefaultInfo(string msg)
    {
        Logger.Debug("ClassifyDefaultInfo " + msg);
        string[] spplitChar = msg.Split('#');
		for(int i = 0;i < spplitChar.Length;i++)
		{
            // Every segment needs at least one character, and that letter decides the case below.
            string firstChar = spplitChar[i].Substring(0, 1);
            string secondChar = spplitChar[i].Substring(1, spplitChar[i].Length-1);
            Logger.Debug("firstChar " + firstChar);
			switch (firstChar)
			{
			case "A":				
				ConfigGiftDefaultDataMgr.all_probability = int.Parse(secondChar);
				break;
			case "B":
                Logger.Debug("secondChar.Length  = " + secondChar.Length);
                // Five characters mean a two-digit slot followed by three one-digit flags: 12101
                // sets slot 12 (index 11) to fuzzy 1, button 0, sdk logic 1.
                if(secondChar.Length == 5)
                {
                    int fistIndex = int.Parse(secondChar.Substring(0, 2)); 
    				ConfigGiftDefaultDataMgr.gift_fuzzy_flags[fistIndex - 1] = int.Parse(secondChar.Substring(2, 1)); 
    				ConfigGiftDefaultDataMgr.gift_btn_flags[fistIndex - 1] = int.Parse(secondChar.Substring(3, 1));
    				ConfigGiftDefaultDataMgr.gift_sdk_logics[fistIndex - 1] = int.Parse(secondChar.Substring(4, 1));
                }
                else if (secondChar.Length == 4)
                {
                    // Four characters mean a one-digit slot: 3101 sets index 2 to 1, 0, 1.
                    // Segments of any other length change nothing.
                    int fistIndex = int.Parse(secondChar.Substring(0, 1)); 
    				ConfigGiftDefaultDataMgr.gift_fuzzy_flags[fistIndex - 1] = int.Parse(secondChar.Substring(1, 1)); 
    				ConfigGiftDefaultDataMgr.gift_btn_flags[fistIndex - 1] = int.Parse(secondChar.Substring(2, 1));
    				ConfigGiftDefaultDataMgr.gift_sdk_logics[fistIndex - 1] = int.Parse(secondChar.Substring(3, 1));
                }
				break;
			case "C":				
				ConfigGiftDefaultDataMgr.all_pay_max_flag = int.Parse(secondChar);
				break;
			case "D":				
				ConfigGiftDefaultDataMgr.all_item_default_flag = int.Parse(secondChar);
				break;
			default:
				// Unknown letters are logged and skipped, and later segments still apply.
				Logger.Error("类型"+firstChar+"解析异常");
				break;
			}
		}

        ConfigGiftDefaultDataMgr.ClassifyDefaultGiftBagData();

        //debug
        for(int i = 0; i < 20; i++)
        {
            // Logs the first 20 slots, so each flag array must hold at least 20 entries.
            Logger.Debug("gift_fuzzy_flags_" + (i+1) + " : " + ConfigGiftDefaultDataMgr.gift_fuzzy_flags[i] +
                            ",  " + ConfigGiftDefaultDataMgr.gift_btn_flags[i] + ",  " + ConfigGiftDefaultDataMgr.gift_sdk_logics[i]);
        }
    }

    public void ClassifyChannelId(string msg)
    {
        Logger.Debug("ClassifyChannelId " + msg);
        // long.Parse throws on a non-numeric message, which leaves ChannelId unchanged and the
        // agent uninitialised.
        GameDef.ChannelId = long.Parse(msg);
        Logger.Debug("ChannelId ==  "+GameDef.ChannelId);
        // The agent receives the channel id as text, so this call must come after ChannelId is
        // set.
        DCAgent.getInstance().initWithAppIdAndChannelId("YOUR_DATAEYE_APP_ID", GameDef.ChannelId.ToString());
    }
}
