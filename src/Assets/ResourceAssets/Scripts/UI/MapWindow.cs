/*
 * Runs the level-select map screen. OnStart gives each dungeon button an id built from its page
 * and dungeon object names (page * 1000 + index) and builds the start-of-level item shop once.
 * Reflesh then locks or unlocks buttons against the min/max range from GameData, and plays a
 * reveal animation when max has moved past dungeonData.cur. Clicking a dungeon stores curDungeonId
 * and opens the detail panel. Play runs OnClickPlay(GameObject) (life check), then OnClickPlay()
 * (stamina check), then _OnClickPlay (auto-buy), then OnPlay (state change). Buying goes through
 * _OnBuyClick, which either pays from held currency or starts a real-money purchase that later
 * completes in RewardForPurchase through the shared curCell and buyResultAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MapWindow : SingletonWindow<MapWindow>
{
    /// <summary>
    /// The item-change handler is subscribed here, before OnStart has found any widgets, so
    /// ItemChangeCb checks Wnd before touching the grid.
    /// </summary>
    public MapWindow()
        : base(WindowDef.LayerType.Panel1)
    {
        GameAction.itemChangeAction += ItemChangeCb;
    }

    /// <summary>
    /// The same bundle name is passed to GuideWindow.DoGuiGuide as the key for this screen's guide.
    /// </summary>
    public override string Bundle { get { return "MapWindow"; } }

    protected override void OnStart()
    {
        base.OnStart();

        // Every lookup below is a path inside the window prefab, so renaming or moving a node in
        // the prefab makes the matching Find return nothing.
        dungeon = Find("AnchorCenter/MapScroll/Dungeon");
        BtnReturn = Find("AnchorBL/panel/BTN-Return");
        MapScroll = Find<UIPanel>("AnchorCenter/MapScroll");
        LevelDetail = Find("AnchorCenter/LevelDetail");
        BtnDetailReturn = Find("AnchorCenter/LevelDetail/Bg/Btn_return");
        BtnPlay = Find("AnchorCenter/LevelDetail/Bg/BTN-Play");
        LabDetailLevelname = Find<UILabel>("AnchorCenter/LevelDetail/Bg/levelname");
        LabDetailDosth = Find<UILabel>("AnchorCenter/LevelDetail/Bg/dosth");
        SprDetailGoal = Find<UISprite>("AnchorCenter/LevelDetail/goal/Icon");
        LabDetailTili = Find<UILabel>("AnchorCenter/LevelDetail/Bg/tili");
        DetailStar = Find("AnchorCenter/LevelDetail/star");
        LabDetailShoptip = Find<UILabel>("AnchorCenter/LevelDetail/Bg/shoptip");
        shopItemTmp = Find("AnchorCenter/ShopItemTmp");
        grid = Find("AnchorCenter/LevelDetail/SCV_Items/Grid");
        LabBless = Find<UILabel>("AnchorCenter/LevelDetail/Bg/bless");
        lb_starNum = Find<UILabel>("AnchorBR/panel/btn_star/Label");
        effect = Find("AnchorCenter/MapScroll/effect");
        effect2 = Find("AnchorCenter/MapScroll/grid/effect2");
        getplayer = Find("AnchorCenter/MapScroll/getplayer");
        instruc = Find("AnchorCenter/LevelDetail/instruc");
        instrucMask = Find("AnchorCenter/LevelDetail/instruc/mask");
        instrucTitle = Find<UILabel>("AnchorCenter/LevelDetail/instruc/title");
        instrucTitle2 = Find<UILabel>("AnchorCenter/LevelDetail/instruc/title2");
        instrucDesc = Find<UILabel>("AnchorCenter/LevelDetail/instruc/desc");
        LabBeiNum = Find<UILabel>("AnchorCenter/LevelDetail/Bg/Bei/num");
        mask_panel = Find("AnchorCenter/LevelDetail/Panel");

        Register(BtnReturn).onClick = OnClickReturn;

        Register(BtnDetailReturn).onClick = OnClickDetailReturn;
        Register(BtnPlay).onClick = OnClickPlay;

        Register("AnchorBR/panel/btn_star").onClick = OnClickStarReward;

        Register(instrucMask).onClick = OnClickInstrucMask;

        // levelPlayers maps a dungeon id to a player id; RefleshDungeon and OnGetPlayerClick use
        // it to show and grant the player tied to that dungeon.
        levelPlayers = ConfigPlayerDataMgr.GetLevelPlayer();

        // Each child of dungeon is a page and each grandchild a dungeon button, and both names
        // must parse as integers or int.Parse throws. For example, page "2" with button "005"
        // gives id 2 * 1000 + 5 = 2005.
        for (int i = 0; i < dungeon.transform.childCount; i++)
        {
            Transform pageTr = dungeon.transform.GetChild(i);
            for (int ii = 0; ii < pageTr.childCount; ii++)
            {
                Transform dungeonTr = pageTr.GetChild(ii);
                Register(dungeonTr.gameObject).onClick = OnClickDungeon;

                int id = int.Parse(dungeonTr.parent.gameObject.name) * 1000 + int.Parse(dungeonTr.gameObject.name);

                dungeonTr.Find("name").gameObject.GetComponent<UILabel>().text = ConfigDungeonDataMgr.Get(id).title + "";
                // A block value of 1 picks one button sprite and any other value picks the second;
                // MakePixelPerfect then resizes the widget to the chosen sprite's native size.
                dungeonTr.gameObject.GetComponent<UISprite>().spriteName = ConfigDungeonDataMgr.Get(id).block == 1 ? "btn-dunzi001" : "btn-dunzi004";
                dungeonTr.gameObject.GetComponent<UISprite>().MakePixelPerfect();

            }
        }

        LabDetailShoptip.text = ConfigMultilingualDataMgr.Get(43).value;

        shopItemTmp.SetActive(false);

        getplayer.SetActive(false);

        instrucTitle.text = ConfigMultilingualDataMgr.Get(66).value;
        instrucTitle2.text = ConfigMultilingualDataMgr.Get(67).value;
        // The configured text holds literal backslash-n pairs, which are turned into real line
        // breaks here.
        instrucDesc.text = ConfigMultilingualDataMgr.Get(68).value.Replace("\\n", "\n");
        instruc.SetActive(false);

        // mask_panel stays hidden until OnPlay shows it to cover the detail panel while the start
        // effect plays.
        mask_panel.SetActive(false);

        // The shop rows are built only once, here; later calls to RefleshItemShopData only update
        // toggles and rely on the grid children being in the same order as the config list.
        RefleshItemShop();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Removes the subscription made in the constructor so the static event stops calling into
        // this window after it is destroyed.
        GameAction.itemChangeAction -= ItemChangeCb;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        if (active)
        {
            // While the map is shown, MainWindow's bottom buttons are hidden; Close restores them.
            SingletonWindow<MainWindow>.Instance.UpdateBottomBtn(false);

            LevelDetail.SetActive(false);

            Reflesh();

            // The map gift popup is offered only when the gift config is valid and non-empty, and
            // not when the map is reached through LevelResultWindow.ReturnToMap.
            if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas.Count > 0
                && !LevelResultWindow.ReturnToMap)
            {
                Logger.Debug("MapWindowDefaultGiftDatas");
                // The config list is copied into a fresh list, and only the copy is passed to
                // RandomSortList.
                List<GiftBagWindow.GiftDefaultData> gds = new List<GiftBagWindow.GiftDefaultData>();
                for (int i = 0; i < ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas.Count; i++)
                {
                    gds.Add(ConfigGiftDefaultDataMgr.MapWindowDefaultGiftDatas[i]);
                }
                GiftBagWindow.GiftDefaultData gd = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList<GiftBagWindow.GiftDefaultData>(gds));

                if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(gd))
                {
                    SingletonWindow<GiftBagWindow>.Instance.Open(null);
                }
            }
        }
    }

    public override void Close()
    {
        base.Close();

        if (SingletonWindow<MainWindow>.Instance != null
            && SingletonWindow<MainWindow>.Instance.IsOpened)
        {
            SingletonWindow<MainWindow>.Instance.UpdateBottomBtn(true);
        }
    }

    public void Reflesh()
    {
        // min and max bound the unlocked dungeon ids, inclusive, and both RefleshDungeon and the
        // lookup below depend on them being set first.
        GameData.GetDungeonMinMax(ref min, ref max);
        for (int i = 0; i < dungeon.transform.childCount; i++)
        {
            Transform pageTr = dungeon.transform.GetChild(i);
            for (int ii = 0; ii < pageTr.childCount; ii++)
            {
                Transform dungeonTr = pageTr.GetChild(ii);
                // Buttons are refreshed while dungeonData.cur still holds the old value. When max
                // is newly unlocked, RefleshDungeon therefore still draws max as locked, and
                // PlayPassDungeon unlocks it after the animation.
                RefleshDungeon(dungeonTr);
            }
        }

        // The start-item toggles are initialised with 0 here; ShowDetail initialises them again
        // with curDungeonId before the shop toggles are drawn.
        ItemShopDataMgr.InitTaskStartUsingItemDict(0);

        // The scroll view is enabled here; PlayPassDungeon disables it while animating, and the
        // star-reward and get-player clicks are ignored while it is off.
        MapScroll.GetComponent<UIScrollView>().enabled = true;
        // The dungeon name is formatted with three digits, so buttons must be named zero-padded:
        // max 2005 finds page "2", then child "005".
        thePlayPassDungeon = dungeon.transform.Find(string.Format("{0}", max / 1000)).Find((max % 1000).ToString("000")).gameObject;
        // A max that differs from the stored current level means a level was just unlocked. cur is
        // updated before the coroutine starts, so the coroutine's RefleshDungeon call sees max ==
        // cur.
        if (max != GameData.dungeonData.cur)
        {
            GameData.dungeonData.cur = max;
            StartCoroutine(PlayPassDungeon());
        }
        else
        {
            // openWithDetail is consumed once. On the animation path PlayPassDungeon consumes it
            // after the reveal instead.
            if (openWithDetail)
            {
                openWithDetail = false;
                RefleshDetail();
            }

            if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
            {
                GuideWindow.DoGuiGuide(Bundle);
            }
        }
        // The focus runs right away, before the coroutine's first wait, so the map is already on
        // the newly unlocked level while its path animates.
        FocusAtDungeon(thePlayPassDungeon.transform);

        RefleshStarReward();
    }

    public void RefleshBless()
    {
        // A bless_task of 0 means no bless, and the label is hidden; otherwise it shows the buff's
        // description and icon.
        LabBless.gameObject.SetActive(GameData.globalData.bless_task != 0);

        if (LabBless.gameObject.activeSelf)
        {
            ConfigBuffData buffData = ConfigBuffDataMgr.Get(GameData.globalData.bless_task);

            LabBless.text = buffData.desc;
            LabBless.transform.Find("Icon").gameObject.GetComponent<UISprite>().spriteName = buffData.icon;
        }

        RefleshBeiNum();

        // RefleshLife reads curDungeonId, so the current dungeon must be set before a bless
        // refresh.
        RefleshLife();
    }

    public void RefleshLife()
    {
        ConfigDungeonData dungeonData = ConfigDungeonDataMgr.Get(curDungeonId);
        int lv = GameData.GetPlayerLevel(GameData.globalData.curPlayerId);
        // The player level is clamped to 1..maxLv+1 before the table lookup; for example, a level
        // of 0 (player not owned) reads the level-1 row.
        lv = Mathf.Clamp(lv, 1, ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId) + 1);
        ConfigPlayerLvData playerData = ConfigPlayerLvDataMgr.GetData(GameData.globalData.curPlayerId, lv);
        int playerBlessLife = 0;
        if (GameData.globalData.bless_task == 0)
        {
            playerBlessLife = 0;
        }
        else
        {
            ConfigBuffData buffData = ConfigBuffDataMgr.Get(GameData.globalData.bless_task);
            // Only buff ids from 24000 to 24999 add their value to life; any other active buff
            // adds nothing.
            if (buffData.id >= 24000 && buffData.id <= 24999)
            {
                playerBlessLife = (int)buffData.value;
            }
            else
            {
                playerBlessLife = 0;
            }
        }

        // The format gets the recommended value, the player's total life and a hex color: white
        // when life meets the recommendation, red otherwise. For example, recommend 100 and life
        // 80 give "FF0000".
        LabDetailTili.text = string.Format(ConfigMultilingualDataMgr.Get(30).value,
            dungeonData.recommend_tili,
            playerData.life + GameData.globalData.allPlayerAddLife + playerBlessLife,
            playerData.life + GameData.globalData.allPlayerAddLife + playerBlessLife >= dungeonData.recommend_tili ? "FFFFFF" : "FF0000");
    }

    public void RefleshStarReward()
    {
        ConfigDungeonStarRewardData theStarRewardData = null;

        // The target is the next reward level, Cur + 1, capped at the last entry once Cur exceeds
        // the count. With 10 rewards, Cur 3 targets reward 4 and Cur 11 targets reward 10. Cur
        // equal to the count asks for 10 + 1, and a null result takes the "-" branch.
        if (GameData.dungeonData.Cur_StarReward_Lv > ConfigDungeonStarRewardDataMgr.GetCount())
        {
            theStarRewardData = ConfigDungeonStarRewardDataMgr.Get(ConfigDungeonStarRewardDataMgr.GetCount());
        }
        else
        {
            theStarRewardData = ConfigDungeonStarRewardDataMgr.Get(GameData.dungeonData.Cur_StarReward_Lv + 1);
        }

        if (theStarRewardData != null)
        {
            lb_starNum.text = string.Format("{0}/{1}", GameData.GetAllDungeonStar(), theStarRewardData.star);
            // The sprite animates only when total stars reach the target. When the animation is
            // turned off, the rotation is reset so the sprite does not stay at a mid-animation
            // angle.
            lb_starNum.parent.transform.Find("Sprite").gameObject.GetComponent<Animation>().enabled = GameData.GetAllDungeonStar() >= theStarRewardData.star;

            if (!lb_starNum.parent.transform.Find("Sprite").gameObject.GetComponent<Animation>().enabled)
            {
                lb_starNum.parent.transform.Find("Sprite").localRotation = Quaternion.identity;
            }
        }
        else
        {
            lb_starNum.text = string.Format("{0}/{1}", GameData.GetAllDungeonStar(), "-");
            lb_starNum.parent.transform.Find("Sprite").gameObject.GetComponent<Animation>().enabled = false;
        }
    }

    private void RefleshDungeon(Transform dungeonTr)
    {
        int id = int.Parse(dungeonTr.parent.gameObject.name) * 1000 + int.Parse(dungeonTr.gameObject.name);    // 关卡id
        // Unlocked means the id is inside the inclusive min..max range from Reflesh.
        bool isUnlcok = id >= min && id <= max;
        Transform pointTr = dungeonTr.transform.Find("point");
        Transform starTr = dungeonTr.transform.Find("star");
        Transform nameTr = dungeonTr.transform.Find("name");
        Transform lockTr = dungeonTr.transform.Find("lock");

        // When max == cur the map is settled and max itself is playable. Otherwise a reveal is
        // pending, and every "id < max" test below keeps max drawn locked until PlayPassDungeon
        // refreshes it.
        if (max == GameData.dungeonData.cur)
        {
            dungeonTr.GetComponent<UISprite>().color = isUnlcok ? Color.white : Color.black;
            dungeonTr.GetComponent<BoxCollider>().enabled = isUnlcok;
            dungeonTr.GetComponent<UIButtonColor>().defaultColor = isUnlcok ? Color.white : Color.black;
            // Path points are shown for every unlocked dungeon except the first, id == min.
            pointTr.gameObject.SetActive(isUnlcok && id > min);
            starTr.gameObject.SetActive(isUnlcok);

            nameTr.gameObject.SetActive(isUnlcok);
            lockTr.gameObject.SetActive(!isUnlcok);
        }
        else
        {
            dungeonTr.GetComponent<UISprite>().color = isUnlcok && id < max ? Color.white : Color.black;
            dungeonTr.GetComponent<BoxCollider>().enabled = isUnlcok && id < max;
            dungeonTr.GetComponent<UIButtonColor>().defaultColor = isUnlcok && id < max ? Color.white : Color.black;
            pointTr.gameObject.SetActive(isUnlcok && id > min && id < max);
            starTr.gameObject.SetActive(isUnlcok && id < max);

            nameTr.gameObject.SetActive(isUnlcok && id < max);
            lockTr.gameObject.SetActive(!(isUnlcok && id < max));
        }

        // Find returns null when the child is missing, which Unity treats as false. The indexer
        // below needs an entry for every dungeon that has a getplayer child.
        if (dungeonTr.Find("getplayer"))
        {
            Dictionary<int, int> dungeonPlayers = ConfigPlayerDataMgr.GetLevelPlayer();
            dungeonTr.Find("getplayer").gameObject.SetActive(GameData.GetPlayerLevel(dungeonPlayers[id]) <= 0);
        }

        // PlayPassDungeon hides the point children one by one, so they are all switched back on
        // whenever the container is visible.
        if (pointTr.gameObject.activeSelf)
        {
            for (int i = 0; i < pointTr.childCount; i++)
            {
                pointTr.GetChild(i).gameObject.SetActive(true);
            }
        }

        if (starTr.gameObject.activeSelf)
        {
            int star = GameData.GetDungeonStar(id);
            for (int i = 0; i < starTr.childCount; i++)
            {
                // Stars are filled from the left: 2 stars on a three-child row fill children 0 and
                // 1 and leave child 2 empty.
                starTr.GetChild(i).gameObject.GetComponent<UISprite>().spriteName = star > i ? "lab-dengji001" : "lab-dengji002";
            }
        }

        if (id == GameData.dungeonData.cur)
        {
            // One shared effect object is moved under the current dungeon, and its UIEffectQueue
            // components are pointed at that dungeon's sprite.
            effect.transform.parent = dungeonTr;
            effect.transform.localPosition = Vector3.zero;
            UIEffectQueue[] effectQueue = effect.gameObject.GetComponentsInChildren<UIEffectQueue>();
            for (int i = 0; i < effectQueue.Length; i++)
            {
                effectQueue[i].basewidget = dungeonTr.gameObject.GetComponent<UISprite>();
                effectQueue[i].enabled = true;
            }
        }

        // A single badge under the star button is shared by all dungeons in levelPlayers. It is
        // cloned from the getplayer template the first time and reused afterwards, and every such
        // dungeon rewrites or hides it, so it ends up showing whichever one was refreshed last.
        if (levelPlayers.ContainsKey(id))
        {
            if (GameData.GetPlayerLevel(levelPlayers[id]) <= 0)
            {
                GameObject levelPlayerObj = null;
                if (Find("AnchorBR/panel/btn_star/getplayer") == null)
                {
                    levelPlayerObj = Utils.Instantiate(getplayer, Find("AnchorBR/panel/btn_star").transform);
                }
                else
                {
                    levelPlayerObj = Find("AnchorBR/panel/btn_star/getplayer");
                }

                levelPlayerObj.SetActive(true);
                levelPlayerObj.transform.localPosition = Vector3.zero;
                levelPlayerObj.transform.Find("offest/Icon").gameObject.GetComponent<UISprite>().spriteName = ConfigPlayerDataMgr.Get(levelPlayers[id]).icon;
                // The dungeon id is written into the level label; OnGetPlayerClick parses this
                // text back to find the dungeon.
                levelPlayerObj.transform.Find("offest/BG/level").gameObject.GetComponent<UILabel>().text = "" + id;
                levelPlayerObj.transform.Find("offest/BG/Dec").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(75).value;
                levelPlayerObj.transform.Find("offest/BG/Num").gameObject.GetComponent<UILabel>().text = ConfigDungeonDataMgr.Get(id).name;
                // The icon animates once the dungeon has at least one star, meaning the player can
                // be claimed; otherwise its rotation is reset.
                levelPlayerObj.transform.Find("offest/Icon").gameObject.GetComponent<Animation>().enabled = GameData.GetDungeonStar(id) > 0;
                if (GameData.GetDungeonStar(id) <= 0)
                {
                    levelPlayerObj.transform.Find("offest/Icon").localRotation = Quaternion.identity;
                }
                Register(levelPlayerObj.transform.Find("offest/Icon").gameObject).onClick = OnGetPlayerClick;
            }
            else
            {
                GameObject levelPlayerObj = Find("AnchorBR/panel/btn_star/getplayer");
                if (levelPlayerObj != null)
                {
                    levelPlayerObj.SetActive(false);
                }
            }
        }

    }

    #region ui
    void OnClickReturn(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Close();
    }

    void OnClickStarReward(GameObject go)
    {
        // Clicks are ignored while the scroll view is off, which is during PlayPassDungeon.
        if (!MapScroll.GetComponent<UIScrollView>().enabled)
        {
            return;
        }
        SingletonWindow<StarRewardWindow>.Instance.Open();
    }

    void OnClickInstrucMask(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        instruc.SetActive(false);
    }

    void OnClickDungeon(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        // Same id formula as OnStart: parent page name * 1000 + button name.
        curDungeonId = int.Parse(go.transform.parent.gameObject.name) * 1000 + int.Parse(go.gameObject.name);
        RefleshDetail();
    }

    /// <summary>
    /// These parameterless methods click fixed buttons by child index, so they depend on the order
    /// of the page's children rather than their names.
    /// </summary>
    public void OnClickDungeon1001001()
    {
        OnClickDungeon(dungeon.transform.GetChild(0).GetChild(0).gameObject);
    }

    void OnClickDungeon1001002()
    {
        OnClickDungeon(dungeon.transform.GetChild(0).GetChild(1).gameObject);
    }

    void OnClickDungeon1001003()
    {
        OnClickDungeon(dungeon.transform.GetChild(0).GetChild(2).gameObject);
    }

    void OnClickItem2()
    {
        // Clicks the buy button of the second shop row; the grid must hold at least two children.
        OnBuyClick (grid.transform.GetChild (1).Find ("btn_buy").gameObject);
    }

    void OnClickDetailReturn(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        LevelDetail.SetActive(false);
    }

    void OnClickGuidePlay()
    {
        OnClickPlay(null);
    }

    void OnClickPlay(GameObject go)
    {
        // canClickGo is cleared by OnPlay so a second click cannot start the level twice. Only the
        // message-box callbacks below set it back.
        if (!canClickGo)
            return;

        SoundManager.PlayBtnClickSnd();
        ConfigDungeonData dungeonData = ConfigDungeonDataMgr.Get(curDungeonId);
        int lv = GameData.GetPlayerLevel(GameData.globalData.curPlayerId);
        lv = Mathf.Clamp(lv, 1, ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId) + 1);
        ConfigPlayerLvData playerData = ConfigPlayerLvDataMgr.GetData(GameData.globalData.curPlayerId, lv);
        int playerBlessLife = 0;
        if (GameData.globalData.bless_task == 0)
        {
            playerBlessLife = 0;
        }
        else
        {
            ConfigBuffData buffData = ConfigBuffDataMgr.Get(GameData.globalData.bless_task);
            if (buffData.id >= 24000 && buffData.id <= 24999)
            {
                playerBlessLife = (int)buffData.value;
            }
            else
            {
                playerBlessLife = 0;
            }
        }
        // Same life total as RefleshLife: table life + allPlayerAddLife + life from a buff with an
        // id from 24000 to 24999.
        int life = playerData.life + GameData.globalData.allPlayerAddLife + playerBlessLife;
        if (dungeonData.recommend_tili > life)
        {
            ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10016);
            // When the recommendation exceeds life, a warning box opens. One callback closes the
            // map, another starts the level anyway through OnClickPlay(), and the last re-enables
            // Play.
            MessageBox.Open(tipsData.caption,
                ConfigTipsDataMgr.Get(10015).content + "\n" + ConfigTipsDataMgr.Get(10017).content,
                ConfigMultilingualDataMgr.Get(44).value,
                ConfigMultilingualDataMgr.Get(76).value,
                string.Empty,
                MessageBox.Mode.OkMultilingual,
                (o) =>
                {
                    Close();
                    canClickGo = true;
                },
                null,
                () =>
                {
                    OnClickPlay();
                },
                () =>
                {
                    canClickGo = true;
                });
        }
        else
        {
            OnClickPlay();
        }
    }

    void OnClickPlay()
    {
        SoundManager.PlayBtnClickSnd();

        // Stamina is checked only when tili_infinite is 0.
        if (GameData.globalData.tili_infinite == 0)
        {
            int tiliLevelCost = ConfigConstantDataMgr.GetInt("tili_level_cost");

            // With too little stamina, the super gift bag is offered first and the stamina shop
            // opens when it closes. Without the gift, the shop is opened or switched to stamina
            // directly. Either way the method returns without starting the level.
            if (GameData.globalData.tili < tiliLevelCost)
            {
                GiftBagWindow.GiftDefaultData gd = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_Super);
                if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(gd))
                {
                    SingletonWindow<GiftBagWindow>.Instance.Open(() =>
                    {
                        if (SingletonWindow<ShopWindow>.Instance != null
                        && !SingletonWindow<ShopWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Tili, null, true);
                        }
                        else if (SingletonWindow<ShopWindow>.Instance != null
                            && SingletonWindow<ShopWindow>.Instance.IsOpened)
                        {
                            SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Tili);
                        }
                    });
                }
                else if (SingletonWindow<ShopWindow>.Instance != null
                        && !SingletonWindow<ShopWindow>.Instance.IsOpened)
                {
                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Tili, null, true);
                }
                else if (SingletonWindow<ShopWindow>.Instance != null
                    && SingletonWindow<ShopWindow>.Instance.IsOpened)
                {
                    SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Tili);
                }

                return;
            }
        }

        _OnClickPlay();
    }

    void _OnClickPlay()
    {
        // A non-zero auto_buy_itemshop makes the game buy each toggled start item the player owns
        // none of before starting.
        int autoBuyItemshop = ConfigConstantDataMgr.GetInt("auto_buy_itemshop");
        if (autoBuyItemshop != 0)
        {
            // The keys are copied first because a purchase writes back into TaskStartUsingItemDict
            // while the loop is still running.
            List<int> itemIdList = new List<int>(ItemShopDataMgr.TaskStartUsingItemDict.Keys);
            for (int i = 0; i < itemIdList.Count; i++)
            {
                if (ItemShopDataMgr.TaskStartUsingItemDict[itemIdList[i]] && GameData.GetItemNum(itemIdList[i]) <= 0)
                {
                    for (int ii = 0; ii < grid.transform.childCount; ii++)
                    {
                        Transform tr = grid.transform.GetChild(ii);
                        ItemShopCell cell = tr.gameObject.GetComponent<ItemShopCell>();

                        if (cell.itemId == itemIdList[i])
                        {
                            int hasPriceNum = GameData.GetItemNum(cell.price_type);
                            int costPriceNum = cell.price;

                            // If the currency is short, the purchase flow is started and the
                            // method returns. A later Success reruns this whole scan after the
                            // reward window closes, a Fail starts the level without the item, and
                            // an Interrupt does nothing.
                            if (hasPriceNum < costPriceNum)
                            {
                                _OnBuyClick(tr.Find("btn_buy").gameObject, (BuyResult flag) =>
                                 {
                                     if (flag == BuyResult.Success)
                                     {
                                         SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
                                         {
                                             _OnClickPlay();
                                         });
                                     }
                                     else if (flag == BuyResult.Fail)
                                     {
                                         OnPlay();
                                     }
                                     else if (flag == BuyResult.Interrupt)
                                     {

                                     }
                                 });
                                return;
                            }
                            else
                            {
                                // With enough currency, _OnBuyClick pays at once without a
                                // callback, and the scan moves on to the next toggled item.
                                _OnBuyClick(tr.Find("btn_buy").gameObject, null);
                            }
                            break;
                        }
                    }
                }
            }
        }
        OnPlay();
    }

    void OnPlay()
    {
        int tiliLevelCost = ConfigConstantDataMgr.GetInt("tili_level_cost");
        // A cost of at least 1 takes the animated path, which charges stamina (unless infinite),
        // blocks Play, shows the mask and the start effect, and switches state after a delay. A
        // cost below 1 starts the level at once without charging.
        if (tiliLevelCost >= 1)
        {
            if (GameData.globalData.tili_infinite == 0)
            {
                GameData.globalData.tili -= tiliLevelCost;
                PluginRequest.Instance.ConsumeItem("3", "仙桃", tiliLevelCost, "关卡消耗");
            }
            canClickGo = false;
            mask_panel.SetActive(true);
            Singleton<AssetMgr>.Instance.LoadEffect("ui_xiantaofei_effect01", (prefab) =>
            {
                // The effect loads asynchronously, so the window may already be gone; the clone is
                // parented only if the singleton still exists.
                if (SingletonWindow<MapWindow>.Instance != null)
                {
                    Utils.Instantiate(prefab, SingletonWindow<MapWindow>.Instance.m_wnd.transform);
                }
            }, false);
            StartCoroutine(ChangeState());
        }
        else
        {
            PluginRequest.Instance.BeginLevel(curDungeonId.ToString());
            Singleton<GameStateMgr>.Instance.ChangeState("GameState_Task");
        }
    }

    IEnumerator ChangeState()
    {
        // Waits 1.6 seconds, then reports the level start and switches to the task state.
        yield return new WaitForSeconds(1.6f);
        PluginRequest.Instance.BeginLevel(curDungeonId.ToString());
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Task");
    }

    /// <summary>
    /// ShowDetail runs either right away or from the gift popup's close callback. The guide trigger
    /// below runs immediately in both cases, before a deferred ShowDetail.
    /// </summary>
    void RefleshDetail()
    {
        // 礼包弹窗
        if (ConfigGiftDefaultDataMgr.IsVaild()
            && ConfigGiftDefaultDataMgr.LevelWindowDefaultGiftDatas.Count > 0)
        {
            Logger.Debug("LevelWindowDefaultGiftDatas");
            List<GiftBagWindow.GiftDefaultData> gds = new List<GiftBagWindow.GiftDefaultData>();
            for (int i = 0; i < ConfigGiftDefaultDataMgr.LevelWindowDefaultGiftDatas.Count; i++)
            {
                gds.Add(ConfigGiftDefaultDataMgr.LevelWindowDefaultGiftDatas[i]);
            }
            GiftBagWindow.GiftDefaultData gd = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList<GiftBagWindow.GiftDefaultData>(gds));

            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(gd))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open(() =>
                {
                    ShowDetail();
                });
            }
            else
            {
                ShowDetail();
            }
        }
        else
        {
            ShowDetail();
        }

        if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
        {
            GuideWindow.DoGuiGuide(Bundle);
        }
    }

    public void ShowDetail()
    {
        ConfigDungeonData dungeonData = ConfigDungeonDataMgr.Get(curDungeonId);

        LabDetailLevelname.text = dungeonData.name;
        LabDetailDosth.text = dungeonData.GetDesc();
        SprDetailGoal.spriteName = dungeonData.goalicon;

        int star = GameData.GetDungeonStar(curDungeonId);
        for (int i = 0; i < DetailStar.transform.childCount; i++)
        {
            Transform starTr = DetailStar.transform.GetChild(i);
            // For each star slot i, a slot is lit only when the earned stars exceed i. For
            // example, with 1 star, slot 0 is white with its slider at 1, and slots 1 and 2 are
            // black with empty sliders.
            starTr.Find("Icon").gameObject.GetComponent<UISprite>().color = star <= i ? Color.black : Color.white;
            starTr.Find("Bg/Sprite").gameObject.SetActive(star > i);
            starTr.Find("slider/curSlider").gameObject.GetComponent<UISlider>().value = star <= i ? 0 : 1;
            // The target index is clamped to 0..3, so slots beyond the fourth repeat the last
            // target.
            starTr.Find("num").gameObject.GetComponent<UILabel>().text = "" + dungeonData.GetTargetNum(Mathf.Clamp(i, 0, 3));
        }

        int lv = GameData.GetPlayerLevel(GameData.globalData.curPlayerId);
        lv = Mathf.Clamp(lv, 1, ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId) + 1);
        ConfigPlayerLvData playerData = ConfigPlayerLvDataMgr.GetData(GameData.globalData.curPlayerId, lv);

        // 关卡购物界面
        ItemShopDataMgr.InitTaskStartUsingItemDict(curDungeonId);

        // RefleshItemShopData reads TaskStartUsingItemDict for every shop item, so the dictionary
        // must be initialised for this dungeon first.
        RefleshItemShopData();

        RefleshBless();

        LevelDetail.SetActive(true);
    }

    void RefleshBeiNum()
    {
        int bless_task_num = 0;
        if (GameData.globalData.bless_task != 0)
        {
            ConfigBuffData buffData = ConfigBuffDataMgr.Get(GameData.globalData.bless_task);
            // A buff adds its value to the shown multiplier only when its description contains a
            // specific text marker. For example, multiplier 2 and value 1 show "3" in green.
            if (buffData.desc.Contains("开局得分"))
            {
                bless_task_num = (int)buffData.value;
            }
        }
        LabBeiNum.color = bless_task_num > 0 ? Color.green : Color.white;
        LabBeiNum.text = (GameData.globalData.scoringMultiple + bless_task_num) + "";
    }

    void RefleshItemShop()
    {
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            grid.transform.GetChild(i).gameObject.SetActive(false);
        }

        // Rows are reused by index and extra ones cloned from the template as ShopItemTmp1,
        // ShopItemTmp2, and so on. Rows beyond the list length stay hidden.
        List<ConfigItemShopData> itemsList = ConfigItemShopDataMgr.GetFlyAwayItemsList(IKupaoMode.Types.Task);
        for (int i = 0; i < itemsList.Count; i++)
        {
            Transform shopItemTmpTr = null;

            if (grid.transform.childCount > i)
            {
                shopItemTmpTr = grid.transform.GetChild(i);
            }
            else
            {
                shopItemTmpTr = Utils.Instantiate(shopItemTmp, grid.transform).transform;
                shopItemTmpTr.gameObject.name = "ShopItemTmp" + (i + 1);
            }
            shopItemTmpTr.gameObject.SetActive(true);

            shopItemTmpTr.Find("name").gameObject.GetComponent<UILabel>().text = itemsList[i].name;
            shopItemTmpTr.Find("desc").gameObject.GetComponent<UILabel>().text = itemsList[i].desc;

            // A hot_icon of "0" means no badge; any other value is used as the badge's sprite
            // name.
            shopItemTmpTr.Find("new").gameObject.SetActive(!itemsList[i].hot_icon.Equals("0"));

            if (shopItemTmpTr.Find("new").gameObject.activeSelf)
            {
                shopItemTmpTr.Find("new").gameObject.GetComponent<UISprite>().spriteName = itemsList[i].hot_icon;
            }

            shopItemTmpTr.Find("btn_buy/Label").gameObject.GetComponent<UILabel>().text = itemsList[i].price + "";
            shopItemTmpTr.Find("btn_buy/Icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(itemsList[i].price_type).icon;
            // Items with use_flag > 0 show an owned count whose label and background are hidden at
            // zero; the others show the Instruction button instead.
            shopItemTmpTr.Find("count").gameObject.SetActive(itemsList[i].use_flag > 0);

            if (shopItemTmpTr.Find("count").gameObject.activeSelf)
            {
                int num = GameData.GetItemNum(itemsList[i].GetItemId());
                shopItemTmpTr.Find("count").gameObject.GetComponent<UILabel>().text = "" + num;
                shopItemTmpTr.Find("count").gameObject.GetComponent<UILabel>().enabled = num > 0;
                shopItemTmpTr.Find("count/Bg").gameObject.GetComponent<UISprite>().enabled = num > 0;
            }

            shopItemTmpTr.Find("Icon").gameObject.GetComponent<UISprite>().spriteName = itemsList[i].icon;
            shopItemTmpTr.Find("Instruction").gameObject.SetActive(itemsList[i].use_flag <= 0);

            // ItemShopCell carries the row's item, price and bless data for the buy, toggle and
            // auto-buy handlers, which find it from the clicked child's parent.
            if (shopItemTmpTr.gameObject.GetComponent<ItemShopCell>() == null)
            {
                shopItemTmpTr.gameObject.AddComponent<ItemShopCell>();
            }

            shopItemTmpTr.gameObject.GetComponent<ItemShopCell>().itemId = itemsList[i].GetItemId();
            shopItemTmpTr.gameObject.GetComponent<ItemShopCell>().price_type = itemsList[i].price_type;
            shopItemTmpTr.gameObject.GetComponent<ItemShopCell>().price = itemsList[i].price;
            shopItemTmpTr.gameObject.GetComponent<ItemShopCell>().num = itemsList[i].GetItemNum();
            shopItemTmpTr.gameObject.GetComponent<ItemShopCell>().bless = itemsList[i].bless;
            Register(shopItemTmpTr.Find("BTN_Open").gameObject).onClick = OnUserFlagClick;
            Register(shopItemTmpTr.Find("btn_buy").gameObject).onClick = OnBuyClick;
            Register(shopItemTmpTr.Find("Instruction").gameObject).onClick = OnInstructionClick;

        }

        // Enabling UIGrid makes it lay out the rows that were just shown or added.
        grid.GetComponent<UIGrid>().enabled = true;
    }

    void RefleshItemShopData()
    {
        List<ConfigItemShopData> itemsList = ConfigItemShopDataMgr.GetFlyAwayItemsList(IKupaoMode.Types.Task);
        for (int i = 0; i < itemsList.Count; i++)
        {
            Transform shopItemTmpTr = null;

            // Row i must already exist, because this method only reads rows built by
            // RefleshItemShop and relies on the same list order.
            if (grid.transform.childCount > i)
            {
                shopItemTmpTr = grid.transform.GetChild(i);
            }

            // The toggle button is shown for items with a non-zero use_flag, and its BG child
            // mirrors whether the item is set to be used at level start.
            shopItemTmpTr.Find("BTN_Open").gameObject.SetActive(itemsList[i].use_flag != 0);
            shopItemTmpTr.Find("BTN_Open/BG").gameObject.SetActive(ItemShopDataMgr.TaskStartUsingItemDict[itemsList[i].GetItemId()]);
        }
    }

    void OnUserFlagClick(GameObject go)
    {
        if (!canClickGo)
            return;

        SoundManager.PlayBtnClickSnd();

        // go is the BTN_Open child, so its parent is the row holding ItemShopCell.
        int itemId = go.transform.parent.gameObject.GetComponent<ItemShopCell>().itemId;
        ItemShopDataMgr.TaskStartUsingItemDict[itemId] = !ItemShopDataMgr.TaskStartUsingItemDict[itemId];
        go.transform.Find("BG").gameObject.SetActive(ItemShopDataMgr.TaskStartUsingItemDict[itemId]);
    }

    public void RewardForPurchase(ConfigPurchaseData data)
    {
        // The reward window is opened before Success is reported, so the close handle added by
        // _OnClickPlay attaches to this window.
        SingletonWindow<RewardWindow>.Instance.Open(3, null, string.Empty);

        if (buyResultAction != null)
        {
            buyResultAction(BuyResult.Success);
        }

        // The purchase refers to curCell, the cell stored by the latest _OnBuyClick. Its price is
        // deducted from the held currency and recorded through the speed tracker for gold (2) or
        // diamond (1).
        GameData.SetItemNum(curCell.price_type, GameData.GetItemNum(curCell.price_type) - curCell.price);//减价格
        if (curCell.price_type == 2)
        {
        GameData.AddSpeedGold(curCell.price);
        }
        else if (curCell.price_type == 1)
        {
            GameData.AddSpeedDiamond(curCell.price);
        }

        // A cell with bless 0 grants its item and switches its start toggle on. Any other cell
        // replaces the active bless with a random buff for that item.
        if (curCell.bless == 0)
        {
            if (!ItemShopDataMgr.TaskStartUsingItemDict[curCell.itemId])
            {
                ItemShopDataMgr.TaskStartUsingItemDict[curCell.itemId] = true;
                RefleshItemShopData();
            }

            GameData.AddItem(curCell.itemId, curCell.num);//加道具
            ConfigItemData itemData = ConfigItemDataMgr.Get(curCell.itemId);
            PluginRequest.Instance.BuyItem(curCell.itemId.ToString(),"关卡_" + itemData.name, 1, curCell.price, "钻石", "关卡开局道具");
        }
        else
        {
            GameData.globalData.bless_task = ConfigBlessDataMgr.GetRandomBuffIdByItemId(curCell.itemId);//加祝福
            RefleshBless();
            ConfigItemData itemData = ConfigItemDataMgr.Get(curCell.itemId);
            PluginRequest.Instance.ConsumeItem(curCell.price_type.ToString(), itemData.name, curCell.price, "购买祝福");//统计
            PluginRequest.Instance.BuyItem(curCell.itemId.ToString(), "关卡_购买祝福",1, curCell.price, "钻石", "关卡祝福");//统计
        }
    }

    public void RewardForTili(ConfigPurchaseData data)
    {
        SingletonWindow<RewardWindow>.Instance.Open(3, null, string.Empty);

        int tiliLevelCost = ConfigConstantDataMgr.GetInt("tili_level_cost");
        // Charges the stamina cost and enters the task state directly.
        GameData.globalData.tili -= tiliLevelCost;
        Singleton<GameStateMgr>.Instance.ChangeState("GameState_Task");
    }

    void OnBuyClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        _OnBuyClick(go, null);
    }

    void OnInstructionClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        instruc.SetActive(true);
    }

    /// <summary>
    /// buyResultAction and curCell carry the pending purchase between _OnBuyClick and
    /// RewardForPurchase.
    /// </summary>
    public Action<BuyResult> buyResultAction;
    public ItemShopCell curCell;
    void _OnBuyClick(GameObject go, Action<BuyResult> cb)
    {
        ItemShopCell itemCell = go.transform.parent.GetComponent<ItemShopCell>();
        // curCell is stored before the currency check, so even a cell whose price type is not gold
        // or diamond becomes the current cell.
        curCell = itemCell;

        if (itemCell.price_type != 1 && itemCell.price_type != 2)//不是钻石和金币
            return;

        buyResultAction = cb;

        int priceType = itemCell.price_type;

        int hasPriceNum = GameData.GetItemNum(priceType);
        int costPriceNum = itemCell.price;

        if (hasPriceNum < costPriceNum)
        {
            if (itemCell.price_type == 2)
            {
                // The shortfall picks a bound purchase: a price of 50 with 20 held asks for a pack
                // covering 30.
                int purchase_id = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(itemCell.price_type, itemCell.price - hasPriceNum);
                ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchase_id);
                // A bound pack is used only inside the bind time window and when the pack exists.
                // Otherwise the player is told to go to the gold shop.
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchase_id != 0 && data != null)
                {
                    ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10025);
                    if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                    {
                        // Prices are shown as data.price / 100 in integer division, so 600 shows 6
                        // and 650 also shows 6.
                        MessageBox.Open(tipsData.caption,
                                        string.Format(tipsData.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"),
                                        string.Format("￥ {0}元", data.price / 100),
                        null,
                        MessageBox.Mode.Ok,
                        (o) =>
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = data;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                            PluginRequest.Instance.Purchase(data, string.Empty);
                        }, null,
                        () =>
                        {
                            if (cb != null)
                            {
                                cb(BuyResult.Fail);
                            }
                        }, 0);
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                    {
                        MessageBox.Open(tipsData.caption,
                                        string.Format(tipsData.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"),
                                        string.Format("￥ {0}元", data.price / 100),
                        null,
                        MessageBox.Mode.Ok,
                        (o) =>
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = data;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                            PluginRequest.Instance.Purchase(data, string.Empty);
                        }, null,
                        () =>
                        {
                            if (cb != null)
                            {
                                cb(BuyResult.Fail);
                            }
                        }, 0);
                        // With sdk_logic 1 the confirm box is shown as well, and DelayClickBuy
                        // starts the same purchase after a delay if a message box is still open.
                        ConfigPurchaseDataMgr.CurPurchaseData = data;
                        DelayClickBuy();
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                    {
                        // With sdk_logic 2 the purchase starts straight away with no confirm box.
                        ConfigPurchaseDataMgr.CurPurchaseData = data;
                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                        PluginRequest.Instance.Purchase(data, string.Empty);
                    }
                }
                else
                {
                    ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10008);
                    MessageBox.Open(tipsData.caption,
                                   tipsData.content,
                                    MessageBox.Mode.OkMultilingual,
                                    (o) =>
                                    {
                                        if (SingletonWindow<ShopWindow>.Instance != null
                                         && SingletonWindow<ShopWindow>.Instance.IsOpened)
                                        {
                                            SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                                        }
                                        else if (SingletonWindow<ShopWindow>.Instance != null)
                                        {
                                            SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold, null, false);
                                        }
                                    },
                                   null,
                                   () =>
                                   {
                                       if (cb != null)
                                       {
                                           cb(BuyResult.Fail);
                                       }
                                   });
                }
            }
            else
            {
                int purchase_id = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(itemCell.price_type, itemCell.price - hasPriceNum);
                ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchase_id);
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchase_id != 0 && data != null)
                {
                    // The diamond prompt text depends on the caller: a plain click (cb null) uses
                    // one tip, and an auto-buy from _OnClickPlay uses another.
                    ConfigTipsData tipsData = cb == null ? ConfigTipsDataMgr.Get(10024) : ConfigTipsDataMgr.Get(10031);
                    if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                    {
                        MessageBox.Open(tipsData.caption,
                                        string.Format(tipsData.content, data.name, string.Format("{0}元", data.price / 100), data.GetFirstItemNum()).Replace("\\n", "\n"),
                                        string.Format("￥ {0}元", data.price / 100),
                        null,
                        MessageBox.Mode.Ok,
                        (o) =>
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = data;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                            PluginRequest.Instance.Purchase(data, string.Empty);
                        }, null,
                        () =>
                        {
                            if (cb != null)
                            {
                                cb(BuyResult.Fail);
                            }
                        }, 0);
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                    {
                        MessageBox.Open(tipsData.caption,
                        string.Format(tipsData.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"),
                        string.Format("￥ {0}元", data.price / 100),
                        null,
                        MessageBox.Mode.Ok,
                        (o) =>
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = data;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                            PluginRequest.Instance.Purchase(data, string.Empty);
                        }, null,
                        () =>
                        {
                            if (cb != null)
                            {
                                cb(BuyResult.Fail);
                            }
                        }, 0);
                        ConfigPurchaseDataMgr.CurPurchaseData = data;
                        DelayClickBuy();
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                    {
                        ConfigPurchaseDataMgr.CurPurchaseData = data;
                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
                        PluginRequest.Instance.Purchase(data, string.Empty);
                    }
                }
                else
                {
                    // Without a bound pack, the player is pointed to the diamond shop, and
                    // cancelling reports Fail to the callback.
                    ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10013);

                    MessageBox.Open(tipsData.caption,
                                    tipsData.content,
                                    MessageBox.Mode.Ok,
                                    (o) =>
                                    {
                                        if (SingletonWindow<ShopWindow>.Instance != null
                                         && SingletonWindow<ShopWindow>.Instance.IsOpened)
                                        {
                                            SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                                        }
                                        else if (SingletonWindow<ShopWindow>.Instance != null)
                                        {
                                            SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond, null, false);
                                        }
                                    },
                                    null,
                                    () =>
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
            if (itemCell.price_type == 2)
            {
                GameData.AddSpeedGold(itemCell.price);
                ConfigItemData itemData = ConfigItemDataMgr.Get(itemCell.itemId);
            }
            else if (itemCell.price_type == 1)
            {
                GameData.AddSpeedDiamond(itemCell.price);
                ConfigItemData itemData = ConfigItemDataMgr.Get(itemCell.itemId);
            }

            // The affordable path pays at once: the speed record is updated, the price is deducted
            // from the currency held, and the item or bless is granted synchronously.
            GameData.SetItemNum(priceType, hasPriceNum - itemCell.price);//减价格

            if (itemCell.bless == 0)
            {
                if (!ItemShopDataMgr.TaskStartUsingItemDict[itemCell.itemId])
                {
                    ItemShopDataMgr.TaskStartUsingItemDict[itemCell.itemId] = true;
                    RefleshItemShopData();
                }

                GameData.AddItem(itemCell.itemId, itemCell.num);//加道具
                ConfigItemData itemData = ConfigItemDataMgr.Get(itemCell.itemId);
                PluginRequest.Instance.ConsumeItem("1", "钻石", itemCell.price, "关卡_购买" + itemData.name);//统计
                PluginRequest.Instance.BuyItem(itemCell.itemId.ToString(), "关卡_" + itemData.name, 1, itemCell.price, "钻石", "关卡开局道具");//统计
            }
            else
            {
                // Buying a bless replaces any current bless_task, so only one bless is active at a
                // time.
                GameData.globalData.bless_task = ConfigBlessDataMgr.GetRandomBuffIdByItemId(itemCell.itemId);//加祝福
                RefleshBless();
                ConfigItemData itemData = ConfigItemDataMgr.Get(itemCell.price_type);
                PluginRequest.Instance.ConsumeItem(itemCell.price_type.ToString(), itemData.name, itemCell.price, "购买祝福");//统计
                PluginRequest.Instance.BuyItem(itemCell.itemId.ToString(), "关卡_购买祝福",1, curCell.price, "钻石", "关卡祝福");//统计
            }

            // Success is reported synchronously here, unlike the purchase path, which reports it
            // from RewardForPurchase.
            if (cb != null)
            {
                cb(BuyResult.Success);
            }
        }

    }

    private void OnGetPlayerClick(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        if (!MapScroll.GetComponent<UIScrollView>().enabled)
        {
            return;
        }

        // go is the icon under the badge, and the dungeon id is read back from the level label
        // that RefleshDungeon wrote.
        int level = int.Parse(go.transform.parent.Find("BG/level").gameObject.GetComponent<UILabel>().text);

        if (!levelPlayers.ContainsKey(level))
        {
            // 该关没有可领取的球员
            return;
        }
        ConfigPlayerData data = ConfigPlayerDataMgr.Get(levelPlayers[level]);
        // A dungeon without stars only shows a tip naming the player and the dungeon from the
        // player's first cost entry.
        if (GameData.GetDungeonStar(level) <= 0)
        {
            // 未通过该关
            ConfigTipsData tipsData = ConfigTipsDataMgr.Get(10023);
            MessageBox.Open(tipsData.caption, string.Format(tipsData.content, data.name, ConfigDungeonDataMgr.Get(data.cost[0]).name), MessageBox.Mode.Ok, null, null, null);
            return;
        }

        if (GameData.GetPlayerLevel(data.id) > 0)
        {
            // 已领取
            return;
        }

        // parent.parent is the badge root; it is hidden before the player is granted at level 1.
        go.transform.parent.parent.gameObject.SetActive(false);

        GameData.SetPlayerLevel(data.id, 1);
    }

    void FocusAtDungeon(Transform dungeonTr)
    {
        // The scroll target is the dungeon's y plus its page's y, clamped to 0..3251. For example,
        // dungeon y 400 on page y 1200 gives 1600.
        float pos = Mathf.Clamp(dungeonTr.localPosition.y + dungeonTr.parent.localPosition.y, 0, 3251);
        if (MapScroll.GetComponent<SpringPanel>())
        {
            // Any running SpringPanel is stopped so it cannot pull the panel back to its old
            // target.
            MapScroll.GetComponent<SpringPanel>().enabled = false;
        }
        // Moving the panel by -pos and the clip offset by +pos together keeps the clip window over
        // the target: panel at y -1600, clipOffset y 1600.
        MapScroll.transform.localPosition = new Vector3(0, -pos, 0);
        MapScroll.clipOffset = new Vector2(0, pos);
    }

    void ItemChangeCb(int itemId, int num)
    {
        if (Wnd == null)
        {
            return;
        }

        // Only items tracked as start items are updated; the first row for that item with a
        // visible count gets the new number.
        if (!ItemShopDataMgr.TaskStartUsingItemDict.ContainsKey(itemId))
        {
            return;
        }

        for (int ii = 0; ii < grid.transform.childCount; ii++)
        {
            Transform tr = grid.transform.GetChild(ii);
            if (tr.gameObject.GetComponent<ItemShopCell>().itemId == itemId && tr.Find("count").gameObject.activeSelf)
            {
                tr.Find("count").gameObject.GetComponent<UILabel>().text = num + "";
                tr.Find("count").gameObject.GetComponent<UILabel>().enabled = num > 0;
                tr.Find("count/Bg").gameObject.GetComponent<UISprite>().enabled = num > 0;
                break;
            }
        }
    }

    IEnumerator PlayPassDungeon()
    {
        // Scrolling and the guarded clicks are off for the whole reveal.
        MapScroll.GetComponent<UIScrollView>().enabled = false;

        Transform pointTr = thePlayPassDungeon.transform.Find("point");
        // The point container is shown with every child hidden, then one child appears every 0.3
        // seconds.
        pointTr.gameObject.SetActive(true);
        for (int i = 0; i < pointTr.childCount; i++)
        {
            pointTr.GetChild(i).gameObject.SetActive(false);
        }

        for (int i = 0; i < pointTr.childCount; i++)
        {
            yield return new WaitForSeconds(0.3f);

            pointTr.GetChild(i).gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(0.3f);

        // cur already equals max at this point, so this refresh draws the new dungeon as unlocked.
        RefleshDungeon(thePlayPassDungeon.transform);
        thePlayPassDungeon = null;
        MapScroll.GetComponent<UIScrollView>().enabled = true;

        // When the detail panel opens here, RefleshDetail runs the guide check itself.
        if (openWithDetail)
        {
            openWithDetail = false;
            RefleshDetail();
        }
        else if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
        {
            GuideWindow.DoGuiGuide(Bundle);
        }
    }


    public void DelayClickBuy()
    {
        StartCoroutine(ClickBuyProp());
    }

    IEnumerator ClickBuyProp()
    {
        // After 1.6 seconds the stored purchase starts only if a message box is still open.
        yield return new WaitForSeconds(1.6f);
        if (SingletonWindow<MessageBox>.Instance != null
                    && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPorp;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }
    #endregion

    /// <summary>
    /// Inclusive bounds of unlocked dungeon ids, filled by GameData.GetDungeonMinMax in Reflesh.
    /// </summary>
    private int max = 0, min = 0;
    /// <summary>
    /// The button for max, kept from Reflesh until PlayPassDungeon finishes and clears it.
    /// </summary>
    private GameObject thePlayPassDungeon;
    private GameObject dungeon;
    private GameObject BtnReturn;
    private UIPanel MapScroll;

    /// <summary>
    /// A per-row data holder added to shop rows, read by the buy, toggle, auto-buy and item-change
    /// handlers.
    /// </summary>
    public class ItemShopCell : MonoBehaviour
    {
        public int itemId;
        public int price_type;
        public int price;
        public int num;
        public int bless;
    }
    private GameObject LevelDetail, BtnDetailReturn;
    private GameObject BtnPlay;

    UILabel LabDetailLevelname;
    UILabel LabDetailDosth, LabDetailTili;
    UISprite SprDetailGoal;
    private GameObject DetailStar;
    private UILabel LabDetailShoptip;
    private GameObject shopItemTmp;
    private GameObject grid;

    private UILabel LabBless;

    private UILabel lb_starNum;

    /// <summary>
    /// curDungeonId is static, so other code can set the level before the map opens; openWithDetail
    /// then makes the next Reflesh open that level's detail panel once.
    /// </summary>
    public static int curDungeonId = 0;
    public static bool openWithDetail = false;

    private GameObject effect;
    private GameObject getplayer;
    private GameObject instruc;
    private UILabel instrucTitle;
    private UILabel instrucTitle2;
    private UILabel instrucDesc;
    private GameObject instrucMask;

    private UILabel LabBeiNum;

    private GameObject mask_panel;

    /// <summary>
    /// Dungeon id to player id map, loaded once in OnStart.
    /// </summary>
    private Dictionary<int, int> levelPlayers;

    private GameObject effect2;
    /// <summary>
    /// Cleared when a level starts and set back by the low-life message box callbacks; both Play
    /// and the start-item toggles check it.
    /// </summary>
    public bool canClickGo = true;
}
