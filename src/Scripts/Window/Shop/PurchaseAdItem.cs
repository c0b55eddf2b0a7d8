/*
 * Shows one shop entry built from a ConfigPurchaseData and starts its purchase when the buy button
 * is clicked. SetData stores the config and calls Refresh. Refresh rebuilds every label, sprite
 * and button state from that config and the current GameData. It runs again after a local diamond
 * purchase and from PurchaseWindow after rewards, so it has to give the same result when repeated.
 * OnClickBuy records the entry as ConfigPurchaseDataMgr.CurPurchaseData, then takes one of three
 * routes: it deducts diamonds directly, it offers a top-up or a diamond-shop redirect when
 * diamonds run short, or it passes money-priced entries to the purchase plugin. SetData must run
 * before the first click, because OnClickBuy reads m_cpd without a null check.
 */
using UnityEngine;

public class PurchaseAdItem : MonoBehaviour {
    private bool Is_CanBuy = true;
    /// <summary>
    /// Purchase config this entry displays. It is assigned only in SetData and read by Refresh and
    /// OnClickBuy.
    /// </summary>
    private ConfigPurchaseData m_cpd;
    public UISprite bg;
    public UISprite bg2;
    public UISprite icon;
    public UISprite iconBg;
    /// <summary>
    /// sprites, lb_nums and objs form four parallel slots. Slot i holds the icon, the count and the
    /// container of gift i, which is why Refresh caps the gifts it shows at four.
    /// </summary>
    public UISprite[] sprites = new UISprite[4];
    public UILabel lb_name;
    public UILabel lb_price;
    public UILabel lb_desc;
    public UILabel lb_init_price;
    public UILabel lb_buy_num;
    public UILabel[] lb_nums = new UILabel[4];
    public GameObject sp;
    /// <summary>
    /// Shown in place of btn_buy when the quota is used up or the entry is already owned. Refresh
    /// always toggles the two buttons as a pair.
    /// </summary>
    public GameObject btn_sellout;
    public GameObject btn_buy;
    public GameObject sp_count;
    public GameObject[] objs = new GameObject[4];
    public UILabel lb_num;

    private void Start() {
        // The listener is attached once here. Refresh and SetData never touch it, so later data
        // changes need no rewiring.
        UIEventListener.Get(btn_buy).onClick = OnClickBuy;
    }

    /// <summary>
    /// Only the config is kept from the wrapper, and the whole entry is redrawn right away.
    /// </summary>
    public void SetData(PurchaseAdItemData data) {
        m_cpd = data.config;
        Refresh();
    }

