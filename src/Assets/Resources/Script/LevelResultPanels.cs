/*
 * Builds parts of a level result screen from plain wrapper classes, plus a small exchange window.
 * Each panel class takes a root GameObject and resolves its child widgets by path once, in the
 * constructor. After that, its Refresh and Show methods write text, sprites and visibility. The
 * panels read shared state from the LevelResultWindow singleton (CurDungeonStar, Bundle), from the
 * current KupaoModeTask's dungeonData, and from GameData. The pass panel may grant first-clear
 * rewards. Either way, it hands control back through LevelResultWindow.ShowAfterFirstPassReward,
 * right away or once the reward window closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

/// <summary>
/// Pass-side panel: score, gold, best-score history and the first-clear reward strip.
/// </summary>
public class LevelResultPassPanel
{
    /// <summary>
    /// Floor for the stored level high score in RefreshLastHighScore.
    /// </summary>
    private  int StartScore;
    private GameObject m_panel;
    /// <summary>
    /// Init runs here, so every widget field is resolved before any Refresh call can use it.
    /// </summary>
    public LevelResultPassPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }

    //上一次通关获得金币
    private  GameObject m_reward;
    private  UILabel lb_score;
    private  UILabel lb_reward_GoldNum;
    private  UILabel lb_History;

    // 奖励，不包括金币
    private  UISprite[] reward_icons;
    private  UILabel[] reward_nums; 

    private void Init()
    {
        lb_score = Utils.Find<UILabel>(m_panel, "LB_Score");
        lb_reward_GoldNum = Utils.Find<UILabel>(m_panel, "LB_GoldNum");
        lb_History = Utils.Find<UILabel>(m_panel, "BG_History/LB_Content");

        // Four reward slots; array index i maps to child names icon_1 to icon_4, so slot 0 is
        // icon_1.
        reward_icons = new UISprite[4];
        reward_nums = new UILabel[4];
        for (int i = 0; i < 4; i++)
        {
            reward_icons[i] = Utils.Find<UISprite>(m_panel, string.Format("reward/icon_{0}", i + 1));
            reward_nums[i] = Utils.Find<UILabel>(m_panel, string.Format("reward/icon_{0}/Num", i + 1));
        }

        // Parent node of the reward slots, hidden as a whole when there is no first-clear reward.
        m_reward = Utils.Find(m_panel, "reward");
    }

    public  void RefreshScore(string score)
    {
        lb_score.text = score;
    }

    public void RefreshLastHighScore()
    {
        // Raises the stored high score to StartScore when it is not above it. For example, stored
        // 800 with StartScore 1000 becomes 1000, while stored 1200 is kept and shown.
        if (GameData.resultData.LastLevelHighScore <= StartScore)
        {
            GameData.resultData.LastLevelHighScore = StartScore;
        }
        lb_History.text = string.Format("历史最佳：{0}", GameData.resultData.LastLevelHighScore);
    }

    public void RefreshGoldNum(string goldNum)
    {
        lb_reward_GoldNum.text = goldNum;

        // Forces the label active so the gold amount is visible even if the label was disabled.
        lb_reward_GoldNum.gameObject.SetActive(true);
    }

    /// <summary>
    /// Ends in exactly one ShowAfterFirstPassReward call, either through the reward window's close
    /// handle or directly in the else branch.
    /// </summary>
    public void RefreshFirstPassReward()
    {
        Logger.Debug("dungeonData.id == " + GameData.GetDungeonStar(
         Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id)
          + " CurDungeonStar = " + SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar);
        //首通+有星星，才有首通奖励
        if (GameData.GetDungeonStar(
         Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id)==0 && 
         SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar > 0)
        {
            // Checks the stored star count for this dungeon. It therefore treats the run as a
            // first starred clear only while that value still holds the pre-run count. The current
            // run must also have earned at least one star.
            var rewards = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData
           .GetReward(ConfigDungeonData.RewardType.FirstSuccess);
            var items = new List<ItemData>();
            // Each configured reward becomes an ItemData, is credited through GameData.AddItem and
            // is reported to PluginRequest with its config name. All of this happens before the
            // reward window opens.
            for (int i = 0; i < rewards.Count; i++)
            {
                var d = new ItemData();
                d.id = rewards[i].item_id;
                d.num = rewards[i].count;
                items.Add(d);
                GameData.AddItem(d.id, d.num);
                var configItemData = ConfigItemDataMgr.Get(d.id);
                PluginRequest.Instance.GetItem(d.id.ToString(), configItemData.name, d.num, "关卡首通奖励");
            }

            // Opens the reward window with every granted item. The result flow continues only when
            // that window closes.
            SingletonWindow<RewardWindow>.Instance.OpenByType(RewardFrom.BonusInLevel, items);
            SingletonWindow<RewardWindow>.Instance.AddCloseHandle(()=> {
                Logger.Debug("ShowAfterFirstPassReward");
                SingletonWindow<LevelResultWindow>.Instance.ShowAfterFirstPassReward();
            });
        }
        else
        {
            // No reward: hide the reward strip and continue the result flow at once.
            m_reward.gameObject.SetActive(false);
            SingletonWindow<LevelResultWindow>.Instance.ShowAfterFirstPassReward();

        }
    }

}
/// <summary>
/// Fail-side panel: collected coins, task description and progress on the first objective.
/// </summary>
public class LevelResultFailPanel
{
    private GameObject m_panel;
    public LevelResultFailPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }
    private UILabel lb_task_name;
    private UILabel lb_fail_GoldNum;
    private UILabel lb_task_num;

    private void Init()
    {
        lb_task_name = Utils.Find<UILabel>(m_panel, "lb_name");
        lb_task_num = Utils.Find<UILabel>(m_panel, "lb_task");
        lb_fail_GoldNum = Utils.Find<UILabel>(m_panel, "LB_GoldNum");

    }

    public void RefreshTaskData()
    {
        lb_fail_GoldNum.text = string.Format("{0}",Singleton<KupaoData>.Instance.GetTotalCoins(true));
        lb_task_name.text = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.GetDesc();
        var num = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().GetObjectiveNum(0);
        var target = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.GetTargetNum(0);
        // Progress for objective index 0 only, for example 3 collected of a target of 5 shows
        // "3/5".
        lb_task_num.text = string.Format("{0}/{1}", num, target);
    }
}
/// <summary>
/// Shared background panel: title art, star row, and the Restart, Strong and Back buttons with
/// their layout.
/// </summary>
public class LevelResultBgPanel
{
    private GameObject m_panel;
    public LevelResultBgPanel(GameObject panel)
    {
        m_panel = panel;
        Init();
    }
    private GameObject reward_star;
    private GameObject fail_star;
    private UISprite titleBG1;
    private UISprite titleBG2;
    private UISprite titleBG3;
    private UISprite[] sp_stars;
    private UILabel lb_strong;
    private GameObject btn_Restart;
    private GameObject btn_Strong;
    private GameObject btn_Back;
    private GameObject bg;
    private void Init()
    {
        bg = Utils.Find(m_panel, "BG");
        titleBG1 = Utils.Find<UISprite>(m_panel, "BG/Bg1");
        titleBG2 = Utils.Find<UISprite>(m_panel, "BG/Bg2");
        titleBG3 = Utils.Find<UISprite>(m_panel, "BG/Bg3");
        fail_star = Utils.Find(m_panel, "fail_star");
        reward_star = Utils.Find(m_panel, "pass_star");
        lb_strong = Utils.Find<UILabel>(m_panel, "BTN_Strong/Label");
        sp_stars = new UISprite[3];
        for (int i = 0; i < 3; i++)
        {
            sp_stars[i] = Utils.Find<UISprite>(m_panel, string.Format("pass_star/star_{0}",i + 1));
        }
        btn_Restart = Utils.Find(m_panel, "BTN_Restart");
        btn_Strong = Utils.Find(m_panel, "BTN_Strong");
        btn_Back = Utils.Find(m_panel, "BTN_Back");

        // Both star groups and all buttons start hidden; ShowPassOrFail and ShowBtn reveal them
        // later.
        fail_star.SetActive(false);
        reward_star.SetActive(false);

        ShowBtn(false);
    }

    public void RefreshLabel()
    {
        lb_strong.text = ConfigMultilingualDataMgr.Get(44).value;
    }

    /// <summary>
    /// Fills stars by count. With CurDungeonStar 2, stars 1 and 2 get ICO-star001 and star 3 gets
    /// ICO-star002. With 0, none are filled.
    /// </summary>
    public void RefreshStarNum()
    {
        for (int i = 0; i < 3; i++)
        {
            if (i < SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar)
            {
                sp_stars[i].spriteName = "ICO-star001";
            }
            else
            {
                sp_stars[i].spriteName = "ICO-star002";
            }
        }

        // The Strong button text depends on stars first. With zero stars, it then depends on
        // whether the current player has reached the configured max level.
        if (SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar != 0)
        {
            lb_strong.text = ConfigMultilingualDataMgr.Get(57).value;
        }
        else
        {
            var maxLevel = ConfigPlayerLvDataMgr.GetMaxLv(GameData.globalData.curPlayerId);
            if ( GameData.GetPlayerLevel(GameData.globalData.curPlayerId) >= maxLevel)
            {
                lb_strong.text = ConfigMultilingualDataMgr.Get(44).value;
            }
            else
            {
                lb_strong.text = ConfigMultilingualDataMgr.Get(26).value;
            }
        }
       
    }

    public void ShowBg(bool pass)
    {
        titleBG1.spriteName = pass ? ("bg-jshdk001") : ("bg-jshdk002");
        titleBG2.spriteName = pass ? ("bg-jshdk001") : ("bg-jshdk002");
        titleBG3.spriteName = pass ? ("lab-chenggong001") : ("lab-shibai001");

        // Activates the background, then resets and replays its TweenPosition so the slide-in
        // starts from the beginning on every call. BG must carry a TweenPosition.
        bg.SetActive(true);
        Logger.Debug("ShowBg");
        var position = bg.GetComponent<TweenPosition>();
        position.ResetToBeginning();
        position.PlayForward();
    }

    public void ShowPassOrFail(bool pass)
    {
        // Star sprites are set before the pass star group becomes visible, so it never shows stale
        // stars.
        RefreshStarNum();
        fail_star.SetActive(!pass);
        reward_star.SetActive(pass);
    }

    public void ShowBtn(bool isShow)
    {
        // Restart is shown only when the run has fewer than 3 stars. The layout below is applied
        // even when isShow is false, so hidden buttons are already in place when shown.
        btn_Restart.SetActive(isShow && SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar != 3);
        btn_Strong.SetActive(isShow);
        btn_Back.SetActive(isShow);
        if (SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar == 0)
        {

            // Zero stars: Strong is enlarged and centred at x=8, with Back on the left and Restart
            // on the right.
            btn_Strong.transform.localScale = new Vector3(1.1f, 1.2f, 1f);
            btn_Back.transform.localScale = Vector3.one;
            btn_Restart.transform.localScale = Vector3.one;
            btn_Back.transform.localPosition = new Vector3(-214, -964, 0);
            btn_Strong.transform.localPosition = new Vector3(8, -964, 0);
            btn_Restart.transform.localPosition = new Vector3(229, -964, 0);
        }
        else if (SingletonWindow<LevelResultWindow>.Instance.CurDungeonStar != 3)
        {
            // One or two stars: Restart is enlarged and centred, and Strong moves to the right.
            btn_Restart.transform.localScale = new Vector3(1.1f, 1.2f, 1f);
            btn_Back.transform.localScale = Vector3.one;
            btn_Strong.transform.localScale = Vector3.one;
            btn_Back.transform.localPosition = new Vector3(-214, -964, 0);
            btn_Strong.transform.localPosition = new Vector3(229, -964, 0);
            btn_Restart.transform.localPosition = new Vector3(8, -964, 0);
        }
        else
        {
            // Three stars: only Back and Strong are shown, spread to x=-200 and x=200. Restart
            // keeps its earlier transform.
            btn_Back.transform.localScale = Vector3.one;
            btn_Strong.transform.localScale = Vector3.one;
            btn_Back.transform.localPosition = new Vector3(-200, -964, 0);
            btn_Strong.transform.localPosition = new Vector3(200, -964, 0);
        }

        ///新手引导
        if (isShow && GuideWindow.HasNewbieGuide && !GuideWindow.isActive)
        {
            // Starts the newbie guide only when buttons are being shown, a guide is pending and
            // none is already active. It passes this window's bundle name.
            GuideWindow.DoGuiGuide(SingletonWindow<LevelResultWindow>.Instance.Bundle);
        }
    }
}

////兑换界面
public class ExchangeWindow : SingletonWindow<ExchangeWindow>
{
    private UIInput _input;

    /// <summary>
    /// Opens on the Panel2 layer and loads the "ExchangeWindow" bundle.
    /// </summary>
    public ExchangeWindow() : base(WindowDef.LayerType.Panel2)
    {
    }

    public override string Bundle
    {
        get { return "ExchangeWindow"; }
    }

    public override void Open()
    {
        base.Open();
    }

    protected override void OnStart()
    {
        base.OnStart();
        // Binds the input and both buttons once, when the window starts; the paths are relative to
        // the window root.
        _input = Find<UIInput>("AnchorCenter/Input");
        Register("AnchorCenter/BtnOk").onClick = onModifyExchangeNum;
        Register("AnchorCenter/BG/btn_close").onClick = onBtnClose ;
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);
        if (active)
        {

        }
    }
    private void onModifyExchangeNum(GameObject go)
    {
        // Blank or whitespace-only label text ends the handler without doing anything.
        if (Utils.IsNullOrWhiteSpace(_input.label.text))
        {
            return;
        }
        Logger.Debug("_input.label.text = " + _input.label.text);
       
    }
    private void onBtnClose(GameObject go)
    {
        Close();
    }
}
