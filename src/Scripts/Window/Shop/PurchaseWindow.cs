/*
 * Lists the purchase entries of one PurchaseType, the gold tab or the prop tab, in a ScrollViewEx.
 * Each row is a PurchaseAdItem fed a PurchaseAdItemData wrapper. OpenByType sets the type before
 * Open, and each activation runs Init, which resets the scroll, rebuilds the rows and the currency
 * labels, and may also pop a gift bag. RewardForPurchase applies the grants for
 * ConfigPurchaseDataMgr.CurPurchaseData, updates the quota records, then refreshes the labels and
 * every row. DelayClickPurchase supports PurchaseAdItem's Singal mode by buying automatically
 * after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseWindow : SingletonWindow<PurchaseWindow> {
    private UIScrollView m_scroll_view;
    private UIPanel m_scroll_panel;
    private GameObject m_ItemPrefab;
    private GameObject m_ItemList;
    private GameObject m_ItemAdPrefab;
    private UILabel lb_gold;
    private UILabel lb_resurrection;
    private GameObject sp_gold_bg;
    private GameObject sp_prop_bg;
    private UILabel lab_gold;
    private UILabel lab_prop;
    private UILabel lb_title;
    private UILabel lb_tili;
    private ScrollViewEx _loopScrollView;
    /// <summary>
    /// The tab persists between openings. A plain Open, such as the reopen in RewardForPurchase,
    /// shows the last tab again.
    /// </summary>
    private ConfigPurchaseDataMgr.PurchaseType type;
    public ConfigPurchaseData curPurchaseData;
    private float startPositionY = 276.0f;
    private float interval1 = 170.0f;
    private float interval2 = 160.0f;

    public PurchaseWindow() : base(WindowDef.LayerType.Panel2) {}
    public override string Bundle {
        get { return "PurchaseWindow"; }
    }

    public void OpenByType(ConfigPurchaseDataMgr.PurchaseType m_type = ConfigPurchaseDataMgr.PurchaseType.Gold) {
        type = m_type;
        Open();
    }

    public override void Open() {
        base.Open();
    }

    protected override void OnStart() {
        base.OnStart();
        // References are resolved once here. Init, the click handlers and RewardForPurchase all
        // depend on OnStart having run.
        m_scroll_panel = Find("AnchorCenter/SCV_Items").GetComponent<UIPanel>();
        m_ItemPrefab = Find("AnchorCenter/PurchaseItem");
        m_ItemAdPrefab = Find("AnchorCenter/PurchaseAdItem");
        m_ItemList = Find("AnchorCenter/SCV_Items");
        lb_gold = Find("AnchorCenter/gold/num").GetComponent<UILabel>();
        lb_resurrection = Find("AnchorCenter/resurrection/num").GetComponent<UILabel>();
        lb_tili = Find("AnchorCenter/tili/num").GetComponent<UILabel>();
        sp_gold_bg = Find("AnchorBottom/btn_gold/BG");
        sp_prop_bg = Find("AnchorBottom/btn_prop/BG");
        lab_gold = Find("AnchorBottom/btn_gold/Label").GetComponent<UILabel>();
        lab_prop = Find("AnchorBottom/btn_prop/Label").GetComponent<UILabel>();
        lb_title = Find("AnchorCenter/BG/title").GetComponent<UILabel>();
        _loopScrollView = this.Find<ScrollViewEx>("AnchorCenter/SCV_Items");

        Register("AnchorCenter/BG/btn_back").onClick = OnClickClose;

        Register("AnchorBottom/btn_gold").onClick = OnClickGold;
        Register("AnchorBottom/btn_prop").onClick = OnClickProp;
    }

    protected override void OnActive(bool active) {
        base.OnActive(active);
        if (active) {
            Init();
            var data = ConfigMultilingualDataMgr.Get(10); // 获取钻石
            lb_title.text = data.value;
                // When the default gift config is valid and not empty, a copy of its list is
                // passed to RandomSortList to pick one gift. GiftBagWindow then opens only if
                // CheckOpen accepts that pick.
                if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas.Count > 0) {
                    var list = new List<GiftBagWindow.GiftDefaultData>();
                    for (var i = 0; i < ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas.Count; i++) {
                        list.Add(ConfigGiftDefaultDataMgr.PurchaseDefaultGiftDatas[i]);
                    }
                    var default_data = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(list));
                    if (SingletonWindow <GiftBagWindow>.Instance.CheckOpen(default_data)) {
                        SingletonWindow<GiftBagWindow>.Instance.Open();
                    }
                }
        }
    }

    public void Init() {
        // The spring is disabled and the panel and clip offset are reset, so each rebuild starts
        // scrolled to the top.
        _loopScrollView.scrollView.DisableSpring();
        m_scroll_panel.transform.localPosition = new Vector3(0, 3, 0);
        m_scroll_panel.clipOffset = new Vector2(0, 0);
        var list_data = ConfigPurchaseDataMgr.GetPurchaseDataByType(type, ConfigPurchaseDataMgr.ShopType.Purchase);
        var tempList = new List<ScrollItemDataEx>();
        for (var i = 0; i < list_data.Count; i++) {
            tempList.Add(new PurchaseAdItemData(list_data[i]));
        }
        // OnInitItem binds each row widget to its data through SetData.
        _loopScrollView.Init(tempList, OnInitItem);

        RefleshNum();
        UpdateBtnState(type == ConfigPurchaseDataMgr.PurchaseType.Gold);
    }

    private void OnInitItem(ScrollItemEx item, ScrollItemDataEx itemData) {
        var data = itemData as PurchaseAdItemData;
        item.widget.GetComponent<PurchaseAdItem>().SetData(data);

        // Any SpringPanel on the scroll view is removed after each row is bound, so no spring
        // animation pulls the panel away from the position Init set.
        var sp = _loopScrollView.GetComponent<SpringPanel>();
        if (sp != null) {
            Destroy(sp);
        }
    }

    private void OnClickClose(GameObject go) {
        SoundManager.PlayBtnClickSnd();
        Close();
        if (SingletonWindow<MainWindow>.Instance != null && SingletonWindow<MainWindow>.Instance.IsOpened) {
            SingletonWindow<MainWindow>.Instance.UpdateBottomBtn(true);
        }
    }

    private void OnClickGold(GameObject go) {
        // Clicking the active tab does nothing: no sound and no rebuild.
        if (type == ConfigPurchaseDataMgr.PurchaseType.Gold) {
            return;
        }
        SoundManager.PlayBtnClickSnd();
        type = ConfigPurchaseDataMgr.PurchaseType.Gold;
        UpdateBtnState(true);
        Init();
    }

    private void OnClickProp(GameObject go) {
        if (type == ConfigPurchaseDataMgr.PurchaseType.Prop1) {
            return;
        }
        SoundManager.PlayBtnClickSnd();
        type = ConfigPurchaseDataMgr.PurchaseType.Prop1;
        UpdateBtnState(false);
        Init();
    }

    /// <summary>
    /// isShow true means the gold tab is selected. The selected label turns white and the other
    /// becomes tan (213, 169, 133 over 255). Both texts are reloaded from the localized config each
    /// time.
    /// </summary>
    private void UpdateBtnState(bool isShow) {
        sp_gold_bg.SetActive(isShow);
        sp_prop_bg.SetActive(!isShow);

        if (isShow) {
            lab_gold.color = Color.white;
            lab_prop.color = new Color(213 / 255f, 169 / 255f, 133 / 255f);
        } else {
            lab_prop.color = Color.white;
            lab_gold.color = new Color(213 / 255f, 169 / 255f, 133 / 255f);
        }

        var temp_data = ConfigMultilingualDataMgr.Get(37);
        lab_gold.text = temp_data.value;
        temp_data = ConfigMultilingualDataMgr.Get(38);
        lab_prop.text = temp_data.value;
    }

    public void RefleshNum() {
        lb_gold.text = string.Format("{0}", GameData.gold);
        lb_resurrection.text = string.Format("{0}", GameData.diamond);

        // Shows the amount unless tili_infinite is set, in which case the localized infinite text
        // is shown instead.
        if (GameData.globalData.tili_infinite == 0) {
            lb_tili.text = string.Format("{0}", GameData.globalData.tili);
        } else {
            lb_tili.text = ConfigMultilingualDataMgr.Get(80).value;
        }
    }

    /// <summary>
    /// The m_cpd parameter is used only to grant the gifts of diamond-priced entries. Every other
    /// step reads ConfigPurchaseDataMgr.CurPurchaseData.
    /// </summary>
    public void RewardForPurchase(ConfigPurchaseData m_cpd) {
        SingletonWindow<PurchaseWindow>.Instance.Close();
        SingletonWindow<RewardWindow>.Instance.Open((int)ConfigRewardDataMgr.RewardType.Diamond);
        // When the reward window closes, this window reopens unless BornWindow is open. In that
        // case only the main window's bottom buttons are updated.
        SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() => {
            if (SingletonWindow<BornWindow>.Instance == null || !SingletonWindow<BornWindow>.Instance.IsOpened) {
                SingletonWindow<PurchaseWindow>.Instance.Open();
            } else if (SingletonWindow<MainWindow>.Instance != null) {
                SingletonWindow<MainWindow>.Instance.UpdateBottomBtn(true);
            }
        });

        var cpd = ConfigPurchaseDataMgr.CurPurchaseData;

        // 钻石购买奖励
        if (cpd.price_type == (int)ConfigPurchaseDataMgr.PriceType.Diamond) {
            // 消耗钻石
            var gift_list_0 = m_cpd.GetGiftItems();
            // Diamond-priced purchases grant every gift and report each one to the plugin. The
            // price is then deducted as price/100 diamonds, so a price of 500 removes 5.
            if (gift_list_0 != null) {
                for (var i = 0; i < gift_list_0.Count; i++) {
                    var gift_data_0 = gift_list_0[i];
                    GameData.AddItem(gift_data_0.base_id, gift_list_0[i].num);
                    var data1 = ConfigItemDataMgr.Get(gift_list_0[i].base_id);
                    PluginRequest.Instance.GetItem(gift_list_0[i].base_id.ToString(), data1.name, gift_list_0[i].num, "商城购买获得");
                }
            }
            GameData.SetItemNum(1, GameData.GetItemNum(1) - cpd.price / 100);
            GameData.AddSpeedDiamond(cpd.price / 100);
            //sdk
            var data2 = ConfigItemDataMgr.Get(gift_list_0[0].base_id);
            PluginRequest.Instance.ConsumeItem("1", "钻石", cpd.price / 100, "购买" + data2.name);
        }

        // A first gift with base_id 12 marks double gold as permanent, using the same value 2 that
        // PurchaseAdItem checks.
        if (cpd.GetGiftItems() != null) {
            var gift = cpd.GetGiftItems()[0];
            //double gold
            if (gift.base_id == 12) {
                GameData.globalData.doublegold_infinite = 2;
            }
        }

        if (cpd.id == 40060303 || cpd.id == 40060801) {
            // 无限体力
            GameData.globalData.tili_infinite = 1;
        } else if (cpd.id == 40060305) {
            PluginRequest.Instance.OnEvent("角色购买", "购买水娃成功");
        }
        // For this id, gifts from index 1 onward are added as items, and the first gift's id
        // receives player level 1 instead.
        if (cpd.id == 40060701) {
            var gift = cpd.GetGiftItems();
            if (gift != null) {
                for (var i = 1; i < gift.Count; i++) {
                    var gift_data = gift[i];
                    GameData.AddItem(gift_data.base_id, gift[i].num);
                }
                GameData.SetPlayerLevel(cpd.GetFirstItemId(), 1);
            }
        }
        // 角色碎片购买
        else if (cpd.id == 40060306 || cpd.id == 40060307) {
            // Gifts that are players are unlocked at level 1 only when not yet owned, so an owned
            // player adds nothing. Other gifts are added as items.
            var gift = cpd.GetGiftItems();
            if (gift != null) {
                for (var i = 0; i < gift.Count; i++) {
                    var gift_data = gift[i];
                    if (ConfigPlayerDataMgr.IsPlayer(gift_data.base_id)) {
                        if (GameData.GetPlayerLevel(gift[i].base_id) <= 0) {
                            GameData.SetPlayerLevel(gift[i].base_id, 1);
                        }
                    } else {
                        GameData.AddItem(gift[i].base_id, gift[i].num);
                    }
                }
            }

            // VIP角色签到奖励购买
            var vip_signin_list = ConfigLoginRewardDataMgr.GetPlayerOrPetReward();
            // Buy_Player_Flag is set once any player from the sign-in reward list is owned.
            for (var i = 0; i < vip_signin_list.Count; i++) {
                if (vip_signin_list[i].type == (int)ConfigItemDataMgr.ItemType.Player) {
                    if (GameData.GetPlayerLevel(vip_signin_list[i].item_id) >= 1) {
                        GameData.signData.Buy_Player_Flag = 1;
                        break;
                    }
                }
            }
        } else {
            // Only entries outside the id branches above record quota use. A purchase on the same
            // day as the last one increments the count, for example from 2 to 3. A purchase on a
            // different day, or the first one ever, stores the current time with a count of 1.
            if (cpd.quota != 0) {
                var data = GameData.GetPurchaseDataById(cpd.id);

                if (data != null) {
                    if (GameMgr.DiffDay(data.buy_timestamp) == 0) {
                        data.buy_num = data.buy_num + 1;
                        GameData.SetPurchaseData(data.purchase_id, data.buy_num);
                    } else {
                        GameData.SetPurchaseData(data.purchase_id, (int) Singleton<Clock>.Instance.seconds, 1);
                    }
                } else {
                    GameData.SetPurchaseData(cpd.id, (int) Singleton<Clock>.Instance.seconds, 1);
                }
            }
        }
        RefleshNum();

        // Every bound row is redrawn so that sold-out and ownership states reflect the new data.
        if (_loopScrollView.itemsList != null) {
            for (var i = 0; i < _loopScrollView.itemsList.Count; i++) {
                var data = _loopScrollView.itemsList[i].widget.GetComponent<PurchaseAdItem>();
                data.Refresh();
            }
        }
    }

    public void DelayClickPurchase() {
        StartCoroutine(ClickPurchase());
    }

    /// <summary>
    /// Waits 1.6 seconds, then buys curPurchaseData only if a MessageBox is still open at that
    /// moment.
    /// </summary>
    IEnumerator ClickPurchase() {
        yield return new WaitForSeconds(1.6f);
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened) {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
            PluginRequest.Instance.Purchase(curPurchaseData, string.Empty);
        }
    }
}

/// <summary>
/// Row data for the scroll view. It holds only the purchase config that SetData passes to
/// PurchaseAdItem.
/// </summary>
public class PurchaseAdItemData : ScrollItemDataEx {
    public ConfigPurchaseData config;

    public PurchaseAdItemData(ConfigPurchaseData _config) {
        config = _config;
    }
}