    /// <summary>
    /// Applies its steps in a fixed order: texts, price, gift slots, quota state, then id-specific
    /// overrides. Later steps can switch the buy button to sold-out, but the id-specific overrides
    /// never switch it back on.
    /// </summary>
    public void Refresh() {
        // icon
        icon.spriteName = m_cpd.icon;

        // desc
        lb_desc.text = m_cpd.desc;

        // name
        lb_name.text = m_cpd.name;

        // The buy-count label is hidden on every refresh and nothing here shows it again.
        lb_buy_num.gameObject.SetActive(false);

        var originalPriceConfigData = ConfigMultilingualDataMgr.Get(25); //原价
        var rmbConfigData = ConfigMultilingualDataMgr.Get(19); //元
        // price
        if (m_cpd.price_type == (int)ConfigPurchaseDataMgr.PriceType.Money) {
            sp.SetActive(false);
            lb_price.transform.localPosition = new Vector3(0, 0, 0);

            lb_init_price.gameObject.SetActive(true);

            // Money prices are stored in hundredths. For example, 648 becomes 648/100f = 6.48 and
            // shows as "￥ 6.48" plus the unit text. A price of 50 shows as "￥ 0.50", and 5 shows
            // as "￥ 0.05".
            if (m_cpd.price >= 100) {
                lb_price.text = string.Format("￥ {0}{1}", m_cpd.price / 100f, rmbConfigData.value);
            } else if (m_cpd.price >= 10) {
                lb_price.text = string.Format("￥ 0.{0}{1}", m_cpd.price, rmbConfigData.value);
            } else {
                lb_price.text = string.Format("￥ 0.0{0}{1}", m_cpd.price, rmbConfigData.value);
            }

            // 原价
            if (m_cpd.init_price >= 100) {
                // The original price uses the same hundredths formatting, prefixed with the
                // localized label.
                lb_init_price.text = string.Format("{0}: {1}{2}", originalPriceConfigData.value, m_cpd.init_price / 100f, rmbConfigData.value);
            } else if (m_cpd.init_price >= 10) {
                lb_init_price.text = string.Format("{0}: 0.{1}{2}", originalPriceConfigData.value, m_cpd.init_price, rmbConfigData.value);
            } else {
                lb_init_price.text = string.Format("{0}: 0.0{1}{2}", originalPriceConfigData.value, m_cpd.init_price, rmbConfigData.value);
            }

            // When there is no discount, the original price is hidden so only one price shows.
            if (m_cpd.price == m_cpd.init_price) {
                lb_init_price.gameObject.SetActive(false);
            }
        } else {
            // Non-money prices show the sp icon and move the price label 24 units right to make
            // room. They also never show an original price.
            sp.SetActive(true);
            lb_init_price.gameObject.SetActive(false);
            lb_price.transform.localPosition = new Vector3(24, 0, 0);

            if (m_cpd.price >= 100) {
                // Integer division here. A price of 300 shows as 3, and a price of 350 also shows
                // as 3.
                lb_price.text = string.Format("{0}", m_cpd.price / 100);
            } else if (m_cpd.price >= 10) {
                lb_price.text = string.Format("0.{0}", m_cpd.price / 10);
            } else {
                lb_price.text = string.Format("0.0{0}", m_cpd.price);
            }
        }

        // desc_flag
        if (m_cpd.desc_flag == 1) { // show desc
            // Description mode: all gift slots are hidden, the bg2 background is used and the name
            // moves down to y 25 to leave room for the description.
            for (var i = 0; i < objs.Length; i++) {
                objs[i].SetActive(false);
            }
            bg.gameObject.SetActive(false);
            bg2.gameObject.SetActive(true);
            lb_desc.gameObject.SetActive(true);
            lb_name.transform.localPosition = new Vector3(-166, 25, 0);
        } else {
            bg.gameObject.SetActive(true);
            bg2.gameObject.SetActive(false);
            lb_desc.gameObject.SetActive(false);
            lb_name.transform.localPosition = new Vector3(-166, 35, 0);
            // Slots are cleared before filling, so gifts from an earlier Refresh of this widget do
            // not stay visible.
            for (var i = 0; i < objs.Length; i++) {
                objs[i].gameObject.SetActive(false);
            }

            if (m_cpd.GetGiftItems() != null) {
                // Six gifts give a length of 4, and two gifts give 2.
                var length = m_cpd.GetGiftItems().Count <= 4 ? m_cpd.GetGiftItems().Count : 4;

                for (var i = 0; i < length; i++) {
                    var data = m_cpd.GetGiftItems()[i];
                    var item_data = ConfigItemDataMgr.Get(data.base_id);
                    // A gift id is looked up first as an item and then as a player. If it is
                    // neither, slot i stays hidden and the next gift still uses slot i+1, which
                    // leaves a gap.
                    if (item_data != null) {
                        sprites[i].spriteName = item_data.icon;
                        lb_nums[i].text = string.Format("{0}", m_cpd.GetGiftItems()[i].num);
                        objs[i].gameObject.SetActive(true);
                    } else {
                        var player_data = ConfigPlayerDataMgr.Get(data.base_id);
                        if (player_data != null) {
                            sprites[i].spriteName = player_data.icon;
                            lb_nums[i].text = string.Format("{0}", m_cpd.GetGiftItems()[i].num);
                            objs[i].gameObject.SetActive(true);
                        }
                    }
                }
            } else {
                // With no gift list at all, the name is centred vertically at y 0.
                lb_name.transform.localPosition = new Vector3(-166, 0, 0);
            }
        }

        // Quota 0 always stays buyable. Quota 1 is sold out after any recorded purchase. Quota 2
        // allows quota_num purchases per day.
        if (m_cpd.quota == 0) {
            btn_buy.SetActive(true);
            btn_sellout.SetActive(false);
        } else if (m_cpd.quota == 1) {
            var data = GameData.GetPurchaseDataById(m_cpd.id);
            if (data != null) {
                Logger.Debug("m_cpd.id == " + m_cpd.id + "data.buy_num = " + data.buy_num);
            }

            if (data != null && data.buy_num >= 1) {
                btn_buy.SetActive(false);
                btn_sellout.SetActive(true);
                lb_init_price.gameObject.SetActive(false);
            } else {
                btn_buy.SetActive(true);
                btn_sellout.SetActive(false);
            }
        } else if (m_cpd.quota == 2) {
            var data = GameData.GetPurchaseDataById(m_cpd.id);
            // The daily limit applies only when the last purchase is on the current day, that is
            // when DiffDay is 0. With quota_num 3: three buys today shows sold out, but three buys
            // on an earlier day shows buy again.
            if (data != null && GameMgr.DiffDay(data.buy_timestamp) == 0 && data.buy_num >= m_cpd.quota_num) {
                btn_buy.SetActive(false);
                btn_sellout.SetActive(true);
                lb_init_price.gameObject.SetActive(false);
            } else {
                btn_buy.SetActive(true);
                btn_sellout.SetActive(false);
            }
        }

        // For this single entry id, a badge shows the player's stock of the listed item id. The
        // badge is hidden when the stock is zero.
        if (m_cpd.id == 40060203) {
            sp_count.gameObject.SetActive(GameData.GetItemNum(21005) != 0);
            lb_num.text = string.Format("{0}", GameData.GetItemNum(21005));
        } else {
            sp_count.gameObject.SetActive(false);
        }

        // These id checks run after the quota logic and only ever force the sold-out state.
        if (m_cpd.id == 40060305) {
            if (GameData.GetPlayerLevel(10005) >= 1) {
                btn_buy.SetActive(false);
                btn_sellout.SetActive(true);
                lb_init_price.gameObject.SetActive(false);
            }
        } else if (m_cpd.id == 40060303 || m_cpd.id == 40060801) {
            if (GameData.globalData.tili_infinite == 1) {
                btn_buy.SetActive(false);
                btn_sellout.SetActive(true);
                lb_init_price.gameObject.SetActive(false);
            }
        } else if (m_cpd.id == 40060307 || m_cpd.id == 40060306) {
            // These two entries stay buyable only while at least one player among the gifts has a
            // level of 0 or less. Once every gifted player is owned, the entry shows as sold out.
            // This branch calls Count on GetGiftItems without a null check.
            var findLeastOne = false;
            var cur_gift_list = m_cpd.GetGiftItems();
            for (var i = 0; i < cur_gift_list.Count; i++) {
                var data1_1 = cur_gift_list[i];
                if (ConfigPlayerDataMgr.IsPlayer(data1_1.base_id)) {
                    if (GameData.GetPlayerLevel(cur_gift_list[i].base_id) <= 0) {
                        findLeastOne = true; // 有碎片未集满x个
                        break;
                    }
                }
            }
            if (!findLeastOne) {
                btn_buy.SetActive(false);
                btn_sellout.SetActive(true);
                lb_init_price.gameObject.SetActive(false);
            }
            // For this id the bg background is forced regardless of desc_flag.
            if (m_cpd.id == 40060307) {
                bg.gameObject.SetActive(true);
                bg2.gameObject.SetActive(false);
            }
        }
    }

