/*
 * Builds a skill-strengthening window in which each prop listed in
 * ConfigStrengthenDataMgr.StrengthenPropIdList gets one row cloned from a template. Each row is a
 * StrengthenItem that shows the current and next value, the price, level pips and a lock or hint
 * marker. A row either pays gold directly or, when gold is short, starts a diamond or real-money
 * purchase. A purchase started from a row is completed later through RewardForPurchase, which
 * finds the row again by CurStrengthenId. The "strengthen all" button starts purchase 40060902,
 * whose completion RewardForStrengthenAllSuc handles. After every upgrade, PlayEffect clears the
 * shared isCanClick flag for two seconds so rows ignore clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class StrengthenWindow : SingletonWindow<StrengthenWindow>
{
    /// <summary>
    /// One row of the window. m_std is the config record for the prop's current strengthen level,
    /// and m_index is the row's position in m_strengthenItemList, which the window uses to find the
    /// row again after a purchase.
    /// </summary>
    private class StrengthenItem
    {
        public GameObject m_panel;

        /// <summary>
        /// Kept in step with the level stored in GameData: Init builds it from the stored level,
        /// and StrengthenSuc advances both together.
        /// </summary>
        private ConfigStrengthenData m_std;
        private int m_index;

        private UISprite icon;
        private UILabel lb_old_desc;
        private UILabel lb_price;
        private UILabel lb_new_desc;
        private UILabel lb_tips;
        private UISprite bloodBg;
        private UISprite sp_gold;
        private GameObject first_blood;
        /// <summary>
        /// Middle level pips only; first_blood and last_blood mark the first and final levels
        /// separately.
        /// </summary>
        private GameObject[] bloods;
        private GameObject last_blood;
        private GameObject btn_buy;
        private GameObject m_Prefab;
        private GameObject m_lock;
        private GameObject m_tishi;

        /// <summary>
        /// Init must run before Refresh, because Refresh writes to the widgets that Init caches.
        /// </summary>
        public StrengthenItem(GameObject panel, ConfigStrengthenData std, int index)
        {
            m_panel = panel;
            m_std = std;
            m_index = index;

            Init();
            Refresh();
        }

        private void Init()
        {
            icon = Utils.Find<UISprite>(m_panel, "Icon");
            lb_price = Utils.Find<UILabel>(m_panel, "btn_buy/Label");
            lb_old_desc = Utils.Find<UILabel>(m_panel, "old_desc");
            lb_new_desc = Utils.Find<UILabel>(m_panel, "new_desc");
            sp_gold = Utils.Find<UISprite>(m_panel, "btn_buy/Sprite");
            lb_tips = Utils.Find<UILabel>(m_panel, "btn_buy/Tips");
            bloodBg = Utils.Find<UISprite>(m_panel, "bloodBg");
            btn_buy = Utils.Find(m_panel, "btn_buy");
            m_Prefab = Utils.Find(m_panel, "bloodBg/blood");
            first_blood = Utils.Find(m_panel, "bloodBg/first_blood");
            last_blood = Utils.Find(m_panel, "bloodBg/last_blood");
            m_lock = Utils.Find(m_panel, "btn_buy/lock");
            m_tishi = Utils.Find(m_panel, "btn_buy/tishi");

            // count is the number of level records for this item, covering levels 0 to count-1;
            // the item needs at least three records or the array size below is negative.
            int count = ConfigStrengthenDataMgr.GetStrengthenDataByItemId(m_std.item_id).Count;
            // With 6 records, bloods holds blood1..blood3. first_blood stands for level 1, bloods
            // for levels 2 to 4, and last_blood for level 5.
            bloods = new GameObject[count - 3];
            for (int i = 0; i < bloods.Length; i++)
            {
                bloods[i] = Utils.Find(m_panel, string.Format("bloodBg/blood{0}", (i + 1)));
            }

            // Refresh assigns the same handler again whenever the next level exists.
            UIEventListener.Get(btn_buy).onClick = OnClickBuy;
        }

        /// <summary>
        /// Redraws the row from the level stored in GameData, in three passes: description and buy
        /// button, then the unlock lock, then the pips and hint marker. Each pass overwrites widget
        /// states set by the one before it.
        /// </summary>
        public void Refresh()
        {
            icon.spriteName = ConfigItemDataMgr.Get(m_std.item_id).icon;

            // The current value comes from the stored level, so it stays correct even if m_std
            // lags behind.
            lb_old_desc.text = string.Format(ConfigMultilingualDataMgr.Get(39).value, ConfigItemDataMgr.Get(m_std.item_id).name, ConfigStrengthenDataMgr.GetStrengthenValue(m_std.item_id, GameData.GetPropStrengthenLv(m_std.item_id)));
            
            // A null result means the stored level is already the highest one configured.
            ConfigStrengthenData nextData = ConfigStrengthenDataMgr.GetStrengthenData(m_std.item_id, GameData.GetPropStrengthenLv(m_std.item_id) + 1);
            if (nextData != null)
            {
                ConfigMultilingualData languageData = ConfigMultilingualDataMgr.Get(40);
                lb_new_desc.text = string.Format(languageData.value, nextData.value);
                lb_new_desc.gameObject.SetActive(true);
                btn_buy.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                btn_buy.GetComponent<BoxCollider>().enabled = true;
                UIEventListener.Get(btn_buy).onClick = OnClickBuy;
                Utils.Find<UISprite>(m_panel, "btn_buy/Sprite").color = Color.white;
                // Shifted right to make room for the gold sprite; the maxed branch hides that
                // sprite and centres the label at 0.
                lb_price.transform.localPosition = new Vector3(20.0f, 0.0f, 0.0f);
                lb_price.text = string.Format("{0}", m_std.need_gold);
                lb_tips.gameObject.SetActive(false);
                lb_price.gameObject.SetActive(true);
                sp_gold.gameObject.SetActive(true);
            }
            else
            {
                lb_new_desc.gameObject.SetActive(false);

                ConfigMultilingualData languageData = ConfigMultilingualDataMgr.Get(41);

                lb_price.text = languageData.value;
                lb_price.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                // At max level the collider is switched off, so clicks no longer reach OnClickBuy
                // and the button only shows text 41.
                Utils.Find<UISprite>(m_panel, "btn_buy").color = Color.black;
                btn_buy.GetComponent<BoxCollider>().enabled = false;
                btn_buy.GetComponent<UIButton>().state = UIButtonColor.State.Disabled;
                lb_tips.gameObject.SetActive(false);
                lb_price.gameObject.SetActive(true);
                sp_gold.gameObject.SetActive(false);
            }
            // Hidden by default and shown only when the unlock test below fails. If open_type is 0
            // and there are no players, the lock stays hidden.
            m_lock.SetActive(false);
            ConfigStrengthenData sData = ConfigStrengthenDataMgr.GetStrengthenData(m_std.item_id, GameData.GetPropStrengthenLv(m_std.item_id));
            // Unlocking needs strictly more than open_lv. With open_lv 10, a highest player level
            // of 10 still shows the lock and 11 clears it. The button stays clickable here;
            // OnClickBuy performs the same test and shows a tip instead of buying.
            if (sData.open_type == 0)
            {
                if (GameData.playerCount > 0)
                {
                    int level = GameData.GetHighestLvByPlayers();
                    if (level <= sData.open_lv)
                    {
                        lb_tips.text = string.Format(ConfigMultilingualDataMgr.Get(61).value, sData.open_lv);
                        btn_buy.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                        lb_tips.gameObject.SetActive(false);
                        lb_price.gameObject.SetActive(true);
                        sp_gold.gameObject.SetActive(true);
                        m_lock.SetActive(true);
                    }
                }
            }
            else if (sData.open_type == 1)
            {
                int min = 0;
                int max = 0;
                GameData.GetDungeonMinMax(ref min, ref max);
                if (max <= sData.open_lv)
                {
                    lb_tips.text = string.Format(ConfigMultilingualDataMgr.Get(62).value, ConfigDungeonDataMgr.Get(sData.open_lv).name);
                    btn_buy.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                    lb_tips.gameObject.SetActive(false);
                    lb_price.gameObject.SetActive(true);
                    sp_gold.gameObject.SetActive(true);
                    m_lock.SetActive(true);
                }
            }

            // Pip trace with 6 records (3 bloods): at level 0 nothing is lit; at 1 only
            // first_blood; at 3 first_blood and bloods[0..1]; at 5 (count-1) every blood plus
            // last_blood.
            int curPropStrengthenLv = GameData.GetPropStrengthenLv(m_std.item_id);
            Logger.Debug("curPropStrengthenLv == " + curPropStrengthenLv);
            first_blood.gameObject.SetActive(curPropStrengthenLv >= 1);
            if (curPropStrengthenLv == 0)
            {
                for (int i = 0; i < bloods.Length; i++)
                {
                    bloods[i].SetActive(false);
                }
            }
            else if (curPropStrengthenLv != ConfigStrengthenDataMgr.GetStrengthenDataByItemId(m_std.item_id).Count - 1)
            {
                // Switches off the pips above the level first and then lights the ones below it,
                // so a pip lit by an earlier level is cleared.
                for (int i = curPropStrengthenLv - 1; i < bloods.Length; i++)
                {
                    bloods[i].SetActive(false);
                }

                for (int i = 0; i < curPropStrengthenLv - 1; i++)
                {
                    bloods[i].SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < bloods.Length; i++)
                {
                    bloods[i].SetActive(true);
                }
            }
            last_blood.gameObject.SetActive(curPropStrengthenLv == ConfigStrengthenDataMgr.GetStrengthenDataByItemId(m_std.item_id).Count - 1);

            // The marker follows CanPayNext, which combines the unlock test, the max-level check
            // and the gold balance.
            m_tishi.SetActive(CanPayNext(m_std));
        }

        /// <summary>
        /// Called by the window's RemoveAll; the row is unusable afterwards.
        /// </summary>
        public void Destroy()
        {
            Utils.SafeDestroy(ref m_panel);
        }

        private float startX = 1;
        /// <summary>
        /// Click flow: leave while the upgrade effect is running; record this row as
        /// CurStrengthenId so a later purchase reward upgrades it; repeat Refresh's unlock test;
        /// then either pay gold or start a purchase for the shortfall.
        /// </summary>
        public void OnClickBuy(GameObject go)
        {
            if (!SingletonWindow<StrengthenWindow>.Instance.isCanClick)
                return;

            SoundManager.PlayBtnClickSnd();

            SingletonWindow<StrengthenWindow>.Instance.CurStrengthenId = m_index;
            ConfigStrengthenData sData = ConfigStrengthenDataMgr.GetStrengthenData(m_std.item_id, GameData.GetPropStrengthenLv(m_std.item_id));
            if (sData.open_type == 0)
            {
                if (GameData.playerCount > 0)
                {
                    int level = GameData.GetHighestLvByPlayers();
                    if (level <= sData.open_lv)
                    {
                        TipsWindow.Open(string.Format(ConfigMultilingualDataMgr.Get(61).value, sData.open_lv), 0f, 0f);
                        return;
                    }
                }
            }
            else if (sData.open_type == 1)
            {
                int min = 0;
                int max = 0;
                GameData.GetDungeonMinMax(ref min, ref max);
                if (max <= sData.open_lv)
                {
                    TipsWindow.Open(string.Format(ConfigMultilingualDataMgr.Get(62).value, ConfigDungeonDataMgr.Get(sData.open_lv).name), 0f, 0f);
                    return;
                }
            }

            // Reused by the max-level and no-offer branches below.
            ConfigTipsData tips;


            if (GameData.gold >= m_std.need_gold)
            {
                // Compares m_std.lv, not the stored level; StrengthenSuc keeps the two equal.
                if (this.m_std.lv < ConfigStrengthenDataMgr.GetStrengthenDataByItemId(m_std.item_id).Count - 1)
                {
                    SingletonWindow<StrengthenWindow>.Instance.CurStrengthenId = m_index;
                    StrengthenSuc();
                }
                else
                {
                    tips = ConfigTipsDataMgr.Get(10029);
                    MessageBox.Open(tips.caption, tips.content, MessageBox.Mode.Ok);
                }
            }
            else
            {
                // Looks up a bound offer of kind 2 sized to the missing gold. Example: need_gold
                // 500 with 320 held asks for an offer covering 180. The offer is used only inside
                // the configured bind time window and when the lookup returned a real offer.
                int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(2, m_std.need_gold - GameData.gold);
                ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchaseId);
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Clock.Instance.seconds) && purchaseId != 0 && data != null)
                {
                    ConfigTipsData tip = ConfigTipsDataMgr.Get(10025);
                    // sdk_logic picks the path: 0 asks to pay the offer in diamonds (item 1), 1
                    // shows a real-money dialog, and 2 starts the purchase at once. price/100
                    // truncates, so 650 becomes 6.
                    if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                    {
                        // Replace turns literal backslash-n sequences from the config text into
                        // real line breaks.
                        MessageBox.Open(tip.caption, string.Format(tip.content, data.name, data.price / 100, data.GetFirstItemNum()).Replace(@"\n", "\n"), ConfigMultilingualDataMgr.Get(20).value, null, MessageBox.Mode.Ok,
                            (arr) =>
                            {
                                if (GameData.GetItemNum(1) >= data.price / 100)
                                {
                                    ConfigPurchaseDataMgr.CurPurchaseData = data;
                                    // curPurchaseData is cleared so RewardForPurchase skips
                                    // granting gift items and skips its own diamond deduction; the
                                    // diamonds are taken on the next line instead.
                                    SingletonWindow<StrengthenWindow>.Instance.curPurchaseData = null; //钻石购买，不领之前未付款的充值
                                    SingletonWindow<StrengthenWindow>.Instance.RewardForPurchase(data);
                                    GameData.SetItemNum(1, GameData.GetItemNum(1) - data.price / 100);
                                    GameData.AddSpeedDiamond(data.price / 100);
                                    PluginRequest.Instance.ConsumeItem("1", "钻石", data.price / 100, "购买金币");
                                }
                                else
                                {
                                    // Not enough diamonds: a second offer of kind 1, sized to the
                                    // diamond shortfall, is shown for real money. data2 is stored
                                    // as curPurchaseData so that, when the purchase is rewarded,
                                    // its gift items are granted before data's diamond price is
                                    // deducted.
                                    tip = ConfigTipsDataMgr.Get(10024);
                                    Logger.Debug("price  === " + data.price / 100);
                                    purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, data.price / 100 - GameData.diamond);
                                    ConfigPurchaseData data2 = ConfigPurchaseDataMgr.Get(purchaseId);
                                    MessageBox.Open(tip.caption, string.Format(tip.content, data2.name, data2.name, data2.GetFirstItemNum()).Replace(@"\n", "\n"), string.Format("￥ {0}元", data2.price / 100), null, MessageBox.Mode.Ok, (arrs) =>
                                    {
                                        ConfigPurchaseDataMgr.CurPurchaseData = data;
                                        SingletonWindow<StrengthenWindow>.Instance.curPurchaseData = data2;
                                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Strengthen;
                                        PluginRequest.Instance.Purchase(data2, string.Empty);
                                    });
                                }
                            });
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                    {
                        // Confirming starts the purchase. CurPurchaseData is also set right away,
                        // and DelayClickStrengthen starts the same purchase by itself if this box
                        // is still open 1.6 seconds later.
                        MessageBox.Open(tip.caption, string.Format(tip.content, data.name, data.name, data.GetFirstItemNum()).Replace(@"\n", "\n"), string.Format("￥ {0}元", data.price / 100), null, MessageBox.Mode.Ok, (arr) =>
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = data;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Strengthen;
                            PluginRequest.Instance.Purchase(data, string.Empty);
                        });
                        ConfigPurchaseDataMgr.CurPurchaseData = data;
                        SingletonWindow<StrengthenWindow>.Instance.DelayClickStrengthen();
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                    {
                        ConfigPurchaseDataMgr.CurPurchaseData = data;
                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Strengthen;
                        PluginRequest.Instance.Purchase(data, string.Empty);
                    }
                }
                else
                {
                    // No usable offer: tip 10008, whose button opens the shop on its gold page.
                    tips = ConfigTipsDataMgr.Get(10008);
                    MessageBox.Open(tips.caption, tips.content, ConfigMultilingualDataMgr.Get(52).value, null, MessageBox.Mode.Ok, (args) =>
                    {
                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold, null, false);
                    });
                }
            }
        }

        /// <summary>
        /// Applies one upgrade. The stored level rises first, gold is taken and reported, and m_std
        /// moves to the next record before Refresh, so the price and marker show the new level.
        /// Callers in this file reach it after a successful gold check or a purchase reward.
        /// </summary>
        public void StrengthenSuc()
        {
            SoundManager.PlayAudio("shengji");
            GameData.SetPropStrengthenData(m_std.item_id, GameData.GetPropStrengthenLv(m_std.item_id) + 1);
            GameData.gold -= m_std.need_gold;
            GameData.AddSpeedGold(m_std.need_gold);

            ConfigItemData itemData = ConfigItemDataMgr.Get(m_std.item_id);
            PluginRequest.Instance.ConsumeItem("2", "金币", m_std.need_gold, itemData.name + "_技能强化");
            PluginRequest.Instance.BuyItem(m_std.item_id.ToString(), itemData.name + "强化", 1, m_std.need_gold, "金币", "技能强化");

            // Looks up the record for lv+1, the level just stored above.
            m_std = ConfigStrengthenDataMgr.GetStrengthenData(m_std.item_id, m_std.lv + 1);
            Refresh();

            // Also blocks clicks on every row for two seconds.
            SingletonWindow<StrengthenWindow>.Instance.PlayEffect();
        }
    }



    private GameObject m_Prefab;
    private GameObject m_ItemList;

    /// <summary>
    /// Row i belongs to StrengthenPropIdList[i]; RewardForPurchase and RewardForStrengthenAllSuc
    /// depend on that order.
    /// </summary>
    List<StrengthenItem> m_strengthenItemList = new List<StrengthenItem>();
    int curStrengthenId = 0;
    GameObject effect;
    /// <summary>
    /// Row i sits at y = 229 - 155*i, so row 2 is at -81.
    /// </summary>
    float startPositionY = 229f;
    float interval = 155f;

    /// <summary>
    /// Pending offer whose gift items RewardForPurchase grants; set by the diamond fallback and the
    /// strengthen-all purchase.
    /// </summary>
    ConfigPurchaseData curPurchaseData;
    UIScrollView m_scroll_view;
    UIPanel m_scroll_panel;
    GameObject btn_allstrengthen;
    /// <summary>
    /// Shared by all rows; PlayEffect clears it and ShowEffect sets it again.
    /// </summary>
    public bool isCanClick = true;





    public StrengthenWindow() : base(WindowDef.LayerType.Panel2) { }

    #region 属性
    public int CurStrengthenId
    {
        get { return this.curStrengthenId; }
        set { this.curStrengthenId = value; }
    }
    public override string Bundle { get { return "StrengthenWindow"; } }
    #endregion

    public override void Open()
    {
        base.Open();
    }
    /// <summary>
    /// Caches the scroll view, the row template and the parent for rows, and wires the close and
    /// strengthen-all buttons. Rows themselves are built on activation.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        m_scroll_view = Find("AnchorCenter/SCV_Items").GetComponent<UIScrollView>();
        m_scroll_panel = Find("AnchorCenter/SCV_Items").GetComponent<UIPanel>();
        m_Prefab = Find("AnchorCenter/StrengthenItem");
        m_ItemList = Find("AnchorCenter/SCV_Items/Item");
        btn_allstrengthen = Find("AnchorCenter/btn_Max");

        Register("AnchorCenter/BG/btn_close").onClick = OnClickClose;
        Register(btn_allstrengthen).onClick = OnClickStrengthenMax;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            // Rows are rebuilt every time the window is activated.
            Init();
            if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
                GuideWindow.DoGuiGuide(Bundle);
        }
    }

    /// <summary>
    /// Resets the click lock and any leftover effect, decides whether the strengthen-all button is
    /// shown, resets the scroll area, then clones one row per prop. Rows are appended to the list,
    /// and OnClickClose's RemoveAll empties it, so each opening starts again at index 0.
    /// </summary>
    private void Init()
    {
        isCanClick = true;

        if(effect != null)
        {
            effect.SetActive(false);
        }

        // The strengthen-all button is hidden when every prop is at max, or when the purchase
        // record for 40060902 has buy_num 1.
        PurchaseData backData = GameData.GetPurchaseDataById(40060902);
        if (backData == null)
        {
            btn_allstrengthen.SetActive(!IsAllMax());
        }
        else
        {
            btn_allstrengthen.SetActive(GameData.GetPurchaseDataById(40060902).buy_num != 1 && !IsAllMax());
        }

        // The position and clip region are reset so a reopened window starts at the top.
        m_scroll_view.ResetPosition();
        m_scroll_view.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        m_scroll_panel.baseClipRegion = new Vector4(0, 0, 615, 635);
        m_scroll_panel.clipOffset = new Vector2(0f, 0f);

        int strengthCount = ConfigStrengthenDataMgr.GetStrengthenDataCount();
        for (int i = 0 ; i < strengthCount ; i++)
		{
            ConfigStrengthenData std = ConfigStrengthenDataMgr.GetStrengthenData(ConfigStrengthenDataMgr.StrengthenPropIdList[i], GameData.GetPropStrengthenLv(ConfigStrengthenDataMgr.StrengthenPropIdList[i]));
			GameObject item = Utils.Instantiate(m_Prefab, m_ItemList.transform);
			item.transform.localPosition = new Vector3(0.0f, startPositionY - interval * i, 0.0f);
            m_strengthenItemList.Add(new StrengthenItem(item, std, i));
            item.name = string.Format("StrengthenItem{0}", i + 1);
            item.SetActive(true);
        }
        
        // The template stays inactive after cloning; each clone is switched on explicitly.
        m_Prefab.SetActive(false);
        // With a 635-unit clip height and 155-unit spacing, four rows fit without scrolling.
        if (strengthCount <= 4)
        {
			m_scroll_view.enabled = false;
		}
    }

    #region ui事件
    /// <summary>
    /// RemoveAll destroys the rows after closing, so the next activation rebuilds them from current
    /// data.
    /// </summary>
    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
        RemoveAll();
        if (MainWindow.Instance != null)
        {
            MainWindow.Instance.RefleshLevelStartGuide();
        }
    }

    private void OnClickStrengthenMax(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // If the sdk logic for 40060902 is 1, the purchase starts directly, and the offer is also
        // stored as curPurchaseData. Otherwise gift bag 10017 is opened if its CheckOpen allows
        // it.
        if (ConfigGiftDefaultDataMgr.GetSdkLogicByPurchaseId(40060902) == 1)
        {
            ConfigPurchaseDataMgr.CurPurchaseData = ConfigPurchaseDataMgr.Get(40060902);
            StrengthenWindow.Instance.curPurchaseData = ConfigPurchaseDataMgr.CurPurchaseData;
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_StrengthenAll;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
        else
        {
			GiftBagWindow.GiftDefaultData giftDefaultData = ConfigGiftDefaultDataMgr.GetGiftDefaultDataById(10017);
            if (GiftBagWindow.Instance.CheckOpen(giftDefaultData))
            {
                GiftBagWindow.Instance.Open((Action)null);
            }
        }
    }

    #endregion

    /// <summary>
    /// Resources.UnloadUnusedAssets runs only when there were rows to destroy.
    /// </summary>
    public void RemoveAll()
    {
        if (m_strengthenItemList.Count > 0)
        {
            for (int i = 0; i < m_strengthenItemList.Count; i++)
            {
                m_strengthenItemList[i].Destroy();
            }
            m_strengthenItemList.Clear();
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Finishes a purchase started from a row. If curPurchaseData is set, its gift items are
    /// granted: player ids are set to level 1 when not yet owned, and other ids are added as items.
    /// Diamonds equal to data.price/100 are then deducted and curPurchaseData is cleared so it is
    /// not applied twice. In every case the row at curStrengthenId is upgraded, so the rows must
    /// still exist.
    /// </summary>
    public void RewardForPurchase(ConfigPurchaseData data)
    {
        RewardWindow.Instance.Open(3, null, string.Empty);
        if (curPurchaseData != null)
        {
            List<ConfigPurchaseData.GiftData> itemList = curPurchaseData.GetGiftItems();
            if (itemList != null)
                for (int i = 0; i < itemList.Count; i++)
                {
                    // Player entries only unlock a player; an owned player keeps its level.
                    if (ConfigPlayerDataMgr.IsPlayer(itemList[i].base_id))
                    {
                        if (GameData.GetPlayerLevel(itemList[i].base_id) <= 0)
                        {
                            GameData.SetPlayerLevel(itemList[i].base_id, 1);
                        }
                    }
                    else
                    {
                        GameData.AddItem(itemList[i].base_id, itemList[i].num);
                        ConfigItemData itemData = ConfigItemDataMgr.Get(itemList[i].base_id);
                        PluginRequest.Instance.GetItem(itemList[i].base_id.ToString(), itemData.name, itemList[i].num, "充值获得");
                    }				
				}

            //购买金币钻石支付
            GameData.SetItemNum(1, GameData.GetItemNum(1) - data.price / 100);
            // The deduction uses data, the gold offer, while the gift items came from
            // curPurchaseData.
            GameData.AddSpeedDiamond(data.price / 100);
            PluginRequest.Instance.ConsumeItem("1", "钻石", data.price / 100, "购买金币");

            curPurchaseData = null;
        }
        m_strengthenItemList[curStrengthenId].StrengthenSuc();
    }

    /// <summary>
    /// Applies the strengthen-all purchase. For limited offers (non-zero quota), the stored
    /// purchase count is updated first; then, for 40060902, every prop is set to its max level.
    /// </summary>
    public void RewardForStrengthenAllSuc(ConfigPurchaseData curData)
    {
        Logger.Debug("curData== " + curData.quota);
        if (curData.quota != 0)
        {
            PurchaseData pd = GameData.GetPurchaseDataById(curData.id);
            if (pd != null)
            {
                // Same day as the last purchase: the count goes up by one. Another day: the count
                // restarts at 1 with the current clock time. No record yet: a new record starts at
                // 1.
                if (GameMgr.DiffDay(pd.buy_timestamp) == 0)
                {
                    pd.buy_num = pd.buy_num + 1;
                    GameData.SetPurchaseData(pd.purchase_id, pd.buy_num);
                }
                else
                {
                    GameData.SetPurchaseData(pd.purchase_id, (int)Clock.Instance.seconds, 1);
                }
            }
            else
            {
                GameData.SetPurchaseData(curData.id, (int)Clock.Instance.seconds, 1);
            }
        }

        //强化全部技能
        if (curData.id == 40060902)
        {
            // The index i matches both StrengthenPropIdList and the row list, because Init built
            // the rows in that order.
            int recordCount = ConfigStrengthenDataMgr.GetStrengthenDataCount();
            for (int i = 0; i < recordCount; i++)
            {
                GameData.SetPropStrengthenData(ConfigStrengthenDataMgr.StrengthenPropIdList[i], ConfigStrengthenDataMgr.GetMaxStrengthenLv(ConfigStrengthenDataMgr.StrengthenPropIdList[i]));
                m_strengthenItemList[i].Refresh();
            }
        }
        // Hidden for every offer passed in, not only 40060902.
        btn_allstrengthen.SetActive(false);
    }

    /// <summary>
    /// Acts as a click on the first row, with the same lock, unlock and gold checks; go is not
    /// read.
    /// </summary>
    public void BuyFirst()
    {
        m_strengthenItemList[0].OnClickBuy(null);
    }

    //生效特效
    public void PlayEffect()
    {
        // The effect is loaded on first use. The callback instantiates it under the window only if
        // the window still exists, so effect can stay null until loading finishes.
        if (effect == null)
        {
            Singleton<AssetMgr>.Instance.LoadEffect("ui_qianghuacg_effect001", delegate(GameObject prefab)
            {
                if (SingletonWindow<StrengthenWindow>.Instance != null)
                {
                    effect = Utils.Instantiate(prefab, SingletonWindow<StrengthenWindow>.Instance.m_wnd.transform);
                    effect.SetActive(true);
                }
            }, false);
        }
        else
        {
            effect.SetActive(true);
        }

        // Rows ignore clicks until ShowEffect resumes two seconds later.
        isCanClick = false;
        StartCoroutine(ShowEffect());
    }

    /// <summary>
    /// Sets isCanClick again even if the effect never loaded, and hides the effect if it exists.
    /// </summary>
    IEnumerator ShowEffect()
    {
        yield return new WaitForSeconds(2.0f);
        isCanClick = true;
        if (effect != null)
        {
            effect.SetActive(false);
        }
    }

    //按点击了强化
    public void DelayClickStrengthen()
    {
        StartCoroutine(ClickStrengthen());
    }

    /// <summary>
    /// After 1.6 seconds, starts the purchase stored in CurPurchaseData if a message box is still
    /// open.
    /// </summary>
    IEnumerator ClickStrengthen()
    {
        yield return new WaitForSeconds(1.6f);
        if (MessageBox.Instance != null && MessageBox.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Strengthen;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }

    /// <summary>
    /// Redraws every row and applies Init's rule for the strengthen-all button again, for use after
    /// levels or purchases change outside a row click.
    /// </summary>
    public void RefreshAll()
    {
        for (int i = 0; i < m_strengthenItemList.Count; i++)
        {
            m_strengthenItemList[i].Refresh();
        }

        if (GameData.GetPurchaseDataById(40060902) == null)
        {
            btn_allstrengthen.SetActive(!IsAllMax());
        }
        else
        {
            btn_allstrengthen.SetActive(GameData.GetPurchaseDataById(40060902).buy_num != 1 && !IsAllMax());
        }
    }

    /// <summary>
    /// True only when every prop's stored level equals its record count minus one; it stops at the
    /// first prop below max, and it also returns true for an empty list.
    /// </summary>
    public bool IsAllMax()
    {
        bool flag = true;
        int strengthCount = ConfigStrengthenDataMgr.GetStrengthenDataCount();
        for (int i = 0; i < strengthCount; i++)
        {
            ConfigStrengthenData current_data = ConfigStrengthenDataMgr.GetStrengthenData(ConfigStrengthenDataMgr.StrengthenPropIdList[i], GameData.GetPropStrengthenLv(ConfigStrengthenDataMgr.StrengthenPropIdList[i]));
            int itemLv = GameData.GetPropStrengthenLv(current_data.item_id);
            if (itemLv != ConfigStrengthenDataMgr.GetStrengthenDataByItemId(current_data.item_id).Count - 1)
            {
                flag = false;
                break;
            }
        }
        return flag;
    }

    /// <summary>
    /// 判断是否可以技能强化
    /// </summary>
    public static bool CanPayNextStrengthen()
    {
        // True as soon as any prop passes CanPayNext for its current stored level; false for an
        // empty list.
        bool flag = false;
        int strengthCount = ConfigStrengthenDataMgr.GetStrengthenDataCount();
        for (int i = 0; i < strengthCount; i++)
        {
            ConfigStrengthenData current_data = ConfigStrengthenDataMgr.GetStrengthenData(ConfigStrengthenDataMgr.StrengthenPropIdList[i], GameData.GetPropStrengthenLv(ConfigStrengthenDataMgr.StrengthenPropIdList[i]));

            if (CanPayNext(current_data))
            {
                flag = true;
                break;
            }
        }
        return flag;
    }

    /// <summary>
    /// Returns true only when the unlock test passes, the prop is below max, and the gold held
    /// (item 2) covers need_gold of the current level record. An open_type other than 0 or 1 never
    /// unlocks. Example: open_lv 10 with a highest player level of 11 and 300 gold held against
    /// need_gold 500 gives false.
    /// </summary>
    public static bool CanPayNext(ConfigStrengthenData m_std)
    {
        bool flag = false;
        if (m_std.open_type == 0)
        {
            if (GameData.playerCount > 0)
            {
                int level = GameData.GetHighestLvByPlayers();
                if (level > m_std.open_lv)
                {
                    flag = true;
                }
            }
        }
        else if(m_std.open_type == 1)
        {
            int min = 0;
            int max = 0;
            GameData.GetDungeonMinMax(ref min, ref max);
            Logger.Debug("current_data.lv == " + m_std.open_lv + " max == " + max);
            if(max > m_std.open_lv)
            {
                flag = true;
            }
        }
        // At max there is nothing to pay for, whatever the unlock state.
        if (GameData.GetPropStrengthenLv(m_std.item_id) == ConfigStrengthenDataMgr.GetStrengthenDataByItemId(m_std.item_id).Count - 1)
        {
            return false;
        }
        // need_gold is read from the record for the stored level, not from the m_std passed in.
        if (flag && ConfigStrengthenDataMgr.GetStrengthenData(m_std.item_id, GameData.GetPropStrengthenLv(m_std.item_id)).need_gold > GameData.GetItemNum(2))
        {
            return false;
        }
        return flag;
    }
}
