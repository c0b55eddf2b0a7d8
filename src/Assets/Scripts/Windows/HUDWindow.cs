/*
 * Draws and drives the in-run HUD: the HP bar, quest stars, buff slots, the skill button, score
 * and coin labels, QTE arrows, a task-completion tip, and a set of nested dialogs for revive,
 * pause, ready countdown, item purchase, screen transition, friendship rescue and the boss health
 * bar. OnStart builds every helper object from named child objects, and OnUpdate ticks each helper
 * every frame, updating dialogs only while they are open. Most public entry points return early
 * until Done is set, because the helpers do not exist before OnStart. Purchases set
 * PluginResponse.purchaseAction before calling PluginRequest.Purchase, and the public
 * ReviveForPurchase, RewardForPurchase, ReveiceForFriendShip and PurchaseForReviveFail methods
 * apply the results. Finished daily tasks are detected by a static GameAction callback, which
 * CheckTask fires at most once per Clock second, and are shown one at a time through a pair of
 * position tweens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Singleton window on the Menu1 layer. All fields holding helper objects stay null until OnStart
/// runs.
/// </summary>
public class HUDWindow : SingletonWindow<HUDWindow>
{
	#region Types
	// HP
	private class HpBar
	{
		/// <summary>
		/// HP panel helper. Sets the fill and text of the bar, pulses a warning sprite, and keeps
		/// an effect on the edge of the fill. WarningVal is also read by HUDWindow.OnUpdate to
		/// blink the separate hp tip label.
		/// </summary>
		public const float WarningVal = 30f;
		
		private GameObject m_panel;
		private UISprite m_sprBar;
		private UILabel m_labHp;
		private UISprite m_sprWarning;
		/// <summary>
		/// Loaded asynchronously in the constructor, so it stays null until the AssetMgr callback
		/// runs. OnUpdate checks for null before it moves the effect.
		/// </summary>
		private GameObject m_effect;
		private UISprite m_icon;
		
		/// <summary>
		/// Seconds left of forced warning pulsing, set through HUDWindow.warningTime. OnUpdate
		/// lowers it by the frame time and clamps it at zero.
		/// </summary>
		private float m_warningTime;
		
		public HpBar(GameObject go)
		{
			m_panel = go;
			m_sprBar = Utils.Find<UISprite>(m_panel, "spr_bar");
			m_labHp = Utils.Find<UILabel>(m_panel, "lab_hp");
			m_sprWarning = Utils.Find<UISprite>(m_panel, "spr_warning");
			m_icon = Utils.Find<UISprite>(m_panel, "Sprite");

			// The effect is parented to the HP panel so that its local position can be set
			// relative to the bar's local position.
			Singleton<AssetMgr>.Instance.LoadEffect("ui_tilixiaoshi_effect01", delegate(GameObject prefab) {
				m_effect = Utils.Instantiate(prefab, m_panel.transform);
			});
		}
		
		public float warningTime
		{
			set { m_warningTime = value; }
			get { return m_warningTime; }
		}
		
		/// <summary>
		/// Exposes the current pulse alpha so that HUDWindow can blink the hp tip label in step
		/// with the warning sprite.
		/// </summary>
		public float warningTransparent
		{
			get{ return m_sprWarning.alpha; }
		}
		
		public UISprite hpIcon
		{
			get { return m_icon; }
		}
		
		public void OnUpdate()
		{
			if (Player.Instance == null)
				return;
			KupaoData.PlayerInfo info = Player.Instance.playerInfo;

			// The fill uses hp alone, while the label below adds hpEx. For example, hp 45 and
			// hpMax 100 give a fill of 0.45.
			float valBar = info.hp / info.hpMax;
			m_sprBar.fillAmount = valBar;
			// Both values are truncated to int. For example, hp 45.7, hpEx 10 and hpMax 100 give
			// the text "55/100".
			m_labHp.text = string.Format("{0}/{1}", (int)(info.hp + info.hpEx), (int)info.hpMax);
			
			m_warningTime -= Time.deltaTime;
			m_warningTime = Mathf.Max(m_warningTime, 0);
			// && binds tighter than ||, so the sprite pulses while the forced timer runs, or while
			// hp is above zero and below WarningVal.
			if (m_warningTime > 0 || info.hp < WarningVal && info.hp > 0)
			{
				// The sine of time times 2π completes one cycle per second. The negative half of
				// the wave is passed to alpha unchanged.
				m_sprWarning.alpha = Mathf.Sin(Time.time * Mathf.PI * 2);
			}
			else
			{
				m_sprWarning.alpha = 0;
			}

			// The effect is only repositioned while it is active; otherwise it keeps its last
			// position.
			if (m_effect != null && m_effect.activeSelf)
			{
				Vector3 vPos = m_effect.transform.localPosition;
				UISpriteData data = m_sprBar.GetAtlasSprite();
				// Maps the fill ratio to the drawable width without the atlas padding. For
				// example, width 200, paddingLeft 4, paddingRight 6 and fill 0.5 give 4 + 190 ×
				// 0.5 = 99 units right of the bar's local x.
				float valEx = data.paddingLeft + (m_sprBar.width - data.paddingLeft - data.paddingRight) * valBar;
				vPos.x = m_sprBar.transform.localPosition.x + valEx;
				m_effect.transform.localPosition = vPos;
			}
		}
	}
	
	// 任务
	private class QuestStatus
	{
		#region SubTyps
		/// <summary>
		/// One star row of the task-mode objective panel. It holds a progress bar, a star that is
		/// gray until its objective is met, and a one-shot effect played when the star turns white.
		/// </summary>
		private class Quest
		{
			private int m_star;
			private ConfigDungeonData m_cdd;
			private ConfigDungeonData.Condition m_cond;
			private GameObject m_panel;
			private UISprite m_sprBar;
			private UISprite m_sprStar;
			private GameObject m_effect;
			
			public Quest(int star, GameObject panel)
			{
				m_star = star;
                // Reads the dungeon data of the current KupaoModeTask. QuestStatus only builds
                // rows in task mode, so this cast runs only then.
                m_cdd = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData;
                m_cond = m_cdd.GetConditionByStar(star);
                m_panel = panel;
                m_sprBar = Utils.Find<UISprite>(m_panel, "spr_bar");
                m_sprStar = Utils.Find<UISprite>(m_panel, "spr_star");

				// The effect sits on the star and starts stopped; it is played only when the star
				// lights in OnUpdate.
				Singleton<AssetMgr>.Instance.LoadEffect("ui_wanchengmubiao_effect01", delegate(GameObject prefab) {
					m_effect = Utils.Instantiate(prefab, m_panel.transform);
					m_effect.transform.localPosition = m_sprStar.transform.localPosition;
					Utils.PlayEffect(m_effect, false);
				});
				// Starting gray means the first gray-to-white change in OnUpdate is detected and
				// triggers the effect.
				m_sprStar.color = Color.gray;
			}

			public GameObject panel
			{
				get { return m_panel; }
			}
			
			public void OnUpdate()
			{
                KupaoModeTask mode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();

                // Compares this row's star index with the mode's current star count. Rows above
                // the count are empty, rows below it are full, and the equal row shows partial
                // progress.
                if (m_star > mode.numStars)
                {   // 未点亮
                    m_sprBar.fillAmount = 0;
                }
                else if (m_star < mode.numStars)
                {   // 点亮
                    m_sprBar.fillAmount = 1;
                }
                else
                {   // 正在前进
                    // Progress is measured from the previous star's target up to this star's
                    // completeValue. For example, a previous target of 10, a completeValue of 30
                    // and an objective count of 25 give (25−10)/(30−10) = 0.75. Star 0 uses 0 as
                    // its base.
                    int targetNumLast = 0;
                    if (m_star >= 1)
                    {
                        targetNumLast = m_cdd.GetTargetNum(m_star - 1);
                    }
                    m_sprBar.fillAmount = (float)(mode.GetObjectiveNum(m_star) - targetNumLast) /
                                (m_cond.completeValue - targetNumLast);
                }

                // The color before this frame's update is kept so that a change to white can be
                // told apart from a star that was already white.
                Color color = m_sprStar.color;
                if (mode.CheckObjectiveStatus(m_star))
                {
                    m_sprStar.color = Color.white;
                }
                else
                {
                    m_sprStar.color = Color.gray;
                }
                // Fires only on the frame the star switches from another color to white, not on
                // every frame it stays white.
                if (m_sprStar.color != color && m_sprStar.color == Color.white)
                {
                    Utils.PlayEffect(m_effect, true);

                    string str = string.Empty;
                    // Only star indices 0 and 1 get an extra pooled effect. For index 2, str stays
                    // empty and the load is skipped.
                    if (m_star == 0)
                    {
                        str = "ui_yixingdacheng_effect001";
                    }
                    else if (m_star == 1)
                    {
                        str = "ui_erxingdacheng_effect001";
                    }

                    if (!string.IsNullOrEmpty(str))
                    {
                        Singleton<AssetMgr>.Instance.LoadEffect(str, delegate(GameObject prefab) {
                            // The effect comes from CachePools on the Effects layer and is
                            // returned to the pool after 1.5 seconds by BindAutoFreePools.
                            var items = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects);
                            Utils.BindAutoFreePools(items, 1.5f);
                        });
                    }
                }
			}
		}
		#endregion
		
		/// <summary>
		/// Task-mode quest panel. It owns the three star rows and the labels for the description
		/// and the current objective count.
		/// </summary>
		private GameObject m_panel;
		private UILabel m_labDesc;
		private UILabel m_labTips;
		private List<Quest> m_quests = new List<Quest>();

		/// <summary>
		/// Outside task mode, no rows or labels are built. OnUpdate returns early in that case, so
		/// these fields are never read while null.
		/// </summary>
		public QuestStatus(GameObject go)
		{
            m_panel = go;
            if (Module<KupaoModeMgr>.Instance.taskMode)
            {
                // Child objects Quest1 to Quest3 become rows with star indices 0 to 2.
                for (int i = 0; i < 3; i++)
                {
                    Quest quest = new Quest(i, Utils.Find(m_panel, "Quest" + (i + 1)));
                    m_quests.Add(quest);
                }
                m_labDesc = Utils.Find<UILabel>(m_panel, "lab_desc");
                m_labTips = Utils.Find<UILabel>(m_panel, "Tips/lab_tips");
                // The goal icon is set once here from the dungeon data and is not updated
                // afterwards.
                Utils.Find<UISprite>(m_panel, "goal/spr_star").spriteName = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.goalicon;
            }
		}
		
		public bool show
		{
			set { m_panel.SetActive(value); }
			get { return m_panel.activeSelf; }
		}
		
		public void OnUpdate()
		{
            if (!Module<KupaoModeMgr>.Instance.taskMode)
                return;

            for (int i = 0; i < m_quests.Count; ++i)
            {
                m_quests[i].OnUpdate();
            }

            KupaoModeTask mode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
            // The description and the tips number follow the current star count, so they move on
            // to the next objective once a star is earned.
            m_labDesc.text = mode.dungeonData.GetDesc2(mode.numStars);
            m_labTips.text = mode.GetObjectiveNum(mode.numStars).ToString();
            // Moves the tips label's parent horizontally, in world space, so it sits above the row
            // of the current star.
            Vector3 vPos = m_labTips.transform.parent.position;
            vPos.x = m_quests[mode.numStars].panel.transform.position.x;
            m_labTips.transform.parent.position = vPos;
		}
	}
	
	// 状态
	private class Status
	{
		/// <summary>
		/// One buff slot. It shows the buff icon and is hidden when no buff is assigned.
		/// </summary>
		private GameObject m_panel;
		private UISprite m_sprIcon;
		private UILabel m_labTime;
		private Buff m_buff;
		
		public Status(GameObject go)
		{
			m_panel = go;
			m_sprIcon = Utils.Find<UISprite>(m_panel, "spr_icon");
			m_labTime = Utils.Find<UILabel>(m_panel, "lab_time");
		}
		
		/// <summary>
		/// Setting a buff, including null, refreshes the icon and visibility at once.
		/// HUDWindow.RefreshBuffs assigns every slot this way.
		/// </summary>
		public Buff buff
		{
			set
			{
				m_buff = value;
				Refresh();
			}
			get { return m_buff; }
		}
		
		/// <summary>
		/// While a buff is set, the time label is overwritten with an empty string each frame,
		/// replacing the seconds written by Refresh.
		/// </summary>
		public void OnUpdate()
		{
			if (m_buff == null)
				return;
			m_labTime.text = string.Empty;
		}
		
		private void Refresh()
		{
			// A null buff hides the slot. RefreshBuffs uses this for slots beyond the player's
			// buff count.
			if (m_buff != null)
			{
				m_sprIcon.spriteName = m_buff.data.icon;
				// Remaining seconds are rounded up: 2.1 is shown as "3".
				m_labTime.text = Mathf.CeilToInt(m_buff.remainSeconds).ToString();
				m_panel.SetActive(true);
			}
			else
			{
				m_panel.SetActive(false);
			}
		}
	}
	
	// 技能
	public class BaseButton
	{
		/// <summary>
		/// Base for HUD buttons. It keeps the panel and its UIButton, and routes NGUI press events
		/// to the virtual OnPress.
		/// </summary>
		protected GameObject m_panel;
		protected UIButton m_button;
		
		public BaseButton(GameObject go)
		{
			m_panel = go;
			m_button = m_panel.GetComponent<UIButton>();
			// Assigning onPress replaces any earlier press handler on this object's listener
			// instead of adding to it.
			UIEventListener.Get(m_panel).onPress = OnPress;
		}
		
		public bool enable
		{
			set
			{ 
				// The UIButton is updated first, and then the OnEnable hook lets subclasses react.
				m_button.isEnabled = value;
				OnEnable(value);
			}
			get{ return m_button.isEnabled; }
		}
		
		public bool show
		{
			set { m_panel.SetActive(value); }
			get { return m_panel.activeSelf; }
		}
		
		protected virtual void OnPress(GameObject go, bool press)
		{
		}
		protected virtual void OnEnable(bool enable)
		{
		}
	}
	
	/// <summary>
	/// The skill button. It shows energy and cooldown fills, plays a ready animation and effect,
	/// and casts the skill when pressed. A skill costs either full energy or one consumable item.
	/// </summary>
	public class SkillButton: BaseButton
	{
		private UISprite m_sprIcon;
		private UISprite m_sprEnergy;
		private UILabel m_labCd;
		private Skill m_skill;
		private GameObject m_effect;
		private UILabel m_labNum;
		private Animation m_ani;
		private UISprite m_sprIconBg;
		private bool m_playingAni = false;

		public SkillButton(GameObject go):base(go)
		{
			m_panel = go;
			m_sprIcon = Utils.Find<UISprite>(m_panel, "spr_icon");
			m_sprIconBg = Utils.Find<UISprite>(m_panel, "spr_icon_bg");
			m_sprEnergy = Utils.Find<UISprite>(m_panel, "spr_energy");
			m_labCd = Utils.Find<UILabel>(m_panel, "lab_cd");
			m_labNum = Utils.Find<UILabel>(m_panel, "lab_num");
			m_ani = m_panel.GetComponent<Animation>();
			// The effect is loaded asynchronously and stopped at once. CanPlayAni treats it as not
			// ready until it exists.
			Singleton<AssetMgr>.Instance.LoadEffect("ui_yuanquan_effect002", delegate(GameObject prefab) {
				m_effect = Utils.Instantiate(prefab, m_panel.transform);
				Utils.PlayEffect(m_effect, false);
			});
		}
		
		public Skill skill
		{
			set
			{
				m_skill = value;
				Refresh();
			}
			get { return m_skill; }
		}
		
		public void OnUpdate()
		{
			if (m_skill == null)
				return;
			if (Player.Instance == null)
				return;
			
			// The icon sprite's fill follows the energy percent, and the energy sprite's fill
			// follows the cooldown.
			float valBar = Player.Instance.playerInfo.energyPercent;
			m_sprIcon.fillAmount = valBar;
			
			// For example, a cooldown of 10 with cdSeconds of 4 gives a fill of 0.4.
			float valTime = m_skill.cdSeconds / m_skill.data.cooldown;
			m_sprEnergy.fillAmount = valTime;

            // m_playingAni latches the ready state, so the animation starts once per entry into it
            // rather than every frame.
            if (CanPlayAni())
            {
                if (!m_playingAni)
                {
                    m_ani.Play();
                    // The effect starts after a short delay. CanPlayAni is checked again at that
                    // point, so the effect stays off if the state changed in between.
                    Scheduler.RegisterEvent(0.15f, delegate() {
                        Utils.PlayEffect(m_effect, CanPlayAni());
                    });
                    m_playingAni = true;
                }
            }
            else
            {
                // Leaving the ready state stops the effect, if it is showing, and clears the latch
                // so the next ready state animates again.
                if (m_playingAni)
                {
                    if (m_effect != null && m_effect.activeSelf)
                    {
                        Utils.PlayEffect(m_effect, false);
                    }
                    m_playingAni = false;
                }
            }
		}

        private bool CanPlayAni()
        {
            // Ready means a skill is assigned, the effect is loaded, the cooldown is over and
            // energy is full. Player.Instance is not null-checked here; OnUpdate checks it before
            // calling.
            return m_skill != null && m_effect != null && !m_skill.isCD && Player.Instance.playerInfo.energyFull;
        }
		
		protected override void OnPress (GameObject go, bool press)
		{
			// Only the press-down half of a press does work. The click sound plays even when the
			// cast is then refused.
			if (!press)
				return;
			SoundManager.PlayBtnClickSnd();
			
			if (m_skill == null || m_skill.isCasting || m_skill.isCD)
				return;
			if (Player.Instance.isDead || Player.Instance.isJump || Player.Instance.isRoll)
				return;
			// Without full energy, the cast is paid for by using a SkillDrug scene prop through
			// ItemDef.Use. If that fails, the purchase dialog opens for item 21005 and nothing is
			// cast.
			if (!Player.Instance.playerInfo.energyFull)
			{
				bool result = ItemDef.Use(ItemDef.Types.SceneProp, ItemDef.SubTypes.SkillDrug, true, true);
				if (!result)
				{
                    SingletonWindow<HUDWindow>.Instance.m_purchaseDlg.itemId = 21005;
                    SingletonWindow<HUDWindow>.Instance.m_purchaseDlg.Open();
					return;
				}
                // When an item was used, its consumption is reported through PluginRequest under
                // the configured item name.
                ConfigItemData item = ConfigItemDataMgr.Get(21005);
                PluginRequest.Instance.ConsumeItem("21005", item.name, 1, "游戏中使用");
			}
			else
			{   // 能量消耗
				// With full energy, 100 energy is spent instead of an item.
				Player.Instance.playerInfo.AddEnergy(-100f);
			}
			m_skill.Cast();
            SoundManager.PlayAudio("jineng");
            // Re-assigning the skills runs SkillButton.Refresh, which updates the item count label
            // after a use.
            SingletonWindow<HUDWindow>.Instance.RefreshSkills();
			Scheduler.RegisterEvent(500, delegate{
				// The voice key is built from the player id modulo 10. For example, id 1003 gives
				// "wa3_1".
				SoundManager.PlayVoice("wa"+(Player.Instance.playerInfo.id % 10).ToString()+"_1");
			});
		}

        protected override void OnEnable(bool enable)
        {
            base.OnEnable(enable);
        }

        /// <summary>
        /// Simulates a full click: press-down, which does the work, then release, which returns at
        /// once. GuideClickSkill uses this.
        /// </summary>
        public void OnClick() {
            OnPress(null, true);
            OnPress(null, false);
        }

		/// <summary>
		/// Expects a skill to be set. The number label shows the owned count of item 21005.
		/// </summary>
		private void Refresh()
		{
			m_sprIcon.spriteName = m_skill.data.icon;
            m_sprIconBg.spriteName = m_skill.data.icon;
            m_labNum.text = string.Format("{0}", GameData.GetItemNum(21005));
		}

        public Vector3 GetPosition() {
            return m_panel.transform.position;
        }
	}

    // 复活
    private class ReviveDialog : DialogBase
    {
        /// <summary>
        /// Revive offer with a countdown in real time, so it keeps running when Time.timeScale is
        /// 0. It offers a free revive while revives remain, otherwise a fixed special purchase; the
        /// exit button appears only when time runs out.
        /// </summary>
        private const float TimeMax = 4.9f;
        private UILabel m_labTime;
        private UISprite m_sprTime;
        private UILabel m_labContent;
        private GameObject m_btnFreeRevive;
        private GameObject m_btnDiamondRevive;
        private GameObject m_btnTehuiRevive;
        private GameObject m_btnExit;
        private UILabel m_tehui_label;
        /// <summary>
        /// Real time at which the countdown started. Zero means the countdown is stopped, which
        /// happens while a purchase prompt is shown.
        /// </summary>
        private float m_lastTime;
        /// <summary>
        /// Seconds added to the elapsed time by taps on the background mask, so each tap shortens
        /// the countdown by one second.
        /// </summary>
        private float m_advanceTime;
        private float m_tick = 0;
        private int m_tick_2 = 0;
        private int m_diamondReviveCount;
        /// <summary>
        /// Elapsed countdown time saved when a purchase pauses it. Resuming sets m_lastTime to now
        /// minus this value, so the countdown continues where it stopped.
        /// </summary>
        private float diff_Time;
        private UISlider m_progress;
        /// <summary>
        /// Start time of the delayed automatic purchase used when sdk_logic is 1. Zero means no
        /// purchase is pending.
        /// </summary>
        private float m_pay_lastTime = 0;
        private float PayTimeMax = 1.6f;

        public ReviveDialog(GameObject go) : base(go)
        {
            Register("BackgroundMask").onClick = OnClickMask;
            Register("btn_free").onClick = OnClickFree;
            Register("btn_revive").onClick = OnClickRevive;
            Register("btn_tehui").onClick = OnClickTehui;
            Register("btn_exit").onClick = OnClickExit;
            m_labTime = Find<UILabel>("lab_time");
            m_sprTime = Find<UISprite>("spr_time");
            m_labContent = Find<UILabel>("lab_content");
            m_btnFreeRevive = Find("btn_free");
            m_btnDiamondRevive = Find("btn_revive");
            m_btnTehuiRevive = Find("btn_tehui");
            m_btnExit = Find("btn_exit");
            m_progress = Find<UISlider>("ProgressBar");
            m_tehui_label = this.Find<UILabel>("btn_tehui/fuhuo");
        }

        public override void Open()
        {
            // Every Open restarts the countdown at TimeMax, clears mask taps and hides the exit
            // button until time runs out.
            m_tick = TimeMax;
            m_tick_2 = Mathf.FloorToInt(TimeMax);
            m_advanceTime = 0;
            m_labTime.text = m_tick.ToString();
            m_lastTime = Time.realtimeSinceStartup;
            m_btnExit.SetActive(false);
            m_tehui_label.text = string.Format("{0}", ConfigPurchaseDataMgr.Get(40060401).name);
            // Progress is tick divided by 5. At open this is 4.9 / 5 = 0.98.
            if (m_progress != null)
                m_progress.value = m_tick * 1f / 5;
            m_progress.gameObject.SetActive(true);

            // In task mode, the content text describes the current objective progress; otherwise
            // it shows the score gap.
            if (Module<KupaoModeMgr>.Instance.taskMode)
            {
                KupaoModeTask mode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
                m_labContent.text = mode.dungeonData.GetReviveDesc(mode.numStars, mode.GetObjectiveNum(mode.numStars));
            }
            else
            {
                // A positive gap means the high score is still ahead. For example, a high score of
                // 1200 and a score of 1000 give a gap of 200. A zero or negative gap is shown as
                // the amount already exceeded.
                int diffScore = GameData.resultData.LastKuapoHighScore - Singleton<KupaoData>.Instance.GetTotalScore();
                if (diffScore > 0)
                    m_labContent.text = string.Format("差{0}分可超越历史最佳", diffScore);
                else
                    m_labContent.text = string.Format("已超越历史最佳{0}分", -diffScore);
            }
            
            // The buttons follow the KupaoModeInfinite revive count in both modes. A positive
            // count shows only the free button; otherwise only the special-offer button shows. The
            // diamond button is hidden in both cases.
            KupaoModeInfinite mode2 = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
            if (mode2.reviveCount > 0)
            {
                m_btnFreeRevive.SetActive(true);
                m_btnDiamondRevive.SetActive(false);
                m_btnTehuiRevive.SetActive(false);
            }
            else
            {
                m_btnFreeRevive.SetActive(false);
                m_btnDiamondRevive.SetActive(false);
                m_btnTehuiRevive.SetActive(true);
            }
            base.Open();
        }

        public void OnUpdate()
        {
            if (m_lastTime > 0)
            {
                // Elapsed time is real time since start plus mask taps, capped at TimeMax. For
                // example, 2.3 seconds plus one tap gives 3.3, leaving 1.6 seconds and a
                // whole-second tick of 1.
                float diff = Time.realtimeSinceStartup - m_lastTime + m_advanceTime;
                diff = Mathf.Min(diff, TimeMax);
                if (diff < TimeMax)
                {
                    float leftTime = TimeMax - diff;
                    int tick = Mathf.FloorToInt(leftTime);
                    if (m_tick != leftTime)
                    {
                        m_tick = leftTime;
                    }
                    // The tick sound plays whenever the floor of the remaining time changes: from
                    // 4 down through 3, 2, 1 and 0.
                    if (m_tick_2 != tick)
                    {
                        m_tick_2 = tick;
                        OnTickSound();
                    }
                    // The label shows the raw float remaining, formatted by ToString.
                    m_labTime.text = m_tick.ToString();
                    m_sprTime.fillAmount = leftTime / TimeMax;
                    if (m_progress != null)
                        m_progress.value = m_tick * 1f / 5;
                }
                else
                {
                    // On expiry, the dial is emptied, the exit button is shown and the progress
                    // bar hidden. m_lastTime stays set, so this branch runs again every frame.
                    m_labTime.text = "0";
                    m_sprTime.fillAmount = 0f;
                    m_btnExit.SetActive(true);
                    if (m_progress != null)
                        m_progress.gameObject.SetActive(false);
                }
            }

            // When sdk_logic is 1, HUDWindow.ClickRevive runs after PayTimeMax seconds. It starts
            // the purchase only if a MessageBox is still open.
            if (m_pay_lastTime > 0) {
                float diff = Time.realtimeSinceStartup - m_pay_lastTime;
                if (diff >= PayTimeMax) {
                    m_pay_lastTime = 0;
                    SingletonWindow<HUDWindow>.Instance.ClickRevive();
                }
            }
        }

        /// <summary>
        /// Returns false only when a timestamp stored for this device falls on today's date, as
        /// converted by Clock.GetTime. With no stored key it returns true. ReviveForPurchase writes
        /// the same key.
        /// </summary>
        public bool IsShowPurchaseTimestamp()
        {
            string key = string.Format("purchase_timestamp_{0}", SystemInfo.deviceUniqueIdentifier);
            if (PlayerPrefs.HasKey(key))
            {
                Logger.Debug("key == " + key);
                int purchase_timestamp = PlayerPrefs.GetInt(key);
                System.DateTime savedTime = Singleton<Clock>.Instance.GetTime(purchase_timestamp);
                int now = Utils.UnixNowTicksInSecond();
                System.DateTime nowTime = Singleton<Clock>.Instance.GetTime(now);
                if (nowTime.Date > savedTime.Date)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Each tap on the background moves the countdown forward by one second.
        /// </summary>
        private void OnClickMask(GameObject go)
        {
            m_advanceTime++;
        }

        /// <summary>
        /// Returns without doing anything when no free revives remain. Otherwise one revive is
        /// spent before play continues.
        /// </summary>
        private void OnClickFree(GameObject go)
        {
            KupaoModeInfinite infinite = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
            if (infinite.reviveCount <= 0)
                return;
            infinite.reviveCount--;

            infinite.ReviveContinuePlay();
        }

        private void OnClickRevive(GameObject go)
        {
			// When the cost is affordable, the countdown is stopped, play resumes, and the
			// diamonds are deducted and reported.
			int consume = GetDiamondReviveCost();
            if (consume <= GameData.diamond)
            {
                m_lastTime = 0;
                Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().ReviveContinuePlay();

                GameData.diamond -= consume;
                GameData.AddSpeedDiamond(consume);

                PluginRequest.Instance.ConsumeItem("1", "钻石", consume, "游戏中复活");
            }
            else
            {
                // When the cost is not affordable, the elapsed time is saved and the countdown
                // stopped. A purchase bundle is then looked up for the shortfall, cost minus
                // current diamonds.
                diff_Time = Time.realtimeSinceStartup - m_lastTime;
                m_lastTime = 0;
                int purchaseID = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, consume - GameData.diamond);
                ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(purchaseID);
                // A bundle is offered only inside the purchase bind time, with a nonzero id and
                // existing config. Otherwise the code falls back to the shop prompt below.
                if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseID != 0 && data != null)
                {
                    ConfigTipsData tipData = ConfigTipsDataMgr.Get(10024);
                    if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                    {
                        // With sdk_logic 0, the box's confirm button starts the revive purchase,
                        // and the last callback resumes the countdown from the saved elapsed time.
                        // The price is divided by 100 with integer division: 600 is shown as 6.
                        MessageBox.Open(tipData.caption, string.Format(tipData.content, data.name, data.name, data.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}元", data.price / 100), null, MessageBox.Mode.Ok, delegate(System.Array arr) {
                            ConfigPurchaseDataMgr.CurPurchaseData = data;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Revive;
                            PluginRequest.Instance.Purchase(data, string.Empty);
                        }, null, delegate {
                            m_lastTime = Time.realtimeSinceStartup - diff_Time;
                        });
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                    {
                        // With sdk_logic 1, the same box is shown, and m_pay_lastTime is also
                        // armed so that OnUpdate starts the purchase after 1.6 seconds if the box
                        // is still open.
                        MessageBox.Open(tipData.caption, string.Format(tipData.content, data.name, data.name, data.GetFirstItemNum()), string.Format("￥ {0}元", data.price / 100), null, MessageBox.Mode.Ok, delegate(System.Array arr) {
                            ConfigPurchaseDataMgr.CurPurchaseData = data;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Revive;
                            PluginRequest.Instance.Purchase(data, string.Empty);
                        }, null, delegate {
                            m_lastTime = Time.realtimeSinceStartup - diff_Time;
                        });
                        ConfigPurchaseDataMgr.CurPurchaseData = data;

                        m_pay_lastTime = Time.realtimeSinceStartup;
                        PayTimeMax = 1.6f;
                    }
                    else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                    {
                        // With sdk_logic 2, the purchase starts without a prompt. The countdown
                        // stays stopped until RefreshReviveCountTime or a revive.
                        ConfigPurchaseDataMgr.CurPurchaseData = data;
                        PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Revive;
                        PluginRequest.Instance.Purchase(data, string.Empty);
                    }
                }
                else
                {
                    // Without a bundle, an OkCancel tip is shown. Confirm opens the diamond shop,
                    // whose close callback resumes the countdown; the last callback resumes it
                    // directly.
                    ConfigTipsData cfg = ConfigTipsDataMgr.Get(10013);
                    MessageBox.Open(cfg.caption, cfg.content, MessageBox.Mode.OkCancel, delegate(System.Array args) {
                        SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond, () => {
                            m_lastTime = Time.realtimeSinceStartup - diff_Time;
                        }, false);
                    }, null, delegate {
                        m_lastTime = Time.realtimeSinceStartup - diff_Time;
                    });
                }
            }
        }

        /// <summary>
        /// Buys the fixed special offer 40060401 directly, after pausing the countdown like the
        /// diamond path. ReviveForPurchase applies the result.
        /// </summary>
        private void OnClickTehui(GameObject go)
        {
            diff_Time = Time.realtimeSinceStartup - m_lastTime;
            m_lastTime = 0;
            ConfigPurchaseData data = ConfigPurchaseDataMgr.Get(40060401);
            ConfigPurchaseDataMgr.CurPurchaseData = data;
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Revive;
            PluginRequest.Instance.Purchase(data, string.Empty);
        }

        /// <summary>
        /// Closes the dialog, restores normal time scale and opens the result window for the active
        /// mode.
        /// </summary>
        private void OnClickExit(GameObject go)
        {
            this.Close();
            KupaoModeInfinite.DisableSceneObjects(true);
            Time.timeScale = 1;
            if (Module<KupaoModeMgr>.Instance.infiniteMode)
            {
                SingletonWindow<KupaoResultWindow>.Instance.Open();
            }
            else if (Module<KupaoModeMgr>.Instance.taskMode)
            {
                SingletonWindow<LevelResultWindow>.Instance.Open();
            }
        }

        public int GetDiamondReviveCost() {
            // 20 diamonds per counted revive, capped at 100. For example, a count of 3 costs 60,
            // and a count of 6 would be 120 and is capped to 100.
            int cost = 20 * m_diamondReviveCount;
            cost = Mathf.Min(cost, 100);
            return cost;
        }

        private void OnTickSound()
        {
            // The countdown sound plays only while the dialog is open.
            if (opened) SoundManager.PlayAudio("jishi");
        }

        public void RefreshReviveCountTime() {
            // Resumes the countdown from the elapsed time saved when a purchase stopped it.
            // PurchaseForReviveFail calls this.
            m_lastTime = Time.realtimeSinceStartup - diff_Time;
        }
    }
	// 暂停
	private class PauseDialog : DialogBase
	{
		/// <summary>
		/// Pause menu. It lists up to three daily tasks and offers resume, which goes through the
		/// ready countdown, or quit to the main state.
		/// </summary>
		public PauseDialog(GameObject go):base(go)
		{
			Register("btn_resume").onClick = OnClickResume;
			Register("btn_quit").onClick = OnClickQuit;
		}

        private void Init() {
            Find<UILabel>("Title").text = ConfigMultilingualDataMgr.Get(14).value;
            GameObject giftItem1 = Find("QuestInfos/GiftItem1");
            GameObject giftItem2 = Find("QuestInfos/GiftItem2");
            GameObject giftItem3 = Find("QuestInfos/GiftItem3");

            // The ternaries keep indexes within the task count; a null entry hides that row.
            RefleshItem(giftItem1, GameData.GetTaskNum() <= 0 ? null : GameData.GetTask(0));
            RefleshItem(giftItem2, GameData.GetTaskNum() <= 1 ? null : GameData.GetTask(1));
            RefleshItem(giftItem3, GameData.GetTaskNum() <= 2 ? null : GameData.GetTask(2));
            Find("Bg/None").gameObject.SetActive(GameData.GetTaskNum() <= 0);
            Find("Bg/None").gameObject.GetComponent<UILabel>().text = ConfigTipsDataMgr.Get(10002).content;
        }

        private void RefleshItem(GameObject giftItem, TaskItemData taskItemData) {
            giftItem.SetActive(taskItemData != null);
            if (taskItemData == null)
                return;
            // Progress uses GetTemporaryNum. The label clamps at max, so 7 of 5 reads "5/5", while
            // the slider value is set from the unclamped ratio. The flag shows once num reaches
            // max.
            int num = taskItemData.GetTemporaryNum();
            giftItem.transform.Find("desc").gameObject.GetComponent<UILabel>().text = ConfigDailyQuestDataMgr.Get(taskItemData.id).desc;
            giftItem.transform.Find("Slider/Sprite").gameObject.GetComponent<UISlider>().value = num * 1f / taskItemData.max;
            giftItem.transform.Find("Slider/num").gameObject.GetComponent<UILabel>().text = string.Format("{0}/{1}", num <= taskItemData.max ? num : taskItemData.max, taskItemData.max);
            giftItem.transform.Find("flag").gameObject.SetActive(num >= taskItemData.max);
        }

		public override void Open ()
		{
			base.Open ();
            Init();
			// Audio is muted globally while paused. ReadyDialog.Close or the quit path sets the
			// volume back to 1.
			AudioListener.volume = 0;
		}
		
		private void OnClickResume(GameObject go)
		{
			SoundManager.PlayBtnClickSnd();
			// Resume opens the ready countdown, which resumes play when it closes, instead of
			// resuming at once.
			SingletonWindow<HUDWindow>.Instance.m_readyDlg.Open();
			this.Close();
		}
		
		private void OnClickQuit(GameObject go)
		{
            SoundManager.PlayBtnClickSnd();

			ConfigTipsData data = ConfigTipsDataMgr.Get(10030);
			// The confirm callback goes back to the game through the ready countdown. The third
			// callback quits: it resets the mode's bless value, reports the quit, restores volume
			// and time scale, clears both return flags and switches to GameState_Main.
			MessageBox.Open(data.caption, data.content.Replace("\\n", "\n"), ConfigMultilingualDataMgr.Get(21).value, ConfigMultilingualDataMgr.Get(81).value, MessageBox.Mode.OkCancel, delegate(System.Array args) {
                SingletonWindow<HUDWindow>.Instance.m_readyDlg.Open();
                this.Close();
			}, null, delegate {
                this.Close();

                if (Module<KupaoModeMgr>.Instance.infiniteMode)
                {
                    GameData.globalData.bless_infinite = 0;
                    PluginRequest.Instance.OnEvent("无尽模式退出");
                }
                else if (Module<KupaoModeMgr>.Instance.taskMode)
                {
                    GameData.globalData.bless_task = 0;
                    PluginRequest.Instance.CancelLevel(Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.id.ToString());
                }

                AudioListener.volume = 1;
                Time.timeScale = 1;
                LevelResultWindow.ReturnToMap = false;
                KupaoResultWindow.ReturnToMain = false;
                Singleton<GameStateMgr>.Instance.ChangeState("GameState_Main");
                GuideWindow.CheckPauseQuit();
            });
		}
	}
    // 就绪
    private class ReadyDialog : DialogBase
    {
        /// <summary>
        /// Countdown shown before play resumes. The game restarts when the countdown closes.
        /// </summary>
        private const float TimeMax = 3f;
        private UILabel m_labTime;
        private float m_lastTime;

        public ReadyDialog(GameObject go)
            : base(go)
        {
            m_labTime = Find<UILabel>("lab_num");
        }

        public override void Open()
        {
            // The label starts at the rounded-up maximum, "3".
            m_labTime.text = Mathf.CeilToInt(TimeMax).ToString();
            m_lastTime = Time.realtimeSinceStartup;
            base.Open();
        }

        public override void Close()
        {
            // Every Close resumes KupaoModeInfinite and restores audio, whether the countdown
            // finished or Close was called from elsewhere.
            Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Play();
            m_lastTime = 0;
            base.Close();
            AudioListener.volume = 1;
        }

        public void OnUpdate()
        {
            if (m_lastTime > 0)
            {
                // The countdown runs 1.5 times faster than real time, so it lasts 2 seconds. For
                // example, after 1 real second diff is 1.5 and the label shows CeilToInt(1.5) =
                // "2".
                float diff = (Time.realtimeSinceStartup - m_lastTime) * 1.5f;
                diff = Mathf.Min(diff, TimeMax);
                if (diff < TimeMax)
                {
                    m_labTime.text = Mathf.CeilToInt(TimeMax - diff).ToString();
                }
                else
                {
                    // Close sets m_lastTime to 0, which stops further updates.
                    Close();
                }
            }
        }
    }
    // 购买
    private class PurchaseDialog : DialogBase
    {
        /// <summary>
        /// In-game purchase of a single item. Its contents come from config for m_itemId, and only
        /// item 21005 can be bought from it.
        /// </summary>
        private int m_itemId;
        /// <summary>
        /// Start time of the delayed automatic purchase used when sdk_logic is 1. Zero means idle.
        /// </summary>
        private float m_lastTime = 0;
        private float m_advanceTime;

        private float TimeMax = 1.6f;

        private bool m_sync = true;

        public PurchaseDialog(GameObject go)
            : base(go)
        {
            Register("btn_close").onClick = OnClickClose;
            Register("btn_purchase").onClick = OnClickPurchase;   
        }

        /// <summary>
        /// Setting the id refreshes the sprite, name, count, description and cost from config at
        /// once.
        /// </summary>
        public int itemId
        {
            get { return m_itemId; }
            set
            {
                m_itemId = value;
                Refresh();
            }
        }

        public void OnUpdate()
        {
            if (m_lastTime > 0)
            {
                // After TimeMax seconds, HUDWindow.ClickBuySkill runs. It purchases only if a
                // MessageBox is still open.
                float diff = Time.realtimeSinceStartup - m_lastTime;
                Logger.Debug("time == " + diff);
                if (diff >= TimeMax)
                {
                    m_lastTime = 0;
                    SingletonWindow<HUDWindow>.Instance.ClickBuySkill();
                }
            }
        }

        private void OnClickClose(GameObject go)
        {
            Close();
        }

        private void OnClickPurchase(GameObject go)
        {
            SoundManager.PlayBtnClickSnd();
            // Any other item id does nothing beyond the click sound.
            if (m_itemId == 21005)
            {
                // The balance of item 1 is compared with the price divided by 100. For example, a
                // price of 500 needs 5.
                int num = GameData.GetItemNum(1);
                ConfigTipsData data = null;
                ConfigPurchaseData purchase = ConfigPurchaseDataMgr.GetInGameShopItemData(m_itemId);
                if (num < purchase.price / 100)
                {
                    // A purchase bundle is looked up for the shortfall. The bundle flows below
                    // mirror the revive dialog, but with Action_BuySkill and no countdown to
                    // pause.
                    int purchaseID = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(1, purchase.price / 100 - num);
                    ConfigPurchaseData pdata = ConfigPurchaseDataMgr.Get(purchaseID);
                    if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseID != 0 && pdata != null)
                    {
                        data = ConfigTipsDataMgr.Get(10024);
                        if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                        {
                            MessageBox.Open(data.caption, string.Format(data.content, pdata.name, pdata.name, pdata.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}元", pdata.price / 100), null, MessageBox.Mode.Ok, delegate(System.Array arr) {
                                ConfigPurchaseDataMgr.CurPurchaseData = pdata;
                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuySkill;
                                PluginRequest.Instance.Purchase(pdata, string.Empty);
                            }, null, null);
                        }
                        else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                        {
                            MessageBox.Open(data.caption, string.Format(data.content, pdata.name, pdata.name, pdata.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}元", pdata.price / 100), null, MessageBox.Mode.Ok, delegate(System.Array arr) {
                                ConfigPurchaseDataMgr.CurPurchaseData = pdata;
                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuySkill;
                                PluginRequest.Instance.Purchase(pdata, string.Empty);
                            }, null, null);
                            ConfigPurchaseDataMgr.CurPurchaseData = pdata;
                            m_lastTime = Time.realtimeSinceStartup;
                            TimeMax = 1.6f;
                        }
                        else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                        {
                            ConfigPurchaseDataMgr.CurPurchaseData = pdata;
                            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuySkill;
                            PluginRequest.Instance.Purchase(pdata, string.Empty);
                        }
                    }
                    else
                    {
                        // Without a bundle, confirm switches an open shop to the diamond tab, or
                        // opens the shop on it.
                        data = ConfigTipsDataMgr.Get(10013);
                        MessageBox.Open(data.caption, data.content, MessageBox.Mode.OkCancel, delegate(System.Array arr) {
                            if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                            {
                                SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                            }
                            else if (SingletonWindow<ShopWindow>.Instance != null)
                            {
                                SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond, null, false);
                            }
                        }, null);
                    }
                    return;
                }
                // When affordable, the purchase is reported, price/100 is deducted from item 1,
                // the first gift item is granted, the skill button is refreshed, the dialog closes
                // and the skill is fired at once through GuideClickSkill.
                TipsWindow.Open("购买成功", 0, 0);
                ConfigItemData item = ConfigItemDataMgr.Get(m_itemId);
                PluginRequest.Instance.BuyItem(m_itemId.ToString(), item.name, 5, purchase.price / 100, "钻石", "游戏中");
                PluginRequest.Instance.ConsumeItem("1", "钻石", purchase.price / 100, "购买技能丹");
                GameData.SetItemNum(1, GameData.GetItemNum(1) - purchase.price / 100);
                GameData.AddSpeedDiamond(purchase.price / 100);
                GameData.AddItem(purchase.GetFirstItemId(), purchase.GetFirstItemNum());
                
                SingletonWindow<HUDWindow>.Instance.RefreshSkills();

                Close();
                SingletonWindow<HUDWindow>.Instance.GuideClickSkill();
            }
            
        }

        public override void Open()
        {
            m_sync = true;
            // Open pauses the infinite mode and Close resumes it, so every Open should be paired
            // with a Close.
            Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Pause();
            base.Open();
        }

        public override void Close()
        {
            base.Close();
            Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Play();
        }

        protected override void Refresh()
        {
            // Reads the shop entry and item config for m_itemId and hides the Tips object on every
            // refresh.
            ConfigPurchaseData purchase = ConfigPurchaseDataMgr.GetInGameShopItemData(m_itemId);
            ConfigItemData item = ConfigItemDataMgr.Get(m_itemId);
            UISprite spr_item = Find<UISprite>("spr_item");
            spr_item.spriteName = item.icon;
            UILabel lab_name = Find<UILabel>("lab_name");
            lab_name.text = item.name;
            UILabel lab_count = Find<UILabel>("lab_count");
            lab_count.text = string.Format("{0}", purchase.GetFirstItemNum());
            UILabel lab_desc = Find<UILabel>("lab_desc");
            lab_desc.text = purchase.desc;
            UILabel lab_cost = Find<UILabel>("btn_purchase/lab_cost");
            Find("Tips").SetActive(false);
            lab_cost.text = string.Format("{0}", purchase.price / 100);
        }

        public void ShowTips()
        {
            // Restarts the Tips alpha and position tweens from the beginning and shows the object.
            GameObject obj = Find("Tips");
            TweenAlpha alpha = obj.GetComponent<TweenAlpha>();
            alpha.ResetToBeginning();
            alpha.PlayForward();
            TweenPosition pos = obj.GetComponent<TweenPosition>();
            pos.ResetToBeginning();
            pos.PlayForward();
            obj.SetActive(true);
        }
    }
	
	// 转场动画
	private class Transition: DialogBase
	{
		/// <summary>
		/// Full-screen fade. It fades in, runs a handler at full opacity, then fades out or closes.
		/// Alpha never goes below AlphaValMin.
		/// </summary>
		private const float AlphaValMin = 0.01f;
		
		private UISprite m_sprTransition;
		/// <summary>
		/// Callback run while the screen is fully covered. It is set through the write-only handle
		/// property before Open.
		/// </summary>
		private Utils.VoidHandle m_handle;
		
		public Transition(GameObject go):base(go)
		{
			m_sprTransition = Find<UISprite>("spr_transition");
		}
		
		public Utils.VoidHandle handle
		{
            set { m_handle = value; }
		}
		
		public override void Open()
		{
			base.Open();
			// The fade runs as a coroutine on the HUDWindow component.
			SingletonWindow<HUDWindow>.Instance.StartCoroutine(Job());
		}

        public void Open2() {
            base.Open();
            SingletonWindow<HUDWindow>.Instance.StartCoroutine(Job2());
        }
		
		/// <summary>
		/// Fades in at 1 alpha per scaled second (about 1 second), runs the handler, then fades out
		/// twice as fast. The fades use Time.deltaTime and so follow Time.timeScale.
		/// </summary>
		private IEnumerator Job()
		{
			m_sprTransition.alpha = AlphaValMin;
			
			while (m_sprTransition.alpha < 1f)
			{
				m_sprTransition.alpha += Time.deltaTime;
				m_sprTransition.alpha = Mathf.Min(m_sprTransition.alpha, 1f);
				yield return null;
			}
			
			// Exceptions from the handler are only logged, so the fade-out and Close still happen.
			try
			{
				if (m_handle != null)
				{
					m_handle();
				}
			}
			catch (System.Exception e)
			{
				Logger.Error("Transition exception {0}", e.Message);
			}

			while (m_sprTransition.alpha > AlphaValMin)
			{
				m_sprTransition.alpha -= Time.deltaTime * 2;
				m_sprTransition.alpha = Mathf.Max(m_sprTransition.alpha, AlphaValMin);
				yield return null;
			}
			
			Close();
		}

        /// <summary>
        /// Fades in at half the speed of Job (about 2 seconds). After the handler it drops straight
        /// to the minimum alpha and closes, without a fade-out.
        /// </summary>
        private IEnumerator Job2()
        {
            m_sprTransition.alpha = AlphaValMin;

            while (m_sprTransition.alpha < 1f)
            {
                m_sprTransition.alpha += Time.deltaTime * 0.5f;
                m_sprTransition.alpha = Mathf.Min(m_sprTransition.alpha, 1f);
                yield return null;
            }

            try
            {
                if (m_handle != null)
                {
                    m_handle();
                }
            }
            catch (System.Exception e)
            {
                Logger.Error("Transition exception {0}", e.Message);
            }
            finally
            {
                // finally makes sure the overlay is cleared and closed even if the handler throws.
                m_sprTransition.alpha = AlphaValMin;
                Close();
            }
        }
	}

    // 友情解救
    private class FriendShipDialog : DialogBase {
        /// <summary>
        /// Player and item ids, set by OpenFriendShipDialog before Open. Init, the save click and
        /// BuySuc read them.
        /// </summary>
        int playerId;
        int itemId;
        public int PlayerId {
            get { return playerId; }
            set { playerId = value; }
        }
        public int ItemId {
            get { return itemId; }
            set { itemId = value; }
        }

        public FriendShipDialog(GameObject go) : base(go) {
            Register("btn_save").onClick = OnClickSave;
            Register("btn_close").onClick = OnClickQuit;
            Register("btn_try").onClick = OnClickQuit;
        }

        /// <summary>
        /// Builds the dialog from config. Init runs on every Open, so it reflects the ids set just
        /// before.
        /// </summary>
        private void Init() {
            ConfigConstantData constant = ConfigConstantDataMgr.Get("save_info");
            if (constant != null) {
                Find<UILabel>("sp/Label").text = constant.value;
            }
            // Shows the first skill configured for the job whose id equals PlayerId.
            ConfigSkillData skillData = ConfigSkillDataMgr.GetByJob(PlayerId)[0];
            Find<UISprite>("skill/skillicon").spriteName = skillData.icon;
            Find<UILabel>("skill/lb_name").text = skillData.name;
            constant = ConfigConstantDataMgr.Get("save_skill_info");
            // The tip text is formatted with the item's gold_add and hp_add values.
            if (constant != null) {
                (Find<UILabel>("skill/lb_tips") as TextPicture_UILabel).srcText = string.Format(constant.value, ConfigItemDataMgr.Get(ItemId).gold_add, ConfigItemDataMgr.Get(ItemId).hp_add);
            }

            ConfigPlayerData data = ConfigPlayerDataMgr.Get(PlayerId);
            // save_cost holds three values. With [0] equal to 1, [1] is an owned item id and [2]
            // the amount to spend; otherwise [1] is a purchase id.
            if (data.save_cost[0] == 1) {
                Find<UISprite>("sp_price").spriteName = ConfigItemDataMgr.Get(data.save_cost[1]).icon;
                Find<UILabel>("sp_price/lb_price").text = string.Format("{0}", data.save_cost[2]);
                Find<UISprite>("sp_price").gameObject.SetActive(true);
                Find<UISprite>("sp_price").enabled = true;
                Find<UILabel>("sp_price/lb_price").transform.localPosition = new Vector3(24f, 0, 0);
            } else {
                ConfigPurchaseData purchase = ConfigPurchaseDataMgr.Get(data.save_cost[1]);
                ConfigMultilingualData lang = ConfigMultilingualDataMgr.Get(19);
                Find<UISprite>("sp_price").enabled = false;
                // A purchase price is shown as price/100 followed by multilingual text 19, with
                // the item icon sprite disabled.
                Find<UILabel>("sp_price/lb_price").text = string.Format("价格：{0}{1}", purchase.price / 100, lang.value);
                Find<UILabel>("sp_price/lb_price").transform.localPosition = new Vector3(-30f, 0, 0);
            }
            Utils.SetUITexture(Find<UITexture>("PlayerIcon"), data.save_icon, false);
            PluginRequest.Instance.OnEvent("友情_"+data.name+"弹出");
        }

        public override void Open() {
            base.Open();
            Init();
        }

        public override void Close() {
            base.Close();
            Logger.Debug("Close");
            // Closing always resumes the infinite mode, whether after a save, a trial or a close.
            Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Play();
        }

        private void OnClickSave(GameObject go) {
            SoundManager.PlayBtnClickSnd();
            ConfigPlayerData data = ConfigPlayerDataMgr.Get(PlayerId);
            if (data.save_cost[0] == 1) {
                int num = GameData.GetItemNum(data.save_cost[1]);
                // When the player has too few, currency item 1 uses tip 10024 with a diamond shop
                // fallback. Any other currency uses tip 10025 with a gold shop fallback. Both
                // offer a shortfall bundle first.
                if (num < data.save_cost[2]) {
                    ConfigTipsData tipData = null;
                    if (data.save_cost[1] == 1) {
                        tipData = ConfigTipsDataMgr.Get(10024);
                        int purchaseID = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(data.save_cost[1], data.save_cost[2] - num);
                        Logger.Debug("num == " + (data.save_cost[2] - num) + " purchaseid == " + purchaseID);
                        ConfigPurchaseData pdata = ConfigPurchaseDataMgr.Get(purchaseID);
                        if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseID != 0 && pdata != null)
                        {
                            ConfigMultilingualData multi = ConfigMultilingualDataMgr.Get(19);
                            if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                            {
                                MessageBox.Open(tipData.caption, string.Format(tipData.content, pdata.name, pdata.name, pdata.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}{1}", pdata.price / 100, multi.value), null, MessageBox.Mode.Ok, delegate(System.Array arr) {
                                    ConfigPurchaseDataMgr.CurPurchaseData = pdata;
                                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyFriendShip;
                                    PluginRequest.Instance.Purchase(pdata, string.Empty);
                                }, null, null);
                            }
                            else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                            {
                                MessageBox.Open(tipData.caption, string.Format(tipData.content, pdata.name, pdata.name, pdata.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}{1}", pdata.price / 100, multi.value), null, MessageBox.Mode.Ok, delegate(System.Array arr)
                                {
                                    ConfigPurchaseDataMgr.CurPurchaseData = pdata;
                                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyFriendShip;
                                    PluginRequest.Instance.Purchase(pdata, string.Empty);
                                }, null, null);
                                ConfigPurchaseDataMgr.CurPurchaseData = pdata;
                                // With sdk_logic 1, the delayed automatic purchase runs as a 1.6
                                // second coroutine on HUDWindow instead of a dialog timer.
                                SingletonWindow<HUDWindow>.Instance.DelayClickBuyFriendShip();
                            }
                            else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                            {
                                ConfigPurchaseDataMgr.CurPurchaseData = pdata;
                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyFriendShip;
                                PluginRequest.Instance.Purchase(pdata, string.Empty);
                            }
                        }
                        else
                        {
                            MessageBox.Open(tipData.caption, tipData.content, MessageBox.Mode.OkCancel, delegate(System.Array arr) {
                                if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                                {
                                    SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Diamond);
                                }
                                else if (SingletonWindow<ShopWindow>.Instance != null)
                                {
                                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Diamond, null, false);
                                }
                            }, null);
                        }
                    } else {
                        tipData = ConfigTipsDataMgr.Get(10025);
                        int purchaseID = ConfigPurchaseBindInfoDataMgr.GetPurchaseId(data.save_cost[1], data.save_cost[2] - num);
                        ConfigPurchaseData pdata = ConfigPurchaseDataMgr.Get(purchaseID);
                        if (ConfigConstantDataMgr.IsInPurchaseBindTime((int)Singleton<Clock>.Instance.seconds) && purchaseID != 0 && pdata != null)
                        {
                            ConfigMultilingualData multi = ConfigMultilingualDataMgr.Get(19);
                            if (ConfigGiftDefaultDataMgr.sdk_logic == 0)
                            {
                                MessageBox.Open(tipData.caption, string.Format(tipData.content, pdata.name, pdata.name, pdata.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}{1}", pdata.price / 100, multi.value), null, MessageBox.Mode.Ok, delegate(System.Array arr) {
                                    ConfigPurchaseDataMgr.CurPurchaseData = pdata;
                                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyFriendShip;
                                    PluginRequest.Instance.Purchase(pdata, string.Empty);
                                }, null, null);
                            }
                            else if (ConfigGiftDefaultDataMgr.sdk_logic == 1)
                            {
                                MessageBox.Open(tipData.caption, string.Format(tipData.content, pdata.name, pdata.name, pdata.GetFirstItemNum()).Replace("\\n", "\n"), string.Format("￥ {0}{1}", pdata.price / 100, multi.value), null, MessageBox.Mode.Ok, delegate(System.Array arr)
                                {
                                    ConfigPurchaseDataMgr.CurPurchaseData = pdata;
                                    PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyFriendShip;
                                    PluginRequest.Instance.Purchase(pdata, string.Empty);
                                }, null, null);
                                ConfigPurchaseDataMgr.CurPurchaseData = pdata;
                                SingletonWindow<HUDWindow>.Instance.DelayClickBuyFriendShip();
                            }
                            else if (ConfigGiftDefaultDataMgr.sdk_logic == 2)
                            {
                                ConfigPurchaseDataMgr.CurPurchaseData = pdata;
                                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyFriendShip;
                                PluginRequest.Instance.Purchase(pdata, string.Empty);
                            }
                        }
                        else
                        {
                            MessageBox.Open(tipData.caption, tipData.content, MessageBox.Mode.OkCancel, delegate(System.Array arr) {
                                if (SingletonWindow<ShopWindow>.Instance != null && SingletonWindow<ShopWindow>.Instance.IsOpened)
                                {
                                    SingletonWindow<ShopWindow>.Instance.SwitchToType(ConfigPurchaseDataMgr.PurchaseType.Gold);
                                }
                                else if (SingletonWindow<ShopWindow>.Instance != null)
                                {
                                    SingletonWindow<ShopWindow>.Instance.OpenByType(ConfigPurchaseDataMgr.PurchaseType.Gold, null, false);
                                }
                            }, null);
                        }
                    }
                } else {
                    // When the player has enough, the cost is deducted locally and the rescue
                    // completes at once.
                    GameData.SetItemNum(data.save_cost[1], GameData.GetItemNum(data.save_cost[1]) - data.save_cost[2]);
                    BuySuc();
                }
            } else {
                // A purchase-based rescue buys the configured purchase id directly.
                // ReveiceForFriendShip completes it on success.
                ConfigPurchaseData purchase = ConfigPurchaseDataMgr.Get(data.save_cost[1]);
                ConfigPurchaseDataMgr.CurPurchaseData = purchase;
                PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyFriendShip;
                PluginRequest.Instance.Purchase(purchase, string.Empty);
            }
        }

        private void OnClickQuit(GameObject go) {
            SoundManager.PlayBtnClickSnd();
            // The close and try buttons both run the trial callback stored on HUDWindow, if any,
            // and report a trial event before closing.
            if (SingletonWindow<HUDWindow>.Instance.action != null) {
                SingletonWindow<HUDWindow>.Instance.action();
                ConfigPlayerData data = ConfigPlayerDataMgr.Get(PlayerId);
                PluginRequest.Instance.OnEvent("友情_" + data.name + "试用");
            }
            Close();
        }

        public void BuySuc() {
            // Gives the character level 1 if it has none yet. Purchase-based rescues with a quota
            // also record a daily purchase count.
            if (GameData.GetPlayerLevel(PlayerId) <= 0)
                GameData.SetPlayerLevel(PlayerId, 1);

            ConfigPlayerData data = ConfigPlayerDataMgr.Get(PlayerId);
            PluginRequest.Instance.OnEvent("角色购买", "购买" + data.name + "成功");
            if (data.save_cost[0] == 2)
            {
                ConfigPurchaseData purchase = ConfigPurchaseDataMgr.Get(data.save_cost[1]);
                if (purchase.quota != 0)
                {
                    PurchaseData pdata = GameData.GetPurchaseDataById(purchase.id);
                    if (pdata != null)
                    {
                        // Within the same day, as judged by DiffDay returning 0, the count goes up
                        // by one; otherwise it restarts at 1 with the current timestamp.
                        if (GameMgr.DiffDay(pdata.buy_timestamp) == 0)
                        {
                            pdata.buy_num = pdata.buy_num + 1;
                            GameData.SetPurchaseData(pdata.purchase_id, pdata.buy_num);
                        }
                        else
                        {
                            GameData.SetPurchaseData(pdata.purchase_id, (int)Singleton<Clock>.Instance.seconds, 1);
                        }
                    }
                    else
                    {
                        GameData.SetPurchaseData(purchase.id, (int)Singleton<Clock>.Instance.seconds, 1);
                    }
                }
            }
            Close();
        }
    }

    // boss血条
    private class BossBloodDialog : DialogBase {
        /// <summary>
        /// Boss health shown as three segments. After each hit the front bar drains one segment
        /// over TimeMax seconds of real time, and the back bar and percent label step down.
        /// </summary>
        UISlider progress_blood_bg;
        UISlider progress_blood;
        UISprite spr_time;
        UILabel lb_spr_time;

        float m_lastTime;
        float m_advanceTime;
        float TimeMax = 1f;
        float m_tick = 0;
        int m_tick_2 = 0;
        /// <summary>
        /// Lowest boss HP percent seen so far. Any lower reading counts as a hit.
        /// </summary>
        float m_init_bloodpresent = 1.0f;
        float cur_blood = 0;
        float max_blood = 3;
        public BossBloodDialog(GameObject go) : base(go) {
            progress_blood_bg = Find<UISlider>("progress_blood_bg");
            progress_blood = Find<UISlider>("progress_blood");
            spr_time = Find<UISprite>("progress_blood/spr_time");
            lb_spr_time = Find<UILabel>("progress_blood_bg/Progress");
        }

        public override void Open() {
            base.Open();
            Init();
        }

        void Init() {
            m_tick = TimeMax;
            m_tick_2 = Mathf.FloorToInt(TimeMax);
            m_init_bloodpresent = 1.0f;
            cur_blood = max_blood;
            m_advanceTime = 0;
            progress_blood.gameObject.SetActive(false);
            if (progress_blood_bg != null)
                progress_blood_bg.value = 1;
            lb_spr_time.text = "100%";
        }

        public void OnUpdate() {
            // Runs only while the scene helper reports a boss type.
            if (Singleton<SceneHelper>.Instance.bossType)
            {
                float hpPercent = BossController.Instance.bossHpPercent;
                // Each new lower HP percent restarts the drain timer through Hit.
                if (m_init_bloodpresent > hpPercent) {
                    m_init_bloodpresent = hpPercent;
                    Hit();
                }

                if (m_lastTime > 0)
                {
                    // Elapsed is real time since the hit plus m_advanceTime, capped at TimeMax.
                    float diff = Time.realtimeSinceStartup - m_lastTime + m_advanceTime;
                    diff = Mathf.Min(diff, TimeMax);
                    if (diff < TimeMax)
                    {
                        float leftTime = TimeMax - diff;
                        int tick = Mathf.FloorToInt(leftTime);
                        if (m_tick != leftTime)
                        {
                            m_tick = leftTime;
                            
                            // The front bar drains smoothly. For example, cur_blood 3 and 0.4
                            // seconds left give (3−1+0.4)/3 = 0.8.
                            if (progress_blood != null)
                                progress_blood.value = (cur_blood - 1 + m_tick) * 1f / max_blood;
                        }
                        if (m_tick_2 != tick)
                        {
                            m_tick_2 = tick;
                            // With TimeMax 1 the floor of the time left is 0 right after a hit, so
                            // the back bar drops to (cur_blood−1)/3 at once. For example, it drops
                            // to 0.667 from 3 segments.
                            if (progress_blood_bg != null)
                                progress_blood_bg.value = (cur_blood - 1 + m_tick_2) * 1f / max_blood;
                        }
                    }
                    else
                    {
                        // When time is up, one segment is removed and the timer stopped. The label
                        // is truncated: 2 of 3 gives "66%". At zero both bars are emptied.
                        m_lastTime = 0;
                        cur_blood--;
                        if (cur_blood == 0)
                        {
                            if (progress_blood_bg != null)
                                progress_blood_bg.value = 0;
                            if (progress_blood != null)
                                progress_blood.value = 0;
                        }
                        lb_spr_time.text = string.Format("{0}%", (int)(cur_blood * 100f / max_blood));
                    }
                }
            }

        }

        public void Hit() {
            // Restarts the drain and resets m_tick_2 to the whole-second value, so the back bar
            // updates on the next frame.
            m_lastTime = Time.realtimeSinceStartup;
            m_tick_2 = Mathf.FloorToInt(TimeMax);
            if (progress_blood != null)
                progress_blood.gameObject.SetActive(true);
        }

        public override void Close() {
            base.Close();
        }
    }

    /// <summary>
    /// Combo counter in the bottom-left. Each call updates the number and, after short tweens,
    /// spawns a floating score text and hides the panel.
    /// </summary>
    private class ComboText
    {
        private GameObject m_panel;
        private UILabel m_labCombo;
        private UILabel m_labNum;

        public ComboText(GameObject panel)
        {
            m_panel = panel;
            m_panel.SetActive(false);
            m_labCombo = Utils.Find<UILabel>(m_panel, "lab_combo");
            m_labNum = Utils.Find<UILabel>(m_panel, "lab_num");
        }

        public Vector3 position
        {
            get { return m_labCombo.transform.position; }
        }

        public void OnUpdate()
        {
        }

        public void ShowCombo(int combo)
        {
            // The floating score comes from Item.GetComboScore for this combo count.
            int score = Item.GetComboScore(combo);
            if (!m_panel.activeSelf)
            {
                m_panel.SetActive(true); 
                // DOKill stops tweens still running on this transform before scale is reset.
                m_labCombo.transform.DOKill();
                m_labCombo.transform.localScale = Vector3.one;
                m_labCombo.transform.DOScale(1, 0.2f);
            }
            m_labNum.text = string.Format("{0}", combo);

            // Killing the pending tweens means a new combo cancels the previous chain, including
            // its floating score and the hiding of the panel.
            m_labNum.transform.DOKill();
            m_labNum.transform.localScale = Vector3.one;
            // Scaling from 1 to 1 and moving to the current position only give 0.2 and 0.1 second
            // delays before the completion callbacks.
            m_labNum.transform.DOScale(1, 0.2f).OnComplete(() => {
                Vector3 pos = m_labNum.transform.position;
                m_labNum.transform.DOMove(pos, 0.1f).OnComplete(() => {
                    // The score text appears 0.2 units above the number's world position, captured
                    // when the first tween completed.
                    Utils.CreateHUDTextNGUI(
                        new Vector3(pos.x, pos.y + 0.2f, pos.z),
                        score,
                        Color.white, 0.0f
                    );
                    m_panel.SetActive(false);
                });
            });
        }
    }
	#endregion
	
	// ^data
	private HpBar m_hpBar;
	private QuestStatus m_questStatus;
	/// <summary>
	/// Four buff slots, filled in order from the player's buffs by RefreshBuffs.
	/// </summary>
	private List<Status> m_statuses = new List<Status>();
	/// <summary>
	/// OnStart creates one skill button. skillBtnPosition and GuideClickSkill use index 0.
	/// </summary>
	private List<SkillButton> m_skillButtons = new List<SkillButton>();
	private ReviveDialog m_reviveDlg;
	private PauseDialog m_pauseDlg;
    private ReadyDialog m_readyDlg;
    private PurchaseDialog m_purchaseDlg;
	private Transition m_transition;
    private BossBloodDialog m_bossBloodDlg;

	private UILabel m_labScore;
	private UILabel m_labGold;
    private UISprite m_sprGold;
	private UILabel m_labRatio;
	private UILabel m_labRatio2;
	private UILabel m_labTreasure;
	private UISprite m_iconTreasure;
	private UILabel m_labSpeed;
    private UILabel m_labInfo;
	private UITable m_buffStatus;
    private ComboText m_comboText;
	private float m_speedRefreshTicks;
    private GameObject m_taskTip;
    private GameObject m_QTEArrow;
    private GameObject m_QTEOk;
    private GameObject m_QTEError;
    /// <summary>
    /// True while the task tip's two tweens are playing. RefleshTaskTip leaves further finished
    /// tasks queued until it clears.
    /// </summary>
    bool isTaskTipMoving = false;
    private FriendShipDialog m_friendDlg;
    private UILabel m_first_level_tip;
    private UISprite m_goal_icon;
    private GameObject m_level_tip;
    private GameObject m_skill_tip;
    bool isTryOut = false;
    /// <summary>
    /// Id of the character in the current friendship rescue, set by OpenFriendShipDialog.
    /// </summary>
    int playerId;
    /// <summary>
    /// Trial callback run by the friendship dialog's close or try buttons.
    /// </summary>
    public System.Action action;
    private UILabel m_hp_tip;

	// ^dyn
    public HUDWindow() : base(WindowDef.LayerType.Menu1)
    {
        // Subscribed on construction and removed in OnDestroy, because the static event would
        // otherwise keep calling this window.
        GameAction.taskComputeAction += ComputeTaskDatas;
    }

	#region Properties
	public override string Bundle
	{
		get { return "HUDWindow"; }
	}

    public Vector3 comboPosition {
        get { return m_comboText.position; }
    }
    public Vector3 goldCoinPosition {
        get { return m_sprGold.transform.position; }
    }
    public Vector3 hpIconPosition {
        get { return m_hpBar.hpIcon.transform.position; }
    }
    public Vector3 scorePosition {
        get { return m_labScore.transform.position; }
    }
    public Vector3 skillBtnPosition {
        // Position of the first skill button only.
        get { return m_skillButtons[0].GetPosition(); }
    }
	public float warningTime
	{
		// Starts a forced warning pulse on the HP bar lasting this many seconds.
		set { m_hpBar.warningTime = value; }
	}
    public bool IsTryOut {
        get { return isTryOut; }
    }
    public int PlayerId {
        get { return playerId; }
    }
	#endregion
	
	protected override void OnStart ()
	{
		base.OnStart ();
		
		// Every helper below is built from a fixed child path, so renaming a child in the window
		// prefab breaks the matching lookup.
		Register("Panel_BottomLeft/btn_pause").onClick = OnClickPause;

        m_hpBar = new HpBar(Find("Panel_TopLeft/HpBar"));
        m_questStatus = new QuestStatus(Find("Panel_Bottom/Quests"));

        // The children buff1 to buff4 become the four status slots.
        string strPre = "Panel_TopLeft/BuffStatus/buff";
        for (int i = 1; i <= 4; ++i)
        {
            m_statuses.Add(new Status(Find(strPre + i)));
        }

        int num = 1;
		for (int i = 0; i < num; ++i)
		{
			m_skillButtons.Add(new SkillButton(Find("Panel_BottomRight/Buttons/btn_skill")));
		}

        m_reviveDlg = new ReviveDialog(Find("Panel_Center/ReviveDialog"));
        m_pauseDlg = new PauseDialog(Find("Panel_Center/PauseDialog"));
        m_readyDlg = new ReadyDialog(Find("Panel_Center/ReadyDialog"));
        m_purchaseDlg = new PurchaseDialog(Find("Panel_Center/PurchaseDialog"));
        m_transition = new Transition(Find("Panel_Center/Transition"));

        m_comboText = new ComboText(Find("Panel_BottomLeft/Combo"));
        m_friendDlg = new FriendShipDialog(Find("Panel_Center/FriendshipDialog"));
        m_bossBloodDlg = new BossBloodDialog(Find("Panel_Bottom/BossBloodDialog"));
		m_labScore = Find<UILabel>("Panel_TopRight/lab_score");
		m_labGold = Find<UILabel>("Panel_TopRight/lab_gold");
        m_sprGold = Find<UISprite>("Panel_TopRight/spr_gold");
		m_labRatio = Find<UILabel>("Panel_TopRight/lab_ratio");
		m_labRatio2 = Find<UILabel>("Panel_TopRight/lab_ratio2");
		m_labInfo = Find<UILabel>("Panel_Top/lab_info");

        m_first_level_tip = Find<UILabel>("Panel_Top/level_tip/lab_tips");
        m_goal_icon = Find<UISprite>("Panel_Top/level_tip/start");
        m_level_tip = Find("Panel_Top/level_tip");

        m_buffStatus = Find<UITable>("Panel_TopLeft/BuffStatus");

        m_taskTip = Find("Panel_TopLeft/TaskTip");
        // TweenPosition 0 slides the tip in, and its finish starts tween 1. When tween 1 finishes,
        // the next queued task is shown. Both rely on the component order on the object.
        m_taskTip.GetComponents<TweenPosition>()[0].onFinished.Add(new EventDelegate(TaskTipTweenStart));
        m_taskTip.GetComponents<TweenPosition>()[1].onFinished.Add(new EventDelegate(TaskTipTweenEnd));

        m_skill_tip = Find("Panel_Top/skill_tip");
        m_hp_tip = Find<UILabel>("Panel_Top/life_tip/lab_tips");

        // The three QTE effects load asynchronously under Panel_Center and start stopped. ShowQTE
        // and ShowQTEStatus use them once they are loaded.
        Singleton<AssetMgr>.Instance.LoadEffect("ui_jiantou01_effect01", delegate (GameObject prefab)
        {
            m_QTEArrow = Utils.Instantiate(prefab, Find("Panel_Center").transform);
            m_QTEArrow.transform.localPosition = Vector3.zero;
            m_QTEArrow.transform.localRotation = Quaternion.identity;
            m_QTEArrow.transform.localScale = Vector3.one;
            Utils.PlayEffect(m_QTEArrow, false);
        });
        Singleton<AssetMgr>.Instance.LoadEffect("ui_jiantou01_effect02", delegate (GameObject prefab)
        {
            m_QTEOk = Utils.Instantiate(prefab, Find("Panel_Center").transform);
            m_QTEOk.transform.localPosition = Vector3.zero;
            m_QTEOk.transform.localRotation = Quaternion.identity;
            m_QTEOk.transform.localScale = Vector3.one;
            Utils.PlayEffect(m_QTEOk, false);
        });
        Singleton<AssetMgr>.Instance.LoadEffect("ui_jiantou01_effect03", delegate (GameObject prefab)
        {
            m_QTEError = Utils.Instantiate(prefab, Find("Panel_Center").transform);
            m_QTEError.transform.localPosition = Vector3.zero;
            m_QTEError.transform.localRotation = Quaternion.identity;
            m_QTEError.transform.localScale = Vector3.one;
            Utils.PlayEffect(m_QTEError, false);
        });


		m_labInfo.gameObject.SetActive(false);

        // The quest panel is visible only in task mode. OnUpdate ticks it only while it is shown.
        if (Module<KupaoModeMgr>.Instance.infiniteMode)
        {
            m_questStatus.show = false;
        }
        else if (Module<KupaoModeMgr>.Instance.taskMode)
        {
            m_questStatus.show = true;
        }
        // Records which of the three tasks are already complete, or missing, at start, so that
        // only tasks finished during this run raise a tip.
        RefleshTaskDatas(0);
        RefleshTaskDatas(1);
        RefleshTaskDatas(2);
	}
	
	protected override void OnUpdate ()
	{
		// Dialog updates run only while each dialog is open, and the HP, quest, buff and skill
		// helpers are ticked every frame.
		base.OnUpdate ();
		
		m_hpBar.OnUpdate();
        if (m_questStatus.show)
        {
            m_questStatus.OnUpdate();
        }
		for (int i = 0; i < m_statuses.Count; ++i)
		{
			m_statuses[i].OnUpdate();
		}
		for (int i = 0; i < m_skillButtons.Count; ++i)
		{
			m_skillButtons[i].OnUpdate();
		}
		if (m_reviveDlg.opened)
		{
			m_reviveDlg.OnUpdate();
		}
        if (m_readyDlg.opened)
        {
            m_readyDlg.OnUpdate();
        }
        if (m_bossBloodDlg.opened)
        {
            m_bossBloodDlg.OnUpdate();
        }
        if (m_purchaseDlg.opened)
        {
            m_purchaseDlg.OnUpdate();
        }

		m_labScore.text = Singleton<KupaoData>.Instance.GetTotalScore().ToString();
		m_labGold.text = Singleton<KupaoData>.Instance.GetTotalCoins().ToString();
		
		int ratio = (int)Singleton<KupaoData>.Instance.totalScoreRatio;
		// Multipliers show only at 2 or more, truncated to int: a ratio of 2.7 shows as 2.
		if (ratio >= 2)
		{
			m_labRatio.text = string.Format("{0}倍", ratio);
		}
		else
		{
			m_labRatio.text = string.Empty;	
		}
		ratio = (int)Singleton<KupaoData>.Instance.totalCoinsRatio;
		if (ratio >= 2)
		{
			m_labRatio2.text = string.Format("{0}倍", ratio);
		}
		else
		{
			m_labRatio2.text = string.Empty;
		}

        if (m_skillButtons.Count > 0 && m_skillButtons[0].skill != null)
        {
            if (m_skillButtons[0].skill.data.job != 10003)
            {
                // The remaining-time tip shows while the skill is casting with under 3 seconds
                // left, outside boss scenes, and only for skills whose job is not 10003. Seconds
                // round up: 2.2 shows "3".
                if (m_skillButtons[0].skill.isCasting && m_skillButtons[0].skill.remainSeconds < 3f && Singleton<SceneHelper>.Instance.type != SceneController.Types.Boss)
                {
                    if (!m_skill_tip.activeSelf) {
                        m_skill_tip.SetActive(true);
                    }
                    UILabel labNum = Utils.Find<UILabel>(m_skill_tip, "num");
                    labNum.text = Mathf.CeilToInt(m_skillButtons[0].skill.remainSeconds).ToString();
                }
                else
                {
                    if (m_skill_tip.activeSelf) {
                        m_skill_tip.SetActive(false);
                    }
                }
            }
            else {
                if (m_skill_tip.activeSelf) {
                    m_skill_tip.SetActive(false);
                }
            }
        }
        else {
            if (m_skill_tip.activeSelf) {
                m_skill_tip.SetActive(false);
            }
        }

        // The hp tip blinks with the warning sprite whenever hp is below WarningVal. Unlike the
        // bar, this test has no hp > 0 condition.
        if (Player.Instance != null && Player.Instance.playerInfo.hp < HpBar.WarningVal)
        {
            m_hp_tip.alpha = m_hpBar.warningTransparent;
        }
        else {
            m_hp_tip.alpha = 0;
        }

		float distance = 0;
		int target = 0;
        KupaoModeInfinite infinite = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
        distance = Singleton<KupaoData>.Instance.GetTotalDistance();
        target = Singleton<KupaoData>.Instance.GetTotalScore();
		// Fills the info label with elapsed time, distance, score and speed. OnStart hides this
		// label.
		m_labInfo.text = string.Format("{0}, {1}, {2}, {3}", Utils.FormatTime((int)infinite.elapsedTime, Utils.FormatTimeFlags.All), (int)distance, target, (int)(Player.Instance == null ? 0 : Player.Instance.speed));
        
        CheckTask();
	}

    long lastTaskRefleshTime;
    void CheckTask() {
        // Throttles to one call per Clock second. The static action runs every subscriber, not
        // only this window's ComputeTaskDatas.
        if ((Singleton<Clock>.Instance.seconds - lastTaskRefleshTime) < 1) {
            return;
        }
        lastTaskRefleshTime = Singleton<Clock>.Instance.seconds;
        if (GameAction.taskComputeAction != null)
            GameAction.taskComputeAction();
    }

    protected override void OnDestroy() {
        GameAction.taskComputeAction -= ComputeTaskDatas;
    }
	
	private void OnClickPause(GameObject go)
	{
		SoundManager.PlayBtnClickSnd();
		SetPause();
	}
	
	public void RefreshBuffs()
	{
		// Maps the player's buffs in order onto the first four slots and clears the rest, then
		// repositions the table so that hidden slots collapse.
		if (!Done)
			return;
		for (int i = 0; i < m_statuses.Count; ++i)
		{
			if (i < Player.Instance.buffs.Count)
			{
				m_statuses[i].buff = Player.Instance.buffs[i];
			}
			else
			{
				m_statuses[i].buff = null;
			}
		}
		m_buffStatus.Reposition();
	}

    public void RefreshSkills()
    {
        if (!Done)
            return;
        for (int i = 0; i < m_skillButtons.Count; ++i)
        {
            // Each button gets the highest-level skill at its UI position. Setting the skill also
            // refreshes the item count label.
            m_skillButtons[i].skill = Player.Instance.FindSkillByUIPosMaxLv(i);
        }
    }
	
	public void Refresh()
	{
		if (!Done)
			return;
        RefreshSkills();
		RefreshBuffs();
	}

    public void RewardForPurchase(ConfigPurchaseData data)
    {
        // Applies a completed in-game item purchase. If the first gift item is base id 12, double
        // gold is set for infinite mode; otherwise price/100 is taken from item 1 and the first
        // item is granted, as on the direct path.
        SingletonWindow<RewardWindow>.Instance.Open(3, null, string.Empty);
        // The config is read from the purchase dialog's current itemId, not from the data
        // argument.
        ConfigPurchaseData purchase = ConfigPurchaseDataMgr.GetInGameShopItemData(m_purchaseDlg.itemId);
        if (purchase.GetGiftItems() != null && purchase.GetGiftItems()[0].base_id == 12)
        {
            GameData.globalData.doublegold_infinite = 2;
        }
        else
        {
            GameData.SetItemNum(1, GameData.GetItemNum(1) - purchase.price / 100);
            GameData.AddSpeedDiamond(purchase.price / 100);
            GameData.AddItem(purchase.GetFirstItemId(), purchase.GetFirstItemNum());
        }
        RefreshSkills();
        // When the reward window closes, an open purchase dialog is closed and the skill is fired.
        SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
        {
            if (m_purchaseDlg.opened)
            {
                m_purchaseDlg.Close();
                SingletonWindow<HUDWindow>.Instance.GuideClickSkill();
            }           
        });
    }

    /// <summary>
    /// Applies a completed revive purchase. Gift items are granted and reported, and then the
    /// current diamond revive cost is deducted.
    /// </summary>
    public void ReviveForPurchase(ConfigPurchaseData data)
    {
        int cost = diamondReviveCost;
        List<ConfigPurchaseData.GiftData> giftData = ConfigPurchaseDataMgr.CurPurchaseData.GetGiftItems();
        if (giftData != null)
        {
            for (int i = 0; i < giftData.Count; ++i)
            {
                ConfigPurchaseData.GiftData g = giftData[i];
                GameData.AddItem(g.base_id, giftData[i].num);
                ConfigItemData item = ConfigItemDataMgr.Get(g.base_id);
                if (item != null)
                {
                    PluginRequest.Instance.GetItem(g.base_id.ToString(), item.name, giftData[i].num, "充值获得");
                }
            }
            GameData.diamond -= cost;
            GameData.AddSpeedDiamond(cost);
            PluginRequest.Instance.ConsumeItem("1", "钻石", cost, "游戏中复活");
        }
        else if (data.id == 40060401)
        {
            Time.timeScale = 1;
            PlayerPrefs.SetInt(string.Format("purchase_timestamp_{0}", SystemInfo.deviceUniqueIdentifier), Utils.UnixNowTicksInSecond());
            PlayerPrefs.Save();
        }
        // Play resumes in every case, including other purchases with no gift list.
        Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().ReviveContinuePlay();
    }

    public void ReveiceForFriendShip(ConfigPurchaseData data)
    {
        Logger.Debug("data.id == " + data.id + " ConfigPurchaseDataMgr.CurPurchaseData.id == " + ConfigPurchaseDataMgr.CurPurchaseData.id);

        // Gift items come from CurPurchaseData, which the dialog set before starting the purchase.
        List<ConfigPurchaseData.GiftData> giftData = ConfigPurchaseDataMgr.CurPurchaseData.GetGiftItems();
        if (giftData != null)
        {
            for (int i = 0; i < giftData.Count; ++i)
            {
                ConfigPurchaseData.GiftData g = giftData[i];
                GameData.AddItem(g.base_id, giftData[i].num);
                ConfigItemData item = ConfigItemDataMgr.Get(g.base_id);
                if (item != null)
                {
                    PluginRequest.Instance.GetItem(g.base_id.ToString(), item.name, giftData[i].num, "充值获得");
                }
            }
        }
        ConfigPlayerData playerData = ConfigPlayerDataMgr.Get(m_friendDlg.PlayerId);
        // For currency costs, item 1 is deducted from diamonds and any other currency from gold.
        // The cost is reported before BuySuc completes the rescue.
        if (playerData.save_cost[0] == 1)
        {
            if (playerData.save_cost[1] == 1)
            {
                GameData.diamond -= playerData.save_cost[2];
                GameData.AddSpeedDiamond(playerData.save_cost[2]);
                PluginRequest.Instance.ConsumeItem("1", "钻石", playerData.save_cost[2], "友情解救");
            }
            else
            {
                GameData.gold -= playerData.save_cost[2];
                GameData.AddSpeedGold(playerData.save_cost[2]);
                PluginRequest.Instance.ConsumeItem("2", "金币", playerData.save_cost[2], "友情解救");
            }
        }

        m_friendDlg.BuySuc();
    }

    public void PurchaseForReviveFail()
    {
        Logger.Debug("PurchaseForReviveFail");
        // A failed revive purchase lets the revive countdown continue from where it stopped.
        m_reviveDlg.RefreshReviveCountTime();
    }

	private void SetPause()
	{
        // Pauses through the infinite mode object, then shows the pause menu.
        Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().Pause();
        m_pauseDlg.Open();
	}

    public void GuideClickSkill() {
        if (!Done)
            return;

        // Does nothing until at least one skill button exists.
        if (m_skillButtons.Count <= 0)
            return;
        m_skillButtons[0].OnClick();
    }
	
	/// <summary>
	/// Opens or closes the revive dialog. Open resets its countdown and buttons.
	/// </summary>
	public void OpenReviveDialog(bool open = true)
	{
		if (!Done)
			return;
		if (open)
		{
			m_reviveDlg.Open();
		}
		else
		{
			m_reviveDlg.Close();	
		}
	}
	
	/// <summary>
	/// Plays the normal fade, with about 1 second in and 0.5 seconds out, around the handler.
	/// </summary>
	public void StartTransition(Utils.VoidHandle handle)
	{
		if (!Done)
			return;
		m_transition.handle = handle;
		m_transition.Open();
	}

    /// <summary>
    /// Plays the slower fade-in, about 2 seconds, and closes right after the handler with no
    /// fade-out.
    /// </summary>
    public void StartTransition2(Utils.VoidHandle handle) {
        if (!Done)
            return;
        m_transition.handle = handle;
        m_transition.Open2();
    }
	
	public bool isTransition
	{
		get
		{
            if (!Done)
			    return false;
			// True while a fade is playing, because the transition closes itself at the end.
			return m_transition.opened;
		}
	}

    public int diamondReviveCost
    {
        get { return m_reviveDlg.GetDiamondReviveCost(); }
    }
	
	public void OpenControlButton(bool open = true)
	{
		if (!Done)
			return;
		// Toggles the skill button object directly. SetLockedButtons toggles the same object
		// through its show property.
		Find("Panel_BottomRight/Buttons/btn_skill").SetActive(open);
	}
	
	public void SetLockedButtons(bool locked)
	{
		if (!Done)
			return;
		for (int i = 0; i < m_skillButtons.Count; ++i)
		{
			m_skillButtons[i].show = !locked;
		}
	}

    public static void OnApplicationPause(bool pause)
    {
        // Pauses only when the HUD is built and open, the ready countdown is not running and time
        // is not already frozen. Resuming is left to the pause menu.
        if (SingletonWindow<HUDWindow>.Instance == null || !SingletonWindow<HUDWindow>.Instance.Done ||
            !SingletonWindow<HUDWindow>.Instance.IsOpened)
            return;

        if (pause)
        {
            if (!SingletonWindow<HUDWindow>.Instance.m_readyDlg.opened && Time.timeScale != 0)
            {
                SingletonWindow<HUDWindow>.Instance.SetPause();
            }
        }
    }

    public void ShowCombo(int combo)
    {
        if (!Done)
            return;
        m_comboText.ShowCombo(combo);
    }


    /// <summary>
    /// Completion flags for the first three tasks. finishTaskDatas is a queue of task indexes still
    /// waiting to be shown in the tip.
    /// </summary>
    List<bool> taskDatas = new List<bool> { false, false, false };
    List<int> finishTaskDatas = new List<int>();
    /// <summary>
    /// A missing task counts as complete, so it never raises a tip. The check here uses data.num,
    /// while later checks use GetTemporaryNum.
    /// </summary>
    private void RefleshTaskDatas(int index)
    {
        TaskItemData data = null;
        if (GameData.GetTaskNum() > index)
        {
            data = GameData.GetTask(index);
        }
        else {
            data = null;
        }
        if (data != null)
        {
            taskDatas[index] = data.num >= data.max;
        }
        else
        {
            taskDatas[index] = true;
        }
    }

    private void ComputeTaskDatas()
    {
        for (int i = 0; i < taskDatas.Count; i++)
        {
            // Only tasks not yet marked are checked. A newly finished one is marked, queued and
            // shown if the tip is idle.
            if (!taskDatas[i])
            {
                TaskItemData data = GameData.GetTask(i);
                if (data != null && data.GetTemporaryNum() >= data.max)
                {
                    taskDatas[i] = true;
                    finishTaskDatas.Add(i);
                    RefleshTaskTip();
                }
            }
        }
    }
     
    /// <summary>
    /// When the slide-in ends, the mask is swapped for the flag and the second tween is started
    /// from its beginning.
    /// </summary>
    private void TaskTipTweenStart()
    {
        Utils.Find(m_taskTip, "mask").SetActive(false);
        Utils.Find(m_taskTip, "flag").SetActive(true);
        TweenPosition[] pos = m_taskTip.GetComponents<TweenPosition>();
        pos[1].ResetToBeginning();
        pos[1].enabled = true;
    }

    private void TaskTipTweenEnd()
    {
        isTaskTipMoving = false;
        RefleshTaskTip();
    }

    private void RefleshTaskTip() {
        // Returns while a tip is playing or nothing is queued. TaskTipTweenEnd calls this again to
        // show the next one.
        if (isTaskTipMoving || finishTaskDatas.Count <= 0)
            return;
        isTaskTipMoving = true;
        int index = finishTaskDatas[0];
        finishTaskDatas.RemoveAt(0);
        TaskItemData data = GameData.GetTask(index);
        TweenPosition[] pos = m_taskTip.GetComponents<TweenPosition>();
        pos[0].ResetToBeginning();
        pos[0].enabled = true;
        Utils.Find<UILabel>(m_taskTip, "desc").text = ConfigDailyQuestDataMgr.Get(data.id).desc;
        Utils.Find<UISlider>(m_taskTip, "Slider/Sprite").value = 1f;
        Utils.Find<UILabel>(m_taskTip, "Slider/num").text = string.Format("{0}/{1}", data.max, data.max);
        Utils.Find(m_taskTip, "flag").SetActive(false);
        Utils.Find(m_taskTip, "mask").SetActive(true);
        // The sprite name is built from the task index: index 0 gives "lab-rwh001".
        Utils.Find<UISprite>(m_taskTip, "sprite").spriteName = string.Format("lab-rwh00{0}", index + 1);
    }

    public void ShowQTE(QTE.Types type) {
        // Max hides the arrow. The other types rotate it about z: Right 0, Up 90, Left 180, Down
        // −90 degrees.
        if (type == QTE.Types.Max) {
            Utils.PlayEffect(m_QTEArrow, false);
        } else {
            float angle = 0;
            switch (type)
            {
                case QTE.Types.Up:
                    angle = 90f;
                    break;
                case QTE.Types.Down:
                    angle = -90f;
                    break;
                case QTE.Types.Left:
                    angle = 180f;
                    break;
                case QTE.Types.Right:
                    angle = 0f;
                    break;
            }
            m_QTEArrow.transform.localRotation = Quaternion.Euler(0, 0, angle);
            Utils.PlayEffect(m_QTEArrow, true);
        }
    }

    /// <summary>
    /// Uses the same angle mapping as ShowQTE, then plays the ok or the error effect in that
    /// direction.
    /// </summary>
    public void ShowQTEStatus(QTE.Types type, bool status) {
        float angle = 0;
        switch (type)
        {
            case QTE.Types.Up:
                angle = 90f;
                break;
            case QTE.Types.Down:
                angle = -90f;
                break;
            case QTE.Types.Left:
                angle = 180f;
                break;
            case QTE.Types.Right:
                angle = 0f;
                break;
        }
        if (status) {
            m_QTEOk.transform.localRotation = Quaternion.Euler(0, 0, angle);
            Utils.PlayEffect(m_QTEOk, true);
        } else {
            m_QTEError.transform.localRotation = Quaternion.Euler(0, 0, angle);
            Utils.PlayEffect(m_QTEError, true);
        }
    }

    public void OpenFriendShipDialog(int playerId, int itemId, System.Action m_action)
    {
        // The callback is stored after Open. Init does not use it, and the quit buttons read it
        // later on click.
        SingletonWindow<HUDWindow>.Instance.playerId = playerId;
        SingletonWindow<HUDWindow>.Instance.m_friendDlg.PlayerId = playerId;
        SingletonWindow<HUDWindow>.Instance.m_friendDlg.ItemId = itemId;
        SingletonWindow<HUDWindow>.Instance.m_friendDlg.Open();
        SingletonWindow<HUDWindow>.Instance.action = m_action;
    }

    public void OpenBossBloodDialog() {
        SingletonWindow<HUDWindow>.Instance.m_bossBloodDlg.Open();
        // In task mode the quest panel is hidden while the boss bar shows, and shown again on
        // close.
        if (Module<KupaoModeMgr>.Instance.taskMode)
        {
            m_questStatus.show = false;
        }
    }

    public void CloseBossBloodDialog() {
        SingletonWindow<HUDWindow>.Instance.m_bossBloodDlg.Close();
        if (Module<KupaoModeMgr>.Instance.taskMode)
        {
            m_questStatus.show = true;
        }
    }

    protected override void OnActive(bool active)
    {
        base.OnActive(active);

        // In task mode, the level tip shows the current star description and goal icon and is
        // hidden after 1.6 seconds.
        if (active)
        {
            if (Module<KupaoModeMgr>.Instance.taskMode)
            {
                m_level_tip.SetActive(true);
                KupaoModeTask mode = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
                m_first_level_tip.text = mode.dungeonData.GetDesc2(mode.numStars);
                m_goal_icon.spriteName = mode.dungeonData.goalicon;
                StartCoroutine(DisShowLevelTips());
            }
            else if (Module<KupaoModeMgr>.Instance.infiniteMode)
            {
                m_level_tip.SetActive(false);
            }
        }
    }

    IEnumerator DisShowLevelTips()
    {
        yield return new WaitForSeconds(1.6f);
        m_level_tip.gameObject.SetActive(false);
    }

    public void ClickRevive() {
        // Called by the revive dialog's sdk_logic 1 timer. It purchases only if a MessageBox is
        // still open, and uses CurPurchaseData set before the box was shown.
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened) {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_Revive;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        } 
    }

    public void ClickBuySkill()
    {
        Logger.Debug("ClickBuySkill");
        // Called by the purchase dialog's sdk_logic 1 timer, with the same open-MessageBox
        // condition.
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuySkill;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }

    public void DelayClickBuyFriendShip() {
        // Starts the delayed friendship purchase on this window's component.
        StartCoroutine(ClickBuyFriendShip());
    }

    IEnumerator ClickBuyFriendShip() {
        // Waits 1.6 scaled seconds, so the wait does not advance while Time.timeScale is 0.
        yield return new WaitForSeconds(1.6f);
        if (SingletonWindow<MessageBox>.Instance != null && SingletonWindow<MessageBox>.Instance.IsOpened)
        {
            PluginResponse.Instance.purchaseAction = PluginResponse.PurchaseAction.Action_BuyFriendShip;
            PluginRequest.Instance.Purchase(ConfigPurchaseDataMgr.CurPurchaseData, string.Empty);
        }
    }
}
