/*
 * Shows a popup grid of rewards and, for the reward kinds read from local config, also grants
 * them. Open(type, ...) fills pbriServerData in one of two ways. Types 0, 1 and 6 filter a list
 * the caller supplies. Types 2 to 5 call a helper that reads config, adds the items to GameData
 * and reports each gain through PluginRequest. The window opens only if something displayable
 * remains. A call made while the window is open is queued in closeHandle and replayed by Close,
 * which runs one queued handler per close. OnActive lays out one reused item clone per entry and
 * fills it through RewardItem.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RewardWindow : SingletonWindow<RewardWindow>
{
    /// <summary>
    /// Hidden template row that is cloned for each reward; OnStart hides it so only the clones
    /// show.
    /// </summary>
    private GameObject itemTemplate;

    /// <summary>
    /// Clones persist across openings and are added only when a longer list arrives; OnActive hides
    /// the surplus.
    /// </summary>
    private List<GameObject> itemList = new List<GameObject>();
    private int m_type;
    /// <summary>
    /// Entries to display, rebuilt on each Open and read by OnActive.
    /// </summary>
    private List<pbRewardItem> pbriServerData = new List<pbRewardItem>();

    private UILabel _tipLabel;
    private UILabel _titleLabel;

    /// <summary>
    /// First-in, first-out callbacks; each Close runs only the first one.
    /// </summary>
    private List<Utils.VoidHandle> closeHandle = new List<Utils.VoidHandle>();

    private GameObject btn_ok;

    /// <summary>
    /// Indexed by seriesType in OnActive: row 0 is for one reward, 1 for two, 2 for three or more.
    /// </summary>
    Vector3[] initPos = { new Vector3(-80.0f, 105.0f, 0.0f), new Vector3(-50.0f, 180.0f, 0.0f), new Vector3(-50.0f, 240.0f, 0.0f) };
    Vector2[] interval = { new Vector2(0.0f, 0.0f), new Vector2(0.0f, -135.0f), new Vector2(0.0f, -135.0f) };

    private string _tip = string.Empty;
    private string _title = string.Empty;

    private bool isShowReward = true;

    public static class RewardType { public const int Msg = 3; }  // 购买礼包
    public static class SkipBtn { public const int Visable = 6; } // 奖励列表

    public RewardWindow()
        : base(WindowDef.LayerType.Panel5)
    {
    }

    public override string Bundle
    {
        get { return "RewardWindow"; }
    }
    
    protected override void OnStart()
    {
        base.OnStart();

        _tipLabel = Find<UILabel>("AnchorC/Center/Panel/Tip");
        _titleLabel = Find<UILabel>("AnchorC/Center/Panel/Sprite/lab_title");

        itemTemplate = Find("AnchorC/Center/Panel/Item");
        itemTemplate.SetActive(false);

        btn_ok = Find("AnchorC/Center/Panel/BtnOk");
        // The OK button is the only close control wired here; clicking it runs Close and with it
        // the next queued handler.
        Register(btn_ok).onClick = OnClickBg;
    }

    public void Open(int type, pbRewardItemList rewardList = null, string tip = "")
    {
        // A call made while the window is open waits for the next Close. The closure keeps these
        // arguments, so the list is rebuilt, and any config grants for types 2 to 5 happen, only
        // at that point.
        if (IsOpened)
        {
            closeHandle.Add(delegate()
            {
                Open(type, rewardList, tip);
            });
            return;
        }
        m_type = type;
        // Clearing first means a call that adds nothing leaves the list empty and the window
        // unopened.
        pbriServerData.Clear();

        _tip = tip;
        // Default title from the multilingual table; type 0 replaces it below.
        _title = ConfigMultilingualDataMgr.Get(7).value;

        // 0 instance 副本排行榜奖励
        // 1 rank排行榜奖励
        // 2 签到奖励
        // 3 购买礼包 
        // 4 购买道具
        // 5 副本三星奖励

        // 奖励为默认奖励
        switch(type)
        {
            case 0:
                {
                    _title = ConfigMultilingualDataMgr.Get(79).value;
                    // Filter shared by types 0, 1 and 6: keep an entry that is an item with a
                    // non-empty icon, or else one that has a player config, and drop the rest.
                    // rewardList must be non-null for these types.
                    for (int i = 0; i < rewardList.reward_list.Count; i++)
                    {
                        pbRewardItem d = rewardList.reward_list[i];
                        ConfigItemData config1 = ConfigItemDataMgr.Get(d.base_id);
                        if (config1 != null && !config1.icon.Equals(string.Empty))
                        {
                            pbriServerData.Add(d);
                        }
                        else
                        {
                            ConfigPlayerData config2 = ConfigPlayerDataMgr.Get(d.base_id);
                            if(config2 != null)
                            {
                                pbriServerData.Add(d);
                            }
                        }
                    }
                }
                break;
            case 1:
                {
                    for (int i = 0; i < rewardList.reward_list.Count; i++)
                    {
                        pbRewardItem d = rewardList.reward_list[i];
                        ConfigItemData config1 = ConfigItemDataMgr.Get(d.base_id);
                        if (config1 != null && !config1.icon.Equals(string.Empty))
                        {
                            pbriServerData.Add(d);
                        }
                        else
                        {
                            ConfigPlayerData config2 = ConfigPlayerDataMgr.Get(d.base_id);
                            if (config2 != null)
                            {
                                pbriServerData.Add(d);
                            }
                        }
                    }
                }
                break;
            case 2:
                {
                    // Types 2 to 5 ignore rewardList and read config instead, granting the rewards
                    // as they build the list.
                    GetLoginRewardList();
                }
                break;
            case 3:
                {
                    GetPurchaseRewardList();
                }
                break;
            case 4:
                {
                    GetPurchaseShopRewardList();       
                }
                break;
            case 5:
                {
                    GetDungeonStarRewardList();
                }
                break;
            case 6:
                {
                    for (int i = 0; i < rewardList.reward_list.Count; i++)
                    {
                        pbRewardItem d = rewardList.reward_list[i];
                        ConfigItemData config1 = ConfigItemDataMgr.Get(d.base_id);
                        if (config1 != null && !config1.icon.Equals(string.Empty))
                        {
                            pbriServerData.Add(d);
                        }
                        else
                        {
                            ConfigPlayerData config2 = ConfigPlayerDataMgr.Get(d.base_id);
                            if (config2 != null)
                            {
                                pbriServerData.Add(d);
                            }
                        }
                    }
                }
                break;
        }

        // 如果奖励列表是空的  不打开奖励面板
        if (pbriServerData == null || pbriServerData.Count < 1)
        {
            // Also reached for a type outside 0 to 6, which adds nothing; queued handlers are left
            // as they are. Rewards granted by the type 2 to 5 helpers stay granted even when
            // nothing shows, such as a login reward that is a player.
            return;
        }

        Open();
    }

    public void Open(List<ItemData> rewardList)
    {
        // Converts the plain list into the server format and shows it as type 1, so it passes the
        // same filter.
        pbRewardItemList pbRiL = new pbRewardItemList();
        {
            for (int i = 0; i < rewardList.Count; ++i)
            {
                pbRewardItem pbRi = new pbRewardItem();
                pbRi.base_id = rewardList[i].id;
                pbRi.num = rewardList[i].num;
                pbRiL.reward_list.Add(pbRi);
            }
        }

        Open(1, pbRiL, string.Empty);
    }

    public void OpenByType(int type,List<ItemData> rewardList)
    {
        pbRewardItemList pbRiL = new pbRewardItemList();
        {
            for (int i = 0; i < rewardList.Count; ++i)
            {
                pbRewardItem pbRi = new pbRewardItem();
                pbRi.base_id = rewardList[i].id;
                pbRi.num = rewardList[i].num;
                pbRiL.reward_list.Add(pbRi);
            }
        }

        Open(type, pbRiL, string.Empty);
    }

    public void OpenByType(int type, List<ItemData> rewardList, string tips)
    {
    }

    /// <summary>
    /// Each time the window becomes active, this plays the gain sound and lays out the current
    /// entries.
    /// </summary>
    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        if (active)
        {
            //发放获得战利品的音效
            SoundManager.PlayAudio("huode");

            // With at least one entry, seriesType is 0, 1 or 2, picking the layout row for one,
            // two, or three or more rewards.
            int rewardNum = pbriServerData.Count;
            int seriesType = 0;
            if(rewardNum >= 3)
            {
                seriesType = 2;
            }
            else
            {
                seriesType = rewardNum - 1;
            }

            int j = 0;
            for (j = 0; j < rewardNum; j++)
            {
                GameObject go = null;
                if (j >= itemList.Count)
                {
                    go = Utils.Instantiate(itemTemplate, itemTemplate.transform.parent);
                    go.name = string.Format("Item{0}", j);
                    itemList.Add(go);
                }

                itemList[j].SetActive(true);


                // RewardItem writes its data into the clone in its constructor; the instance
                // itself is not kept.
                new RewardItem(itemList[j], pbriServerData[j]);

                // Row j % 3 steps by interval.y and column j / 3 steps by interval.x. With two
                // rewards, seriesType 1 puts item 0 at (-50, 180) and item 1 at (-50, 45).
                itemList[j].transform.localPosition = new Vector3(
                    initPos[seriesType].x + interval[seriesType].x * (j / 3),
                    initPos[seriesType].y + interval[seriesType].y * (j % 3),
                    initPos[seriesType].z);
            }

            // j now equals rewardNum, so this hides clones left over from a longer earlier list.
            for (; j < itemList.Count; j++)
            {
                itemList[j].SetActive(false);
            }

            _tipLabel.text = _tip;
            _titleLabel.text = _title;
            Find<UILabel>("AnchorC/Center/Panel/BtnOk/Label").text = ConfigMultilingualDataMgr.Get(17).value;
        }
    }

    public override void Close()
    {
        base.Close();

        if (closeHandle != null && closeHandle.Count > 0)
        {
            // Removed before it runs, so a handler that reopens the window and queues itself again
            // does not run twice now; any further handlers wait for the next Close.
            Utils.VoidHandle handle = closeHandle[0];
            closeHandle.RemoveAt(0);

            // Run the next queued handler after the reward window is closed
            handle();
        }
    }

    public void AddCloseHandle(Utils.VoidHandle handle)
    {
        Logger.Debug("handle == " + handle + " closeHandle = " + closeHandle);
        if (handle == null || closeHandle == null)
        {
            return;
        }
        // When the window is not open, earlier queued handlers are dropped and only this one
        // remains; while it is open, this one is appended behind the others.
        if (closeHandle != null && !IsOpened)
        {
            closeHandle.Clear();
        }

        closeHandle.Add(handle);
    }

    private void OnClickClose(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }

    private void OnClickBg(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }

    /// <summary>
    /// Binds one reward clone's child widgets by name and fills them from a single reward entry.
    /// </summary>
    public class RewardItem
    {
        public GameObject mGO;
        UISprite icon;
        UILabel lbName;
        UILabel lbNum;
        pbRewardItem pbri;
        UISprite itemBG;
        UISprite petInfor;
        UILabel labName;

        public RewardItem(GameObject go, pbRewardItem pbri)
        {
            this.mGO = go;
            this.pbri = pbri;

            icon = mGO.transform.Find("icon").GetComponent<UISprite>();
            lbName = mGO.transform.Find("name").GetComponent<UILabel>();
            lbNum = mGO.transform.Find("num").GetComponent<UILabel>();

            this.itemBG = mGO.transform.Find("ItemBG").GetComponent<UISprite>();
            this.labName = mGO.transform.Find("lab_name").GetComponent<UILabel>();
            
            Init();
        }

        private void Init()
        {
            // An item config takes priority; a player config is tried only when there is no item
            // row. A count of 0 shows the item name in the count label instead.
            ConfigItemData config1 = ConfigItemDataMgr.Get(pbri.base_id);
            if (config1 != null)
            {
                icon.spriteName = config1.icon;
                lbName.text = config1.name;
                labName.text = config1.name;
                if (pbri.num != 0)
                {
                    lbNum.text = pbri.num.ToString();
                }
                else
                {
                    lbNum.text = config1.name;
                }
            }
            else if (ConfigPlayerDataMgr.IsPlayer(pbri.base_id))
            {
                ConfigPlayerData player = ConfigPlayerDataMgr.Get(pbri.base_id);
                icon.spriteName = player.icon;
                lbName.text = player.name;
                labName.text = player.name;
                lbNum.text = player.name;
            }
            
            // 特殊道具特殊UI处理
            if (pbri.base_id == 11
                || pbri.base_id == 12
                || pbri.base_id == 16
                || pbri.base_id == 17)
            {
                // These ids show the name label instead of the count and draw larger. The else
                // branch resets both because clones are reused for different rewards.
                lbNum.gameObject.SetActive(false);
                labName.gameObject.SetActive(true);

                mGO.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            }
            else
            {
                lbNum.gameObject.SetActive(true);
                labName.gameObject.SetActive(false);

                mGO.transform.localScale = Vector3.one;
            }
        }

        public void Destroy()
        {
            Utils.SafeDestroy(ref mGO);
        }
    }

    // login reward
    private void GetLoginRewardList()
    {
        // Reads the config for the current login day and picks one of three rewards. It gives
        // new_id when the config type is 1 and Buy_Player_Flag is 1. It also gives new_id when the
        // type is 1 and both that day's reward flag and Login_Interrupt are 1. In all other cases
        // it gives item_id. Every branch adds the reward to GameData and reports it.
        ConfigLoginRewardData config = ConfigLoginRewardDataMgr.Get(GameData.signData.Login_Reward_Day);
        pbRewardItem pbri = new pbRewardItem();

        if (config != null)
        {
            // 特殊奖励
            if (config.type == 1 && GameData.signData.Buy_Player_Flag == 1)
            {
                pbri.base_id = config.new_id;
                pbri.num = config.new_num;
                GameData.AddItem(config.new_id, config.new_num);

                // 登录签到领取奖励
                ConfigItemData item = ConfigItemDataMgr.Get(config.new_id);
                if (item != null)
                {
                    PluginRequest.Instance.GetItem(config.new_id.ToString(), item.name, config.new_num, "签到获得");
                }
            }
            else if (config.type == 1 && GameData.signData.GetDayRewardFlag(GameData.signData.Login_Reward_Day) == 1
                                      && GameData.signData.Login_Interrupt == 1)
            {
                // 补领情况下 类型为特殊奖励
                pbri.base_id = config.new_id;
                pbri.num = config.new_num;
                GameData.AddItem(config.new_id, config.new_num);

                ConfigItemData item = ConfigItemDataMgr.Get(config.new_id);
                if (item != null)
                {
                    PluginRequest.Instance.GetItem(config.new_id.ToString(), item.name, config.new_num, "签到获得");
                }
            }
            // 普通奖励
            else
            {
                pbri.base_id = config.item_id;
                pbri.num = config.item_num;
                GameData.AddItem(config.item_id, config.item_num);

                ConfigItemData item = ConfigItemDataMgr.Get(config.item_id);
                if (item != null)
                {
                    PluginRequest.Instance.GetItem(config.item_id.ToString(), item.name, config.item_num, "签到获得");
                }
            }

        }
        else
        {
            // With no config the error is logged and pbri keeps its freshly constructed values for
            // the checks below.
            Logger.Error("the login reward of the " + GameData.signData.Login_Reward_Day + " day is null!");
        }

        // A displayable item is queued for showing. A player reward is not shown; instead the
        // player is set to level 1 and Close is called.
        ConfigItemData configData = ConfigItemDataMgr.Get(pbri.base_id);
        if (configData != null && !configData.icon.Equals(string.Empty))
        {
            pbriServerData.Add(pbri);
        }
        else
        {
            ConfigPlayerData configPlayerData = ConfigPlayerDataMgr.Get(pbri.base_id);
            if (configPlayerData != null)
            {
                GameData.SetPlayerLevel(configPlayerData.id, 1);

                Close();
            }
        }

        // refresh ui 
        SingletonWindow<MainFrameTopWindow>.Instance.Reflesh();

        // 提交成就数据
        if (GameAction.taskChangeAction != null)
        {
            GameAction.taskChangeAction();
        }
    }

    // purchase reward
    private void GetPurchaseRewardList()
    {
        // With a null gift list Close is called and nothing is added, so Open then returns without
        // showing the window.
        List<ConfigPurchaseData.GiftData> giftItems = ConfigPurchaseDataMgr.CurPurchaseData.GetGiftItems();

        if (giftItems == null)
        {
            Close();
        }
        else
        {
            for (int i = 0; i < giftItems.Count; i++)
            {
                pbRewardItem pbri = new pbRewardItem();
                pbri.base_id = giftItems[i].base_id;
                pbri.num = giftItems[i].num;

                ConfigItemData configData = ConfigItemDataMgr.Get(pbri.base_id);
                if (configData != null && !configData.icon.Equals(string.Empty))
                {
                    pbriServerData.Add(pbri);
                }
                else
                {
                    ConfigPlayerData configPlayerData = ConfigPlayerDataMgr.Get(pbri.base_id);
                    if (configPlayerData != null)
                    {
                        pbriServerData.Add(pbri);

                        // A player gift is shown and unlocked at level 1, and AddItem is called
                        // with the first entry of its cost and a count of 0.
                        GameData.SetPlayerLevel(configPlayerData.id, 1);

                        GameData.AddItem(configPlayerData.cost[0], 0);
                    }
                }

                // Every gift is added to GameData and reported, whether or not it passed the
                // display filter.
                GameData.AddItem(giftItems[i].base_id, giftItems[i].num);
                ConfigItemData item = ConfigItemDataMgr.Get(giftItems[i].base_id);
                if (item != null)
                {
                    PluginRequest.Instance.GetItem(giftItems[i].base_id.ToString(), item.name, giftItems[i].num, "充值获得");
                }
            }

            // Open windows that show item counts are refreshed after all gifts are added; the shop
            // and star cases below do the same.
            if (SingletonWindow<MainFrameTopWindow>.Instance != null
                        && SingletonWindow<MainFrameTopWindow>.Instance.IsOpened)
            {
                SingletonWindow<MainFrameTopWindow>.Instance.Reflesh();
            }

            if (SingletonWindow<PurchaseWindow>.Instance != null
                && SingletonWindow<PurchaseWindow>.Instance.IsOpened)
            {
                SingletonWindow<PurchaseWindow>.Instance.RefleshNum();
            }

            if (SingletonWindow<ShopWindow>.Instance != null
                && SingletonWindow<ShopWindow>.Instance.IsOpened)
            {
                SingletonWindow<ShopWindow>.Instance.RefleshNum();
            }
        }
    }

    // 道具通购买
    private void GetPurchaseShopRewardList()
    {
        // Same flow as the purchase case, for the single item of the current shop entry: filter it
        // for display, then add and report it whether or not it shows.
        ConfigItemShopData giftData = ConfigItemShopDataMgr.CurShopItemData;
        if (giftData == null)
        {
            Close();
        }
        else
        {
            pbRewardItem item = new pbRewardItem();
            item.base_id = giftData.GetItemId();
            item.num = giftData.GetItemNum();
            ConfigItemData configData = ConfigItemDataMgr.Get(item.base_id);
            if (configData != null && !configData.icon.Equals(string.Empty))
            {
                pbriServerData.Add(item);
            }
            else
            {
                ConfigPlayerData configPlayerData = ConfigPlayerDataMgr.Get(item.base_id);
                if (configPlayerData != null)
                {
                    pbriServerData.Add(item);
                }
            }

            Logger.Debug("giftData.GetItemId() == " + giftData.GetItemId() + " giftData.GetItemNum() = " + giftData.GetItemNum());

            GameData.AddItem(giftData.GetItemId(), giftData.GetItemNum());

            ConfigItemData item2 = ConfigItemDataMgr.Get(giftData.GetItemId());
            if (item2 != null)
            {
                PluginRequest.Instance.GetItem(giftData.GetItemId().ToString(), item2.name, giftData.GetItemNum(), "购买道具奖励获得");
            }

            if (SingletonWindow<MainFrameTopWindow>.Instance != null
                            && SingletonWindow<MainFrameTopWindow>.Instance.IsOpened)
            {
                SingletonWindow<MainFrameTopWindow>.Instance.Reflesh();
            }

            if (SingletonWindow<PurchaseWindow>.Instance != null
                && SingletonWindow<PurchaseWindow>.Instance.IsOpened)
            {
                SingletonWindow<PurchaseWindow>.Instance.RefleshNum();
            }

            if (SingletonWindow<ShopWindow>.Instance != null
                && SingletonWindow<ShopWindow>.Instance.IsOpened)
            {
                SingletonWindow<ShopWindow>.Instance.RefleshNum();
            }
        }
    }

    public void GetDungeonStarRewardList()
    {
        // Reads the star reward window's data, so that data must be set before type 5 is opened.
        List<ItemData> rewardList = SingletonWindow<StarRewardWindow>.Instance.data.GetRewardList();
        // 底层出错
        if (rewardList == null)
        {
            Close();
        }
        else
        {
            for (int i = 0; i < rewardList.Count; i++)
            {
                pbRewardItem item = new pbRewardItem();
                item.base_id = rewardList[i].id;
                item.num = rewardList[i].num;

                ConfigItemData configData = ConfigItemDataMgr.Get(item.base_id);
                if (configData != null && !configData.icon.Equals(string.Empty))
                {
                    pbriServerData.Add(item);
                }
                else
                {
                    ConfigPlayerData configPlayerData = ConfigPlayerDataMgr.Get(item.base_id);
                    if (configPlayerData != null)
                    {
                        pbriServerData.Add(item);
                    }
                }

                // Granted whether or not the entry passed the display filter, as in the other
                // config-driven cases.
                GameData.AddItem(rewardList[i].id, rewardList[i].num);

                ConfigItemData item2 = ConfigItemDataMgr.Get(rewardList[i].id);
                if (item2 != null)
                {
                    PluginRequest.Instance.GetItem(rewardList[i].id.ToString(), item2.name, rewardList[i].num, "关卡星星奖励");
                }
            }

            if (SingletonWindow<MainFrameTopWindow>.Instance != null
                        && SingletonWindow<MainFrameTopWindow>.Instance.IsOpened)
            {
                SingletonWindow<MainFrameTopWindow>.Instance.Reflesh();
            }

            if (SingletonWindow<PurchaseWindow>.Instance != null
                && SingletonWindow<PurchaseWindow>.Instance.IsOpened)
            {
                SingletonWindow<PurchaseWindow>.Instance.RefleshNum();
            }

            if (SingletonWindow<ShopWindow>.Instance != null
            && SingletonWindow<ShopWindow>.Instance.IsOpened)
            {
                SingletonWindow<ShopWindow>.Instance.RefleshNum();
            }
        }
    }
}
