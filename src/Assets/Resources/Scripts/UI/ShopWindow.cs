/*
 * Lists purchasable goods of one purchase type in a scrollable shop and handles buying them.
 * OpenByType or SwitchToType sets the type, RemoveAll clears the old rows, and Init builds one
 * ShopItem row per config entry. Each row reads its own config and purchase record to show its
 * price, stock state and buy button. A buy either spends item 1 directly for price_type 2 goods or
 * hands off to PluginRequest.Purchase. RewardForPurchase grants goods and updates purchase records
 * by reading ConfigPurchaseDataMgr.CurPurchaseData, which OnClickBuy sets before any purchase
 * starts. Closing clears the rows and runs the optional callback passed to OpenByType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ShopWindow : SingletonWindow<ShopWindow>
{
    /// <summary>
    /// Holds one entry per row built by Init; RemoveAll destroys their panels and empties the list,
    /// so rows do not pile up between opens.
    /// </summary>
    private List<ShopItem> m_shopItemList = new List<ShopItem>();
    /// <summary>
    /// Rows are spaced downward from startPositionY by interval: row 0 sits at y 245, row 1 at 83
    /// and row 3 at -241.
    /// </summary>
    private float startPositionY = 245.0f;
    private float interval = 162.0f;
    private UIScrollView m_scroll_view;
    private UIPanel m_scroll_panel;
    private GameObject m_ItemPrefab;
    private GameObject m_ItemList;
    private UILabel lb_gold;
    private UILabel lb_resurrection;
    private UILabel lb_tili;

    private GameObject obj_gold;
    private GameObject obj_resurrection;
    private GameObject obj_tili;

    private UILabel title;

    /// <summary>
    /// Decides which goods Init lists and which title it shows; OpenByType or SwitchToType sets it
    /// before Init runs.
    /// </summary>
    private ConfigPurchaseDataMgr.PurchaseType type;
    /// <summary>
    /// The purchase that PayForPurchase fires after its delay; ShopItem.OnClickBuy sets it just
    /// before calling DelayForPurchase.
    /// </summary>
    public ConfigPurchaseData curPurchase = null;
    /// <summary>
    /// Optional callback from OpenByType, run on every Close, including when RewardForPurchase
    /// closes the shop.
    /// </summary>
    private Action action;
    private bool isAuto = false;

    public ShopWindow() : base(WindowDef.LayerType.Panel3)
    {
    }

    public override string Bundle
    {
        get { return "ShopWindow"; }
    }

    public override void Open()
    {
        base.Open();
    }

    protected override void OnStart()
    {
        base.OnStart();
        m_scroll_view = Find("AnchorCenter/SCV_Items").GetComponent<UIScrollView>();
        m_scroll_panel = Find("AnchorCenter/SCV_Items").GetComponent<UIPanel>();
        m_ItemPrefab = Find("AnchorCenter/ShopItem");
        m_ItemList = Find("AnchorCenter/SCV_Items/Item");
        lb_tili = Find("AnchorCenter/tili/num").GetComponent<UILabel>();
        lb_gold = Find("AnchorCenter/gold/num").GetComponent<UILabel>();
        lb_resurrection = Find("AnchorCenter/resurrection/num").GetComponent<UILabel>();

        obj_gold = Find("AnchorCenter/gold");
        obj_resurrection = Find("AnchorCenter/resurrection");
        obj_tili = Find("AnchorCenter/tili");

        title = Find("AnchorCenter/BG/title").GetComponent<UILabel>();

        Register("AnchorCenter/BG/btn_close").onClick = OnClickClose;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            Init();
        }
    }

    /// <summary>
    /// Closing also destroys the rows, so the next Init starts from an empty list; the callback
    /// runs after both and stays set until the next OpenByType.
    /// </summary>
    public override void Close()
    {
        base.Close();
        RemoveAll();
        Logger.Debug("action == " + action);
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Sets the title for the current type, leaving it unchanged for any other type or when the
    /// text entry is missing. It then resets the scroll position and clip region and instantiates
    /// one row per config entry under m_ItemList.
    /// </summary>
    public void Init()
    {
        UpdateBtnState();
        if (type == ConfigPurchaseDataMgr.PurchaseType.Gold)
        {
            ConfigMultilingualData config = ConfigMultilingualDataMgr.Get(11);
            if (config != null)
            {
                title.text = config.value;
            }
        }
        else if (type == ConfigPurchaseDataMgr.PurchaseType.Diamond)
        {
            ConfigMultilingualData config = ConfigMultilingualDataMgr.Get(12);
            if (config != null)
            {
                title.text = config.value;
            }
        }
        else if(type == ConfigPurchaseDataMgr.PurchaseType.Tili)
        {
            ConfigMultilingualData config = ConfigMultilingualDataMgr.Get(50);
            if (config != null)
            {
                title.text = config.value;
            }
        }
        // Resetting the view position and clip offset makes a rebuilt list start at the top, which
        // matters when SwitchToType rebuilds the list without reopening the window.
        m_scroll_view.ResetPosition();
        m_scroll_view.transform.localPosition = new Vector3(-5, 21, 0);
        m_scroll_panel.baseClipRegion = new Vector4(0, 0, 626, 675);
		m_scroll_panel.clipOffset  = new Vector2(0, 0);

        List<ConfigPurchaseData> list = ConfigPurchaseDataMgr.GetPurchaseDataByType(type, ConfigPurchaseDataMgr.ShopType.Shop);
        for (int i = 0; i < list.Count; i++)
        {
            // Each row is a copy of the template, activated after its ShopItem has found and
            // filled its widgets.
            GameObject go = Utils.Instantiate(m_ItemPrefab, m_ItemList.transform);
            go.transform.localPosition = new Vector3(-4, startPositionY - interval * i, 0);
            m_shopItemList.Add(new ShopItem(go, list[i]));
            go.SetActive(true);
        }

        // Keeps the template itself hidden so only the copies appear in the list.
        m_ItemPrefab.SetActive(false);
        RefleshNum();

        // With four rows or fewer, dragging is disabled; a fifth row would sit at y -403.
        if (m_shopItemList.Count <= 4)
        {
            m_scroll_view.enabled = false;
        }
        else
        {
            m_scroll_view.enabled = true;
        }
    }

    public void RefleshNum()
    {
        lb_gold.text = string.Format("{0}", GameData.gold);
        lb_resurrection.text = string.Format("{0}", GameData.diamond);
        // A tili_infinite of 0 shows the stamina count; any other value shows multilingual entry
        // 80 in its place.
        if (GameData.globalData.tili_infinite == 0)
        {
            lb_tili.text = string.Format("{0}", GameData.globalData.tili);
        }
        else
        {
            ConfigMultilingualData config = ConfigMultilingualDataMgr.Get(80);
            lb_tili.text = config.value;
        }
    }

    private void UpdateBtnState()
    {
        
    }

    /// <summary>
    /// Stores the type, callback and flag before clearing the rows; Init then rebuilds the list
    /// once OnActive reports the window active.
    /// </summary>
    public void OpenByType(ConfigPurchaseDataMgr.PurchaseType m_type, Action m_action = null, bool isAuto = false)
    {
        type = m_type;
        action = m_action;
        this.isAuto = isAuto;
        RemoveAll();
        Open();
    }

    /// <summary>
    /// Rebuilds the list in place for another type while the window stays open; the callback from
    /// OpenByType is kept.
    /// </summary>
    public void SwitchToType(ConfigPurchaseDataMgr.PurchaseType m_type)
    {
        type = m_type;
        RemoveAll();
        Init();
    }

    /// <summary>
    /// Close already clears the rows, and RemoveAll on an empty list does nothing; timeScale is set
    /// back to 1 so game time runs at normal speed after the shop.
    /// </summary>
    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
        RemoveAll();
        Time.timeScale = 1;
    }

    public void RemoveAll()
    {
        // An empty list skips the asset unload as well as the loop.
        if (m_shopItemList.Count > 0)
        {
            for (int i = 0; i < m_shopItemList.Count; i++)
            {
                m_shopItemList[i].Destroy();
            }
            m_shopItemList.Clear();
            Resources.UnloadUnusedAssets();
        }
    }

    //快速付款奖励接口
    public void RewardForPurchase(ConfigPurchaseData m_cpd)
    {
        // Closing first runs any OpenByType callback and clears the rows. The reward window then
        // shows, and its close handle reopens the shop so the list is rebuilt with updated stock.
        Close();
        SingletonWindow<RewardWindow>.Instance.Open(RewardWindow.RewardType.Msg, null);
        SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
        {
            SingletonWindow<ShopWindow>.Instance.Open();
        });

        // CurPurchaseData is whatever OnClickBuy last set; its price type, price, id and quota
        // drive the rest, while the granted gifts come from the m_cpd argument.
        ConfigPurchaseData curData = ConfigPurchaseDataMgr.CurPurchaseData;
        Logger.Debug("m_cpd.id == " + m_cpd.id + " curData.id == " + curData.id);

        // For diamond goods, each gift from m_cpd is added and reported, then price/100 is taken
        // from item 1 and reported as consumption; a price of 3000 takes 30.
        if (curData.price_type == 2)//钻石商品
        {
            List<ConfigPurchaseData.GiftData> giftDataList = m_cpd.GetGiftItems();
            if (giftDataList != null)
            {
                for (int i = 0; i < giftDataList.Count; i++)
                {
                    ConfigPurchaseData.GiftData gift = giftDataList[i];
                    GameData.AddItem(gift.base_id, giftDataList[i].num);

                    ConfigItemData ci = ConfigItemDataMgr.Get(giftDataList[i].base_id);
                    PluginRequest.Instance.GetItem(m_cpd.GetGiftItems()[i].base_id.ToString(), ci.name,
                        giftDataList[i].num, "快速购买获得");
                }
            }

            // When the first gift of the current purchase has base_id 12, doublegold_infinite is
            // also set to 2, and the consumption is logged with a fixed description instead of the
            // item name.
            if (curData.GetGiftItems() != null && (curData.GetGiftItems()[0].base_id == 12))
            {
                GameData.SetItemNum(1, GameData.GetItemNum(1) - curData.price/100);
                GameData.AddSpeedDiamond(curData.price/100);
                GameData.globalData.doublegold_infinite = 2;
                PluginRequest.Instance.ConsumeItem("1", "钻石", curData.price / 100, "购买永久双倍金币");
            }
            else
            {
                GameData.SetItemNum(1, GameData.GetItemNum(1) - curData.price / 100);
                GameData.AddSpeedDiamond(curData.price / 100);
                var ci = ConfigItemDataMgr.Get(curData.GetGiftItems()[0].base_id);
                PluginRequest.Instance.ConsumeItem("1", "钻石", curData.price / 100, "购买" + ci.name);
            }
        }

        //从配置表中判断是否是永久购买体力
        if (curData.id == 40060303 || curData.id == 40060801)
        {
            // ShopItem.Refresh checks the same two ids against tili_infinite to show these goods
            // as sold out, so both places must list the same ids.
            GameData.globalData.tili_infinite = 1;
        }

        // Quota 0 means unlimited, so no record is kept; for limited goods the record holds a
        // timestamp and a count.
        if (!curData.quota.Equals(0))
        {
            PurchaseData pd = GameData.GetPurchaseDataById(curData.id);
            if (pd != null)
            {
                // On the same day, the count rises by one and the timestamp is kept. On a later
                // day, the timestamp becomes now and the count restarts at 1, so the daily limit
                // in ShopItem.Refresh only counts today's buys.
                if (GameMgr.DiffDay(pd.buy_timestamp) == 0) //如果还是今天，购买次数加1
                {
                    pd.buy_num = pd.buy_num + 1;
                    GameData.SetPurchaseData(pd.purchase_id, pd.buy_num);
                }
                else //如果过了一天了，更新时间并把购买次数置1
                {
                    GameData.SetPurchaseData(pd.purchase_id, (int)Clock.Instance.seconds, 1);
                }
            }
            else //如果没有购买记录
            {
                // A first purchase creates the record with the current time and a count of 1.
                GameData.SetPurchaseData(curData.id, (int)Clock.Instance.seconds, 1);
            }
        }
    }

    public void DelayForPurchase()
    {
        StartCoroutine(PayForPurchase());
    }

    /// <summary>
    /// Waits 1.6 seconds and starts the purchase of curPurchase only if a MessageBox is still open
    /// at that moment; if the box was closed in the meantime, nothing happens.
    /// </summary>
    IEnumerator PayForPurchase()
    {
        yield return new WaitForSeconds(1.6f);
        if ((SingletonWindow<MessageBox>.Instance!=null)&&(SingletonWindow<MessageBox>.Instance.IsOpened))
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
            PluginRequest.Instance.Purchase(curPurchase, "");            
        }
    }

    /// <summary>
    /// Re-reads each row's config and purchase record without rebuilding the list.
    /// </summary>
    public void RefreshAll()
    {
        for (int i = 0; i < m_shopItemList.Count; ++i)
        {
            m_shopItemList[i].Refresh();
        }
    }
}

/// <summary>
/// One shop row: it holds the cloned panel and its config entry, fills the widgets from the config
/// and the purchase record, and handles the buy button.
/// </summary>
public class ShopItem
{
    /// <summary>
    /// Owned by the row; Destroy releases it through Utils.SafeDestroy.
    /// </summary>
    public GameObject m_panel;
    private ConfigPurchaseData m_cpd;
    private UISprite icon;
    private UILabel lb_name;
    private UILabel lb_price;
    private UILabel lb_desc;
    private UILabel lb_init_price;
    private UILabel lb_buy_num;
    private UISprite sp_diamond;
    private GameObject btn_buy;
    private GameObject btn_sellout;

    private bool Is_CanBuy = true;

    /// <summary>
    /// Widgets are found once, then Refresh fills them; RefreshAll calls Refresh again later.
    /// </summary>
    public ShopItem(GameObject panel, ConfigPurchaseData cpd)
    {
        m_panel = panel;
        m_cpd = cpd;
        Init();
        Refresh();
    }

    private void Init()
    {
        icon = Utils.Find<UISprite>(m_panel, "Icon");
        lb_price = Utils.Find<UILabel>(m_panel, "btn_buy/Label");
        lb_name = Utils.Find<UILabel>(m_panel, "name");
        lb_desc = Utils.Find<UILabel>(m_panel, "desc");
        lb_init_price = Utils.Find<UILabel>(m_panel, "price");
        lb_buy_num = Utils.Find<UILabel>(m_panel, "lb_buy_num");
        sp_diamond = Utils.Find<UISprite>(m_panel, "btn_buy/sp_diamond");
        btn_buy = Utils.Find(m_panel, "btn_buy");
        btn_sellout = Utils.Find(m_panel, "btn_sellout");
        UIEventListener.Get(btn_buy).onClick = OnClickBuy;
    }

    public void Refresh()
    {
        icon.spriteName = m_cpd.icon;
        lb_desc.text = m_cpd.desc;
        lb_name.text = m_cpd.name;
        // The description widget is shown only when desc_flag is 1.
        lb_desc.gameObject.SetActive(m_cpd.desc_flag == 1);

        ConfigMultilingualData originalPriceConfigData = ConfigMultilingualDataMgr.Get(25);
        ConfigMultilingualData rmbConfigData = ConfigMultilingualDataMgr.Get(19);
        if (m_cpd.price_type == 1)//人民币购买的
        {
            // Prices are in hundredths: 600 shows "￥ 6" followed by the currency text from entry
            // 19, 50 shows "￥ 0.5" and 5 shows "￥ 0.05"; init_price uses the same scaling.
            if (m_cpd.price >= 100)
            {
                lb_price.text = string.Format("￥ {0}{1}", m_cpd.price / 100, rmbConfigData.value);
                lb_init_price.text = string.Format("{0}: {1}{2}", originalPriceConfigData.value, m_cpd.init_price/100, rmbConfigData.value);
            }
            else if (m_cpd.price >= 10)
            {
                lb_price.text = string.Format("￥ 0.{0}{1}", m_cpd.price / 10, rmbConfigData.value);
                lb_init_price.text = string.Format("{0}: 0.{1}{2}", originalPriceConfigData.value, m_cpd.init_price / 10, rmbConfigData.value);
            }
            else
            {
                lb_price.text = string.Format("￥ 0.0{0}{1}", m_cpd.price, rmbConfigData.value);
                lb_init_price.text = string.Format("{0}: 0.0{1}{2}", originalPriceConfigData.value, m_cpd.init_price, rmbConfigData.value);
            }
            // With no diamond icon, the label moves left to -8; diamond goods move it to 24 to
            // make room for the icon.
            lb_price.transform.localPosition = new Vector3(-8, 0, 0);
            sp_diamond.gameObject.SetActive(false);
            // The original price is shown only when it differs from the current price.
            if (m_cpd.price != m_cpd.init_price)
            {
                lb_init_price.gameObject.SetActive(true);
            }
            else
            {
                lb_init_price.gameObject.SetActive(false);
            }
        }
        else//钻石购买的
        {
            // Diamond goods use the same hundredths scaling without the currency text and never
            // show an original price.
            if (m_cpd.price >= 100)
            {
                lb_price.text = string.Format("{0}", m_cpd.price / 100);
            }
            else if (m_cpd.price >= 10)
            {
                lb_price.text = string.Format("0.{0}", m_cpd.price / 10);
            }
            else
            {
                lb_price.text = string.Format("0.0{0}", m_cpd.price);
            }
            lb_price.transform.localPosition = new Vector3(24, 0, 0);
            sp_diamond.gameObject.SetActive(true);
            lb_init_price.gameObject.SetActive(false);
        }

        if (m_cpd.quota == 0)  //如果没有次数限制
        {
            btn_buy.SetActive(true);
            btn_sellout.SetActive(false);
            lb_buy_num.gameObject.SetActive(false);
        }
        else
        {
            // Quota 1 sells out after any recorded purchase. Quota 2 sells out once today's count
            // reaches quota_num, so a record from an earlier day leaves the buy button active.
            PurchaseData pd = GameData.GetPurchaseDataById(m_cpd.id);
            if ((pd != null) && (m_cpd.quota == 1) && (pd.buy_num >= 1)) //如果有购买记录
            {
                btn_buy.SetActive(false);
                btn_sellout.SetActive(true);
                lb_init_price.gameObject.SetActive(false);
            }
            //如果是每日限量,检查当前购买次数是否达到上限
            else if ((m_cpd.quota.Equals(2))
                && pd != null && (GameMgr.DiffDay(pd.buy_timestamp) == 0) && (pd.buy_num >= m_cpd.quota_num))
            {
                btn_buy.SetActive(false);
                btn_sellout.SetActive(true);
                lb_init_price.gameObject.SetActive(false);
            }
            else
            {
                btn_buy.SetActive(true);
                btn_sellout.SetActive(false);
            }
        }

        // This check runs after the quota logic and overrides it, so these goods show as sold out
        // whenever tili_infinite is 1, whatever their quota.
        if (m_cpd.id == 40060303 || m_cpd.id == 40060801)//如果是永久购买体力，并且已经买了
        {
            if (GameData.globalData.tili_infinite == 1)
            {
                btn_buy.SetActive(false);
                btn_sellout.SetActive(true);
                lb_init_price.gameObject.SetActive(false);
            }
        }
    }


    private void OnClickBuy(GameObject go)
    {
        // Set before any branch, including those that return early, because RewardForPurchase
        // reads it to charge and record the purchase.
        ConfigPurchaseDataMgr.CurPurchaseData = m_cpd;
        //如果是体力，检查体力上限
        if (m_cpd.GetGiftItems()!=null && m_cpd.GetGiftItems()[0].base_id == 3)
        {
            // Stamina goods are refused while tili_infinite is nonzero or when current stamina
            // already reaches the tili_quota_num constant; a tip is shown and nothing is bought.
            int tiliMax = ConfigConstantDataMgr.GetInt("tili_quota_num");
            if (GameData.globalData.tili_infinite != 0)
            {
                TipsWindow.Open("已买过无限仙桃，无需再次购买");
                return;
            }
            if (GameData.globalData.tili >= tiliMax)
            {
                TipsWindow.Open("已超过体力上限");
                return;
            }
        }
        if (m_cpd.price_type == 2)//钻石商品
        {
            int curDiamond = GameData.GetItemNum(1);
            ConfigTipsData tips = null;

            if (curDiamond < (m_cpd.price/100))
            {
                // When diamonds run short, a bound top-up purchase is looked up for the shortfall:
                // with a price of 5000 and 30 diamonds, 50 are needed and the shortfall is 20.
                int purchase_id = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, m_cpd.price / 100 - curDiamond);
                ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(purchase_id);

                // The bound offer is used only inside the bind time window and when the lookup
                // gives a nonzero id with config data; otherwise the player is offered the diamond
                // list.
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Clock.Instance.seconds) && (purchase_id != 0) && (purchaseData != null))
                {
                    tips = ConfigTipsDataMgr.Get(10024);

                    // sdk_logic chooses the flow: 0 buys when OK is pressed, 1 shows the same box
                    // and also fires the purchase after 1.6 seconds through DelayForPurchase if
                    // the box is still open, and 2 buys at once without a box; other values do
                    // nothing.
                    if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                    {
                        MessageBox.Open(tips.caption, string.Format(tips.content, purchaseData.name, purchaseData.name, purchaseData.GetFirstItemNum()).Replace("\\n", "\n"), 
                            string.Format("￥ {0}元", purchaseData.price/100),
                            null, MessageBox.Mode.Ok,
                            (arr) =>
                            {
                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                                PluginRequest.Instance.Purchase(purchaseData, "");
                            }, null, null, 0);
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                    {
                        MessageBox.Open(tips.caption, string.Format(tips.content, purchaseData.name, purchaseData.name, purchaseData.GetFirstItemNum()).Replace("\\n", "\n"),
                            string.Format("￥ {0}元", purchaseData.price / 100),
                            null, MessageBox.Mode.Ok,
                            (arr) =>
                            {
                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                                PluginRequest.Instance.Purchase(purchaseData, "");
                            }, null, null, 0);
                        SingletonWindow<ShopWindow>.Instance.curPurchase = purchaseData;
                        SingletonWindow<ShopWindow>.Instance.DelayForPurchase();
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                    {
                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                        PluginRequest.Instance.Purchase(purchaseData, "");
                    }   
                }
                else
                {
                    tips = ConfigTipsDataMgr.Get(10013);
                    // On confirm, an open shop switches to the diamond list in place and keeps its
                    // callback, while a closed one opens on the diamond list with no callback.
                    MessageBox.Open(tips.caption, tips.content, MessageBox.Mode.OkCancel, (arr) =>
                    {
                        if ((SingletonWindow<ShopWindow>.Instance!=null)&&(SingletonWindow<ShopWindow>.Instance.IsOpened))
                        {
                            SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                        }
                        else if (SingletonWindow<ShopWindow>.Instance != null)
                        {
                            SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                        }
                    });
                }
            }
            else //钻石够的话，直接购买
            {
                // With enough diamonds, the charge happens here rather than in RewardForPurchase.
                // The shop then closes, and the reward window reopens it on close so the rows
                // refresh.
                GameData.SetItemNum(1, GameData.GetItemNum(1) - m_cpd.price / 100);
                GameData.AddSpeedDiamond(m_cpd.price / 100);
                PluginRequest.Instance.ConsumeItem("1", "钻石", m_cpd.price / 100, "购买" + m_cpd.name);
                SingletonWindow<ShopWindow>.Instance.Close();
                SingletonWindow<RewardWindow>.Instance.Open(RewardWindow.RewardType.Msg, null);
                SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
                {
                    SingletonWindow<ShopWindow>.Instance.Open();
                });
            }
        }
        else//真实商品
        {
            // Real-money goods go straight to the plugin purchase; nothing is granted or charged
            // in this method.
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
            PluginRequest.Instance.Purchase(m_cpd, "");
        }
    }

    public void Destroy()
    {
        Utils.SafeDestroy(ref m_panel);
    }
}
