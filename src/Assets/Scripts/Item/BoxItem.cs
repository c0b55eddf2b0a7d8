/*
 * Drives one treasure-box slot on a result screen, talking to whichever of KupaoResultWindow or
 * LevelResultWindow is open, with KupaoResultWindow checked first in most places. The constructor
 * finds child widgets under the given panel, wires a click on the closed box, and fills icon, name
 * and count from the box's configured item. A click looks up the diamond cost for the window's
 * current ClickTime. With enough diamonds, OpenTreasureBox draws a reward, updates diamonds and
 * inventory, reports both and notifies the window; otherwise the window is paused and a bound
 * purchase or the shop is offered. StartAni, ResetAni and ShowIcon are public animation steps
 * around this.
 */
using System;
using UnityEngine;

public class BoxItem {

    /// <summary>
    /// 父节点
    /// </summary>
    private GameObject m_panel;
    /// <summary>
    /// 没开启的宝箱
    /// </summary>
    private GameObject m_box_close;
    /// <summary>
    /// 开启后的宝箱
    /// </summary>
    private GameObject m_box_open;
    /// <summary>
    /// 图标
    /// </summary>
    private UISprite icon;
    /// <summary>
    /// 图标背景
    /// </summary>
    private UISprite iconBg;
    /// <summary>
    /// 名字
    /// </summary>
    private UILabel name;
    /// <summary>
    /// 数量
    /// </summary>
    private UILabel lb_num;
    /// <summary>
    /// 宝箱数据
    /// </summary>
    private ConfigTreasureboxData m_data;
    /// <summary>
    /// 是第几个宝箱
    /// </summary>
    private int m_index;

    /// <summary>
    /// Loaded once in OpenTreasureBox; later opens reactivate the existing instance instead of
    /// loading again.
    /// </summary>
    private GameObject _effectForOpenBox = null;
    /// <summary>
    /// Created by ResetAni at a fixed offset under the panel, and hidden again when the box is
    /// opened.
    /// </summary>
    private GameObject _effectForShouZhi = null;
    /// <summary>
    /// The "quan" child; only ResetAni turns it on.
    /// </summary>
    private GameObject _boxBg;

    /// <summary>
    /// Guards OpenTreasureBox so one BoxItem grants its reward at most once; nothing in this class
    /// sets it back to false after construction.
    /// </summary>
    private bool isOpen = false;

