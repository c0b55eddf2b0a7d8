/*
 * Drives one pooled scene object: a pickup, an obstacle or a trigger, chosen by its config's type
 * and sub_type. Each frame it can home toward the player while attracted, then test its box
 * collider against the player's bounds. A confirmed hit applies score, coins, hp, energy and
 * buffs, spawns effects and sounds, and removes the object unless a hit flag keeps it. Some
 * pickups first pause the run and open a dialog, and only count as hit once the dialog's outcome
 * allows it. The static Create overloads load the prefab asynchronously, take an instance from
 * CachePools and call a matching Init. Static fields hold combo and sound state shared by every
 * item.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

public class Item : MonoBehaviour
{
    public const float MagnetRange = 20.0f; // 吸磁石状态时有效范围
    public const float GoldCoinConvertRange = 20.0f; // 吸引金币状态时有效范围

    public int itemId;

    /// <summary>
    /// When set, isFar uses a distance of 150 instead of 30 for every item.
    /// </summary>
    public static bool VeryFar;

    private const string ComboEventName = "ComboEvent1";
    private const float ComboInterval = 0.3f;

    /// <summary>
    /// Shared by all items: DoCombo compares each pickup time with the previous one, so any scoring
    /// pickup extends or breaks the same combo.
    /// </summary>
    private static float m_comboTime;
    private static int m_combo;

    /// <summary>
    /// Sound step state shared by all items, kept separately for the Lotus sounds and the gold coin
    /// sounds (see _PlayShuiguoSnd and _PlayCoinSnd).
    /// </summary>
    private static int _shuiguoSndPlayContinuousCnt;
    private static int _shuiguoSndPlayCnt;
    private static float _lastShuiguoSndPlayTime;
    private static int _coinSndPlayContinuousCnt;
    private static int _coinSndPlayCnt;
    private static float _lastCoinSndPlayTime;
        
    private ConfigItemData m_data;
    private BoxCollider m_collider;
    private ObstacleAi m_oai;
        
    /// <summary>
    /// When true, Remove only deactivates the GameObject instead of returning it to CachePools.
    /// </summary>
    private bool m_isIntegrated;
    /// <summary>
    /// Stays None until CheckHit resolves. Ok means consumed, and later checks return false until
    /// Init resets it. Save and Gift record that a dialog was already opened, so it opens only once
    /// while the collider keeps overlapping.
    /// </summary>
    private HitTypes m_hitType;
    private bool m_isAttracted;
    private JumpPadParms m_jumpPadParms = new JumpPadParms(Vector3.zero, 0f, 0f);
    /// <summary>
    /// Set by dialog callbacks. Once true, the next overlapping CheckHit falls through to a normal
    /// hit instead of reopening the dialog.
    /// </summary>
    private bool m_trialRole;
    private bool m_giftBuy;

    /// <summary>
    /// This is the collider's transform, which may belong to a child object found in Awake, not to
    /// this object's own transform.
    /// </summary>
    public Transform moveTrans { get { return m_collider.transform; } }
    public ConfigItemData data { get { return m_data; } }
    public ItemDef.Types type { get { return (ItemDef.Types)m_data.type; } }
    public ItemDef.SubTypes subType { get { return (ItemDef.SubTypes)m_data.sub_type; } }
    public bool isIntegrated { get { return m_isIntegrated; } set { m_isIntegrated = value; } }
    public bool isHit { get { return m_hitType == HitTypes.Ok; } }
    /// <summary>
    /// Pausing the ObstacleAi while attracted leaves the homing movement in Update as the only
    /// thing moving the item.
    /// </summary>
    public bool isAttracted
    {
        get
        {
            return m_isAttracted;
        }
        set
        {
            m_isAttracted = value;
            if (m_oai != null)
            {
                m_oai.paused = value;
            }
        }
    }

    /// <summary>
    /// True once the player is more than the distance beyond the item along z. Example: item at z
    /// 100, player at z 131, VeryFar off gives 131 &gt; 130, so it is far. The ObstacleAi transform
    /// is used when it sits on another object. With no player it is never far.
    /// </summary>
    public bool isFar
    {
        get
        {
            if (Player.Instance == null) { return false; }
            float dis = 30.0f;
            if (VeryFar) { dis *= 5.0f; }
            Transform tr = transform;
            if (m_oai != null && m_oai.transform != tr) { tr = m_oai.transform; }
            return Player.Instance.cachedTr.position.z > tr.position.z + dis;
        }
    }

    /// <summary>
    /// These range tests depend on the declared order of ItemDef.SubTypes values.
    /// </summary>
    public bool isFriendship { get { return type == ItemDef.Types.SceneProp && subType >= ItemDef.SubTypes.Role1 && subType <= ItemDef.SubTypes.Role6; } }
    public bool isGift { get { return type == ItemDef.Types.SceneProp && subType >= ItemDef.SubTypes.Gift1 && subType <= ItemDef.SubTypes.Gift2; } }
    public bool isFreeGift { get { return type == ItemDef.Types.SceneProp && subType >= ItemDef.SubTypes.Gif1 && subType <= ItemDef.SubTypes.Gif4; } }
    public GameObject colliderGameObject { get { return m_collider.gameObject; } }
    /// <summary>
    /// Enables or disables this script and the ObstacleAi together, so neither runs without the
    /// other.
    /// </summary>
    public bool enabledScripts
    {
        get { return enabled; }
        set
        {
            enabled = value;
            if (m_oai != null)
            {
                m_oai.enabled = value;
            }
        }
    }

    /// <summary>
    /// Draws the collider's world-space bounds in orange, which is the same box CheckHit intersects
    /// with the player.
    /// </summary>
    void OnDrawGizmos()
    {
        if (m_collider == null) { return; }
        var b = m_collider.bounds;
        Gizmos.matrix = Matrix4x4.identity;
        Gizmos.color = new Color(1.0f, 0.4f, 0.0f);
        Gizmos.DrawWireCube(b.center, b.size);
    }

    void Awake()
    {
        // An id of 0 or a missing config leaves m_data null, and Update then returns at once, so
        // the item never moves or hits.
        if (itemId == 0)
        {
            Logger.Error("Item id is 0 by {0}", name);
        }
        else
        {
            m_data = ConfigItemDataMgr.Get(itemId);
            if (m_data == null)
            {
                Logger.Error("Item config is null by {0}", name);
            }
        }
        // The collider and AI may sit on a child. The AI gets a back reference to this item.
        m_collider = Utils.FindComponentInThisOrChildren<BoxCollider>(transform);
        m_oai = Utils.FindComponentInThisOrChildren<ObstacleAi>(transform);
        if (m_oai != null)
        {
            m_oai.item = this;
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Resets the per-use state when an instance is reused from the pool; without it a recycled
    /// item would keep its Ok hit state and never hit again.
    /// </summary>
    public void Init()
    {
        m_hitType = HitTypes.None;
        m_isAttracted = false;
        m_jumpPadParms = new JumpPadParms(Vector3.zero, 0f, 0f);
        m_trialRole = false;
        m_giftBuy = false;
        if (m_oai != null) { m_oai.Init(); }
    }

    /// <summary>
    /// Copies state from another Item. Create passes the prefab's Item. When the other has no
    /// cached ObstacleAi, such as an object whose Awake has not run, the AI is looked up in its
    /// hierarchy instead.
    /// </summary>
    void Init(Item other)
    {
        m_hitType = other.m_hitType;
        m_isAttracted = other.m_isAttracted;
        m_jumpPadParms = other.m_jumpPadParms;
        m_trialRole = other.m_trialRole;
        m_giftBuy = other.m_giftBuy;
        if (m_oai != null)
        {
            if (other.m_oai != null)
            {
                m_oai.Init(other.m_oai);
            }
            else
            {
                m_oai.Init(Utils.FindComponentInThisOrChildren<ObstacleAi>(other.transform));
            }
        }
    }

    /// <summary>
    /// Applies map-placed values: the jump pad parameters and the collider box, which override the
    /// prefab's box.
    /// </summary>
    void Init(ConfigMapObjectData cmod)
    {
        m_hitType = HitTypes.None;
        m_isAttracted = false;
        m_jumpPadParms = cmod.fields.jump_pad_jpp;
        m_trialRole = false;
        m_giftBuy = false;
        m_collider.center = cmod.fields.box_collider_center;
        m_collider.size = cmod.fields.box_collider_size;
        if (m_oai != null) { m_oai.Init(cmod); }
    }

    void Update()
    {
        // Without a player or a config nothing happens this frame.
        if (Player.Instance == null || m_data == null) { return; }

        // Homing only works when the config's attract field is nonzero and isAttracted is set.
        // Speed is 1.2 times the player's total speed, with a floor of 60. Example: a player speed
        // of 40 gives 48, which is raised to 60 units per second.
        if (m_data.attract != 0 && m_isAttracted)
        {
            var dir = Player.Instance.CenterPoint.position - transform.position;
            dir.Normalize();
            float spd = Player.Instance.GetTotalSpeed() * 1.2f;
            spd = Mathf.Max(spd, 60.0f);
            transform.position += dir * Time.deltaTime * spd;
        }

        // CheckHit returns true at most once per use, so OnHit runs once.
        if (CheckHit())
        {
            OnHit();
        }
    }

    /// <summary>
    /// Decides whether this frame's overlap counts as a hit. The checks run from cheapest to
    /// costliest: already consumed, more than 25 units ahead of the player in z, and no bounds
    /// intersection. Any case that returns true sets m_hitType to Ok.
    /// </summary>
    bool CheckHit()
    {
        if (m_hitType == HitTypes.Ok) { return false; }

        Vector3 p = m_collider.transform.position;
        if (p.z - Player.Instance.transform.position.z > 25.0f) { return false; }
        if (!m_collider.bounds.Intersects(Player.Instance.bounds)) { return false; }

        // Hit flag bit 2 lets a rolling player pass through this item.
        if ((m_data.hit_flags & 2) != 0 && Player.Instance.isRoll) { return false; }

        // Obstacles are ignored while the player has the Stealth buff, and also once the player's
        // z has passed the obstacle (or its AI transform), so an obstacle that is already passed
        // can't hurt.
        if (type == ItemDef.Types.Obstacle)
        {
            if (Player.Instance.HasBuffs(Buff.Types.Stealth)) { return false; }
            Transform tr = transform;
            if (m_oai != null && m_oai.transform != tr) { tr = m_oai.transform; }
            if (Player.Instance.cachedTr.position.z > tr.position.z) { return false; }
        }
        else if (type == ItemDef.Types.SceneProp)
        {
            // The player may not own this role, its config may have save_flag 1 and no trial may
            // be granted yet. Then the run pauses and the friendship dialog opens once, marked as
            // Save, and every frame returns false. The dialog callback grants the trial, so a
            // later overlap counts.
            if (isFriendship)
            {
                var kmi = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
                if (kmi.isEnd) { return false; }
                int roleId = ItemDef.RoleTypeToId(subType);
                var playerData = GameData.FindPlayer(roleId);
                if (!m_trialRole && playerData == null && ConfigPlayerDataMgr.Get(roleId).save_flag == 1)
                {
                    if (m_hitType != HitTypes.Save)
                    {
                        kmi.Pause(true, true);
                        SingletonWindow<HUDWindow>.Instance.OpenFriendShipDialog(roleId, m_data.id, () =>
                        {
                            m_trialRole = true;
                        });
                        m_hitType = HitTypes.Save;
                    }
                    return false;
                }
            }
            else if (isGift)
            {
                // Gift pickups check whether the matching gift bag can be opened. If it can and
                // nothing was bought, the gift window opens once and the run pauses. Both
                // callbacks resume play, and the second also marks the purchase. If the bag is
                // unavailable, the item counts as a normal hit.
                var kmi = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
                if (kmi.isEnd) { return false; }
                bool isEnable = false;
                if (subType == ItemDef.SubTypes.Gift1)
                {
                    var giftData = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_SY_Vip);
                    isEnable = SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftData);
                }
                else if (subType == ItemDef.SubTypes.Gift2)
                {
                    var giftData = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_SY_Super);
                    isEnable = SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftData);
                }
                if (!m_giftBuy)
                {
                    if (isEnable)
					{
						if (m_hitType != HitTypes.Gift) 
						{
							kmi.Pause (true, true);
							SingletonWindow<GiftBagWindow>.Instance.Open(() =>
							{
								kmi.Play();
							}, () =>
							{
								kmi.Play();
								m_giftBuy = true;
							});
							m_hitType = HitTypes.Gift;
						}
						return false;
					}
				}
            }
            else if (isFreeGift && Module<KupaoModeMgr>.Instance.taskMode)
            {
                var kmt = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
                if (kmt.isEnd) { return false; }
                if (!kmt.popupGift && kmt.dungeonData.item_gift_flags == 1 && ConfigGiftDefaultDataMgr.all_probability != 0)
                {
                    if (m_hitType != HitTypes.Gift)
                    {
                        kmt.Pause(true, true);
                        var r = new pbRewardItemList();
                        var i = new pbRewardItem();
                        i.base_id = m_data.id;
                        i.num = 0;
                        r.reward_list.Add(i);
                        SingletonWindow<RewardWindow>.Instance.Open(RewardWindow.SkipBtn.Visable, r);
                        SingletonWindow<RewardWindow>.Instance.AddCloseHandle(() =>
                        {
                            kmt.popupGift = true;
                            kmt.Play();
                        });
                        m_hitType = HitTypes.Gift;
                    }
                    return false;
                }
            }
        }
        // Any path reaching here consumes the item.
        m_hitType = HitTypes.Ok;
        return true;
    }

    /// <summary>
    /// OnHitEvent runs first. It may kill the player or remove the item. The effects and sound then
    /// use the player's center point rather than the item's position.
    /// </summary>
    void OnHit()
    {
        OnHitEvent();
        var pCtr = Player.Instance.CenterPoint;
        OnHitEffect(pCtr.position);
        OnHitUIEffect(pCtr.position);
        OnHitPickupEffect(pCtr.position);
        OnHitSoundFx(pCtr.position);
    }

    /// <summary>
    /// World-space effect on the Effects2 layer, returned to the pool after 1.5 seconds.
    /// </summary>
    private void OnHitEffect(Vector3 effectPos)
    {
        if (string.IsNullOrEmpty(m_data.hit_effect)) { return; }
        Singleton<AssetMgr>.Instance.LoadEffect(m_data.hit_effect, (GameObject prefab) =>
        {
            var eff = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects2);
            eff.transform.position = effectPos;
            eff.transform.rotation = Quaternion.identity;
            eff.transform.localScale = Vector3.one;
            Utils.BindAutoFreePools(eff, 1.5f);
        });
    }

    private void OnHitUIEffect(Vector3 effectPos)
    {
        if (string.IsNullOrEmpty(m_data.hit_ui_effect)) { return; }
        LoadUIEffect(m_data.hit_ui_effect, 3.0f);
    }

    /// <summary>
    /// Spawns one trail per positive reward field. Each trail starts at the hit point projected
    /// into NGUI space, flies to that reward's HUD slot, and is freed when its tween completes.
    /// Energy reuses the score trail prefab and flies in 0.5 seconds instead of 1.
    /// </summary>
    private void OnHitPickupEffect(Vector3 effectPos)
    {
        if (m_data.gold_add > 0)
        {
            Singleton<AssetMgr>.Instance.LoadEffect("ui_coruscatetrail_001", (GameObject prefab) =>
            {
                GameObject eff = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects);
                eff.transform.position = Utils.WorldToNGUI(effectPos);
                eff.transform.rotation = Quaternion.identity;
                eff.transform.localScale = Vector3.one;
                eff.transform.DOMove(SingletonWindow<HUDWindow>.Instance.goldCoinPosition, 1.0f).SetAs(new TweenParams().OnComplete(() =>
                {
                    Singleton<CachePools>.Instance.Free(eff);
                }));
            });
        }
        if (m_data.hp_add > 0)
        {
            Singleton<AssetMgr>.Instance.LoadEffect("ui_coruscatetrail_002", (GameObject prefab) =>
            {
                GameObject eff = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects);
                eff.transform.position = Utils.WorldToNGUI(effectPos);
                eff.transform.rotation = Quaternion.identity;
                eff.transform.localScale = Vector3.one;
                eff.transform.DOMove(SingletonWindow<HUDWindow>.Instance.hpIconPosition, 1.0f, false).SetAs(new TweenParams().OnComplete(() =>
                {
                    Singleton<CachePools>.Instance.Free(eff);
                }));
            });

        }
        if (m_data.score_add > 0)
        {
            Singleton<AssetMgr>.Instance.LoadEffect("ui_coruscatetrail_003", (GameObject prefab) =>
            {
                GameObject eff = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects);
                eff.transform.position = Utils.WorldToNGUI(effectPos);
                eff.transform.rotation = Quaternion.identity;
                eff.transform.localScale = Vector3.one;
                eff.transform.DOMove(SingletonWindow<HUDWindow>.Instance.scorePosition, 1.0f, false).SetAs(new TweenParams().OnComplete(() =>
                {
                    Singleton<CachePools>.Instance.Free(eff);
                }));
            });
        }

        if (m_data.energy_add > 0)
        {
            Singleton<AssetMgr>.Instance.LoadEffect("ui_coruscatetrail_003", (GameObject prefab) =>
            {
                GameObject eff = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects);
                eff.transform.position =Utils.WorldToNGUI( effectPos);
                eff.transform.rotation = Quaternion.identity;
                eff.transform.localScale = Vector3.one;
                eff.transform.DOMove(SingletonWindow<HUDWindow>.Instance.skillBtnPosition, 0.5f, false).SetAs(new TweenParams().OnComplete(() =>
                {
                    Singleton<CachePools>.Instance.Free(eff);
                }));
            });
        }
    }
    /// <summary>
    /// Calls less than 0.05 s after the last played sound are dropped without updating the time.
    /// Within 0.5 s the continuous counter climbs and holds at 8. Slower pickups step a separate
    /// counter that wraps from 8 back to 1. Trace from fresh: a slow pickup plays defen1, then
    /// pickups 0.2 s apart play defen1, defen2, defen3. Exactly 0.5 s counts as slow here.
    /// </summary>
    private void _PlayShuiguoSnd()
    {
        var t = Time.time - _lastShuiguoSndPlayTime;
        if (t < 0.05f) { return; }

        if (t < 0.5f)
        {
            _lastShuiguoSndPlayTime = Time.time;
            _shuiguoSndPlayContinuousCnt++;
            if (_shuiguoSndPlayContinuousCnt > 8) { _shuiguoSndPlayContinuousCnt = 8; }
            SoundManager.PlayAudioNormally(string.Format("defen{0:d}", _shuiguoSndPlayContinuousCnt));
            _shuiguoSndPlayCnt = 0;
        }
        else
        {
            _lastShuiguoSndPlayTime = Time.time;
            _shuiguoSndPlayCnt++;
            if (_shuiguoSndPlayCnt > 8) { _shuiguoSndPlayCnt = 1; }
            SoundManager.PlayAudioNormally(string.Format("defen{0:d}", _shuiguoSndPlayCnt));
            _shuiguoSndPlayContinuousCnt = 0;
        }
    }

    /// <summary>
    /// Same stepping as _PlayShuiguoSnd with the yingbi sounds, except that a gap of exactly 0.5 s
    /// still counts as continuous.
    /// </summary>
    private void _PlayCoinSnd()
    {
        var t = Time.time - _lastCoinSndPlayTime;
        if (t < 0.05f) { return; }

        if (t <= 0.5f)
        {
            _lastCoinSndPlayTime = Time.time;
            _coinSndPlayContinuousCnt++;
            if (_coinSndPlayContinuousCnt > 8) { _coinSndPlayContinuousCnt = 8; }
            SoundManager.PlayAudioNormally(string.Format("yingbi{0:d}", _coinSndPlayContinuousCnt));
            _coinSndPlayCnt = 0;
        }
        else
        {
            _lastCoinSndPlayTime = Time.time;
            _coinSndPlayCnt++;
            if (_coinSndPlayCnt > 8) { _coinSndPlayCnt = 1; }
            SoundManager.PlayAudioNormally(string.Format("yingbi{0:d}", _coinSndPlayCnt));
            _coinSndPlayContinuousCnt = 0;
        }
    }

    private void OnHitSoundFx(Vector3 effectPos)
    {
        // Only SceneProp and Obstacle items play a sound. Triggers are silent.
        switch (type)
        {
            case ItemDef.Types.SceneProp:
                PlayScenePropSnd();
                break;
            case ItemDef.Types.Obstacle:
                SoundManager.PlayAudio("pengzhuang");
                break;
        }
    }

    private void PlayScenePropSnd()
    {
        // SceneProp sub types not listed here play no sound.
        switch (subType)
        {
            case ItemDef.SubTypes.Lotus:
            case ItemDef.SubTypes.LotusBig:
                _PlayShuiguoSnd();
                break;
            case ItemDef.SubTypes.GoldCoin:
            case ItemDef.SubTypes.GoldCoinBig:
                _PlayCoinSnd();
                break;
            case ItemDef.SubTypes.GoldCoinBox:
                SoundManager.PlayAudio("chibaoxiang");
                break;
            case ItemDef.SubTypes.CoinConv:
            case ItemDef.SubTypes.LotusConv:
            case ItemDef.SubTypes.Magnet:
            case ItemDef.SubTypes.Propeller:
                SoundManager.PlayAudio("chidaoju");
                break;
            case ItemDef.SubTypes.TiLi:
            case ItemDef.SubTypes.TiLiBig:
                SoundManager.PlayAudio("chitili");
                break;
            case ItemDef.SubTypes.Frog:
                SoundManager.PlayAudio("z_hama");
                break;
        }
    }

    /// <summary>
    /// Applies damage to the player and returns true only when the player ends up dead. It returns
    /// false without effect when there is no player or the player is dead, the infinite mode has
    /// ended, a boss scene's boss is dead, God, Propeller or Zoom is active, or the HUD is in
    /// transition. A shield absorbs the hit and loses one charge. A damage of 0 changes nothing and
    /// returns isDead.
    /// </summary>
    public static bool TryDie(int damage, bool addGodBuff = true)
    {
        if (Player.Instance == null || Player.Instance.isDead) { return false; }

        var kmi = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
        if (kmi.isEnd) { return false; }

        if(Singleton<SceneHelper>.Instance.bossType &&  BossController.Instance.bossIsDead)
        {
            return false;
        }

        if (Player.Instance.HasBuffs(Buff.Types.God)
            || Player.Instance.HasBuffs(Buff.Types.Propeller)
            || Player.Instance.HasBuffs(Buff.Types.Zoom)
            || SingletonWindow<HUDWindow>.Instance.isTransition)
        {
            return false;
        }
        if (Player.Instance.hasShield)
        {
            Player.Instance.AddShield(-1);
            return false;
        }
        if (damage != 0)
        {
            Player.Instance.playerInfo.AddHp(damage);
            Player.Instance.Hit();
            // A survivor gets a God buff of value 1 when addGodBuff is set, which makes the next
            // TryDie calls return early while it lasts.
            if (!Player.Instance.isDead && addGodBuff) { Player.Instance.AddBuff(Buff.Types.God, 1); }
            var pos = Player.Instance.cachedTr.position + Vector3.up * 4.0f;
            // Jitters the damage number up to 1 unit on each axis around a point 4 units above the
            // player, so repeated hits don't stack exactly.
            pos += new Vector3(Utils.Rnd(-1.0f, 1.0f), Utils.Rnd(-1.0f, 1.0f), Utils.Rnd(-1.0f, 1.0f));
            Utils.CreateHUDText(pos, damage, Color.red, 0.0f);
            SingletonWindow<HUDWindow>.Instance.warningTime = 1.5f;
            SoundManager.Vibrate();
        }
        return Player.Instance.isDead;
    }

    /// <summary>
    /// Places a pooled UI effect at the Effects layer origin and frees it after delay seconds. An
    /// empty name does nothing.
    /// </summary>
    public static void LoadUIEffect(string effect, float delay)
    {
        if (string.IsNullOrEmpty(effect)) { return; }
        Singleton<AssetMgr>.Instance.LoadEffect(effect, (GameObject prefab) =>
        {
            var effGO = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects);
            effGO.transform.position = Vector3.zero;
            effGO.transform.rotation = Quaternion.identity;
            effGO.transform.localScale = Vector3.one;
            Utils.BindAutoFreePools(effGO, delay);
        });
    }

    /// <summary>
    /// Applies the hit by type: obstacles deal damage, triggers change speed or set a portal or
    /// boss action, and scene props grant rewards. At the end, hit flag bit 1 decides whether the
    /// item stays.
    /// </summary>
    void OnHitEvent()
    {
        if (type == ItemDef.Types.Obstacle)
        {
            int damage = m_data.hp_add;
            if (Module<KupaoModeMgr>.Instance.taskMode)
            {
                var kmt = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
                // The task-mode multiplier result is truncated toward zero: a base of -3 with
                // damage_mul 1.5 gives -4.5, which becomes -4.
                damage = (int)(damage * kmt.dungeonData.damage_mul);
            }
            // On death it returns before Remove, so the obstacle stays in the scene. Hit flag bit
            // 4 decides whether a surviving player gets a God buff.
            if (TryDie(damage, (m_data.hit_flags & 4) != 0)) { return; }
            // During Zoom, obstacles that carry a score award it and count toward the combo.
            if (Player.Instance.HasBuffs(Buff.Types.Zoom) && m_data.score_add != 0)
            {
                DoScore(m_data.score_add);
                DoCombo();
            }
            for (int i = 0; i < m_data.buffs.Length; i++)
            {
                if (m_data.buffs[i] != 0) { Player.Instance.AddBuff(m_data.buffs[i]); }
            }
        }
        else if (type == ItemDef.Types.Trigger)
        {
            if (subType == ItemDef.SubTypes.Speedup)
            {
                Player.Instance.SetSpeedup();
            }
            else if (subType == ItemDef.SubTypes.BossPortal)
            {
                // Portals only set the transmit target in a Terrain scene, and boss attacks only
                // work in a Boss scene. Anywhere else these triggers do nothing.
                if (Singleton<SceneHelper>.Instance.scene.type == SceneController.Types.Terrain)
                {
                    Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().transmit = IKupaoMode.TransmitTypes.Boss;
                }
            }
            else if (subType == ItemDef.SubTypes.RewardPortal)
            {
                if (Singleton<SceneHelper>.Instance.scene.type == SceneController.Types.Terrain)
                {
                    Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>().transmit = IKupaoMode.TransmitTypes.Rainbow;
                }
            }
            else if (subType == ItemDef.SubTypes.BossAttack)
            {
                if (Singleton<SceneHelper>.Instance.scene.type == SceneController.Types.Boss)
                {
                    BossController.Instance.SetBossAttack();
                }
            }
        }
        else if (type == ItemDef.Types.SceneProp)
        {
            int magnification = 1;

            // A friendship role multiplies every reward below by that role's level when the player
            // owns it, and by 1 otherwise. It also makes the role the active one and sets the mode
            // state to Appear.
            if (isFriendship)
            {
                int roleId = ItemDef.RoleTypeToId(subType);
                PlayerData playerData = GameData.FindPlayer(roleId);
                if (GameData.HasPlayer(roleId))
                {
                    magnification = playerData.level;
                }
                else
                {
                    magnification = 1;
                }

                Singleton<AssetMgr>.Instance.LoadEffect("ui_jjcg_effect001", (GameObject prefab) =>
                {
                    Utils.BindAutoFreePools(Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects), 3.0f);
                });

                var kmi = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
                kmi.activeRoleId = roleId;
                kmi.state = IKupaoMode.State.Appear;
            }
            if (m_data.score_add != 0)
            {
                var scoreHudAddition = 0;
                // Hit flag bit 8 adds the player's per-level point bonus before multiplying.
                // Example: score_add 10, point 5 and level 3 give (10 + 5) * 3 = 45.
                if ((m_data.hit_flags & 8) != 0)
                {
                    scoreHudAddition = ConfigPlayerLvDataMgr.GetData(Player.Instance.baseId, Player.Instance.playerInfo.level).point;
                }
                DoScore((m_data.score_add + scoreHudAddition) * magnification);
                DoCombo();
            }
            if (m_data.gold_add != 0) { Player.Instance.playerInfo.AddCoins(m_data.gold_add * magnification); }
            // Energy is only granted when the skill at UI position 0 reports isEnd.
            if (m_data.energy_add != 0 && Player.Instance.FindSkillByUIPosMaxLv(0).isEnd) { Player.Instance.playerInfo.AddEnergy(m_data.energy_add * magnification); }
            if (m_data.hp_add != 0)
            {
                Player.Instance.playerInfo.AddHp(m_data.hp_add * magnification);
                Utils.CreateHUDText(Player.Instance.cachedTr.position + Vector3.up * 4.0f, m_data.hp_add * magnification, Color.white, 0.0f);
            }
            // Hit flag bit 16 replaces the config buffs with the buffs of the strengthened prop at
            // its current level. If no such strengthen config exists, no buffs are added.
            if ((m_data.hit_flags & 16) != 0)
            {
                var lv = GameData.GetPropStrengthenLv(m_data.id);
                var cfg = ConfigStrengthenDataMgr.GetStrengthenData(m_data.id, lv);
                if (cfg != null)
                {
                    for (int i = 0; i < cfg.buff_id.Length; i++)
                    {
                        Player.Instance.AddBuff(cfg.buff_id[i]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_data.buffs.Length; i++)
                {
                    Player.Instance.AddBuff(m_data.buffs[i]);
                }
            }

            Singleton<KupaoData>.Instance.AddItems(m_data.id, 1);
        }

        // With hit flag bit 1 the item stays, but m_hitType stays Ok, so it can't hit again until
        // it is re-initialised.
        if ((m_data.hit_flags & 1) == 0) { Remove(); }
    }

    /// <summary>
    /// Adds the score, and when score_hud is nonzero shows the number at the combo HUD height plus
    /// 0.2, horizontally under the item's projected x.
    /// </summary>
    private void DoScore(int score)
    {
        if (score == 0) { return; }
        Player.Instance.playerInfo.AddScore(score);
        if (m_data.score_hud == 0) { return; }
        var pos = SingletonWindow<HUDWindow>.Instance.comboPosition;
        pos.x = Utils.WorldToNGUI(transform.position).x;
        pos.y = pos.y + 0.2f;	
        Utils.CreateHUDTextNGUI(pos, score, Color.white, 0.0f);
    }

    /// <summary>
    /// Pickups less than 0.3 s apart extend the shared combo, and a longer gap restarts it at 1.
    /// From the fifth link on, each pickup shows the combo and registers the named event with a
    /// delay value of 300. The handler captures the current combo and role and adds GetComboScore
    /// to that role, so a combo of 5 yields 10.
    /// </summary>
    private static void DoCombo()
    {
        var nt = Time.time;
        var delta = nt - m_comboTime;
        m_comboTime = nt;

        if (delta < ComboInterval)
        {
            m_combo++;

            if (m_combo >= 5)
            {
                SingletonWindow<HUDWindow>.Instance.ShowCombo(m_combo);

                int roleId = Player.Instance.baseId;
                int combo = m_combo;
                Scheduler.RegisterNamedEvent(ComboEventName, 300.0f, new FunctionPointer(() =>
                {
                    int s = GetComboScore(combo);
                    var pd = Singleton<KupaoData>.Instance.FindPlayer(roleId);
                    pd.AddScore(s);
                }));
            }
        }
        else
        {
            m_combo = 1;
        }
    }

    public static int GetComboScore(int combo)
    {
        return combo * 2;
    }

    /// <summary>
    /// Tests the given bit mask against the config's attract field.
    /// </summary>
    public bool IsAttract(int bit)
    {
        return (m_data.attract & bit) != 0;
    }

    /// <summary>
    /// Replaces this item with the items listed by its conv config, each at this position plus an
    /// offset and with a uniform scale. Without a conv id it does nothing. The replacements load
    /// asynchronously while this item is removed at once. With exactly one replacement, the new
    /// item's AI takes over this AI's origin position.
    /// </summary>
    public void SetGoldCoinConvert()
    {
        if (m_data.conv_id == 0) { return; }
        var d = ConfigItemConvDataMgr.Get(m_data.conv_id);
        var l = d.GetConvPosList();
        var v = new Vector3(d.scale, d.scale, d.scale);
        for (int i = 0; i < l.Count; i++)
        {
            var pos = transform.position + l[i];
            Create(d.item_id, transform.parent, pos, transform.rotation, v, (Item item) =>
            {
                if (l.Count == 1 && item.m_oai != null && m_oai != null) { item.m_oai.originPos = m_oai.originPos; }
            });
        }
        Remove();
    }

    /// <summary>
    /// Integrated items are only hidden. Every other item goes back to CachePools, so callers must
    /// not use it afterwards.
    /// </summary>
    public void Remove()
    {
        if (m_isIntegrated)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Singleton<CachePools>.Instance.Free(this);
        }
    }

    /// <summary>
    /// Receives the new instance after its asynchronous load and Init.
    /// </summary>
    public delegate void Handle(Item item);

    private enum HitTypes
    {
        None,
        Ok,
        Save,
        Gift,
    }

    public struct JumpPadParms
    {
        public Vector3 delta;
        public float height;
        public float duration;

        public JumpPadParms(Vector3 delta, float height, float duration)
        {
            this.delta = delta;
            this.height = height;
            this.duration = duration;
        }
    }

    /// <summary>
    /// Runs before a map object spawns. It can veto the spawn by returning false, or swap the
    /// config through ref. For type 2 with sub_type 31, 34 or 35, the config becomes one of Role1,
    /// Role4 or Role5, stepping to the next one (wrapping from the last to the first) if the random
    /// pick is the active role. Sub_types 38 and 39 spawn only when their gift bag can open.
    /// </summary>
    static bool CheckDynamicObject(ref ConfigItemData cid)
    {
        if (cid.type == 2)
        {
            if (cid.sub_type == 31 || cid.sub_type == 34 || cid.sub_type == 35)
            {
                if (ConfigGiftDefaultDataMgr.all_probability == 0) { return false; }
                var typesAvailable = new ItemDef.SubTypes[] { ItemDef.SubTypes.Role1, ItemDef.SubTypes.Role4, ItemDef.SubTypes.Role5 };
                int i = Utils.Rnd(0, typesAvailable.Length);
                int roleId = ItemDef.RoleTypeToId(typesAvailable[i]);
                var kmi = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
                if (roleId == kmi.activeRoleId)
                {
                    i = (i + 1) % typesAvailable.Length;
                }
                cid = ConfigItemDataMgr.Get(ItemDef.Types.SceneProp, typesAvailable[i]);
            }

            else if (cid.sub_type == 38)
            {
                if (ConfigGiftDefaultDataMgr.all_probability == 0) { return false; }

                var giftData = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_SY_Vip);
                if (!SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftData))
                {
                    return false;
                }
            }

            else if (cid.sub_type == 39)
            {
                if (ConfigGiftDefaultDataMgr.all_probability == 0) { return false; }

                var giftData = ConfigGiftDefaultDataMgr.GetGiftDefaultData(GiftBagWindow.GiftBagType.GiftBagType_SY_Super);
                if (!SingletonWindow<GiftBagWindow>.Instance.CheckOpen(giftData))
                {
                    return false;
                }
            }
        }
        else if (cid.type == (int)ItemDef.Types.Trigger && cid.sub_type == (int)ItemDef.SubTypes.RewardPortal)
        {
            // Reward portals: task mode passes when the roll is at most 30. Otherwise a roll above
            // rainbowRnd fails and raises it by 10, so each miss makes the next spawn likelier.
            // Example: a threshold of 20 and a roll of 50 fail and leave 30. A success resets it
            // to RAINBOW_RND_MIN.
            int rnd = Utils.Rnd100();
            if (Module<KupaoModeMgr>.Instance.taskMode)
            {
                return rnd <= 30;
            }
            if (rnd > Singleton<KupaoData>.Instance.itemParms.rainbowRnd)
            {
                Singleton<KupaoData>.Instance.itemParms.rainbowRnd += 10;
                return false;
            }
            Singleton<KupaoData>.Instance.itemParms.rainbowRnd = KupaoData.RAINBOW_RND_MIN;
        }

        return true;
    }

    /// <summary>
    /// Returns true once the load is requested, not once the item exists. The instance is
    /// positioned, initialised from the prefab's Item, and only then passed to the handle.
    /// </summary>
    static bool Create(ConfigItemData cid, Transform parent, Vector3 pos, Quaternion rot, Vector3 scale, Handle handle = null)
    {
        if (cid == null) { return false; }

        Singleton<AssetMgr>.Instance.LoadItem(cid.model, (GameObject prefab) =>
        {
            var o = Singleton<CachePools>.Instance.Alloc<Item>(prefab, parent);
            o.transform.position = pos;
            o.transform.rotation = rot;
            o.transform.localScale = scale;
            o.Init(prefab.GetComponent<Item>());
            if (handle != null) { handle(o); }
        }, true);

        return true;
    }

    public static bool Create(int itemId, Transform parent, Vector3 pos, Quaternion rot, Vector3 scale, Handle handle = null)
    {
        var cid = ConfigItemDataMgr.Get(itemId);
        return Create(cid, parent, pos, rot, scale, handle);
    }

    public static bool Create(ItemDef.Types type, ItemDef.SubTypes subType, Transform parent, Vector3 pos, Quaternion rot, Vector3 scale, Handle handle = null)
    {
        var cid = ConfigItemDataMgr.Get(type, subType);
        return Create(cid, parent, pos, rot, scale, handle);
    }

    /// <summary>
    /// Spawns from map data with local transform values. It also spawns one extra instance per
    /// inst_coords entry, sharing rotation, scale and Init(cmod). The handle receives only the
    /// first instance.
    /// </summary>
    public static bool Create(ConfigMapObjectData cmod, Transform parent, Handle handle = null)
    {
        var cid = ConfigItemDataMgr.Get(cmod.item_id);
        if (cid == null) { return false; }
        if (!CheckDynamicObject(ref cid)) { return false; }

        Singleton<AssetMgr>.Instance.LoadItem(cid.model, (GameObject prefab) =>
        {
            var o = Singleton<CachePools>.Instance.Alloc<Item>(prefab, parent);
            o.transform.localPosition = cmod.fields.trans_pos;
            o.transform.localRotation = cmod.fields.trans_rot;
            o.transform.localScale = cmod.fields.trans_scale;
            o.Init(cmod);
            var coords = cmod.fields.inst_coords;
            if (coords != null)
            {
                for (int i = 0; i < coords.Length; i++)
                {
                    var item = Singleton<CachePools>.Instance.Alloc<Item>(prefab, parent);
                    item.transform.localPosition = coords[i];
                    item.transform.localRotation = cmod.fields.trans_rot;
                    item.transform.localScale = cmod.fields.trans_scale;
                    item.Init(cmod);
                }
            }
            if (handle != null) { handle(o); }
        }, true);

        return true;
    }
}
