/*
 * Drives the pre-run shop window for the infinite mode: each activation builds one row per
 * configured shop entry and shows the player's icon, high score and how long ago it was set, the
 * current bless and the scoring multiplier. Each nested ShopItem row buys its item with gold or
 * diamonds, or starts a paid purchase when the player is short, and toggles whether the item is
 * used at the start of a run. Starting a run checks stamina, auto-buys flagged items the player
 * lacks, then changes game state. Purchase results come back through RewardForPurchase, which
 * relies on CurItemIndex and buyResultAction having been set by the row that began the buy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeTitans.JSon;

public class KupaoShopWindow : SingletonWindow<KupaoShopWindow>
{
    private UIScrollView m_scroll_view;
    private UIPanel m_scroll_panel;
    private GameObject m_ItemPrefab;
    private GameObject m_ItemList;

    private UISprite icon;
    private UILabel score;
    private UILabel lb_tips;

    /// <summary>
    /// Rows built by Init, in config order; RemoveAll destroys their objects and empties the list.
    /// </summary>
    private List<ShopItem> m_ShopItemList = new List<ShopItem>();
    /// <summary>
    /// Row layout: row i sits at y = startPositionY - interval * i, so row 0 is at 205, row 1 at 64
    /// and row 2 at -77.
    /// </summary>
    private float startPositionY = 205;
    private float interval = 141;

    private UILabel LabBless;

    private GameObject descPanel;
    private UILabel instrucDesc;

    private UILabel LabBeiNum;

    //是否允许点击“开始游戏”
    public bool canClickGo = true;

    /// <summary>
    /// Index into m_ShopItemList of the row whose purchase is pending; _OnClickBuy sets it and
    /// RewardForPurchase reads it.
    /// </summary>
    private int curItemIndex;
    public int CurItemIndex { get { return curItemIndex; } set { curItemIndex = value; } }

    public KupaoShopWindow() : base(LayerType.Panel2) { }

    public override string Bundle { get { return "KupaoShopWindow"; } }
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

        icon = Find("AnchorCenter/Bg/Top/icon").GetComponent<UISprite>();
        score = Find("AnchorCenter/Bg/Top/score").GetComponent<UILabel>();
        lb_tips = Find("AnchorCenter/Bg/Top/lb_tips").GetComponent<UILabel>();
        LabBless = Find("AnchorBottom/lb_bless").GetComponent<UILabel>();

        descPanel = Find("AnchorCenter/instruc");
        instrucDesc = this.Find<UILabel>("AnchorCenter/instruc/desc");

        LabBeiNum = this.Find<UILabel>("AnchorCenter/Bg/Bei/num");

        // Panel shown by OnPlay during the delay before the state change, and hidden again on each
        // activation.
        mask_panel = Find("AnchorCenter/Panel");

        Register("AnchorCenter/Bg/Btn_return").onClick = this.OnClickClose;
        Register("AnchorBottom/btn_start").onClick = this.OnClickStartGame;
        Register("AnchorCenter/instruc/mask").onClick = this.OnClickInstrucMask;
    }

    GameObject mask_panel;
    /// <summary>
    /// On activation the start-using dictionary is rebuilt before Init, because every ShopItem
    /// built there reads it by item id.
    /// </summary>
    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        if (active)
        {
            ItemShopDataMgr.InitInfiniteStartUsingItemDict();

            mask_panel.SetActive(false);

            Init();
        }
    }

    /// <summary>
    /// Resets the scroll view and its clip region, then clones the template row once per config
    /// entry under the list parent.
    /// </summary>
    public void Init()
    {
        m_scroll_view.ResetPosition();
        m_scroll_view.transform.localPosition = new Vector3(0, -55, 0);
        m_scroll_panel.baseClipRegion = new Vector4(0, 0, 640, 580);
        m_scroll_panel.clipOffset = new Vector2(0, 0);

        // A list with no entries builds no rows, and the scroll view is then disabled by the count
        // check below.
        List<ConfigItemShopData> list = ConfigItemShopDataMgr.GetFlyAwayItemsList(IKupaoMode.Types.Infinite);
        for (int i = 0; i < list.Count; i++)
        {
            var item = Utils.Instantiate(m_ItemPrefab, m_ItemList.transform);
            item.transform.localPosition = new Vector3(7, startPositionY - interval * i, 0);
            m_ShopItemList.Add(new ShopItem(item, list[i], i));
            item.SetActive(true);
        }
        // The template is itself a child of the window, so it is hidden once the clones exist.
        m_ItemPrefab.SetActive(false);

        ConfigPlayerData currData = ConfigPlayerDataMgr.Get(GameData.globalData.curPlayerId);
        icon.spriteName = currData.icon;
        score.text = string.Format("{0}", GameData.resultData.LastKuapoHighScore);

        // A zero timestamp means no high score has been recorded, so the age label is hidden.
        if (GameData.resultData.KuapoHighScoreTimestamp == 0)
        {
            lb_tips.gameObject.SetActive(false);
        }
        else
        {
            lb_tips.gameObject.SetActive(true);
            // DiffDay picks the text: 0 gives the same-day text, 1 to 30 put the day count into
            // the format (for example 12 gives "12天前创建"), and anything else, such as 45, gives the
            // fixed 30-day text.
            if (GameMgr.DiffDay(GameData.resultData.KuapoHighScoreTimestamp) == 0)
            {
                lb_tips.text = "刚刚创建";
            }
            else if (GameMgr.DiffDay(GameData.resultData.KuapoHighScoreTimestamp) >= 1 && GameMgr.DiffDay(GameData.resultData.KuapoHighScoreTimestamp) <= 30)
            {
                lb_tips.text = string.Format("{0}天前创建", GameMgr.DiffDay(GameData.resultData.KuapoHighScoreTimestamp));
            }
            else
            {
                lb_tips.text = "30天前创建";
            }
        }

        // Also refreshes the multiplier label, through RefleshBeiNum.
        RefleshBless();

        // Dragging is switched off when there are four rows or fewer.
        if (list.Count <= 4)
        {
            m_scroll_view.enabled = false;
        }
        else
        {
            m_scroll_view.enabled = true;
        }

        descPanel.SetActive(false);
    }

    /// <summary>
    /// Closing destroys the rows so the next activation rebuilds them from config, then restores
    /// the main window's bottom buttons if it is open.
    /// </summary>
    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        this.Close();
        RemoveAll();

        if (SingletonWindow<MainWindow>.Instance != null)
        {
            if (SingletonWindow<MainWindow>.Instance.IsOpened == true)
            {
                SingletonWindow<MainWindow>.Instance.UpdateBottomBtn(true);
            }
        }
    }

    private void OnClickStartGame(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        // A nonzero tili_infinite skips the stamina check; otherwise the player needs at least the
        // configured cost, or a tip offers the stamina shop.
        if (GameData.globalData.tili_infinite == 0)
        {
            //不是体验体力
            int tiliInfiniteCost = ConfigConstantDataMgr.GetInt("tili_wujing_cost");

            if (GameData.globalData.tili < tiliInfiniteCost)
            {
                ConfigTipsData tips = ConfigTipsDataMgr.Get(10026);

                MessageBox.Open(tips.caption, tips.content, "去购买", null, MessageBox.Mode.Ok, (args) =>
                {
                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Tili);
                }, null);
            }
            else
            {
                _OnClickPlay();
            }
        }
        else
        {
            _OnClickPlay();
        }
    }

    /// <summary>
    /// Before the run starts, each item flagged for use that the player owns none of is bought
    /// automatically, when the auto_buy_itemshop constant is nonzero.
    /// </summary>
    private void _OnClickPlay()
    {
        if (ConfigConstantDataMgr.GetInt("auto_buy_itemshop") != 0)
        {
            List<int> itemIdList = new List<int>(ItemShopDataMgr.InfiniteStartUsingItemDict.Keys);

            for (int i = 0; i < itemIdList.Count; i++)
            {
                if (ItemShopDataMgr.InfiniteStartUsingItemDict[itemIdList[i]] == true)
                {
                    if (GameData.GetItemNum(itemIdList[i]) <= 0)   //没有
                    {
                        // Finds the row whose item matches the flagged id, because buying goes
                        // through that row's data and price.
                        for (int index = 0; index < m_ShopItemList.Count; index++)
                        {
                            if (m_ShopItemList[index].m_data.GetItemId() == itemIdList[i])
                            {
                                int haveNum = GameData.GetItemNum(m_ShopItemList[index].m_data.price_type);
                                int buyNum = m_ShopItemList[index].m_data.price;

                                // When the player is short of the currency, the row starts a
                                // purchase flow and this method returns. Success re-runs
                                // _OnClickPlay once the reward window closes, so the remaining
                                // items are checked again. Fail starts the run without the item,
                                // and Interrupt leaves the window waiting.
                                if (haveNum < buyNum)
                                {
                                    m_ShopItemList[index]._OnClickBuy(null, (result) =>
                                    {
                                        if (result == BuyResult.Success)
                                        {
                                            SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
                                            {
                                                _OnClickPlay();
                                            });
                                        }
                                        else if (result == BuyResult.Fail)
                                        {
                                            OnPlay();
                                        }
                                        else if (result == BuyResult.Interrupt)
                                        {

                                        }
                                    });

                                    return;
                                }
                                else
                                {
                                    // With enough currency the buy completes at once through
                                    // BuySuc, so no callback is needed and the loop moves on to
                                    // the next flagged item.
                                    m_ShopItemList[index]._OnClickBuy(null, null);
                                }

                                break;
                            }
                        }
                    }
                }
            }
        }

        // Reached when auto-buy is off, or when every flagged item was handled without a pending
        // purchase.
        OnPlay();
    }

    /// <summary>
    /// Only a configured cost of exactly 1 deducts stamina, shows the mask, plays the effect and
    /// delays the state change; any other cost changes state at once without deducting.
    /// </summary>
    private void OnPlay()
    {
        int tiliInfiniteCost = ConfigConstantDataMgr.GetInt("tili_wujing_cost");

        if (tiliInfiniteCost == 1)
        {
            // Stamina is only taken from the regular pool when tili_infinite is zero, which
            // matches the check in OnClickStartGame.
            if (GameData.globalData.tili_infinite == 0)
            {
                GameData.globalData.tili = GameData.globalData.tili - tiliInfiniteCost;

                PluginRequest.Instance.ConsumeItem("3", "仙桃", tiliInfiniteCost, "无尽消耗");
            }

            mask_panel.SetActive(true);

            // The effect loads asynchronously, so the callback checks that the window instance
            // still exists before parenting the effect to it.
            Singleton<AssetMgr>.Instance.LoadEffect("ui_xiantaofei_effect01", (prefab) =>
            {
                if (SingletonWindow<KupaoShopWindow>.Instance != null)
                {
                    Utils.Instantiate(prefab, SingletonWindow<KupaoShopWindow>.Instance.m_wnd.transform);
                }
            }, false);

            StartCoroutine(ChangeState());
        }
        else
        {
            PluginRequest.Instance.OnEvent("无尽模式开始");
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Kupao");
        }
    }

    /// <summary>
    /// Waits 1.6 seconds so the effect can play, then reports the start event and switches to the
    /// run state.
    /// </summary>
    IEnumerator ChangeState()
    {
        yield return new WaitForSeconds(1.6f);

        PluginRequest.Instance.OnEvent("无尽模式开始");
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Kupao");
    }

    /// <summary>
    /// Does nothing when there are no rows. Otherwise it destroys each row's object, clears the
    /// list and unloads assets that are no longer referenced.
    /// </summary>
    public void RemoveAll()
    {
        if (m_ShopItemList.Count > 0)
        {
            for (int i = 0; i < m_ShopItemList.Count; i++)
            {
                m_ShopItemList[i].Destroy();
            }
            m_ShopItemList.Clear();

            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// The bless label is visible only while bless_infinite holds a buff id; its text and icon come
    /// from that buff's config.
    /// </summary>
    public void RefleshBless()
    {
        LabBless.gameObject.SetActive(GameData.globalData.bless_infinite != 0);

        if (LabBless.gameObject.activeSelf == true)
        {
            ConfigBuffData buffData = ConfigBuffDataMgr.Get(GameData.globalData.bless_infinite);

            LabBless.text = buffData.desc;
            LabBless.transform.Find("icon").gameObject.GetComponent<UISprite>().spriteName = buffData.icon;
        }

        RefleshBeiNum();
    }

    /// <summary>
    /// Called after a paid purchase completes. It opens the reward window, credits the row at
    /// CurItemIndex through BuySuc, then reports Success to the stored callback. Because the window
    /// opens before the callback runs, the close handle added by _OnClickPlay attaches to that
    /// reward window.
    /// </summary>
    public void RewardForPurchase(ConfigPurchaseData data)
    {
        SingletonWindow<RewardWindow>.Instance.Open(3, null, string.Empty);

        m_ShopItemList[this.CurItemIndex].BuySuc();

        if (buyResultAction != null)
        {
            buyResultAction(BuyResult.Success);
        }
    }

    public void ShowDescPanel()
    {
        descPanel.SetActive(true);

        // The config text stores line breaks as a literal backslash-n, which is turned into real
        // newlines here.
        instrucDesc.text = ConfigMultilingualDataMgr.Get(68).value.Replace("\\n", "\n");
    }

    private void OnClickInstrucMask(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        descPanel.SetActive(false);
    }

    /// <summary>
    /// The shown multiplier is scoringMultiple plus the value of a bless whose id is in 26000 to
    /// 26999. For example, multiple 3 and buff value 2 show "5" in green, while no such bless shows
    /// "3" in white.
    /// </summary>
    private void RefleshBeiNum()
    {
        int buffAdd = 0;

        if (GameData.globalData.bless_infinite != 0)
        {
            ConfigBuffData buffData = ConfigBuffDataMgr.Get(GameData.globalData.bless_infinite);

            if (buffData.id >= 26000 && buffData.id <= 26999)     //初始加分祝福
            {
                buffAdd = (int) buffData.value;
            }
        }

        LabBeiNum.color = buffAdd > 0 ? Color.green : Color.white;
        LabBeiNum.text = (GameData.globalData.scoringMultiple + buffAdd) + "";
    }

    /// <summary>
    /// Callback from the row that started the current buy, or null for a manual buy.
    /// </summary>
    public Action<BuyResult> buyResultAction = null;

    //兼容MM支付超时问题
    //MM SDK中{购买道具}“取消”时采用window.location.reload的方式刷新页面，导致没有成功的回调为接收到
    //延迟发送
    public void DelayClickBuy()
    {
        // Used by the sdk_logic 1 path, which sets CurPurchaseData before calling this so the
        // delayed purchase has its data.
        StartCoroutine(ClickBuyProp());
    }

    IEnumerator ClickBuyProp()
    {
        yield return new WaitForSeconds(1.6f);

        // After 1.6 seconds the purchase is sent again with the stored data, but only while a
        // message box is still open.
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened == true)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }

    /// <summary>
    /// One shop row: it binds its cloned object's labels and buttons, shows the entry's config data
    /// and owned count, and handles buying, the use-at-start toggle and the description button.
    /// </summary>
    class ShopItem
    {
        UILabel name;
        UILabel desc;
        UISprite icon;

        UISprite buy_icon;

        GameObject buy;
        GameObject use;
        GameObject use_flag;

        UILabel lb_count;
        UILabel lb_price;

        GameObject m_panel;

        GameObject LabBless;

        GameObject sp_des;

        /// <summary>
        /// Config entry for this row; _OnClickPlay matches on its item id and reads its price.
        /// </summary>
        public ConfigItemShopData m_data;
        /// <summary>
        /// Position in the window's list when this row was created; it becomes CurItemIndex when a
        /// buy starts.
        /// </summary>
        int m_index;

        public ShopItem(GameObject panel, ConfigItemShopData data, int index)
        {
            m_panel = panel;
            m_data = data;

            m_index = index;

            name = Utils.Find(m_panel, "name").GetComponent<UILabel>();
            desc = Utils.Find(m_panel, "desc").GetComponent<UILabel>();
            lb_count = Utils.Find(m_panel, "count").GetComponent<UILabel>();
            lb_price = Utils.Find(m_panel, "btn_buy/Label").GetComponent<UILabel>();
            icon = Utils.Find(m_panel, "Icon").GetComponent<UISprite>();
            buy_icon = Utils.Find(m_panel, "btn_buy/Icon").GetComponent<UISprite>();

            buy = Utils.Find(m_panel, "btn_buy");
            use = Utils.Find(m_panel, "BTN_Open");
            use_flag = Utils.Find(m_panel, "BTN_Open/BG");

            sp_des = Utils.Find(m_panel, "sp_des");

            UIEventListener.Get(buy).onClick = this.OnClickBuy;
            UIEventListener.Get(use).onClick = this._OnUserFlagClick;
            UIEventListener.Get(sp_des).onClick = this._OnClickDesc;

            Init();
        }

        /// <summary>
        /// Refreshes every widget from m_data and the current counts; BuySuc calls it again after
        /// marking an item for use.
        /// </summary>
        private void Init()
        {
            name.text = m_data.name;
            desc.text = m_data.desc;

            lb_price.text = string.Format("{0}", m_data.price);
            // The owned count is shown only for non-bless entries with a nonzero count; bless
            // entries always hide it.
            lb_count.gameObject.SetActive(m_data.bless == 0 ? (GameData.GetItemNum(m_data.GetItemId()) != 0) : false);
            lb_count.text = string.Format("{0}", GameData.GetItemNum(m_data.GetItemId()));

            icon.spriteName = m_data.icon;

            use.gameObject.SetActive(m_data.use_flag != 0);

            buy_icon.spriteName = ConfigItemDataMgr.Get(m_data.price_type).icon;

            // The check mark follows the window's start-using dictionary, which must already
            // contain this item id.
            use_flag.gameObject.SetActive(ItemShopDataMgr.InfiniteStartUsingItemDict[m_data.GetItemId()]);

            // The description button appears only on bless entries and opens the window's
            // description panel.
            sp_des.SetActive(m_data.bless != 0);
        }

        public void OnClickBuy(GameObject go)
        {
            SoundManager.PlayBtnClickSnd();

            _OnClickBuy(go, null);
        }

        /// <summary>
        /// Only price types 1 and 2 are handled; any other type does nothing, and cb is never
        /// called. cb, which may be null, receives Success, Fail or Interrupt, but some paths below
        /// return without calling it.
        /// </summary>
        public void _OnClickBuy(GameObject go, Action<BuyResult> cb)
        {
            SoundManager.PlayBtnClickSnd();

            if (m_data.price_type == 1 || m_data.price_type == 2)
            {
                // Records this row and callback on the window, because a paid purchase reports
                // back through RewardForPurchase instead of through this method.
                SingletonWindow<KupaoShopWindow>.Instance.CurItemIndex = m_index;
                SingletonWindow<KupaoShopWindow>.Instance.buyResultAction = cb;

                int haveNum = GameData.GetItemNum(m_data.price_type);
                if (haveNum < m_data.price)
                {
                    if (m_data.price_type == 2)   //金币不足，弹出金币商城
                    {
                        // The purchase is looked up by the shortfall: with a price of 500 and 120
                        // owned, 380 is passed.
                        int purchaseIndex = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(m_data.price_type, m_data.price - haveNum);
                        ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(purchaseIndex);
                        // A bound purchase is offered only inside the bind time window, when the
                        // id is nonzero and its data exists; otherwise the plain shop tip is
                        // shown.
                        if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseIndex != 0 && purchaseData != null)  //绑定新增
                        {
                            ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10023);
                            // sdk_logic picks the flow. 0 asks first, and confirming starts the
                            // purchase; the dialog's last callback reports Fail. 1 opens a dialog
                            // and also schedules a delayed resend through DelayClickBuy. 2
                            // purchases with no dialog. Any other value does nothing.
                            if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                            {
                                // The button text shows price / 100 with integer division, so 650
                                // shows as 6.
                                MessageBox.Open(tipsData.caption, string.Format(tipsData.content, purchaseData.GetFirstItemNum()), string.Format("￥ {0}元", purchaseData.price / 100), null, MessageBox.Mode.Ok, (arr) =>
                                {
                                    ConfigPurchaseDataMgr.CurPurchaseData = purchaseData;
                                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                                    PluginRequest.Instance.Purchase(purchaseData, string.Empty);
                                }, null, () =>{
                                    if (cb != null)
                                    {
                                        cb(BuyResult.Fail);
                                    }
                                });
                            }
                            else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                            {
                                MessageBox.Open(tipsData.caption, string.Format(tipsData.content, purchaseData.GetFirstItemNum()), string.Format("￥ {0}元", purchaseData.price / 100), null, MessageBox.Mode.Ok, (arr) =>
                                {
                                    ConfigPurchaseDataMgr.CurPurchaseData = purchaseData;

                                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBox;
                                    PluginRequest.Instance.Purchase(purchaseData, string.Empty);
                                });

                                ConfigPurchaseDataMgr.CurPurchaseData = purchaseData;

                                SingletonWindow<KupaoShopWindow>.Instance.DelayClickBuy();
                            }
                            else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                            {
                                ConfigPurchaseDataMgr.CurPurchaseData = purchaseData;

                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                                PluginRequest.Instance.Purchase(purchaseData, string.Empty);
                            }
                        }
                        else
                        {
                            // Without a bound purchase, confirming opens the shop on the gold tab,
                            // or switches to it if the shop is open. Interrupt is reported at
                            // once, so auto-start keeps waiting.
                            ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10008);

                            MessageBox.Open(tipsData.caption, tipsData.content, MessageBox.Mode.OkCancel, (arr) =>
                            {
                                if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened == true)
                                {
                                    SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                                }
                                else if (SingletonWindow<ShopWindow>.Instance != null)
                                {
                                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                                }

                            }, null);

                            if (cb != null)
                            {
                                cb(BuyResult.Interrupt);
                            }
                        }
                    }
                    else                           //钻石不足
                    {
                        //如果有绑定充值
                        int purchaseIndex = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(m_data.price_type, m_data.price - haveNum);
                        ConfigPurchaseData purchaseData = ConfigPurchaseDataMgr.Get(purchaseIndex);
                        if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseIndex != 0 && purchaseData != null)  //绑定新增
                        {
                            ConfigTipsData tipsData;

                            // A different tip is used when a callback is present, which is when
                            // _OnClickPlay started the buy.
                            if (cb != null)
                            {
                                tipsData = ConfigTipsDataMgr.Get(10031);
                            }
                            else
                            {
                                tipsData = ConfigTipsDataMgr.Get(10024);
                            }

                            // The content format receives the purchase name twice, then the first
                            // item count, and escaped newlines are expanded.
                            MessageBox.Open(tipsData.caption, string.Format(tipsData.content, purchaseData.name, purchaseData.name, purchaseData.GetFirstItemNum()).Replace("\\n","\n"), string.Format("￥ {0}元", purchaseData.price / 100), null, MessageBox.Mode.Ok, (arr) =>
                            {
                                ConfigPurchaseDataMgr.CurPurchaseData = purchaseData;
                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                                PluginRequest.Instance.Purchase(purchaseData, string.Empty);
                            }, null, ()=>{
                                if (cb != null)
                                {
                                    cb(BuyResult.Fail);
                                }
                            });
                        }
                        else
                        {
                            // Without a bound purchase, the dialog opens or switches the shop to
                            // the diamond tab; its last callback reports Fail.
                            ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10013);

                            MessageBox.Open(tipsData.caption, tipsData.content, MessageBox.Mode.Ok, (arr) =>
                            {
                                if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened == true)
                                {
                                    SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                                }
                                else if (SingletonWindow<ShopWindow>.Instance != null)
                                {
                                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                                }

                            }, null, () =>
                            {
                                if (cb != null)
                                {
                                    cb(BuyResult.Fail);
                                }
                            });
                        }
                    }
                }
                else
                {
                    // With enough currency the buy completes at once, before Success is reported.
                    BuySuc();
                    if (cb != null)
                    {
                        cb(BuyResult.Success);
                    }
                }
            }
        }

        private void _OnUserFlagClick(GameObject go)
        {
            SoundManager.PlayBtnClickSnd();

            // Flips whether this item is used at the start of the run and mirrors the new state on
            // the check mark.
            ItemShopDataMgr.InfiniteStartUsingItemDict[m_data.GetItemId()] = !ItemShopDataMgr.InfiniteStartUsingItemDict[m_data.GetItemId()];
            use_flag.gameObject.SetActive(ItemShopDataMgr.InfiniteStartUsingItemDict[m_data.GetItemId()]);
        }

        private void _OnClickDesc(GameObject go)
        {
            SoundManager.PlayBtnClickSnd();

            SingletonWindow<KupaoShopWindow>.Instance.ShowDescPanel();
        }

        /// <summary>
        /// Applies a completed buy. It deducts the price from the currency item, records the spend
        /// by currency type, then either grants the item or rolls a bless.
        /// </summary>
        public void BuySuc()
        {
            GameData.SetItemNum(m_data.price_type, GameData.GetItemNum(m_data.price_type) - m_data.price);

            if (m_data.price_type == 2)
            {
                GameData.AddSpeedGold(m_data.price);
            }
            else if (m_data.price_type == 1)
            {
                GameData.AddSpeedDiamond(m_data.price);
            }

            if (m_data.bless == 0)
            {
                List<ItemData> items = new List<ItemData>();
                items.Add(new ItemData(m_data.GetItemId(), m_data.GetItemNum()));

                // A newly bought item is marked for use at the start of the run, and Init redraws
                // the row to show that.
                if (ItemShopDataMgr.InfiniteStartUsingItemDict[m_data.GetItemId()] == false)
                {
                    ItemShopDataMgr.InfiniteStartUsingItemDict[m_data.GetItemId()] = true;
                    Init();
                }

                GameData.AddItem(m_data.GetItemId(), m_data.GetItemNum());
                lb_count.gameObject.SetActive(m_data.bless == 0 ? (GameData.GetItemNum(m_data.GetItemId()) != 0) : false);
                lb_count.text = string.Format("{0}", GameData.GetItemNum(m_data.GetItemId()));

                ConfigItemData configItem = ConfigItemDataMgr.Get(m_data.GetItemId());
                PluginRequest.Instance.ConsumeItem(m_data.price_type.ToString(), ConfigItemDataMgr.Get(m_data.price_type).name, m_data.price, "无尽_购买" + configItem.name);
                PluginRequest.Instance.BuyItem(m_data.id.ToString(), "无尽_" + configItem.name, 1, m_data.price, "钻石", "无尽开局道具");
            }
            else
            {
                // A bless entry replaces the current bless with a random buff id for this item,
                // then refreshes the window's bless and multiplier labels.
                GameData.globalData.bless_infinite = ConfigBlessDataMgr.GetRandomBuffIdByItemId(m_data.GetItemId());
                SingletonWindow<KupaoShopWindow>.Instance.RefleshBless();

                ConfigItemData buyItemData = ConfigItemDataMgr.Get(m_data.price_type);
                PluginRequest.Instance.ConsumeItem(m_data.price_type.ToString(), buyItemData.name, m_data.price, "购买祝福");
                PluginRequest.Instance.BuyItem(m_data.id.ToString(), "无尽_购买祝福", 1, m_data.price, "钻石", "无尽祝福");
            }
        }

        /// <summary>
        /// Destroys this row's cloned object through the panel field passed by reference.
        /// </summary>
        public void Destroy()
        {
            Utils.SafeDestroy(ref m_panel);
        }
    }
}