    /// <summary>
    /// Init must run before ChangeState, because ChangeState uses the widgets Init finds.
    /// ChangeState(false) starts with the closed-box object hidden, the open one shown and the
    /// click collider disabled.
    /// </summary>
    public BoxItem(GameObject panel,ConfigTreasureboxData data,int index) {
        this.m_panel = panel;
        this.m_data = data;
        this.m_index = index;
        Init();
        ChangeState(false);
        isOpen = false;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init() {
        // Paths are relative to m_panel, and the later methods use these results directly, so the
        // panel layout must contain every one of these children.
        m_box_close = Utils.Find(m_panel, "box_close");
        m_box_open = Utils.Find(m_panel, "box_open");
        icon = Utils.Find<UISprite>(m_panel, "sp/icon");
        iconBg = Utils.Find<UISprite>(m_panel, "sp/icon/iconbg");
        name = Utils.Find<UILabel>(m_panel, "sp/lb_name");
        lb_num = Utils.Find<UILabel>(m_panel, "sp/icon/lb_num");
        _boxBg = Utils.Find(m_panel, "quan");
        // The listener sits on the closed-box object, whose BoxCollider is what ChangeClickState
        // toggles; clicks arrive only while that object is active and its collider enabled.
        UIEventListener.Get(m_box_close).onClick = OnClickBox;

        // For these two item ids the icon background is hidden; OpenTreasureBox repeats the same
        // check for the item it draws.
        if (m_data.item_id == 22001 || m_data.item_id == 22002)
        {
            iconBg.gameObject.SetActive(false);
        }
        else
        {
            iconBg.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 转化状态
    /// </summary>
    public void ChangeState(bool isShow) {
        // isShow true shows the closed box and hides the open one, false the reverse. Either way
        // the collider is switched off, so ChangeClickState(true) must follow for the box to take
        // clicks.
        m_box_close.SetActive(isShow);
        m_box_open.SetActive(!isShow);
        ChangeClickState(false);
        // Text comes from the constructor's m_data, not from the item OpenTreasureBox draws, so
        // calling this after opening puts the configured item back on display.
        ConfigItemData data = ConfigItemDataMgr.Get(m_data.item_id);
        icon.spriteName = data.icon;
        name.text = string.Format("{0}", data.name);
        lb_num.text = string.Format("{0}", m_data.num);
    }

    /// <summary>
    /// 展示开启后的宝箱
    /// </summary>
    public void ShowOpenBox(bool isShow) {
        m_box_open.SetActive(isShow);
    }

    /// <summary>
    /// 是否开启点击按钮
    /// </summary>
    public void ChangeClickState(bool isClick) {
        // Needs a BoxCollider on the closed-box object.
        m_box_close.GetComponent<BoxCollider>().enabled = isClick;
    }

    /// <summary>
    /// 宝箱弹出动画
    /// </summary>
    public void StartAni() {
        icon.gameObject.SetActive(false);
        name.gameObject.SetActive(false);

        // Every TweenPosition on the panel restarts from its start value; icon and name stay
        // hidden until ShowIcon turns them back on.
        TweenPosition[] tweenPos = m_panel.GetComponents<TweenPosition>();

        for (int i = 0; i < tweenPos.Length; i++) {
            tweenPos[i].ResetToBeginning();
            tweenPos[i].PlayForward();
        }
    }


    /// <summary>
    /// Stops the panel tweens by disabling them where they stand rather than rewinding them, then
    /// shows the effect and the "quan" background.
    /// </summary>
    public void ResetAni()
    {
        TweenPosition[] tweenPos = m_panel.GetComponents<TweenPosition>();

        for (int i = 0; i < tweenPos.Length; i++)
        {
            tweenPos[i].enabled = false;
        }

        if (_effectForShouZhi == null)
        {
            // The field is assigned only inside the load callback, so the effect appears once
            // loading completes.
            Singleton<AssetMgr>.Instance.LoadEffect("ui_goumaishouzhi_effect02", delegate(GameObject prefab)
            {
                _effectForShouZhi = Utils.Instantiate(prefab, m_panel.transform);
                _effectForShouZhi.transform.localPosition = new Vector3(24, -135, 0);
                _effectForShouZhi.SetActive(true);
            });
        }
        else
        {
            _effectForShouZhi.SetActive(true);
        }

        _boxBg.SetActive(true);
    }


    /// <summary>
    /// 显示Icon
    /// </summary>
    public void ShowIcon() {
        icon.gameObject.SetActive(true);
        name.gameObject.SetActive(true);
        // Puts the icon into a fixed state before the tween: full white, scale 1.25, at (12, 0,
        // 0), which is also the tween's from value, so it starts without a jump.
        icon.color = Color.white;
        icon.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
        icon.transform.localPosition = new Vector3(12, 0, 0);

        TweenPosition iconTween = icon.gameObject.GetComponent<TweenPosition>();
        // The icon rises 40 units, from (12, 0, 0) to (12, 40, 0), over 0.3 seconds with no delay.
        iconTween.from = new Vector3(12, 0, 0);
        iconTween.to = new Vector3(12, 40, 0);
        iconTween.delay = 0;
        iconTween.duration = 0.3f;
        iconTween.PlayForward();
        // When the rise ends, the open result window's button state is turned back on, undoing the
        // ChangeBtnState(false) from OpenTreasureBox, and the tween is disabled.
        iconTween.SetOnFinished(() =>
        {
            if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
            {
                SingletonWindow<KupaoResultWindow>.Instance.ChangeBtnState(true);
            }
            else if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
            {
                SingletonWindow<LevelResultWindow>.Instance.ChangeBtnState(true);
            }
            icon.gameObject.GetComponent<TweenPosition>().enabled = false;

        });

        // TweenScale and TweenAlpha are disabled so they no longer drive the values set above;
        // both components must exist on the icon.
        icon.gameObject.GetComponent<TweenScale>().enabled = false;
        icon.gameObject.GetComponent<TweenAlpha>().enabled = false;
    }

    /// <summary>
    /// 点击按钮
    /// </summary>
    private void OnClickBox(GameObject go)
    {
        SoundManager.PlayAudio("kaibaoxiang");
        // If neither window is open, cost stays 0, so the diamond check below passes.
        int cost = 0;
        if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
        {
            // The key is built from ClickTime + 1: ClickTime 0 gives "box_cost_1", and the capped
            // ClickTime 3 gives "box_cost_4". clickBoxIndex records which slot was clicked.
            cost = ConfigConstantDataMgr.GetInt(string.Format("box_cost_{0}", SingletonWindow<KupaoResultWindow>.Instance.ClickTime + 1));
            SingletonWindow<KupaoResultWindow>.Instance.clickBoxIndex = m_index;
        }
        else if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
        {
            cost = ConfigConstantDataMgr.GetInt(string.Format("box_cost_{0}", SingletonWindow<LevelResultWindow>.Instance.ClickTime + 1));
            SingletonWindow<LevelResultWindow>.Instance.clickBoxIndex = m_index;
        }

        if (GameData.GetItemNum(GameData.ItemIdType.Diamond) >= cost)
        {
            OpenTreasureBox();
        }
        else
        {
            if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
            {
                SingletonWindow<KupaoResultWindow>.Instance.onPause();
            }
            else if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
            {
                SingletonWindow<LevelResultWindow>.Instance.onPause();
            }
            // Example: cost 20 with 5 diamonds looks up a purchase bound to diamonds for the
            // shortfall of 15. A purchaseId of 0 or missing data falls through to the shop tip.
            int purchaseId = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(GameData.ItemIdType.Diamond, cost - GameData.GetItemNum(GameData.ItemIdType.Diamond));
            ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchaseId);
            // The bound offer is made only inside the purchase-bind time for the current Clock
            // seconds. sdk_logic picks the flow: 0 shows a confirm dialog then buys, 1 shows the
            // same dialog and also asks the window to delay the click, 2 buys at once with no
            // dialog; other values do nothing beyond the pause above.
            if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseId != 0 && data != null)
            {
                if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                {
                    ConfigTipsData tipData = ConfigTipsDataMgr.Get(10024);
                    MessageBox.Open(
                        tipData.caption,
                        string.Format(tipData.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"),
                        string.Format("￥ {0}元", data.price / 100),
                        null,
                        MessageBox.Mode.Ok,
                        arr =>
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = data;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBox;
                            PluginRequest.Instance.Purchase(data);
                        });
                }
                else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                {
                    ConfigTipsData tipData = ConfigTipsDataMgr.Get(10024);
                    MessageBox.Open(
                        tipData.caption,
                        string.Format(tipData.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"),
                        string.Format("￥ {0}元", data.price / 100),
                        null,
                        MessageBox.Mode.Ok,
                        arr =>
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = data;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBox;
                            PluginRequest.Instance.Purchase(data);
                        });

                    // CurPurchaseData is set here before the dialog is answered, then the open
                    // window's DelayMessageBoxClick runs; this branch checks LevelResultWindow
                    // first.
                    ConfigPurchaseDataMgr.CurPurchaseData = data;

                    if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<LevelResultWindow>.Instance.DelayMessageBoxClick();
                    }
                    else if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<KupaoResultWindow>.Instance.DelayMessageBoxClick();
                    }
                }
                else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                {
                    ConfigPurchaseDataMgr.CurPurchaseData = data;
                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_TreasureBox;
                    PluginRequest.Instance.Purchase(data);
                }
            }
            else
            {
                // Outside the bind time or without an offer, tip 10013 asks OK/Cancel; its
                // callback switches an already open shop to the diamond tab, or opens the shop at
                // that tab.
                ConfigTipsData data1 = ConfigTipsDataMgr.Get(10013);
                MessageBox.Open(data1.caption, data1.content, MessageBox.Mode.OkCancel,
                arr =>
                {
                    if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                    }
                    else if (SingletonWindow<ShopWindow>.Instance != null)
                    {
                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond, null, false);
                    }
                });
            }
        }
    }

    public void OpenTreasureBox()
    {
        // Public, so it can be reached outside the click path; isOpen stops a second grant.
        if (isOpen)
        {
            return;
        }

        isOpen = true;

        int cost = 0;

        if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
        {
            // Cost is computed again from the same ClickTime, so this must come before ClickTime
            // is incremented further down.
            cost =ConfigConstantDataMgr.GetInt(string.Format("box_cost_{0}", SingletonWindow<KupaoResultWindow>.Instance.ClickTime + 1));
        }
        else if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
        {
            cost = ConfigConstantDataMgr.GetInt(string.Format("box_cost_{0}", SingletonWindow<LevelResultWindow>.Instance.ClickTime + 1));
        }

        m_box_close.SetActive(false);
        // The reward is taken from ConfigTreasureboxDataMgr and removed from it; m_data is not
        // used here, so the icon, name and count switch to the drawn item.
        ConfigTreasureboxData boxData = ConfigTreasureboxDataMgr.GetDataByIndex();
        ConfigTreasureboxDataMgr.RemoveData(boxData);
        ConfigItemData data = ConfigItemDataMgr.Get(boxData.item_id);
        icon.spriteName = data.icon;
        if (boxData.item_id == 22001 || boxData.item_id == 22002)
        {
            iconBg.gameObject.SetActive(false);
        }
        else
        {
            iconBg.gameObject.SetActive(true);
        }
        name.text = string.Format("{0}", data.name);
        lb_num.text = string.Format("{0}", boxData.num);

        // Subtracts the cost, adds the drawn item and passes the cost to AddSpeedDiamond.
        GameData.SetItemNum(GameData.ItemIdType.Diamond, GameData.GetItemNum(GameData.ItemIdType.Diamond) - cost);
        GameData.AddItem(boxData.item_id, boxData.num);
        GameData.AddSpeedDiamond(cost);

        // Reports the item gained, then the diamonds spent under item id "1".
        PluginRequest.Instance.GetItem(boxData.item_id.ToString(), data.name, boxData.num, "宝箱获得");
        PluginRequest.Instance.ConsumeItem("1", "钻石", cost, "抽取宝箱");

        if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
        {
            // ClickTime goes up by one and is clamped to 3, so 2 becomes 3 and 3 stays 3;
            // UpdateClickPay refreshes the price, and the button stays off until ShowIcon's tween
            // turns it back on.
            ++ SingletonWindow<KupaoResultWindow>.Instance.ClickTime;

            if (SingletonWindow<KupaoResultWindow>.Instance.ClickTime >= 3)
            {
                SingletonWindow<KupaoResultWindow>.Instance.ClickTime = 3;
            }
            SingletonWindow<KupaoResultWindow>.Instance.UpdateClickPay(SingletonWindow<KupaoResultWindow>.Instance.ClickTime);
            SingletonWindow<KupaoResultWindow>.Instance.ChangeBtnState(false);
        }
        else if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
        {
            ++SingletonWindow<LevelResultWindow>.Instance.ClickTime;

            if (SingletonWindow<LevelResultWindow>.Instance.ClickTime >= 3)
            {
                SingletonWindow<LevelResultWindow>.Instance.ClickTime = 3;
            }
            SingletonWindow<LevelResultWindow>.Instance.UpdateClickPay(SingletonWindow<LevelResultWindow>.Instance.ClickTime);
            SingletonWindow<LevelResultWindow>.Instance.ChangeBtnState(false);
        }

        // On the first open the effect loads asynchronously, and the window's OnClickBox is called
        // only inside that callback; later opens just reactivate the effect and do not call
        // OnClickBox from here.
        if (_effectForOpenBox == null)
        {
            Singleton<AssetMgr>.Instance.LoadEffect("ui_box01_effect001", delegate(GameObject prefab)
            {
                _effectForOpenBox = Utils.Instantiate(prefab, m_panel.transform);
                _effectForOpenBox.transform.localPosition = new Vector3(0, -20, 0);
                _effectForOpenBox.SetActive(true);

                if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
                {
                    SingletonWindow<LevelResultWindow>.Instance.OnClickBox();
                }
                else if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
                {
                    SingletonWindow<KupaoResultWindow>.Instance.OnClickBox();
                }

            });
        }
        else
        {
            _effectForOpenBox.SetActive(true);
        }

        if (_effectForShouZhi != null)
        {
            _effectForShouZhi.SetActive(false);
        }

        // AddBoxReward runs right away, before the effect's load callback; this block checks
        // LevelResultWindow first.
        if (SingletonWindow<LevelResultWindow>.Instance != null && SingletonWindow<LevelResultWindow>.Instance.IsOpened)
        {
            SingletonWindow<LevelResultWindow>.Instance.AddBoxReward(boxData.item_id, boxData.num);
        }
        else if (SingletonWindow<KupaoResultWindow>.Instance != null && SingletonWindow<KupaoResultWindow>.Instance.IsOpened)
        {
            SingletonWindow<KupaoResultWindow>.Instance.AddBoxReward(boxData.item_id, boxData.num);
        }
    }
}
