/*
 * Runs the main menu screen: it finds its buttons, labels and sliders by hierarchy path, wires
 * their clicks, and keeps the right-hand character panel, gift buttons and red marks in step with
 * game data through GameAction callbacks that OnStart adds and OnDestroy removes. SwitchPlayerCb
 * sets the shared m_playerId and m_playerLevel, and RefleshPlayer uses them to fill in stats,
 * skill and item text before RefleshLevelupBtn picks which create or level-up buttons show and
 * what they cost. Each time the window becomes active, OnActive may open a follow-on window, such
 * as the Kupao shop, the map, the sign window or a gift bag. Paid actions either call
 * PluginRequest.Purchase directly after setting ConfigPurchaseDataMgr.CurPurchaseData and a
 * purchase action, or open GiftBagWindow. The static FastBuyGiftBagSuc applies the rewards for
 * CurPurchaseData and then raises giftBagChangeAction, which leads back into RefleshGiftBtn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Like the other windows it calls, this one is reached through SingletonWindow&lt;T&gt;.Instance;
/// the Instance null checks in this class show that a window instance may not exist yet.
/// </summary>
public class MainWindow : SingletonWindow<MainWindow>
{
    #region attribute
    private Vector3 startPos = new Vector3(0, 424, 0);
    private Vector3 endPos = new Vector3(0, -9, 0);
    /// <summary>
    /// Chooses which of the two TweenPosition components on Down plays next: true plays index 0 and
    /// false plays index 1. TweenEnd flips it after each tween finishes, so the value stays in step
    /// with the panel's real position only if every tween runs to completion.
    /// </summary>
    private bool isUp = true;

    private GameObject BtnLevelStart;
    private GameObject BtnShop;
    private GameObject BtnTask;
    private GameObject BtnSkill;
    private GameObject BtnTeng;
    private GameObject BtnSuperXianTao;
    private GameObject BtnSign;
    private GameObject BtnGift;
    private GameObject BtnGift2;
    private GameObject BtnGift1;
    private GameObject BtnSet;
    private GameObject BtnRank;
    private GameObject BtnQuit;
    private GameObject BtnMoreGame;
    private GameObject Gm;
    private GameObject BtnSendGM;
    /// <summary>
    /// Text field for the debug command line parsed by OnClickSendGM, written as comma-separated
    /// fields with the command first.
    /// </summary>
    private UIInput InputGM;
    private GameObject BtnWuJingStart;
    private UILabel LabCharacter;
    private UILabel LabLife;
    private UILabel LabFruit;
    private UILabel LabName;
    private GameObject Star;
    private UILabel LabItem;
    private UISlider SliLife;
    private UISlider SliFruit;
    private UISlider SliItem;

    private GameObject BtnSwitch;
    private GameObject Down;
    private GameObject skill_tishi;
    
    /// <summary>
    /// Set when OnClickSwitch starts a tween and cleared in TweenEnd, so clicks made while the Down
    /// panel is still sliding are ignored.
    /// </summary>
    private bool isMoving = false;
    /// <summary>
    /// Id of the character shown in the right-hand panel. It stays 0 until SwitchPlayerCb runs, and
    /// DungeonChangeCb skips RefleshPlayer while it is 0.
    /// </summary>
    private int m_playerId = 0;
    /// <summary>
    /// Level last seen for m_playerId. PlayerChangeCb compares the new level with it to decide
    /// whether to play the animated level-up, so it must be updated only after RefleshPlayer has
    /// read it.
    /// </summary>
    private int m_playerLevel = 0;

    private UILabel LabSkillDesc;
    private UILabel LabItemDesc;
    private GameObject LockTip;

    private UILabel LabWujingCon;
    /// <summary>
    /// Item id whose owned count appears on BtnCreate as "owned/needed". RefleshLevelupBtn clears
    /// it on every call and sets it only for get_way 4 and 6, so ItemChangeCb redraws the panel
    /// only when that item's count changes.
    /// </summary>
    int suipianId = 0;
    GameObject TanhouTask;
    GameObject TanhouSign;
    GameObject TanhouSwitch;
    UISprite SprHulu;
    UILabel LabLv;
    private GameObject BtnLevelup;
    private GameObject BtnMaxLevelup;
    private GameObject BtnCreate;
    private GameObject BtnCreate2;
    private GameObject StartWuJing;
    private GameObject StartLevel;
    private GameObject AnchorR;

    /// <summary>
    /// Gift bag ids chosen by GetCurGift for main-window gift types 1 and 2. A value of 0 means
    /// none qualifies and the matching button is hidden, so the click handlers that read these ids
    /// can only fire while they are non-zero.
    /// </summary>
    private int gift1;
    private int gift2;
    #endregion

    /// <summary>
    /// Puts the window on the Panel1 layer through the base constructor and does no other setup;
    /// node lookups wait for OnStart.
    /// </summary>
    public MainWindow()
        : base(WindowDef.LayerType.Panel1)
    {

    }

    /// <summary>
    /// The name returned here is also passed to GuideWindow.DoGuiGuide, so the guide system
    /// identifies this window by the same string.
    /// </summary>
    public override string Bundle
    {
        get
        {
            return "MainWindow";
        }
    }

    /// <summary>
    /// Runs once when the window starts. Every Find path below is relative to the window root and
    /// must match the prefab hierarchy, because later code dereferences these fields without
    /// checking them.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        this.BtnLevelStart = this.Find("AnchorBR/BTN-LevelStart");
        this.BtnWuJingStart = this.Find("AnchorBL/BTN-WuJingStart");
        this.BtnShop = this.Find("AnchorTR/up/BTN-Shop");
        this.BtnTask = this.Find("AnchorTL/Down/Sub/Grid/BTN-Task");
        this.TanhouTask = this.Find("AnchorTL/Down/Sub/Grid/BTN-Task/tanhao");
        this.BtnSkill = this.Find("AnchorTR/down/BTN-Skill");
        this.BtnTeng = this.Find("AnchorTR/down/BTN-Teng");
        this.BtnSuperXianTao = this.Find("AnchorTR/up/BTN-SuperXianTao");
        this.BtnRank = this.Find("AnchorTR/up/BTN-Rank");

        this.BtnSign = this.Find("AnchorTL/Down/Sub/Grid/BTN-Sign");
        this.TanhouSign = this.Find("AnchorTL/Down/Sub/Grid/BTN-Sign/tanhao");
        this.BtnGift = this.Find("AnchorTR/up/BTN-Gift");
        this.BtnGift2 = this.Find("AnchorTR/up/BTN-SuperGift");
        this.BtnGift1 = this.Find("AnchorTR/up/BTN-CharacterGift");
        this.BtnSet = this.Find("AnchorTL/Down/Sub/Grid/BTN-Set");
        this.BtnQuit = this.Find("AnchorTL/Down/Sub/Grid/BTN-Quit");
        this.BtnSwitch = this.Find("AnchorTL/Switch/BTN-Switch");

        this.BtnMoreGame = this.Find("AnchorTR/up/btn_moregame");
        this.TanhouSwitch = this.Find("AnchorTL/Switch/taohao");

        this.Down = this.Find("AnchorTL/Down/Sub");

        this.Gm = Find("AnchorC/GM");
        this.BtnSendGM = Find("AnchorC/GM/Btn_Send_GM/BTN");
        this.LockTip = this.Find("AnchorC/lock");


        this.LabLife = Find<UILabel>("AnchorR/life/cur");
        this.LabFruit = Find<UILabel>("AnchorR/fruit/cur");
        this.LabItem = Find<UILabel>("AnchorR/item/cur");
        this.SliLife = Find<UISlider>("AnchorR/life/curSlider");
        this.SliFruit = Find<UISlider>("AnchorR/fruit/curSlider");
        this.SliItem = Find<UISlider>("AnchorR/item/curSlider");
        LabName = Find<UILabel>("AnchorR/Name");
        SprHulu = Find<UISprite>("AnchorR/Name/hulu");
        LabLv = Find<UILabel>("AnchorR/Name/LV");
        Star = Find("AnchorR/star");

        LabSkillDesc = Find<UILabel>("AnchorR/item/SkillDec");
        LabItemDesc = Find<UILabel>("AnchorR/item/Dec");

        LabWujingCon = Find<UILabel>("AnchorBL/BTN-WuJingStart/BG/Num");

        BtnLevelup = Find("AnchorR/BTN-Levelup");
        BtnMaxLevelup = Find("AnchorR/BTN-Maxlevelup");
        BtnCreate = Find("AnchorR/BTN-Create");
        BtnCreate2 = Find("AnchorR/BTN-Create2");
        AnchorR = Find("AnchorR");

        //关底按钮
        StartWuJing = Find("AnchorBL/StartWuJing");
        StartLevel = Find("AnchorBR/StartLevel");

        this.skill_tishi = this.Find("AnchorTR/down/BTN-Skill/tishi");
        // The character panel stays hidden until RefleshPlayer has data for a chosen character;
        // RefleshPlayer turns it back on.
        this.AnchorR.SetActive(false);
        // The more-games button is hidden at start even though its click handler is registered
        // further down.
        this.BtnMoreGame.SetActive(false);

        // 事件声明
        Register(BtnLevelStart).onClick = OnClickLevelStart;
        Register(BtnWuJingStart).onClick = OnClickWuJingStart;
        Register(this.BtnShop).onClick = this.OnClickShop;
        Register(this.BtnTask).onClick = this.OnClickTask;
        Register(this.BtnSkill).onClick = this.OnClickSkill;
        Register(this.BtnTeng).onClick = this.OnClickTeng;
        Register(this.BtnSuperXianTao).onClick = this.OnClickSuperXianTao;
        Register(this.BtnGift2).onClick = this.OnClickGift2;
        Register(this.BtnGift1).onClick = this.OnClickGift1;
        Register(this.BtnSign).onClick = this.OnClickSign;
        Register(this.BtnGift).onClick = this.OnClickGift;


        Register(this.BtnSet).onClick = this.OnClickSet;
        Register(this.BtnQuit).onClick = this.OnClickQuit;
        Register(this.BtnRank).onClick = this.OnClickRank;
        Register(this.BtnSendGM).onClick = this.OnClickSendGM;
        Register(this.BtnMoreGame).onClick = this.OnClickMoreGame;
        Register(this.BtnSwitch).onClick = this.OnClickSwitch;

        Register(this.BtnLevelup).onClick = this.OnClickLevelup;
        Register(this.BtnMaxLevelup).onClick = this.OnClickMaxLevelup;
        Register(this.BtnCreate).onClick = this.OnClickCreate;
        Register(this.BtnCreate2).onClick = this.OnClickCreate2;
        // Clicking the lock overlay does the same thing as BtnCreate2, so a locked character can
        // be acquired from either spot.
        Register(LockTip).onClick = this.OnClickCreate2;
        this.InputGM = this.Find<UIInput>("AnchorC/GM/Input_GM/Input");
        // Shows the name of the dungeon set by the "wujing_can_play_level" constant, the same id
        // that DungeonChangeCb and OnClickWuJingStart use as the unlock threshold.
        LabWujingCon.text = ConfigDungeonDataMgr.Get(ConfigConstantDataMgr.GetInt("wujing_can_play_level")).name;
        // Called directly to set the start buttons' first state. m_playerId is still 0 at this
        // point, so the call does not yet fill in the character panel.
        DungeonChangeCb();

        RefleshTaoHao();
        // Moves the shared "roles/Camera" into this screen's framing; SetCamera looks the camera
        // up by scene path on every call.
        SetCamera(new Vector3(-1.1f, 35f, 125f), new Vector3(15f, -180f, 0f), 4, 4f, 200f);

        // Both slide tweens end in TweenEnd. Component order matters here, because index 0 is the
        // one played while isUp is true.
        Down.GetComponents<TweenPosition>()[0].onFinished.Add(new EventDelegate(TweenEnd));
        Down.GetComponents<TweenPosition>()[1].onFinished.Add(new EventDelegate(TweenEnd));

        RefleshGiftBtn();

        // These delegates are reached through the GameAction type and outlive this window, so
        // OnDestroy removes each one. Adding a subscription here without removing it there would
        // leave callbacks pointing at a destroyed window.
        GameAction.switchPlayerAction += SwitchPlayerCb;
        GameAction.playerChangeAction += PlayerChangeCb;
        GameAction.dungeonChangeAction += DungeonChangeCb;
        GameAction.itemChangeAction += ItemChangeCb;
        GameAction.taskChangeAction += TaskChangeCb;
        GameAction.tiliChangeAction += TiliChange;
        GameAction.giftBagChangeAction += GiftBagChangeCb;
    }

    /// <summary>
    /// Sets local position, Euler rotation, field of view and clip planes on the camera found at
    /// "roles/Camera". The int fov is widened to a float.
    /// </summary>
    public void SetCamera(Vector3 pos, Vector3 rot,int fov,float near,float far)
    {
        Camera camera = GameObject.Find("roles/Camera").GetComponent<Camera>();
        camera.transform.localPosition = pos;
        camera.transform.localRotation = Quaternion.Euler(rot);
        camera.fieldOfView = fov;
        camera.nearClipPlane = near;
        camera.farClipPlane = far;


    }

    /// <summary>
    /// Removes every callback added at the end of OnStart, so GameAction events stop reaching this
    /// window once it is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameAction.switchPlayerAction -= SwitchPlayerCb;
        GameAction.playerChangeAction -= PlayerChangeCb;
        GameAction.dungeonChangeAction -= DungeonChangeCb;
        GameAction.itemChangeAction -= ItemChangeCb;
        GameAction.taskChangeAction -= TaskChangeCb;
        GameAction.tiliChangeAction -= TiliChange;
        GameAction.giftBagChangeAction -= GiftBagChangeCb;
    }

    /// <summary>
    /// A voice line plays only when the character really changes. Its name is built from the last
    /// decimal digit of the id; for example, id 10006 gives "wa6_2". The panel is then redrawn
    /// without animation.
    /// </summary>
    private void SwitchPlayerCb(int playerId)
    {
        if (m_playerId != playerId)
        {
            SoundManager.PlayVoice("wa" + (playerId % 10) + "_2");
        }
        m_playerId = playerId;
        m_playerLevel = GameData.GetPlayerLevel(m_playerId);
        RefleshPlayer();
    }

    /// <summary>
    /// The panel animates only when the shown character rose above a known level. For example,
    /// going from 3 to 4 animates, while going from 0 to 1 (first acquisition) redraws at once.
    /// m_playerLevel is updated after RefleshPlayer because OnShowLevelUp takes its start level
    /// from it.
    /// </summary>
    private void PlayerChangeCb(int playerId, int level)
    {
        if (m_playerId == playerId)
        {
            int curlevel = GameData.GetPlayerLevel(m_playerId);
            RefleshPlayer(m_playerLevel > 0 && curlevel > m_playerLevel);
            m_playerLevel = curlevel;
        }
        // A level of 1 in the event redraws the gift buttons, whichever character it concerns.
        if (level == 1)
        {
            RefleshGiftBtn();
        }
    }

    /// <summary>
    /// Fetches the lowest and highest dungeon ids through ref parameters and compares the highest
    /// with the "wujing_can_play_level" constant. While the highest is at or below it, the BG child
    /// of BtnWuJingStart is active; once it is above, StartWuJing is active instead, so exactly one
    /// of the two shows.
    /// </summary>
    private void DungeonChangeCb()
    {
        int maxLevelId = 0;
        int minLevelId = 0;
        GameData.GetDungeonMinMax(ref minLevelId, ref maxLevelId);


        BtnWuJingStart.transform.Find("BG").gameObject.SetActive(maxLevelId <= ConfigConstantDataMgr.GetInt("wujing_can_play_level"));
        this.StartWuJing.gameObject.SetActive(maxLevelId > ConfigConstantDataMgr.GetInt("wujing_can_play_level"));

        if (this.m_playerId != 0)
        {
            RefleshPlayer();
        }
    }

    /// <summary>
    /// Reacts to item count changes. It redraws the panel when the tracked suipianId item changes,
    /// and re-checks strengthen affordability when the gold item changes.
    /// </summary>
    private void ItemChangeCb(int itemId, int num)
    {
        if (suipianId == itemId)
        {
            RefleshPlayer();
        }

        if (itemId == Constant.GOLD_ITEM_BASE_ID)
        {
            // The strengthen window is redrawn only if it exists and is open, so a closed window
            // is not touched when gold changes.
            if (SingletonWindow<StrengthenWindow>.Instance != null && SingletonWindow<StrengthenWindow>.Instance.IsOpened)
            {
                SingletonWindow<StrengthenWindow>.Instance.RefreshAll();
            }

            ShowStrengthenTips(StrengthenWindow.CanPayNextStrengthen());
        }
    }

    /// <summary>
    /// Redraws the red marks only while Wnd is set, so task events that arrive before the window
    /// exists do nothing here.
    /// </summary>
    private void TaskChangeCb()
    {
        if (Wnd != null)
        {
            RefleshTaoHao();
        }
    }

    /// <summary>
    /// Also called from Reflesh on each activation. BtnSuperXianTao is hidden on every call, and
    /// the gift buttons are re-evaluated only when tili_infinite is non-zero.
    /// </summary>
    private void TiliChange(int tili, int tili_infinite)
    {
        BtnSuperXianTao.SetActive(false);
        if (tili_infinite!=0)
        {
            RefleshGiftBtn();
        }
    }

    private void GiftBagChangeCb()
    {
        Logger.Debug("------------------------GiftBagChangeCb");
        this.RefleshGiftBtn();
    }

    /// <summary>
    /// Decides the red marks. The sign mark needs at least one day since the last login reward and
    /// a "signgift_open_limit" value, parsed with int.Parse, below the highest dungeon id reached.
    /// The task mark shows when any task reward can be claimed, and the switch button's first child
    /// shows if either mark is on.
    /// </summary>
    void RefleshTaoHao()
    {
        ConfigConstantData config = ConfigConstantDataMgr.Get("signgift_open_limit");
        int maxLevelId = 0;
        int minLevelId = 0;
        GameData.GetDungeonMinMax(ref minLevelId, ref maxLevelId);
        bool showSign = GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) >= 1 && int.Parse(config.value) < maxLevelId;
        bool showTask = GameData.CanGetTaskReward();

        TanhouSign.SetActive(showSign);
        TanhouTask.SetActive(showTask);

        TanhouSwitch.transform.GetChild(0).gameObject.SetActive(showSign || showTask);
    }

    /// <summary>
    /// Takes one of two paths. With animation, OnShowLevelUp tweens from m_playerLevel to the
    /// current level; without it, every label and slider is set at once and LoadDone2 is marked
    /// true.
    /// </summary>
    void RefleshPlayer(bool useAnimation = false)
    {
        AnchorR.SetActive(true);
        if (useAnimation)
        {
            StartCoroutine(OnShowLevelUp(m_playerLevel, GameData.GetPlayerLevel(m_playerId)));
        }
        else
        {
            // LoadDone2 is the flag OnClickLevelup and OnClickMaxLevelup check. OnShowLevelUp sets
            // it false while animating, and it is set true here so the buttons work after an
            // instant redraw.
            SingletonWindow<SwitchWindow>.Instance.LoadDone2 = true;
            int playerLevel = GameData.GetPlayerLevel(m_playerId);
            // Unowned characters have level 0 or less, so lookups use level 1 to still find a
            // config row, and the lock overlay is shown for them.
            int level = playerLevel <= 0 ? 1 : playerLevel;
            LockTip.SetActive(playerLevel <= 0);
            ConfigPlayerData data = ConfigPlayerDataMgr.Get(m_playerId);
            int MaxLv = ConfigPlayerLvDataMgr.GetMaxLv(m_playerId);
            int allPlayerAddLife = GameData.globalData.allPlayerAddLife;
            ConfigPlayerLvData lvdata = ConfigPlayerLvDataMgr.GetData(m_playerId, playerLevel <= 0 ? 1 : playerLevel);
            ConfigPlayerLvData.ItemAddTime curitemAddTime = lvdata.GetItemChange();
            int playerMaxLife = ConfigPlayerLvDataMgr.GetMaxLife();
            int playerMaxPoint = ConfigPlayerLvDataMgr.GetMaxPoint();
            int tengMaxAddLife = ConfigTengDataMgr.GetMaxAddLife();
            int itemScore_add = ConfigItemDataMgr.Get(ConfigConstantDataMgr.GetInt("default_get_score_item")).score_add;
            LabLife.text = (lvdata.life + allPlayerAddLife).ToString();
            LabFruit.text = (itemScore_add + lvdata.point).ToString();
            // Multiplying by 1f forces float division. For example, life 80 plus allPlayerAddLife
            // 20, over max life 150 plus teng max 50, gives 100 / 200 = 0.5 on the slider.
            SliLife.value = ((lvdata.life + allPlayerAddLife) * 1f / (playerMaxLife + tengMaxAddLife));
            // Fruit ratio, worked example: score_add 10 plus point 30, over max point 90 plus 10,
            // gives 40 / 100 = 0.4.
            SliFruit.value = ((itemScore_add + lvdata.point) * 1f / (playerMaxPoint + itemScore_add));
            LabName.text = data.name;
            SprHulu.spriteName = data.hulu;
            // Multilingual text 69 is a format string that receives the level, clamped to at least
            // 1.
            LabLv.text = string.Format(ConfigMultilingualDataMgr.Get(69).value, level);
           // Turns on the first lvdata.star children of Star and turns off the rest. For example,
           // star 2 with five children shows the first two.
           for (int i = 0; i < Star.transform.childCount; i++)
            {
                Star.transform.GetChild(i).gameObject.SetActive(i < lvdata.star);
            }


            ConfigSkillData skilldata = ConfigSkillDataMgr.GetByJob_Lv(m_playerId, level);
            // The skill description's {0} receives the duration of the skill's first buff,
            // formatted with one decimal (3 becomes "3.0") and wrapped in NGUI color tags so it
            // shows in red.
            LabSkillDesc.text = string.Format(skilldata.desc, string.Format("[FF0000]{0}[-]", ConfigBuffDataMgr.Get(skilldata.buffs[0]).duration.ToString("0.0")));
            LabSkillDesc.transform.Find("SkillPic").gameObject.GetComponent<UISprite>().spriteName = skilldata.icon;

            // Maps the item change type to a multilingual text id. Type 0 and any type outside 0
            // to 4 keep the default of 36.
            int multilingualdataId = 36;
            switch (curitemAddTime.type)
            {
                case 0:
                    multilingualdataId = 36;
                    break;
                case 1:
                    multilingualdataId = 32;
                    break;
                case 2:
                    multilingualdataId = 33;
                    break;
                case 3:
                    multilingualdataId = 34;
                    break;
                case 4:
                    multilingualdataId = 35;
                    break;
            }

            LabItemDesc.text = string.Format(ConfigMultilingualDataMgr.Get(multilingualdataId).value, string.Format("[FF0000]{0}[-]", curitemAddTime.value.ToString("0.0")));
            // Passes the raw playerLevel, not the clamped one, because the button layout depends
            // on whether the character is owned.
            RefleshLevelupBtn(playerLevel, MaxLv, data, lvdata);
        }
    }

    /// <summary>
    /// Layout rules: level 0 or less shows Create and Create2 with acquisition costs; levels from 1
    /// to MaxLv - 1 show Levelup and MaxLevelup; level MaxLv and above shows only Create, turned
    /// into a non-clickable tip. The name background is 479 high at max level and 589 otherwise.
    /// </summary>
    void RefleshLevelupBtn(int playerLevel, int MaxLv, ConfigPlayerData data, ConfigPlayerLvData lvdata)
    {
        UISprite spri = LabName.transform.Find("BG").gameObject.GetComponent<UISprite>();
        spri.height = playerLevel >= MaxLv ? 479 : 589;
        BtnLevelup.SetActive(playerLevel > 0 && playerLevel < MaxLv);
        BtnMaxLevelup.SetActive(playerLevel > 0 && playerLevel < MaxLv);
        BtnCreate.SetActive(playerLevel <= 0 || playerLevel >= MaxLv);
        // Restores Create's color and collider on every call, because the max-level branch at the
        // end disables them and a later redraw for another character must undo that.
        BtnCreate.GetComponent<UISprite>().color = Color.white;
        BtnCreate.GetComponent<BoxCollider>().enabled = true;
        BtnCreate.GetComponent<UIButtonColor>().defaultColor = Color.white;
        BtnCreate2.SetActive(playerLevel <= 0);
        // Resets the cost label position, because get_way 6 moves it left and the shift would
        // otherwise carry over to other characters.
        BtnCreate2.transform.Find("Cost/cur").localPosition = new Vector3(-10, 18);
        suipianId = 0;
        if (playerLevel <= 0)
        {
            // The cost array is read by position and differs by get_way. Cases 1 and 2 read
            // cost[0] and cost[1]; cases 3 and 5 read cost[1] and cost[2]; case 4 reads cost[0] to
            // cost[3]; case 6 reads cost[0] to cost[2]. The config row must be at least that long.
            // A get_way outside 1 to 6 leaves the button children as they were.
            switch (data.get_way)
            {
                // Create shows the cost[0] item icon with a count of "0", and Create2 shows the
                // same icon with cost[1] as the amount.
                case 1://碎片
                    BtnCreate.GetComponent<UISprite>().enabled = true;
                    BtnCreate.GetComponent<BoxCollider>().enabled = true;
                    BtnCreate.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(data.cost[0]).icon;
                    BtnCreate.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = "0";
                    BtnCreate.transform.Find("Cost/tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(28).value;
                    BtnCreate2.GetComponent<UISprite>().enabled = true;
                    BtnCreate2.GetComponent<BoxCollider>().enabled = true;
                    BtnCreate2.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate2.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate2.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(data.cost[0]).icon;
                    BtnCreate2.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = data.cost[1].ToString();
                    break;
                // Both buttons show the cost[0] icon and cost[1] as the amount and differ only in
                // their tip texts (23 and 85).
                case 2://金币
                    BtnCreate.GetComponent<UISprite>().enabled = true;
                    BtnCreate.GetComponent<BoxCollider>().enabled = true;
                    BtnCreate.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate.transform.Find("Cost/tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(23).value;
                    BtnCreate.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(data.cost[0]).icon;
                    BtnCreate.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = data.cost[1].ToString();
                    BtnCreate2.GetComponent<UISprite>().enabled = true;
                    BtnCreate2.GetComponent<BoxCollider>().enabled = true;
                    BtnCreate2.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate2.transform.Find("Cost/tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(85).value;
                    BtnCreate2.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate2.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(data.cost[0]).icon;
                    BtnCreate2.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = data.cost[1].ToString();
                    break;
                // Both buttons use the cost[1] item icon. Create shows "0" and Create2 shows
                // cost[2] as the amount.
                case 3://合成钻石
                    BtnCreate.GetComponent<UISprite>().enabled = true;
                    BtnCreate.GetComponent<BoxCollider>().enabled = true;
                    BtnCreate.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(data.cost[1]).icon;
                    BtnCreate.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = "0";
                    BtnCreate.transform.Find("Cost/tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(29).value;
                    BtnCreate2.GetComponent<UISprite>().enabled = true;
                    BtnCreate2.GetComponent<BoxCollider>().enabled = true;
                    BtnCreate2.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate2.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate2.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(data.cost[1]).icon;
                    BtnCreate2.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = data.cost[2].ToString();
                    BtnCreate2.transform.Find("Cost/tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(85).value;
                    break;
                // Create shows owned and needed counts. For example, 3 owned of cost[1] = 10 gives
                // "3/10". Create2 shows the shortfall times cost[3]: (10 - 3) * 5 = 35. If more
                // are owned than needed, the difference and the shown number go negative.
                case 4://碎片或金币
                    BtnCreate.GetComponent<UISprite>().enabled = true;
                    BtnCreate.GetComponent<BoxCollider>().enabled = true;
                    BtnCreate.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate.transform.Find("tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(84).value;
                    BtnCreate.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(data.cost[0]).icon;
                    BtnCreate.transform.Find("Cost/tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(27).value;
                    int curNum = GameData.GetItemNum(data.cost[0]);
                    BtnCreate.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = curNum + "/" + data.cost[1];
                    // Records the counted item so that ItemChangeCb redraws "owned/needed" when
                    // its count changes.
                    suipianId = data.cost[0];
                    BtnCreate2.GetComponent<UISprite>().enabled = true;
                    BtnCreate2.GetComponent<BoxCollider>().enabled = true;
                    BtnCreate2.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate2.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate2.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(data.cost[2]).icon;
                    BtnCreate2.transform.Find("Cost/tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(85).value;
                    BtnCreate2.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = "" + (data.cost[1] - curNum) * data.cost[3];
                    break;
                case 5://钻石
                    BtnCreate.GetComponent<UISprite>().enabled = true;
                    BtnCreate.GetComponent<BoxCollider>().enabled = true;
                    BtnCreate.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(data.cost[1]).icon;
                    BtnCreate.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = "0";
                    BtnCreate.transform.Find("Cost/tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(51).value;
                    BtnCreate2.GetComponent<UISprite>().enabled = true;
                    BtnCreate2.GetComponent<BoxCollider>().enabled = true;
                    BtnCreate2.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate2.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate2.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(data.cost[1]).icon;
                    BtnCreate2.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = data.cost[2].ToString();
                    BtnCreate2.transform.Find("Cost/tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(85).value;
                    break;
                // Same item count display as case 4. Create2 instead shows cost[2] as a price
                // string with no icon, and its label is moved to x = -45 to fill the empty icon
                // space.
                case 6://碎片或钱
                    BtnCreate.GetComponent<UISprite>().enabled = true;
                    BtnCreate.GetComponent<BoxCollider>().enabled = true;
                    BtnCreate.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate.transform.Find("tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(84).value;
                    BtnCreate.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = ConfigItemDataMgr.Get(data.cost[0]).icon;
                    BtnCreate.transform.Find("Cost/tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(27).value;
                    int curNum2 = GameData.GetItemNum(data.cost[0]);
                    BtnCreate.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = curNum2 + "/" + data.cost[1];
                    suipianId = data.cost[0];
                    BtnCreate2.GetComponent<UISprite>().enabled = true;
                    BtnCreate2.GetComponent<BoxCollider>().enabled = true;
                    BtnCreate2.transform.Find("Cost").gameObject.SetActive(true);
                    BtnCreate2.transform.Find("tip").gameObject.SetActive(false);
                    BtnCreate2.transform.Find("Cost/icon").gameObject.GetComponent<UISprite>().spriteName = "";
                    BtnCreate2.transform.Find("Cost/tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(85).value;
                    BtnCreate2.transform.Find("Cost/cur").gameObject.GetComponent<UILabel>().text = "￥ " + data.cost[2] + "元";
                    BtnCreate2.transform.Find("Cost/cur").localPosition = new Vector3(-45, 18);
                    break;
            }
        }
        else if (playerLevel > 0 && playerLevel < MaxLv)
        {
            // Both branches make Levelup clickable and show the same gold cost from lvdata.gold.
            // The only difference is the lock child, which shows while the level tied to
            // condition_levelid has not been passed.
            bool hasPassLeve = ConfigPlayerLvDataMgr.hasPassLevel(lvdata.condition_levelid);
            if (hasPassLeve)
            {
                BtnLevelup.transform.Find("tip").gameObject.SetActive(true);
                BtnLevelup.transform.Find("cur").gameObject.SetActive(true);
                BtnLevelup.transform.Find("icon").gameObject.SetActive(true);
                BtnLevelup.transform.Find("Max").gameObject.SetActive(false);
                BtnLevelup.transform.Find("lock").gameObject.SetActive(false);
                BtnLevelup.GetComponent<UISprite>().color = Color.white;
                BtnLevelup.GetComponent<BoxCollider>().enabled = true;
                BtnLevelup.GetComponent<UIButtonColor>().defaultColor = Color.white;
                BtnLevelup.transform.Find("cur").gameObject.GetComponent<UILabel>().text = "" + lvdata.gold;
            }
            else
            {
                BtnLevelup.transform.Find("tip").gameObject.SetActive(true);
                BtnLevelup.transform.Find("cur").gameObject.SetActive(true);
                BtnLevelup.transform.Find("icon").gameObject.SetActive(true);
                BtnLevelup.transform.Find("Max").gameObject.SetActive(false);
                BtnLevelup.transform.Find("lock").gameObject.SetActive(true);
                BtnLevelup.GetComponent<UISprite>().color = Color.white;
                BtnLevelup.GetComponent<BoxCollider>().enabled = true;
                BtnLevelup.GetComponent<UIButtonColor>().defaultColor = Color.white;
                BtnLevelup.transform.Find("cur").gameObject.GetComponent<UILabel>().text = "" + lvdata.gold;
            }
            // Gets the max-level bundle price through a chain of lookups: default gift type, then
            // bundle id, then purchase id, then price. The price is stored in hundredths, so 600
            // shows as 6 and 650 as 6.5.
            int giftbaoId = ConfigGiftDefaultDataMgr.Get(GiftBagWindow.GiftBagType.GiftBagType_SY_MaxPlayer).bundle_id;
            int puchaseId = ConfigGiftBagUIDataMgr.Get(giftbaoId).purchase_id;
            BtnMaxLevelup.transform.Find("cur").gameObject.GetComponent<UILabel>().text = "￥ " + ConfigPurchaseDataMgr.Get(puchaseId).price * 1.0f / 100 + "元";
        }
        else
        {
            // At max level, Create stays active but its sprite and collider are turned off and
            // only the tip text (multilingual 41) shows, so it reads as a status label rather than
            // a button.
            BtnCreate.GetComponent<UISprite>().enabled = false;
            BtnCreate.GetComponent<BoxCollider>().enabled = false;
            BtnCreate.transform.Find("Cost").gameObject.SetActive(false);
            BtnCreate.transform.Find("tip").gameObject.SetActive(true);
            BtnCreate.transform.Find("tip").gameObject.GetComponent<UILabel>().text = ConfigMultilingualDataMgr.Get(41).value;
        }
    }

    /// <summary>
    /// Picks the current gift for main-window types 1 and 2 and shows a button only for a non-zero
    /// result. UIButton.normalSprite is set to the new sprite so that hover and press states return
    /// to the right image, and MakePixelPerfect resizes the button to the sprite's native size.
    /// </summary>
    void RefleshGiftBtn()
    {
        List<int> giftList1 = ConfigGiftBagUIDataMgr.GetGiftsByMainWindowGiftType(1);
        gift1 = GetCurGift(giftList1);

        List<int> giftList2 = ConfigGiftBagUIDataMgr.GetGiftsByMainWindowGiftType(2);
        gift2 = GetCurGift(giftList2);

        BtnGift2.gameObject.SetActive(gift2 != 0);
        BtnGift1.gameObject.SetActive(gift1 != 0);
        if (gift2 != 0)
        {
            BtnGift2.GetComponent<UISprite>().spriteName = ConfigGiftBagUIDataMgr.Get(gift2).mainwindow_show_icon;
            BtnGift2.GetComponent<UISprite>().MakePixelPerfect();
            BtnGift2.GetComponent<UIButton>().normalSprite = BtnGift2.GetComponent<UISprite>().spriteName;
        }
        if (gift1 != 0)
        {
            BtnGift1.GetComponent<UISprite>().spriteName = ConfigGiftBagUIDataMgr.Get(gift1).mainwindow_show_icon;
            BtnGift1.GetComponent<UISprite>().MakePixelPerfect();
            BtnGift1.GetComponent<UIButton>().normalSprite = BtnGift1.GetComponent<UISprite>().spriteName;
        }
        // Re-enables the parent UIGrid so it can lay out the gift buttons again after their
        // visibility or size has changed.
        BtnGift1.transform.parent.gameObject.GetComponent<UIGrid>().enabled = true;
    }

    /// <summary>
    /// Returns the first id, in list order, that passes all three checks, or 0 for an empty list or
    /// when none pass. For example, for [a, b, c] where a fails HasBuyPurchase and b passes all
    /// three, the result is b and c is never checked.
    /// </summary>
    private int GetCurGift(List<int> lists)
    {
        int giftId = 0;
        for (int i = 0; i < lists.Count; i++)
        {
            int gift = lists[i];
            bool canGet = ConfigGiftBagUIDataMgr.CanGetGift(gift);
            bool canBuy = GameData.PurchaseUsedByBagId(gift);
            bool hasBuy = GameData.HasBuyPurchase(gift);
            if (canGet && canBuy && hasBuy)
            {
                giftId = gift;
                break;
            }
        }
        return giftId;
    }

    #region override
    /// <summary>
    /// On activation it redraws, refreshes the strengthen hint, then handles return flags set by
    /// result windows. KupaoResultWindow.ReturnToMain reopens the Kupao shop and
    /// LevelResultWindow.ReturnToMap reopens the map; each flag is cleared after use so it fires
    /// only once, and the bottom start buttons are hidden in both cases.
    /// </summary>
    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {
            Reflesh();
            ShowStrengthenTips(StrengthenWindow.CanPayNextStrengthen());

            if (KupaoResultWindow.ReturnToMain)
            {
                SingletonWindow<KupaoShopWindow>.Instance.Open();
                UpdateBottomBtn(false);
                KupaoResultWindow.ReturnToMain = false;
            }
            else if (LevelResultWindow.ReturnToMap)
            {
                SingletonWindow<MapWindow>.Instance.Open();
                UpdateBottomBtn(false);
                LevelResultWindow.ReturnToMap = false;
            }
            else
            {
                // With no return flag set, the sign window has priority: it opens if a day has
                // passed since the last login reward, SignGiftWindow allows it, and the Teng
                // window is not open. Otherwise a city-window gift bag may open.
                if (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) > 0 && SingletonWindow<SignGiftWindow>.Instance.CanOpenSignWindow()
                    && (SingletonWindow<TengWindow>.Instance==null || !SingletonWindow<TengWindow>.Instance.IsOpened))
                {
                    SingletonWindow<SignGiftWindow>.Instance.Open();
                }
                else if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Count > 0 && CanOpenGiftBag())
                {
                    Logger.Debug("ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Count == " + ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Count);
                    // Copies the configured city-window entries into a new list; RandomSortList
                    // receives that copy, and GetData picks the entry to offer from its result.
                    List<GiftBagWindow.GiftDefaultData> cityWindowDatas = new List<GiftBagWindow.GiftDefaultData>();
                    for (int j = 0; j < ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas.Count; j++)
                    {
                        cityWindowDatas.Add(ConfigGiftDefaultDataMgr.CityWindowDefaultGiftDatas[j]);
                    }
                    GiftBagWindow.GiftDefaultData cityWindowData = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(cityWindowDatas));
                    if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(cityWindowData))
                    {
                        SingletonWindow<GiftBagWindow>.Instance.Open();
                    }
                }
            }

            // A player with no characters is offered the YinDao gift bag. Otherwise the newbie
            // guide for this window starts, provided one is pending and no guide is already
            // active.
            if (GameData.playerCount <= 0)
            {
                GiftBagWindow.GiftDefaultData GiftBagTypeNewPlayerData = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_YinDao);
                if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(GiftBagTypeNewPlayerData))
                {
                    SingletonWindow<GiftBagWindow>.Instance.Open();
                }
            }
            else if (!LevelResultWindow.ReturnToMap&&GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
            {
                GuideWindow.DoGuiGuide(Bundle);
            }
            RefleshLevelStartGuide();
            // The debug command panel is hidden on every activation.
            Gm.SetActive(false);
        }
    }

    /// <summary>
    /// The glow on the level start button needs all of these: a newbie guide pending, character
    /// 10006 at level 3 or higher, the highest dungeon id within 1001002 to 1001003 inclusive, and
    /// no guide active.
    /// </summary>
    public void RefleshLevelStartGuide()
    {
        int maxLevelId = 0;
        int minLevelId = 0;
        GameData.GetDungeonMinMax(ref minLevelId,  ref maxLevelId);
        bool showGuide = GuideWindow.HasNewbieGuide && GameData.GetPlayerLevel(10006)>=3 && maxLevelId >= 1001002 && maxLevelId <= 1001003 && !GuideWindow.isActive;
        BtnLevelStart.transform.Find("guide_effect").gameObject.SetActive(showGuide);

    }

    /// <summary>
    /// Unity reports the Android back button as KeyCode.Escape, so this also catches a back press.
    /// It opens the same exit dialog as OnClickQuit: one callback returns without doing anything,
    /// and the other calls ExitGame.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            string contentStr = exit();
            MessageBox.Open("退出游戏", contentStr, ConfigMultilingualDataMgr.Get(21).value, ConfigMultilingualDataMgr.Get(20).value, MessageBox.Mode.OkCancel, args =>
                { return; }, null,()=>  { PluginRequest.Instance.ExitGame();   return; }, 0);
        }
    }

    /// <summary>
    /// Builds the exit dialog text from the login reward schedule. The current day is
    /// RealLoginRewardDay, plus 1 when the reward has already been taken today (DiffDay is 0). The
    /// first reward entry at or after that day, while Login_Interrupt is not 1, decides the text.
    /// If no entry decides it, text 10038 is used.
    /// </summary>
    public string exit()
    {
        List<ConfigLoginRewardData> dataList = ConfigLoginRewardDataMgr.GetPlayerOrPetReward();
        if (dataList.Count > 0)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                // Worked example: RealLoginRewardDay is 3 and the reward was taken today, so
                // curday is 4. An entry for day 5 is one day ahead with DiffDay 0, so text 10036
                // is returned with the name and 1. If instead a day had passed, curday would be 3,
                // and an entry for day 3 would return 10034.
                int curday = SingletonWindow<SignGiftWindow>.Instance.RealLoginRewardDay + (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) > 0 ? 0 : 1);
                if (dataList[i].day >= curday && GameData.signData.Login_Interrupt != 1)
                {
                    ConfigPlayerData contentdata = ConfigPlayerDataMgr.Get(dataList[i].item_id);
                    Logger.Debug("dataList[i].day  = " + dataList[i].day + " day == " + curday);
                    if (contentdata != null)
                    {
                        // When the entry is for today and the reward was already taken (DiffDay
                        // 0), nothing is returned here. The loop then breaks, and the default text
                        // 10038 is used.
                        if (dataList[i].day - curday == 0)
                        {
                            if (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) > 0)
                            {
                                ConfigTipsData TipData1 = ConfigTipsDataMgr.Get(10034);
                                return string.Format(TipData1.content, contentdata.name);
                            }
                        }
                        else if (dataList[i].day - curday == 1)
                        {
                            if (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) > 0)
                            {
                                ConfigTipsData TipData = ConfigTipsDataMgr.Get(10034);
                                return string.Format(TipData.content, contentdata.name);
                            }
                            else
                            {
                                ConfigTipsData TipData = ConfigTipsDataMgr.Get(10036);
                                return string.Format(TipData.content, contentdata.name, dataList[i].day - curday);
                            }
                        }
                        else
                        {
                            if (GameMgr.DiffDay(GameData.signData.Login_Reward_TimeStamp) <= 0)
                            {
                                ConfigTipsData TipData = ConfigTipsDataMgr.Get(10036);
                                return string.Format(TipData.content, contentdata.name, dataList[i].day - curday);
                            }
                            else
                            {

                                ConfigTipsData TipData = ConfigTipsDataMgr.Get(10035);
                                ConfigTipsData TipData10041 = ConfigTipsDataMgr.Get(10041);
                                ConfigConstantData SignResetConst = ConfigConstantDataMgr.Get("signgift_open_limit");
                                // Config text stores line breaks as a literal backslash-n, so they
                                // are turned into real newlines. The second argument is the name
                                // of the dungeon that unlocks signing.
                                return string.Format(TipData.content.Replace("\\n", "\n"), contentdata.name,ConfigDungeonDataMgr.Get(int.Parse(SignResetConst.value)).name);
                            }
                        }
                    }
                    // The loop stops at the first entry that matches, even when its character
                    // config is missing or no text was returned, so later entries are never
                    // considered.
                    break;
                }
            }
        }
        ConfigTipsData data = ConfigTipsDataMgr.Get(10038);
        return data.content;
    }

    /// <summary>
    /// Runs the tili handler with the current global values, which hides BtnSuperXianTao and, if
    /// tili_infinite is set, redraws the gift buttons.
    /// </summary>
    public void Reflesh()
    {
        TiliChange(GameData.globalData.tili, GameData.globalData.tili_infinite);
    }
    #endregion

    /// <summary>
    /// Runs debug commands typed into the GM field. The first comma-separated field selects the
    /// command, and later fields are its integer arguments, read with int.Parse.
    /// </summary>
    private void OnClickSendGM(GameObject go)
    {
        Logger.Debug("OnClickSendGM");
        if (InputGM.value.Equals(string.Empty))
        {
            return;
        }
        string[] str = InputGM.value.Split(',');
        if (str.Length < 1)
        {
            return;
        }
        // A parse failure or short input that throws is caught, logged, and clears the field. A
        // valid command leaves the text in place so it can be sent again.
        try
        {
            switch (str[0])
            {
                case "-gold":
                    if (str.Length >= 2)
                    {
                        GameData.gold += int.Parse(str[1]);
                    }
                    break;
                case "-eqgold":
                    if (str.Length >= 2)
                    {
                        GameData.gold = int.Parse(str[1]);
                    }
                    break;
                case "-diamond":
                    if (str.Length >= 2)
                    {
                        GameData.diamond += int.Parse(str[1]);
                    }
                    break;
                case "-eqdiamond":
                    if (str.Length >= 2)
                    {
                        GameData.diamond = int.Parse(str[1]);
                    }
                    break;
                case "-login_reward_reset":
                    // Moves the last login reward time back by 86400 seconds, one day, so the
                    // reward counts as available again.
                    GameData.signData.Login_Reward_TimeStamp = GameData.signData.Login_Reward_TimeStamp - 1 * 24 * 3600;
                    break;
                case "-login_reward_day":
                    // An argument of 2 or more resets the reward day to 0 and sets the interrupt
                    // flag. A smaller argument is subtracted from the current reward day.
                    if (str.Length >= 2)
                    {
                        if (int.Parse(str[1]) >= 2)
                        {
                            GameData.signData.Login_Reward_Day = 0;
                            GameData.signData.Login_Interrupt = 1;
                        }
                        else
                        {
                            GameData.signData.Login_Reward_Day = GameData.signData.Login_Reward_Day - int.Parse(str[1]);
                        }
                    }
                    break;
                case "-task":
                    if (str.Length >= 3)
                    {
                        int taskID = int.Parse(str[1]);
                        int value = int.Parse(str[2]);
                        GameData.SetTaskNum(taskID, value);
                    }
                    break;
                case "-resettask":
                    GameData.ClearAllTasks();
                    GameData.taskData.HaveAddScoringMultiple = 0;
                    break;
                case "-additem":
                    if (str.Length > 1)
                    {
                        List<ItemData> items = new List<ItemData>();
                        // Arguments are read as id and count pairs, and the pair count is rounded
                        // down. For example, "-additem,101,5,102,3" adds (101,5) and (102,3),
                        // while a trailing unpaired field is ignored.
                        for (int i = 0; i < (str.Length - 1) / 2; i++)
                        {
                            items.Add(new ItemData(int.Parse(str[i * 2 + 1]), int.Parse(str[i * 2 + 2])));
                        }
                        GameData.AddItem(items);
                    }
                    break;
                case "-setitem":
                    if (str.Length >= 3)
                    {
                        GameData.SetItemNum(int.Parse(str[1]), int.Parse(str[2]));
                    }
                    break;
                case "-addplayer":
                    if (str.Length >= 2)
                    {

                        // Adds the character at level 1 only if it is not owned yet, so existing
                        // levels are never reset.
                        if (GameData.GetPlayerLevel(int.Parse(str[1])) == 0)
                        {
                            GameData.SetPlayerLevel(int.Parse(str[1]), 1);
                        }
                    }
                    break;
                case "-removeplayer":
                    if (str.Length >= 2)
                    {

                        if (GameData.GetPlayerLevel(int.Parse(str[1])) != 0)
                        {
                            GameData.RemovePlayer(int.Parse(str[1]));
                        }
                    }
                    break;
                case "-setplayerlevel":
                    if (str.Length >= 3)
                    {

                        // Sets a level only for characters the player already owns.
                        if (GameData.GetPlayerLevel(int.Parse(str[1])) != 0)
                        {
                            GameData.SetPlayerLevel(int.Parse(str[1]), int.Parse(str[2]));
                        }
                    }
                    break;
                case "-setdungeonstar":
                    if (str.Length >= 3)
                    {
                        GameData.SetDungeonStar(int.Parse(str[1]), int.Parse(str[2]));
                    }
                    break;
                case "-cleardungeonstar":
                    if (str.Length >= 1)
                    {
                        // Resets the current dungeon pointer to 0 and lets CheckDungeon recompute
                        // the dungeon state from there.
                        GameData.dungeonData.cur = 0;
                        GameData.CheckDungeon();
                    }
                    break;
                case "-tili":
                    if (str.Length >= 2)
                    {
                        GameData.globalData.tili = int.Parse(str[1]);
                    }
                    break;
                case "-clearstrengthen":
                    if (str.Length >= 1)
                    {
                        GameData.ClearStrengthenData(int.Parse(str[1]));
                    }
                    break;
                case "-clearallstrengthen":
                    GameData.ClearAllStrengthenDatas();
                    break;
                case "-purchase_clear":
                    GameData.ClearAllPurchaseDatas();
                    break;
                case "-tiliinfinite":
                    if (str.Length >= 2)
                    {
                        GameData.globalData.tili_infinite = int.Parse(str[1]);
                    }
                    break;
                case "-star_reward_reset":
                    GameData.dungeonData.Cur_StarReward_Lv=0;
                    break;
                case "-rank_reset":
                    SendAgent.SendScoreReq(1);
                    break;
                case "-modifyname_reset":
                    GameData.globalData.canModifyName = 1;
                    break;
                case "-remove_gift_bag":
                    if (str.Length >= 2)
                    {
                        GameData.SetGiftBagDataBuyNum(str[1], 0);
                    }
                    break;
                case "-remove_purchase_buy":
                    if (str.Length >= 2)
                    {
                        GameData.SetPurchaseData(int.Parse(str[1]), 0);
                    }
                    break;
                case "-guideid":
                    if (str.Length >= 2)
                    {
                        GameData.guideData.guide_id = int.Parse(str[1]);
                    }
                    break;
                case "-set_player_buy_flag":
                    GameData.signData.Buy_Player_Flag = 0;
                    break;
                default:
                    Logger.Error("GM命令错误");
                    InputGM.value = string.Empty;
                    break;
            }
        }
        catch
        {
            Logger.Error("GM命令错误");
            InputGM.value = string.Empty;
        }
    }

    /// <summary>
    /// Submits the last Kupao high score when one exists, which is above 0; otherwise it only asks
    /// for the rank list.
    /// </summary>
    private void OnClickRank(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        if (GameData.resultData.LastKuapoHighScore > 0)
        {
            SendAgent.SendScoreReq(GameData.resultData.LastKuapoHighScore);
        }
        else
        {
            SendAgent.SendGetRankReq();
        }
    }

    private void OnClickSet(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SingletonWindow<SettingWindow>.Instance.Open();
    }

    private void OnClickQuit(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        // 退出界面
        string contentStr = exit();
        // Same exit dialog as the Escape key: the text comes from exit(), and only one of the two
        // callbacks calls ExitGame.
        MessageBox.Open("退出游戏", contentStr, ConfigMultilingualDataMgr.Get(21).value, ConfigMultilingualDataMgr.Get(20).value, MessageBox.Mode.OkCancel, args =>
        { return; }, null, () => { PluginRequest.Instance.ExitGame(); return; }, 0);
    }

    private void OnClickMoreGame(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        PluginRequest.Instance.ShowMoreGame();
    }

    /// <summary>
    /// Despite the button's name, this opens KupaoResultWindow.
    /// </summary>
    private void OnClickGift(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SingletonWindow<KupaoResultWindow>.Instance.Open();
    }

    /// <summary>
    /// If signing is allowed, it opens only when the clock is synchronized; otherwise it sends a
    /// sync request and does not open the window here. If signing is locked, a message names the
    /// dungeon set by "signgift_open_limit".
    /// </summary>
    public void OnClickSign(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        if (SingletonWindow<SignGiftWindow>.Instance.CanOpenSignWindow())
        {
            if (Clock.Instance.IsTimeSynchronized())
            {
                SingletonWindow<SignGiftWindow>.Instance.Open();
            }
            else
            {
                SendAgent.SendSyncTimeReq();
            }
        }
        else
        {
            ConfigTipsData TipData10041 = ConfigTipsDataMgr.Get(10041);
            ConfigConstantData SignResetConst = ConfigConstantDataMgr.Get("signgift_open_limit");
            MessageBox.Open(TipData10041.caption, string.Format(TipData10041.content, ConfigDungeonDataMgr.Get(int.Parse(SignResetConst.value)).name), MessageBox.Mode.Ok);
        }
        
    }

    private void OnClickTeng(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SingletonWindow<TengWindow>.Instance.Show();
    }

    /// <summary>
    /// When the SDK logic for purchase 40060303 is 1, it buys at once: CurPurchaseData and the
    /// BuyBagFast action are set before Purchase, and CurPurchaseData is what FastBuyGiftBagSuc
    /// reads when applying rewards. Otherwise the Super gift bag window opens if CheckOpen allows
    /// it.
    /// </summary>
    private void OnClickSuperXianTao(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(40060303);
        if (ConfigGiftDefaultDataMgr.GetSdkLogicByPurchaseId(40060303) == 1)
        {
            ConfigPurchaseDataMgr.CurPurchaseData = data;
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyBagFast;
            PluginRequest.Instance.Purchase(data, string.Empty);
        }
        else
        {
            GiftBagWindow.GiftDefaultData giftBagType = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_SY_Super);
            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftBagType))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open();
            }
        }

    }

    /// <summary>
    /// Same purchase-or-window choice as the other gift buttons, for the bag in gift2. The button
    /// is hidden while gift2 is 0, so the lookups here always receive a selected id.
    /// </summary>
    private void OnClickGift2(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        Logger.Debug("-------------- "+gift2);
        int puchaseId = ConfigGiftBagUIDataMgr.Get(gift2).purchase_id;
        ConfigPurchaseData giftBagDefaultData = ConfigPurchaseDataMgr.Get(puchaseId);
        if (ConfigGiftDefaultDataMgr.GetSdkLogicByPurchaseId(puchaseId) == 1)
        {
            ConfigPurchaseDataMgr.CurPurchaseData = giftBagDefaultData;
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyBagFast;
            PluginRequest.Instance.Purchase(giftBagDefaultData, string.Empty);
        }
        else
        {
            GiftBagWindow.GiftDefaultData giftBagType = ConfigGiftDefaultDataMgr.GetGiftDefaultDataById(gift2);
            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftBagType))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open();
            }
        }
    }

    /// <summary>
    /// Same flow as OnClickGift2, applied to the type-1 gift in gift1.
    /// </summary>
    private void OnClickGift1(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        int puchaseId = ConfigGiftBagUIDataMgr.Get(gift1).purchase_id;
        ConfigPurchaseData giftBagDefaultData = ConfigPurchaseDataMgr.Get(puchaseId);
        if (ConfigGiftDefaultDataMgr.GetSdkLogicByPurchaseId(puchaseId) == 1)
        {
            ConfigPurchaseDataMgr.CurPurchaseData = giftBagDefaultData;
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyBagFast;
            PluginRequest.Instance.Purchase(giftBagDefaultData, string.Empty);
        }
        else
        {
            Logger.Debug("gift1 == " + gift1);
            GiftBagWindow.GiftDefaultData giftBagType = ConfigGiftDefaultDataMgr.GetGiftDefaultDataById(gift1);
            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftBagType))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open();
            }
        }
    }


    /// <summary>
    /// Parameterless overload for callers that have no clicked object, such as code outside the
    /// click system.
    /// </summary>
    private void OnClickSkill()
    {
        OnClickSkill(null);
    }
    /// <summary>
    /// The fast max-strengthen bag is offered only while some strengthen prop is below max, and
    /// purchase 40060902 has no record or a buy_num other than 1. If the bag opens, the strengthen
    /// window opens after it through the callback; otherwise the strengthen window opens directly.
    /// </summary>
    private void OnClickSkill(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        bool isCanBuy = false;
        if (GameData.GetPurchaseDataById(40060902) == null)
        {
            isCanBuy = !SingletonWindow<StrengthenWindow>.Instance.IsAllMax();
        }
        else
        {
            isCanBuy = GameData.GetPurchaseDataById(40060902).buy_num != 1 && !SingletonWindow<StrengthenWindow>.Instance.IsAllMax();
        }

        GiftBagWindow.GiftDefaultData giftBagType = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_SY_MaxStrengthenFast);
        if (isCanBuy && SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftBagType))
        {
            SingletonWindow<GiftBagWindow>.Instance.Open(delegate() { SingletonWindow<StrengthenWindow>.Instance.Open(); });
        }
        else
        {
            SingletonWindow<StrengthenWindow>.Instance.Open();
        }
    }

    private void OnClickTask(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SingletonWindow<TaskWindow>.Instance.Open();
    }

    /// <summary>
    /// The button click opens the shop on the Gold tab, while the parameterless overload below
    /// opens it on Prop1. Both hide the bottom start buttons.
    /// </summary>
    private void OnClickShop(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();
        SingletonWindow<PurchaseWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold);
        UpdateBottomBtn(false);
    }

    private void OnClickShop()
    {
        SoundManager.PlayBtnClickSnd();
        SingletonWindow<PurchaseWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Prop1);
        UpdateBottomBtn(false);
    }
    #region 开始关卡界面点击

    /// <summary>
    /// There are three gates in order. First the dungeon progress must pass the wujing threshold,
    /// otherwise a message shows. Next an unowned current character is routed to acquisition: for
    /// get_way 4 bought from the shop with too few items, the ShuiWa bag opens, and anything else
    /// goes to OnClickCharacter. Finally, with an owned character, a random fly-away gift bag may
    /// show before the Kupao shop opens.
    /// </summary>
    private void OnClickWuJingStart(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        int maxLevelId = 0;
        int minLevelId = 0;
        GameData.GetDungeonMinMax(ref minLevelId, ref maxLevelId);
        if (maxLevelId <= ConfigConstantDataMgr.GetInt("wujing_can_play_level"))
        {
            ConfigTipsData TipData = ConfigTipsDataMgr.Get(10011);
            MessageBox.Open(TipData.caption,
                string.Format(TipData.content, ConfigDungeonDataMgr.Get(ConfigConstantDataMgr.GetInt("wujing_can_play_level")).name),
                MessageBox.Mode.OkCancelMiddle);
            return;
        }

        if (GameData.GetPlayerLevel(GameData.globalData.curPlayerId) <= 0)
        {
            ConfigPlayerData characterData = ConfigPlayerDataMgr.Get(GameData.globalData.curPlayerId);
            if (characterData.get_way == 2)
            {
                this.OnClickCharacter(null);
            }
            else if (characterData.get_way == 4&& characterData.can_get_from_shop==1)
            {
                int itemCount = GameData.GetItemNum(characterData.cost[0]);
                if (itemCount < characterData.cost[1])
                {
                    OpenShuiWaGiftBag();
                }
                else
                    this.OnClickCharacter(null);
            }
            else
            {
                this.OnClickCharacter(null);
            }
        }
        else
        {
            if (ConfigGiftDefaultDataMgr.IsVaild() && ConfigGiftDefaultDataMgr.FlyAwayDefaultGiftDatas.Count > 0)
            {
                List<GiftBagWindow.GiftDefaultData> FlyAwayTypeDatas = new List<GiftBagWindow.GiftDefaultData>();
                for (int i = 0; i < ConfigGiftDefaultDataMgr.FlyAwayDefaultGiftDatas.Count; i++)
                {
                    FlyAwayTypeDatas.Add(ConfigGiftDefaultDataMgr.FlyAwayDefaultGiftDatas[i]);
                }
                // As in OnActive, the config entries are copied into a new list and a random one
                // is picked. The Kupao shop opens as the bag's close callback, or right away when
                // the bag cannot open.
                GiftBagWindow.GiftDefaultData FlyAwaydata = ConfigGiftDefaultDataMgr.GetData(ConfigGiftDefaultDataMgr.RandomSortList(FlyAwayTypeDatas));
                if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(FlyAwaydata))
                {
                    SingletonWindow<GiftBagWindow>.Instance.Open(delegate() { SingletonWindow<KupaoShopWindow>.Instance.Open(); UpdateBottomBtn(false); });
                }
                else
                {
                    SingletonWindow<KupaoShopWindow>.Instance.Open();
                    UpdateBottomBtn(false);
                }
            }
            else
            {
                SingletonWindow<KupaoShopWindow>.Instance.Open();
                UpdateBottomBtn(false);
            }
            SoundManager.PlayVoice("wa_kaishi");
        }
    }

    public void OnClickLevelStart()
    {
        OnClickLevelStart(null);
    }
    /// <summary>
    /// Uses the same unowned-character routing as OnClickWuJingStart. An owned character goes
    /// straight to the map, with no gift bag step and no dungeon gate.
    /// </summary>
    private void OnClickLevelStart(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        if (GameData.GetPlayerLevel(GameData.globalData.curPlayerId) <= 0)
        {
            ConfigPlayerData charaterData = ConfigPlayerDataMgr.Get(GameData.globalData.curPlayerId);
            if (charaterData.get_way == 2)
            {
                OnClickCharacter(null);
            }
            else if (charaterData.get_way == 4 && charaterData.can_get_from_shop == 1)
            {
                int itemCount = GameData.GetItemNum(charaterData.cost[0]);
                if (itemCount < charaterData.cost[1])
                {
                    OpenShuiWaGiftBag();
                }
                else
                    OnClickCharacter(null);
            }
            else
            {
                OnClickCharacter(null);
            }
        }
        else
        {
            SingletonWindow<MapWindow>.Instance.Open();
            UpdateBottomBtn(false);
            SoundManager.PlayVoice("wa_kaishi");
        }
    }
    #endregion

    #region 点击左下角人物头像
    /// <summary>
    /// Uses m_playerId, the character shown in the panel. An owned one goes to SwitchWindow's drag
    /// handler, and an unowned one to CharacterWindow.OnClickCreate(true).
    /// </summary>
    public void OnClickCharacter(GameObject go)
    {
        SoundManager.PlayBtnClickSnd();

        int playerLevel = GameData.GetPlayerLevel(m_playerId);
        if (playerLevel > 0)
        {
            SingletonWindow<SwitchWindow>.Instance.OnDragClick(null);
        }
        else
        {
            SingletonWindow<CharacterWindow>.Instance.OnClickCreate(true);
        }

    }
    #endregion

    /// <summary>
    /// Restarts the tween picked by isUp from its start each time. The direction is changed only in
    /// TweenEnd, and isMoving blocks clicks until then.
    /// </summary>
    private void OnClickSwitch(GameObject go)
    {
        if (isMoving)
        {
            return;
        }

        SoundManager.PlayBtnClickSnd();

        isMoving = true;
        TweenPosition position = Down.GetComponents<TweenPosition>()[isUp ? 0 : 1];
        position.ResetToBeginning();
        position.enabled = true;
    }

    /// <summary>
    /// Create and Create2, together with the lock overlay, differ only in the flag they pass to
    /// CharacterWindow.OnClickCreate.
    /// </summary>
    private void OnClickCreate(GameObject go)
    {
        SingletonWindow<CharacterWindow>.Instance.OnClickCreate(false);
    }

    private void OnClickCreate2(GameObject go)
    {
        SingletonWindow<CharacterWindow>.Instance.OnClickCreate(true);
    }

    /// <summary>
    /// Ignored until SwitchWindow reports both LoadDone and LoadDone2. LoadDone2 is false while
    /// OnShowLevelUp is running, so a level-up cannot start during the animation.
    /// </summary>
    private void OnClickMaxLevelup(GameObject go)
    {
        if (SingletonWindow<SwitchWindow>.Instance.LoadDone == false || SingletonWindow<SwitchWindow>.Instance.LoadDone2 == false)
        {
            return;
        }
        SingletonWindow<CharacterWindow>.Instance.OnClickMaxLevelup(go);
    }

    private void OnClickLevelup()
    {
        OnClickLevelup(null);
    }
    private void OnClickLevelup(GameObject go)
    {
        if (SingletonWindow<SwitchWindow>.Instance.LoadDone == false || SingletonWindow<SwitchWindow>.Instance.LoadDone2 == false)
        {
            return;
        }
        SingletonWindow<CharacterWindow>.Instance.OnClickLevelup(go);
    }

    /// <summary>
    /// Runs when either slide tween finishes. It flips isUp, clears isMoving, turns the switch
    /// arrow 180 degrees on X while up, and shows TanhouSwitch only while isUp is true, since
    /// result is fixed at true.
    /// </summary>
    void TweenEnd()
    {
        bool result = true;
        this.isUp = !this.isUp;
        this.isMoving = false;
        this.BtnSwitch.transform.localEulerAngles = this.isUp ? new Vector3(180, 0, 0) : new Vector3(0, 0, 0);
        TanhouSwitch.SetActive(isUp == result);
    }

    /// <summary>
    /// Hides or shows both start buttons and StartLevel. StartWuJing shows only when isShow is true
    /// and the highest dungeon is past the wujing threshold, matching the rule in DungeonChangeCb.
    /// </summary>
    public void UpdateBottomBtn(bool isShow)
    {
        BtnLevelStart.SetActive(isShow);
        BtnWuJingStart.SetActive(isShow);
        StartLevel.SetActive(isShow);
        int maxLevelId = 0;
        int minLevelId = 0;
        GameData.GetDungeonMinMax(ref minLevelId, ref maxLevelId);
        StartWuJing.SetActive(isShow && maxLevelId > ConfigConstantDataMgr.GetInt("wujing_can_play_level"));
    }
    /// <summary>
    /// Toggles the three top and right anchors and the bottom buttons together. When showing, it
    /// also re-checks the level start guide glow.
    /// </summary>
    public void UpdateAllUI(bool isShow)
    {
        Find("AnchorTL").gameObject.SetActive(isShow);
        Find("AnchorTR").gameObject.SetActive(isShow);
        Find("AnchorR").gameObject.SetActive(isShow);
        UpdateBottomBtn(isShow);
        if (isShow)
        {
            RefleshLevelStartGuide();
        }
    }

    /// <summary>
    /// Static, so other windows can call it as well. It uses the same purchase-or-window choice for
    /// purchase 40060305, and if the WuWa gift bag cannot open either, message 10009 shows instead.
    /// </summary>
    public static void OpenShuiWaGiftBag()
    {
        ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(40060305);
        Logger.Debug("ConfigGiftDefaultDataMgr.GetSdkLogicByPurchaseId(40060305) = " + ConfigGiftDefaultDataMgr.GetSdkLogicByPurchaseId(40060305));
        if (ConfigGiftDefaultDataMgr.GetSdkLogicByPurchaseId(40060305) == 1)
        {
            ConfigPurchaseDataMgr.CurPurchaseData = data;
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyBagFast;
            PluginRequest.Instance.Purchase(data, string.Empty);
        }
        else
        {
            GiftBagWindow.GiftDefaultData tyGiftData = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_SY_WuWa);
            if (SingletonWindow<GiftBagWindow>.Instance.CheckOpen(tyGiftData))
            {
                SingletonWindow<GiftBagWindow>.Instance.Open();
                return;
            }
            ConfigTipsData cData = ConfigTipsDataMgr.Get(10009);
            MessageBox.Open(cData.caption, cData.content.Replace("\\n", "\n"), MessageBox.Mode.Ok);
        }
    }

    /// <summary>
    /// Returns false while the Teng or the sign window exists and is open, so a gift bag never
    /// opens on top of either of them.
    /// </summary>
    public bool CanOpenGiftBag()
    {
        bool result = true;
        if (SingletonWindow<TengWindow>.Instance!=null && SingletonWindow<TengWindow>.Instance.IsOpened == true)
        {
            result = false;
        }
        else if (SingletonWindow<SignGiftWindow>.Instance!=null && SingletonWindow<SignGiftWindow>.Instance.IsOpened == true)
        {
            result = false;
        }

        return result;
    }

    #region LevelUp

    /// <summary>
    /// Animates a level-up. It first shows the start level's values, then immediately sets the
    /// level text and buttons to the end level, and then moves the life, fruit, item and skill
    /// numbers over 20 steps of 0.033 s each. LoadDone2 stays false from the start until the last
    /// step, blocking further level-ups.
    /// </summary>
    IEnumerator OnShowLevelUp(int start,int end)
    {
        GameObject levelup = Find("AnchorR");
        int playerMaxLife = ConfigPlayerLvDataMgr.GetMaxLife();
        int playerMaxPoint = ConfigPlayerLvDataMgr.GetMaxPoint();
        int tengMaxAddLife = ConfigTengDataMgr.GetMaxAddLife();
        int allPlayerAddLife = GameData.globalData.allPlayerAddLife;
        int MaxLv = ConfigPlayerLvDataMgr.GetMaxLv(m_playerId);
        ConfigPlayerData data = ConfigPlayerDataMgr.Get(m_playerId);
        int itemScore_add = ConfigItemDataMgr.Get(ConfigConstantDataMgr.GetInt("default_get_score_item")).score_add;
        int startLevel = 0;
        SingletonWindow<SwitchWindow>.Instance.LoadDone2 = false;

        startLevel = start;

        ConfigPlayerLvData startLvdata = ConfigPlayerLvDataMgr.GetData(m_playerId, startLevel);
        ConfigSkillData startSkillData = ConfigSkillDataMgr.GetByJob_Lv(m_playerId, startLevel);
        ConfigPlayerLvData.ItemAddTime startCuritemAddTime = startLvdata.GetItemChange();
        ConfigBuffData startBuffData = ConfigBuffDataMgr.Get(startSkillData.buffs[0]);
        int multilingualdataId = 36;
        switch (startCuritemAddTime.type)
        {
            case 0:
                multilingualdataId = 36;
                break;
            case 1:
                multilingualdataId = 32;
                break;
            case 2:
                multilingualdataId = 33;
                break;
            case 3:
                multilingualdataId = 34;
                break;
            case 4:
                multilingualdataId = 35;
                break;
        }

        // The text templates come from the start level and are kept for the whole animation; only
        // the numbers put into them change.
        string effectStr = ConfigMultilingualDataMgr.Get(multilingualdataId).value;
        string skillStr = startSkillData.desc;
        RefleshLevelup(levelup, (startLvdata.life + allPlayerAddLife) * 1f / (playerMaxLife + tengMaxAddLife), startLvdata.life + allPlayerAddLife,
            (itemScore_add + startLvdata.point) * 1f / (playerMaxPoint + itemScore_add), itemScore_add + startLvdata.point, effectStr, startCuritemAddTime.value, skillStr, startBuffData.duration);

        ConfigPlayerLvData endLvdata = ConfigPlayerLvDataMgr.GetData(m_playerId, end);
        ConfigSkillData endSkillData = ConfigSkillDataMgr.GetByJob_Lv(m_playerId, end);
        ConfigPlayerLvData.ItemAddTime endCuritemAddTime = endLvdata.GetItemChange();
        ConfigBuffData endBuffData = ConfigBuffDataMgr.Get(endSkillData.buffs[0]);
        LabLv.text = string.Format(ConfigMultilingualDataMgr.Get(69).value, end);
        RefleshLevelupBtn(end, MaxLv, data, endLvdata);
        // Worked example: with life going from 100 to 140, step i = 4 shows 100 + 40 * 5 / 20 =
        // 110 on the label. The (int) casts cut off fractions, so the label can lag behind the
        // slider, which uses the unrounded value.
        for (int step = 20, i = 0; i < step; i++)
        {
            yield return new WaitForSeconds(0.033f);
            RefleshLevelup(levelup, (startLvdata.life + (endLvdata.life - startLvdata.life) * 1f * (i + 1) / step + allPlayerAddLife) * 1f / (playerMaxLife + tengMaxAddLife),
                startLvdata.life + (int)((endLvdata.life - startLvdata.life) * 1.0f * (i + 1) / step) + allPlayerAddLife,
                (itemScore_add + startLvdata.point + (endLvdata.point - startLvdata.point) * 1.0f * (i + 1) / step) * 1f / (playerMaxPoint + itemScore_add),
                itemScore_add + startLvdata.point + (int)((endLvdata.point - startLvdata.point) * 1.0f * (i + 1) / step), effectStr,
                startCuritemAddTime.value + (endCuritemAddTime.value - startCuritemAddTime.value) * (i + 1) / step, skillStr,
                 startBuffData.duration + (endBuffData.duration - startBuffData.duration) * (i + 1) / step);
        }

        // One more frame sets the exact end values, so rounding in the steps cannot leave the
        // panel off by one.
        yield return new WaitForSeconds(0.033f);
        RefleshLevelup(levelup, (endLvdata.life + allPlayerAddLife) * 1f / (playerMaxLife + tengMaxAddLife), endLvdata.life + allPlayerAddLife,
            (itemScore_add + endLvdata.point) * 1f / (playerMaxPoint + itemScore_add), itemScore_add + endLvdata.point, effectStr, endCuritemAddTime.value, skillStr, endBuffData.duration);

        if (GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
        {
            GuideWindow.DoGuiGuide(Bundle);
        }
        RefleshLevelStartGuide();
        SingletonWindow<SwitchWindow>.Instance.LoadDone2 = true;
    }

    /// <summary>
    /// Writes one animation frame into the life, fruit and item children of the given root, which
    /// are the same nodes OnStart stored in LabLife and the other fields. The two descriptions get
    /// the red one-decimal number in place of {0}.
    /// </summary>
    void RefleshLevelup(GameObject levelup, float lifeSli, int life, float fruitSli, int fruit, string effectStr,float effectTime, string skillStr, float skillTime)
    {

        levelup.transform.Find("life/curSlider").gameObject.GetComponent<UISlider>().value = lifeSli;
        levelup.transform.Find("life/cur").gameObject.GetComponent<UILabel>().text = "" + life;

        levelup.transform.Find("fruit/curSlider").gameObject.GetComponent<UISlider>().value = fruitSli;
        levelup.transform.Find("fruit/cur").gameObject.GetComponent<UILabel>().text = "" + fruit;

        levelup.transform.Find("item/Dec").gameObject.GetComponent<UILabel>().text = string.Format(effectStr, string.Format("[FF0000]{0}[-]", effectTime.ToString("0.0")));
        levelup.transform.Find("item/SkillDec").gameObject.GetComponent<UILabel>().text = string.Format(skillStr, string.Format("[FF0000]{0}[-]", skillTime.ToString("0.0")));
    }

    /// <summary>
    /// Starts a coroutine that, after 1.6 s, repeats the max-level purchase for CurPurchaseData,
    /// but only if a MessageBox is still open by then.
    /// </summary>
    public void DelayClickLevelUpMax()
    {
        StartCoroutine(ClickLevelUpMax());
    }

    /// <summary>
    /// The three delayed coroutines here differ only in the purchase action they set before calling
    /// Purchase again with the same CurPurchaseData.
    /// </summary>
    IEnumerator ClickLevelUpMax()
    {
        yield return new WaitForSeconds(1.6f);
        if ((SingletonWindow<MessageBox>.Instance != null) && (SingletonWindow<MessageBox>.Instance.IsOpened))
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUpMax;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }

    public void DelayClickLevelUp()
    {
        StartCoroutine(ClickLevelUp());
    }

    IEnumerator ClickLevelUp()
    {
        yield return new WaitForSeconds(1.6f);
        if ((SingletonWindow<MessageBox>.Instance != null) && (SingletonWindow<MessageBox>.Instance.IsOpened))
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_LevelUp;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }

    public void DelayClickBuyPlayer()
    {
        StartCoroutine(ClickBuyPlayer());
    }

    IEnumerator ClickBuyPlayer()
    {
        yield return new WaitForSeconds(1.6f);
        if ((SingletonWindow<MessageBox>.Instance != null) && (SingletonWindow<MessageBox>.Instance.IsOpened))
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyPlayer;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }

    #endregion

    /// <summary>
    /// Applies a completed purchase. Most decisions use ConfigPurchaseDataMgr.CurPurchaseData, not
    /// the m_cpd parameter; m_cpd supplies only the item list when price_type is 2. It ends by
    /// raising giftBagChangeAction so windows such as this one redraw their gift buttons.
    /// </summary>
    public static void FastBuyGiftBagSuc(ConfigPurchaseData m_cpd)
    {
        Logger.Debug("FastBuyGiftBagSuc XXXXXXXX");
        ConfigPurchaseData m_cpd2 = ConfigPurchaseDataMgr.CurPurchaseData;
        // With price_type 2, m_cpd's items are granted, and item 1 is reduced by price / 100 (600
        // gives 6) through SetItemNum. The same amount goes to AddSpeedDiamond and is reported as
        // a consumption named after the first gift item.
        if (m_cpd2.price_type == 2)
        {
            List<ConfigPurchaseData.GiftData> datas = m_cpd.GetGiftItems();
            if (datas != null)
            {
                for (int i = 0; i < datas.Count; i++)
                {
                    GameData.AddItem(datas[i].base_id, datas[i].num);
                    ConfigItemData itemData998 = ConfigItemDataMgr.Get(datas[i].base_id);
                    PluginRequest.Instance.GetItem(datas[i].base_id.ToString(), itemData998.name, datas[i].num, "商城购买获得");
                }
            }
            GameData.SetItemNum(1, GameData.GetItemNum(1) - m_cpd2.price / 100);
            GameData.AddSpeedDiamond(m_cpd2.price / 100);
            ConfigItemData itemData999 = ConfigItemDataMgr.Get(datas[0].base_id);
            PluginRequest.Instance.ConsumeItem("1", "钻石", m_cpd2.price / 100, "购买" + itemData999.name);
        }
        // A first gift item with base_id 12 sets doublegold_infinite to 2, whichever purchase this
        // is.
        if (m_cpd2.GetGiftItems() != null)
        {
            ConfigPurchaseData.GiftData puchaseData = m_cpd2.GetGiftItems()[0];
            if (puchaseData.base_id == 12)
            {
                GameData.globalData.doublegold_infinite=2;
            }
        }
        if (m_cpd2.id == 40060303 || m_cpd2.id == 40060801)
        {
            GameData.globalData.tili_infinite = 1;
            if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
            {
                SingletonWindow<ShopWindow>.Instance.RefreshAll();
            }
        }
        else if (m_cpd2.id == 40060305)
        {
            PluginRequest.Instance.OnEvent("角色购买", "购买水娃成功");
        }
        if (m_cpd2.id == 40060701)
        {
            List<ConfigPurchaseData.GiftData> datas = m_cpd2.GetGiftItems();
            if (datas != null)
            {
                // For 40060701 the loop starts at index 1, so the first gift entry is not added as
                // an item; instead the character from GetFirstItemId is set to level 1.
                for (int i = 1; i < datas.Count; i++)
                {
                    GameData.AddItem(datas[i].base_id, datas[i].num);
                }
                GameData.SetPlayerLevel(m_cpd2.GetFirstItemId(), 1);
            }
        }
        else if (m_cpd2.id != 40060306 && m_cpd2.id != 40060307)
        {
            // Purchases with a non-zero quota keep a daily count. A second buy on the same day
            // (DiffDay 0) raises buy_num, and a buy on a new day restarts the count at 1 with the
            // current clock time.
            if (m_cpd2.quota != 0)
            {
                PurchaseData purchaseData = GameData.GetPurchaseDataById(m_cpd2.id);
                if (purchaseData != null)
                {
                    if (GameMgr.DiffDay(purchaseData.buy_timestamp) == 0)
                    {
                        purchaseData.buy_num++;
                        GameData.SetPurchaseData(purchaseData.purchase_id, purchaseData.buy_num);
                    }
                    else
                    {
                        GameData.SetPurchaseData(purchaseData.purchase_id, (int)Clock.Instance.seconds, 1);
                    }
                }
                else
                {
                    GameData.SetPurchaseData(m_cpd2.id, (int)Clock.Instance.seconds, 1);
                }
            }
            // Sets the current character to its max level. The level-up effect goes through
            // SwitchWindow if it exists, otherwise through LevelupWindow with the old and new
            // levels.
            if (m_cpd2.id == 40060901)
            {
                int playerLevel = GameData.GetPlayerLevel(GameData.globalData.curPlayerId);
                int maxLevel = ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId);
                GameData.SetPlayerLevel(GameData.globalData.curPlayerId, maxLevel);
                if (SingletonWindow<SwitchWindow>.Instance != null)
                {
                    SingletonWindow<SwitchWindow>.Instance.ShowLevelupEffect();
                }
                else if (SingletonWindow<LevelupWindow>.Instance != null)
                {
                    SingletonWindow<LevelupWindow>.Instance.ShowLevelUp(GameData.globalData.curPlayerId, playerLevel, maxLevel);
                }
            }
            else
            {
                SingletonWindow<RewardWindow>.Instance.Open(3, null,string.Empty);
                // Purchase 40060902 raises every strengthen prop to its configured max level,
                // which is why OnClickSkill stops offering that bag once everything is maxed.
                if (m_cpd2.id == 40060902)
                {
                    int clientStrengthenDataCountTemp = ConfigStrengthenDataMgr.GetStrengthenDataCount();
                    for (int i = 0; i < clientStrengthenDataCountTemp; i++)
                    {
                        GameData.SetPropStrengthenData(ConfigStrengthenDataMgr.StrengthenPropIdList[i], ConfigStrengthenDataMgr.GetMaxStrengthenLv(ConfigStrengthenDataMgr.StrengthenPropIdList[i]));
                    }
                    if (SingletonWindow<StrengthenWindow>.Instance != null && SingletonWindow<StrengthenWindow>.Instance.IsOpened)
                    {
                        SingletonWindow<StrengthenWindow>.Instance.RefreshAll();
                    }
                }
            }
        }
        else if (m_cpd2.id == 40060306 || m_cpd2.id == 40060307)
        {
            // Gift entries that are characters are unlocked at level 1 only if not owned, and all
            // other entries are added as items and reported.
            List<ConfigPurchaseData.GiftData> datas = m_cpd2.GetGiftItems();
            if (datas != null)
            {
                for (int i = 0; i < datas.Count; i++)
                {
                    if (ConfigPlayerDataMgr.IsPlayer(datas[i].base_id))
                    {
                        if (GameData.GetPlayerLevel(datas[i].base_id) <= 0)
                        {
                            GameData.SetPlayerLevel(datas[i].base_id, 1);
                        }
                    }
                    else
                    {
                        GameData.AddItem(datas[i].base_id, datas[i].num);
                        ConfigItemData itemData = ConfigItemDataMgr.Get(datas[i].base_id);
                        PluginRequest.Instance.GetItem(datas[i].base_id.ToString(), itemData.name, datas[i].num, "充值获得");
                    }
                }
            }

            List<ConfigLoginRewardData> dataList = ConfigLoginRewardDataMgr.GetPlayerOrPetReward();
            // Sets Buy_Player_Flag when any type-1 login reward character is now owned, stopping
            // at the first one found.
            for (int i = 0; i < dataList.Count; i++)
            {
                //宠物不拿buff
                if (dataList[i].type == 1 && GameData.GetPlayerLevel(dataList[i].item_id) >= 1)
                {
                    GameData.signData.Buy_Player_Flag = 1;
                    break;
                }
            }
        }
        if (GameAction.giftBagChangeAction != null)
        {
            GameAction.giftBagChangeAction();
        }
    }

    /// <summary>
    /// Shows or hides the hint on the skill button; OnActive and ItemChangeCb pass in the result of
    /// StrengthenWindow.CanPayNextStrengthen.
    /// </summary>
    public void ShowStrengthenTips(bool isShow)
    {
        skill_tishi.SetActive(isShow);
    }
}