    private void OnClickBuy(GameObject go) {
        SoundManager.PlayBtnClickSnd();
        // Set before any check, because PurchaseWindow.RewardForPurchase and the fast-purchase
        // flow read CurPurchaseData rather than this item.
        ConfigPurchaseDataMgr.CurPurchaseData = m_cpd;
        if (m_cpd.GetGiftItems() != null) {
            // Only the first gift decides the pre-purchase checks below.
            var gift = m_cpd.GetGiftItems()[0];
            //tili
            if (gift.base_id == 3) {
                // Purchases of the gift with base_id 3 are refused when that resource is already
                // infinite, or when the current amount already reaches the configured
                // tili_quota_num.
                var int2 = ConfigConstantDataMgr.GetInt("tili_quota_num");
                if (GameData.globalData.tili_infinite != 0) {
                    var data1 = ConfigMultilingualDataMgr.Get(63); //您已经拥有无限体力了
                    TipsWindow.Open(data1.value);
                    return;
                }
                if (GameData.globalData.tili >= int2) {
                    var data1 = ConfigMultilingualDataMgr.Get(64); //您已经拥有 tili_quota_num' 体力,无需购买
                    TipsWindow.Open(data1.value);
                    return;
                }
            }
            //double gold
            if (gift.base_id == 12) {
                // A doublegold_infinite value of 2 marks the permanent double gold as owned, so
                // buying it again is refused with a tip.
                if (GameData.globalData.doublegold_infinite == 2) {
                    var data1 = ConfigMultilingualDataMgr.Get(63); //您已经拥有无限体力了
                    TipsWindow.Open("已买过永久双倍金币");
                    return;
                }
            }
        }
        if (m_cpd.price_type == (int)ConfigPurchaseDataMgr.PriceType.Diamond) {
            var num = GameData.GetItemNum(1/* 钻石 */);
            // Diamond prices are also stored in hundredths. For example, a price of 500 costs 5
            // diamonds, and holding 3 leaves a shortfall of 2.
            if (num < m_cpd.price / 100) {
                ConfigTipsData tips_data = null;
                // The shortfall dialogs run only when price_type equals 2.
                if (m_cpd.price_type == 2) {
                    // Looks up a purchase id bound to item 1 for the missing amount, for example
                    // 2. A result of 0 means no package, which leads to the plain shortage dialog.
                    var purchase_confirm_id = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, m_cpd.price / 100 - num);
                    var fast_purchase_data = ConfigPurchaseDataMgr.Get(purchase_confirm_id);
                    //绑定
                    if (ConfigConstantDataMgr.IsInPurchaseBindTime((int) Singleton<Clock>.Instance.seconds) && purchase_confirm_id != 0 && fast_purchase_data != null) {
                        tips_data = ConfigTipsDataMgr.Get(10024); // 快速购买确认框
                        var data = ConfigMultilingualDataMgr.Get(19);
                        // sdk_logic picks the top-up flow. NoIntercept shows a confirm box and
                        // buys on Ok. Singal shows the same box and also schedules an automatic
                        // purchase. SDK buys at once with no dialog.
                        if (ConfigGiftDefaultDataMgr.sdk_logic == (int)ConfigGiftDefaultData.SDKIntercept.NoIntercept) { // 正常购买逻辑
                            MessageBox.Open(tips_data.caption, string.Format(tips_data.content, fast_purchase_data.name, fast_purchase_data.name, fast_purchase_data.GetFirstItemNum()).Replace("\\n", "\n"),
                                string.Format("￥ {0}{1}", fast_purchase_data.price / 100, data.value),
                                null, MessageBox.Mode.Ok, arr => {
                                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                                    PluginRequest.Instance.Purchase(fast_purchase_data, string.Empty);
                                });
                        } else if (ConfigGiftDefaultDataMgr.sdk_logic == (int)ConfigGiftDefaultData.SDKIntercept.Singal) {
                            MessageBox.Open(tips_data.caption, string.Format(tips_data.content, fast_purchase_data.name, fast_purchase_data.name, fast_purchase_data.GetFirstItemNum()),
                                string.Format("￥ {0}{1}", fast_purchase_data.price / 100, data.value),
                                null, MessageBox.Mode.Ok, arr => {
                                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                                    PluginRequest.Instance.Purchase(fast_purchase_data, string.Empty);
                                });
                            // Set before DelayClickPurchase because that coroutine buys
                            // curPurchaseData after its delay, but only if a MessageBox is still
                            // open.
                            SingletonWindow<PurchaseWindow>.Instance.curPurchaseData = fast_purchase_data;
                            SingletonWindow<PurchaseWindow>.Instance.DelayClickPurchase();
                        } else if (ConfigGiftDefaultDataMgr.sdk_logic == (int)ConfigGiftDefaultData.SDKIntercept.SDK) {
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
                            PluginRequest.Instance.Purchase(fast_purchase_data, string.Empty);
                        }
                    } else {
                        tips_data = ConfigTipsDataMgr.Get(10013); // 钻石不足
                        // On Ok, the shop switches to its diamond tab if it is open, or opens on
                        // that tab otherwise.
                        MessageBox.Open(tips_data.caption, tips_data.content, MessageBox.Mode.OkCancel, arr => {
                            if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened) {
                                SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                            } else if (SingletonWindow<ShopWindow>.Instance != null) {
                                SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond, null, false);
                            }
                        });
                    }
                    // After any shortfall handling the click ends here, with nothing deducted.
                    return;
                }
            } else {
                if (m_cpd.GetGiftItems() != null) {
                    // Double gold bought with diamonds is completed entirely here. The code
                    // deducts the cost, sets the permanent flag, records one purchase for the
                    // quota checks and then redraws.
                    if (m_cpd.GetGiftItems()[0].base_id == 12) {
                        GameData.SetItemNum(1, GameData.GetItemNum(1) - m_cpd.price / 100);
                        GameData.AddSpeedDiamond(m_cpd.price / 100);
                        GameData.globalData.doublegold_infinite = 2;
                        SingletonWindow<RewardWindow>.Instance.Open((int)ConfigRewardDataMgr.RewardType.Diamond);
                        GameData.SetPurchaseData(m_cpd.id, (int) Singleton<Clock>.Instance.seconds, 1);
                        Refresh();
                        return;
                    }
                }
                // Any other diamond purchase deducts locally, reports the spend to the plugin,
                // opens the reward window and redraws this entry.
                GameData.SetItemNum(1, GameData.GetItemNum(1) - m_cpd.price / 100);
                GameData.AddSpeedDiamond(m_cpd.price / 100);
                //sdk
                PluginRequest.Instance.ConsumeItem("1", "钻石", m_cpd.price / 100, "购买" + m_cpd.name);
                SingletonWindow<RewardWindow>.Instance.Open((int) ConfigRewardDataMgr.RewardType.Diamond);
                Refresh();
            }
        } else {
            // Money-priced entries go to the platform purchase. The action flag is set first so
            // the response handler treats the result as a purchase.
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Purchase;
            PluginRequest.Instance.Purchase(m_cpd, string.Empty);
        }
    }

    /// <summary>
    /// Destroys the whole GameObject of this entry, not just the component.
    /// </summary>
    public void Destory() {
        Destroy(gameObject);
    }
}
