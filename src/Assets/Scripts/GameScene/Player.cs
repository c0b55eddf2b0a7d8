/*
 * Runs a lane-based runner character. Public methods such as Left, Right, Jump, Roll, JumpPad and
 * Hit only set flags and the target lane. Update then consumes those flags each frame in a fixed
 * order: it picks the animation, moves the player, sizes the collider, and updates scale, shadow
 * and camera shake. After that it ticks skills, expires or queues buffs, and applies distance,
 * score and HP changes for the running mode. baseId must be set before the first Update, because
 * isDead and the mode code read the player info it creates. Init loads the smoke, snow and shadow
 * effects through callbacks, and each effect field stays null until its callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using System.Linq;

public class Player: MonoBehaviour {
    /// <summary>
    /// Full state paths in the Animator's base layer; they are compared through
    /// AnimatorStateInfo.IsName and passed to Animator.Play.
    /// </summary>
    public class AnimDef {
        public const string Null = "Base Layer.null";
        public const string Idle = "Base Layer.idle";
        public const string Run = "Base Layer.run";
        public const string Left = "Base Layer.left";
        public const string Right = "Base Layer.right";
        public const string LeftHit = "Base Layer.left_hit";
        public const string RightHit = "Base Layer.right_hit";
        public const string Jump = "Base Layer.jump";
        public const string Roll = "Base Layer.roll";
        public const string Drop = "Base Layer.drop";
        public const string Skill = "Base Layer.skill";
        public const string Attack = "Base Layer.attack";
        public const string Slide = "Base Layer.slide";
        public const string Hit = "Base Layer.hit";
        public const string Die = "Base Layer.die";
        /// <summary>
        /// Die2 is the default death state; Hit on a player who is already dead switches _animDie
        /// to Die.
        /// </summary>
        public const string Die2 = "Base Layer.die_02";
    }

    /// <summary>
    /// AddShield clamps the shield count to the range 0..ShieldMax, so with 1 the player holds at
    /// most one shield.
    /// </summary>
    public const int ShieldMax = 1;
    public const float SpeedLimitMin = 25f;
    /// <summary>
    /// GetTotalSpeed caps the final product at SpeedLimitMax, while SetSpeedup caps the base speed
    /// at the lower SpeedLimitMax2.
    /// </summary>
    public const float SpeedLimitMax = 60f;
    public const float SpeedLimitMax2 = 50f;
    /// <summary>
    /// Peak height of the jump's sine arc in MoveRun; it is also the height range over which
    /// HandleMisc shrinks the shadow.
    /// </summary>
    public const float JumpHeight = 4f;

	/// <summary>
	/// Assigned in Awake, so the most recent Awake wins; OnDrawGizmos checks it to skip drawing
	/// before any player exists.
	/// </summary>
	public static Player Instance;

    public Transform CenterPoint;
    public Transform HeadPoint;
    public Transform cachedTr;

    int _baseId = 0;
    ConfigPlayerData _data;
    KupaoData.PlayerInfo _playerInfo;

	public float speed = 30f;
    public float damping = 1f;
    public float horizontalSpeed = 10f;
    public float horizontalDamping = 1f;
    public float speedDelta = 1f;

    /// <summary>
    /// Lanes are indexes whose world x is track * trackWidth. Left and Right clamp them to -1..1.
    /// _targetTrack differs from _curTrack while the player slides between lanes, and MoveRun
    /// copies the target into _curTrack once x is within 0.1 of it.
    /// </summary>
    int _curTrack = 0;
    int _targetTrack = 0;

    Rigidbody _rigidbody = null;
    BoxCollider _collider = null;
    CharacterController _controller = null;
    SkinnedMeshRenderer _renderer = null;
	Animator _animator = null;
	/// <summary>
	/// Refreshed at the start of each HandleAnimation and after every PlayAnim, so input handlers
	/// called between frames see the state from the last refresh.
	/// </summary>
	AnimatorStateInfo _curStateInfo;

    bool _isJump = false;
    bool _isDrop = false;
    bool _isRoll = false;
    bool _isPaused = false;
    /// <summary>
    /// Base height of the jump arc: while running it follows the floor each frame, while jumping it
    /// stays at the takeoff height.
    /// </summary>
    float _curY = 0f;
    /// <summary>
    /// Size multiplier: localScale eases toward _originScale * scale, the bounds grow with it, the
    /// animator slows by 1 / scale, and above 1 footfalls shake the camera.
    /// </summary>
    float scale = 1f;
    Vector3 _originScale = Vector3.one;
    string _animDie = AnimDef.Die2;

    bool m_isJumpPad = false;
    /// <summary>
    /// While m_isJumpPad is set, this bezier drives the position instead of MoveRun.
    /// </summary>
    BezierAnimator m_jumpPadPather = new BezierAnimator();
    Item.JumpPadParms m_jumpPadParms = new Item.JumpPadParms();

    /// <summary>
    /// Both ratios multiply into GetTotalSpeed along with speed and damping.
    /// </summary>
    float _speedRatio1 = 1f;
    float _speedRatio2 = 1f;

    int _shield = 0;
    /// <summary>
    /// Toggles between the two halves of the run cycle so that each footfall callback fires once
    /// per loop.
    /// </summary>
    bool _footFallStatus = false;
    IEnumerator _godBlinkHandle = null;

    List<Skill> m_skills = new List<Skill>();
    List<Buff> m_buffs = new List<Buff>();
    /// <summary>
    /// Buff ids queued by AddLateBuff; Update applies them after its expiry pass.
    /// </summary>
    List<int> m_buffIds = new List<int>();

    GameObject m_runSmoke = null;
    GameObject m_rollSmoke = null;
    GameObject m_snowSmoke = null;
    GameObject m_shadow = null;

    bool m_GSensor = false;
    /// <summary>
    /// Camera shake amount; HandleMisc decays it each frame.
    /// </summary>
    float m_shake = 0f;

    public int baseId {
        get { return _baseId; }
        // Order matters: the config and the player info must exist before Setup reads _data.id and
        // _playerInfo.level.
        set
        {
            _baseId = value;
            _data = ConfigPlayerDataMgr.Get(value);
            _playerInfo = Singleton<KupaoData>.Instance.AddPlayer(_baseId);
            Setup();
        }
    }

    public ConfigPlayerData data { get { return _data; } }
    public KupaoData.PlayerInfo playerInfo { get { return _playerInfo; } }
    public int targetTrack { set { _targetTrack = value; } get { return _targetTrack; } }
    public int curTrack { set { _curTrack = value; } get { return _curTrack; } }
    public float curY { set { _curY = value; } get { return _curY; } }
    public bool isJump { get { return _isJump; } }
    public bool isRoll { get { return _isRoll; } }
    public float speedRatio1 { get { return _speedRatio1; } set { _speedRatio1 = value; } }
    public float speedRatio2 { get { return _speedRatio2; } set { _speedRatio2 = value; } }
    /// <summary>
    /// HP is truncated to int before the test, so 0.5 HP gives (int)0.5 = 0 and already counts as
    /// dead.
    /// </summary>
    public bool isDead { get { return (int)_playerInfo.hp <= 0; } }
    public bool hasShield { get { return _shield > 0; } }
    public List<Skill> skills { get { return m_skills; } }
    public List<Buff> buffs { get { return m_buffs; } }
    public bool isJumpPad { get { return m_isJumpPad; } }

    public bool isGSensor {
        get { return m_GSensor; }
        // Turning the sensor on makes MoveRun steer by accelerometer and HandleAnimation play the
        // slide state; the snow smoke effect follows the same flag.
        set {
            m_GSensor = value;
            Utils.PlayEffect(m_snowSmoke, value);
        }
    }

    public Bounds bounds
    {
        // Only the position is added, so the world box ignores the transform's rotation and scale
        // beyond the scale factor already in localBounds.
        get {
            Bounds bounds = localBounds;
            bounds.center += cachedTr.position;
            return bounds;
		}
	}

    public Bounds localBounds
	{
		// A cube of side 2 * bound2_radius * scale centred at bound2_center * scale; for example,
		// radius 0.5 at scale 2 gives a size of 2 on each axis.
		get {
			return new Bounds(_data.bound2_center * scale, Vector3.one * _data.bound2_radius * 2 * scale);
		}
	}

    void OnDrawGizmos()
	{
        if (Instance == null)
            return;
		Bounds bounds = this.bounds;
		Gizmos.matrix = Matrix4x4.identity;
		Gizmos.color = new Color(1, 0.4f, 0);
		// Draws the hit box in orange in world space, using the identity matrix because bounds are
		// already world-space.
		Gizmos.DrawWireCube(bounds.center, bounds.size);
	}

	void Awake()
	{
		// The CharacterController is disabled, so it does not move the player. The Rigidbody is
		// made kinematic without gravity, so code sets the position directly while continuous
		// collision detection still applies. A BoxCollider is ensured because HandleCollider
		// resizes it every frame.
		Instance = this;
        cachedTr = transform;
        _originScale = cachedTr.localScale;
        _controller = GetComponentInChildren<CharacterController>();
        if (_controller != null) {
            _controller.enabled = false;
        }

        _rigidbody = gameObject.GetComponent<Rigidbody>();
        if (_rigidbody == null) {
            _rigidbody = gameObject.AddComponent<Rigidbody>();
        }
        _rigidbody.isKinematic = true;
        _rigidbody.useGravity = false;
        _rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;

        _collider = gameObject.GetComponent<BoxCollider>();
        if (_collider == null) {
            _collider = gameObject.AddComponent<BoxCollider>();
        }

        _renderer = GetComponentInChildren<SkinnedMeshRenderer>();
		_animator = GetComponentInChildren<Animator>();
	}

    void Start()
    {
	}

    public bool Init()
    {
        // The run and roll smoke share one prefab but are separate instances; each starts stopped
        // and is toggled later by footfalls or the G-sensor.
        Singleton<AssetMgr>.Instance.LoadEffect("role_huluwa_yanwu", (GameObject prefab) => {
            m_runSmoke = Utils.Instantiate(prefab, cachedTr);
            m_runSmoke.transform.localPosition = Vector3.zero;
            Utils.PlayEffect(m_runSmoke, false);
        }, false);

        Singleton<AssetMgr>.Instance.LoadEffect("role_huluwa_yanwu", (GameObject prefab) => {
            m_rollSmoke = Utils.Instantiate(prefab, cachedTr);
            m_rollSmoke.transform.localPosition = Vector3.zero;
            Utils.PlayEffect(m_rollSmoke, false);
        }, false);

        Singleton<AssetMgr>.Instance.LoadEffect("role_snowsmoke_effect01", (GameObject prefab) => {
            m_snowSmoke = Utils.Instantiate(prefab, cachedTr);
            m_snowSmoke.transform.localPosition = new Vector3(0f, 0.5f, 0f);
            Utils.PlayEffect(m_snowSmoke, false);
        }, false);

        // The shadow is not stopped after creation; HandleMisc repositions and rescales it once it
        // exists.
        Singleton<AssetMgr>.Instance.LoadEffect("role_shadow_effect01", (GameObject prefab) => {
            m_shadow = Utils.Instantiate(prefab, cachedTr);
            m_shadow.transform.localPosition = Vector3.zero;
        }, false);

        // Captures the starting height as the base for later jump arcs; Init returns true in every
        // case.
        _curY = cachedTr.position.y;

        return true;
    }

    public void Free()
    {
        // Destroys every skill and buff and stops the looping sound; the player's transform and
        // flags are left as they are.
        ClearSkills();
        ClearBuffs();
        StopFlyingSnd();
    }

    public void Reset()
    {
        // Active actions are ended through their end handlers, so an interrupted jump or roll
        // still increments numJumps or numRolls.
        if (_isJump) {
            OnJumpEnd();
        }
        if (_isRoll) {
            OnRollEnd();
        }
        if (m_isJumpPad) {
            OnJumpPadEnd();
        }
        // Puts the player back in the centre lane and re-reads the base height from the current
        // position.
        _curTrack = 0;
        _targetTrack = 0;
        _curY = cachedTr.position.y;
        cachedTr.rotation = Quaternion.identity;
    }

    Vector3 TouchPositionTo3DWorld()
    {
        Vector3 touchCoords = Utils.ScreenPositionNormalized(Input.mousePosition);
        // Scales the normalized screen position by 5 horizontally and 3 vertically, with z fixed
        // at 0.
        return new Vector3(touchCoords.x * 5f, touchCoords.y * 3f, 0f);
    }

    public bool IsTouch3DWorld()
    {
        // True when the UI camera raycast finds nothing under the pointer, meaning the touch
        // landed on the game world rather than on UI.
        return !UICamera.Raycast(Input.mousePosition);
    }

    public bool IsTouchDown()
    {
        return Input.GetKeyDown(KeyCode.Mouse0);
    }

    bool IsTouchMove()
    {
        return Input.GetKey(KeyCode.Mouse0);
    }

    public float GetFloorHeight(Vector3 pos)
    {
        return Singleton<SceneHelper>.Instance.GetFloorHeight(pos);
    }

    float GetTrackHeight(int track, float ofsZ)
    {
        Vector3 pos = cachedTr.position;
        // Samples the floor at the centre x of the given lane, optionally ofsZ ahead of the
        // player's current z.
        pos.x = track * Singleton<SceneHelper>.Instance.trackWidth;
        pos.z += ofsZ;
        return GetFloorHeight(pos);
    }

    public void Left()
    {
        if (isDead)
            return;

	    int oldTrack = _targetTrack;
        // If the player is still sliding right, the target becomes the current lane, so pressing
        // left reverses the move. For example, cur 0 and target 1 become cur 1 and target 0.
        if (_curTrack < _targetTrack) {
            _curTrack = _targetTrack;
        }
        _targetTrack = _curTrack - 1;
        _targetTrack = Mathf.Max(Mathf.Min(_targetTrack, 1), -1);
        // Already at the leftmost lane, or clamped back to the old target: nothing happens and no
        // sound plays.
        if (oldTrack == _targetTrack) {
            return;
        }

        SoundManager.PlayAudio("yidong");

        // Floor is sampled just past the front of the hit box and at the player's own z; a rise of
        // more than 0.3 at either point blocks the lane, restores the old target, and plays the
        // bump animation while in run or lane states.
        float a = GetTrackHeight(_targetTrack, bounds.extents.z + 1f);
        float b = GetTrackHeight(_targetTrack, 0f);
        if (a - cachedTr.position.y > 0.3f || b - cachedTr.position.y > 0.3f) {
            _targetTrack = oldTrack;
            if (_curStateInfo.IsName(AnimDef.Run) ||
                _curStateInfo.IsName(AnimDef.Left) || _curStateInfo.IsName(AnimDef.LeftHit) ||
                _curStateInfo.IsName(AnimDef.Right) || _curStateInfo.IsName(AnimDef.RightHit)) {
                PlayAnim(AnimDef.LeftHit);
            }
        } else if (_curStateInfo.IsName(AnimDef.Left)) {
            PlayAnim(AnimDef.Left);
        }
    }

    public void Right()
    {
        if (isDead)
            return;

        int oldTrack = _targetTrack;
        // Mirrors Left: if the player is sliding left, the target becomes the current lane so that
        // pressing right reverses the move, and the lane is clamped to -1..1.
        if (_curTrack > _targetTrack) {
            _curTrack = _targetTrack;
        }
        _targetTrack = _curTrack + 1;
        _targetTrack = Mathf.Max(Mathf.Min(_targetTrack,1), -1);
        if (oldTrack == _targetTrack) {
            return;
        }

        SoundManager.PlayAudio("yidong");

        float a = GetTrackHeight(_targetTrack, bounds.extents.z + 1f);
        float b = GetTrackHeight(_targetTrack, 0f);
        // The same blocked-lane test as Left, using the floor ahead and at the player's z, with
        // RightHit as the bump animation.
        if (a - cachedTr.position.y > 0.3f || b - cachedTr.position.y > 0.3f) {
            _targetTrack = oldTrack;
            if (_curStateInfo.IsName(AnimDef.Run) ||
                _curStateInfo.IsName(AnimDef.Left) || _curStateInfo.IsName(AnimDef.LeftHit) ||
                _curStateInfo.IsName(AnimDef.Right) || _curStateInfo.IsName(AnimDef.RightHit)) {
                PlayAnim(AnimDef.RightHit);
            }
        } else if (_curStateInfo.IsName(AnimDef.Right)) {
            PlayAnim(AnimDef.Right);
        }
    }

    public void Roll()
    {
        // Allowed only on solid ground and outside any jump or pad; HandleAnimation ends the roll
        // when the roll clip's normalizedTime reaches 1.
        if (isDead || _isDrop || _isJump || m_isJumpPad)
            return;

        PlayAnim(AnimDef.Roll);
        SoundManager.PlayAudio("xiahua");

        _isRoll = true;
    }

    void OnRollEnd()
    {
        // Called from HandleAnimation, Jump and Reset; each call counts one roll.
        _isRoll = false;
        Singleton<KupaoData>.Instance.numRolls++;
    }

    public void Hit()
    {
        // Hits during roll, drop, jump or pad play nothing; hits after death only change which
        // death state HandleAnimation plays.
        if (isDead) {
            _animDie = AnimDef.Die;
            return;
        }

        if (_isRoll || _isDrop || _isJump || m_isJumpPad)
            return;

        PlayAnim(AnimDef.Hit);
    }

    public void Attack()
    {
        PlayAnim(AnimDef.Attack);
    }

    void OnLeftFootFall()
    {
        // Restarts the run smoke on each footfall; at scale above 1 it also sets the shake that
        // HandleMisc feeds to the camera.
        Utils.PlayEffect(m_runSmoke, true);

		// shake
		if (scale > 1f)
        {
			m_shake = 0.3f;
		}	
	}

    void OnRightFootFall()
    {
        Utils.PlayEffect(m_runSmoke, true);

		// shake
		if (scale > 1f)
        {
			m_shake = 0.3f;
		}
	}

    void HandleInput()
    {
    }

    void HandleAnimation()
    {
		// Branches run in priority order: death, jump, roll, drop, jump pad, lane change,
		// finishing one-shot clips, slide, and finally run. Each branch calls PlayAnim only when
		// its state is not already current, because PlayAnim restarts the clip at time 0.
		_curStateInfo = _animator.GetCurrentAnimatorStateInfo(0);

        if (isDead)
        {
            if (!_curStateInfo.IsName(_animDie))
            {
                PlayAnim(_animDie);
            }
        }
        else if (_isJump)
        {
            if (!_curStateInfo.IsName(AnimDef.Jump))
            {
                PlayAnim(AnimDef.Jump);
            }
        }
        else if (_isRoll)
        {
            if (!_curStateInfo.IsName(AnimDef.Roll))
            {
                PlayAnim(AnimDef.Roll);
            }
            else if (_curStateInfo.normalizedTime >= 1f)
            {
                OnRollEnd();
            }
        }
        else if (_isDrop)
        {
            if (!_curStateInfo.IsName(AnimDef.Drop))
            {
                PlayAnim(AnimDef.Drop);
            }
        }
        else if (m_isJumpPad)
        {
            if (!_curStateInfo.IsName(AnimDef.Jump))
            {
                PlayAnim(AnimDef.Jump);
            }
        }
        else if (_targetTrack < _curTrack)
        {
            if (!_curStateInfo.IsName(AnimDef.Left))
            {
                PlayAnim(AnimDef.Left);
            }
        }
        else if (_targetTrack > _curTrack)
        {
            if (!_curStateInfo.IsName(AnimDef.Right))
            {
                PlayAnim(AnimDef.Right);
            }
        }
        else if (_curStateInfo.IsName(AnimDef.Left) ||
                 _curStateInfo.IsName(AnimDef.Right) ||
                 _curStateInfo.IsName(AnimDef.LeftHit) ||
                 _curStateInfo.IsName(AnimDef.RightHit) ||
                 _curStateInfo.IsName(AnimDef.Hit) ||
                 _curStateInfo.IsName(AnimDef.Attack))
        {
            // One-shot clips such as lane bumps, hit and attack return to run once a full pass has
            // played.
            if (_curStateInfo.normalizedTime >= 1f)
            {
                PlayAnim(AnimDef.Run);
            }
        }
        else if (m_GSensor)
        {
            if (!_curStateInfo.IsName(AnimDef.Slide))
            {
                PlayAnim(AnimDef.Slide);
            }
        }
        else if (!_curStateInfo.IsName(AnimDef.Run))
        {
            PlayAnim(AnimDef.Run);
        }
    }

    void MoveJumpPad()
    {
        // Advances the bezier and moves straight to the sampled point; _isDrop is set while the
        // new point is lower than the last, so the drop animation shows on the descent.
        m_jumpPadPather.Update();

        Vector3 curPos = m_jumpPadPather.deltaPosition;
        _curY = curPos.y;
        _isDrop = cachedTr.position.y > curPos.y;
        cachedTr.position = curPos;

        // The pad ends once the path's time reaches 1, and MoveRun takes over on the next frame.
        if (m_jumpPadPather.time >= 1f)
            OnJumpPadEnd();
    }

    void MoveRun()
    {
        // Forward motion is always along the transform's forward axis at GetTotalSpeed units per
        // second.
        Vector3 curPos = cachedTr.position + cachedTr.forward * GetTotalSpeed() * Time.deltaTime;

        if (!m_GSensor) {
            float trackX = _targetTrack * Singleton<SceneHelper>.Instance.trackWidth;
            // Horizontal motion eases toward the target lane at horizontalSpeed *
            // horizontalDamping units per second.
            curPos.x = Mathf.MoveTowards(curPos.x, trackX, Time.deltaTime * horizontalSpeed * horizontalDamping);
            if (Mathf.Abs(curPos.x - trackX) <= 0.1f) {
                _curTrack = _targetTrack;
            }
        } else {
            var v = Vector3.zero;
            v.x = Input.acceleration.x;
            v.y = Input.acceleration.y;
            // The tilt vector is normalized, so only its direction counts: the lateral step is its
            // x share of 30 * deltaTime, clamped to plus or minus one lane width.
            v.Normalize();
            v *= Time.deltaTime * 30f;
            curPos.x += v.x;
            curPos.x = Mathf.Min(curPos.x, Singleton<SceneHelper>.Instance.trackWidth);
            curPos.x = Mathf.Max(curPos.x, -Singleton<SceneHelper>.Instance.trackWidth);
        }

        float floorHeight = GetFloorHeight(curPos);
        if (_isJump)
        {
            if (_curStateInfo.IsName(AnimDef.Jump))
            {
                float time = _curStateInfo.normalizedTime;
                // y = _curY + sin(t * pi) * JumpHeight; at t 0.5 the player is 4 above takeoff.
                // Clamping to the floor lets a jump land on higher ground, and at t 1 that landing
                // height becomes the new base.
                curPos.y = _curY + Mathf.Sin(time * Mathf.PI) * JumpHeight;
                curPos.y = Mathf.Max(curPos.y, floorHeight);

                if (time >= 1f)
                {
                    _curY = curPos.y;
					OnJumpEnd();
				}
            }
        }
        else
        {
            if (curPos.y > floorHeight)
            {
                // Off a ledge the player falls at 10 units per second; below the floor, for
                // example on a step up, it rises at 30 units per second.
                curPos.y = Mathf.MoveTowards(curPos.y, floorHeight, Time.deltaTime * 10f);
            }
            else
            {
			    curPos.y = Mathf.MoveTowards(curPos.y, floorHeight, Time.deltaTime * 30f);
            }
            _curY = curPos.y;
        }
        
        // Being at least 0.5 above the floor counts as dropping, which blocks Jump and Roll and
        // selects the drop animation.
        _isDrop = (_curY - floorHeight >= 0.5f);
        cachedTr.position = curPos;
    }

    void MoveDead()
    {
        // After death the body only settles onto the floor at 10 units per second; forward and
        // lateral motion stop.
        Vector3 curPos = cachedTr.position;
        float floorHeight = GetFloorHeight(curPos);
        curPos.y = Mathf.MoveTowards(curPos.y, floorHeight, Time.deltaTime * 10f);
        _curY = curPos.y;
        _isDrop = cachedTr.position.y > curPos.y;
        cachedTr.position = curPos;
    }

    void HandleMove()
    {
        if (isDead)
        {
            MoveDead();
        }
        else if (m_isJumpPad)
        {
            MoveJumpPad();
        }
        else {
            MoveRun();
        }
    }

    void HandleCollider()
    {
        // The collider is in local space and the transform's localScale already applies scale, so
        // dividing by scale turns the scaled bounds back into unscaled size.
        if (_collider == null)
            return;

        var bounds = localBounds;
        var ratio = 1f / scale;
        _collider.center = bounds.center * ratio;
        _collider.size = bounds.size * ratio;
    }

    void HandleMisc()
    {
        // Scale changes ease at 10 units per second rather than snapping.
        cachedTr.localScale = Vector3.MoveTowards(cachedTr.localScale, _originScale * scale, Time.deltaTime * 10f);
        if (Singleton<SceneHelper>.Instance.rainbowType) {
            // In rainbow scenes the body rolls 3 degrees for each unit of x offset; elsewhere
            // rotation is reset every frame.
            cachedTr.rotation = Quaternion.Euler(0f, 0f, cachedTr.position.x * 3f);
        } else {
            cachedTr.rotation = Quaternion.identity;
        }

		// At scale 2, animations play at half speed.
		_animator.speed = 1f / scale;

        if (_curStateInfo.IsName(AnimDef.Run) || _curStateInfo.IsName(AnimDef.Left) || _curStateInfo.IsName(AnimDef.Right)) {
            float a = 0f;
            float b = 0.5f;
            // Takes the fractional loop position; a left footfall fires on entering 0..0.5 and a
            // right footfall on reaching 0.5, with the flag alternating so that each fires once
            // per loop.
            float curTime = _curStateInfo.normalizedTime % 1;
            if (_footFallStatus) {
                if (curTime >= a && curTime < b) {
                    _footFallStatus = false;
                    OnLeftFootFall();
                }
            } else {
                if (curTime >= b) {
                    _footFallStatus = true;
                    OnRightFootFall();
                }
            }
        }

        if (m_shake > 0f)
        {
            CameraController.Instance.shake = m_shake;
            // Shake decays by 0.8 each frame; from 0.3 it drops below 0.001 after about 26 frames
            // and is then zeroed on the camera.
            m_shake *= 0.8f;
            if (m_shake <= 0.001f)
            {
                m_shake = 0f;
                CameraController.Instance.shake = 0f;
			}
		}

		if (m_shadow != null)
        {
            Vector3 shadowPos = m_shadow.transform.position;
            var floor = GetFloorHeight(shadowPos);
            // The shadow keeps its own x and z and sits 0.1 above the floor.
            shadowPos.y = floor + 0.1f;
            var dis = cachedTr.position.y - floor;
            dis = Mathf.Max(Mathf.Min(dis, JumpHeight), 0f);
            // Scale = (1 - height / 4) * 4 with height clamped to 0..4, but never below 2: on the
            // ground it is 4, at height 3 it computes 1 and is raised to 2.
            var ratio = (1f - dis / JumpHeight) * JumpHeight;
            ratio = Mathf.Max(ratio, 2f);
            m_shadow.transform.position = shadowPos;
            m_shadow.transform.localScale = Vector3.one * ratio;
        }
    }

    void Update()
    {
        // While paused, nothing moves, animates, ticks buffs or drains HP.
        if (_isPaused)
            return;

        HandleInput();
        // Animation runs first so that MoveRun reads this frame's jump normalizedTime and the roll
        // or jump end is seen before movement.
        HandleAnimation();
        HandleMove();
        HandleCollider();
        HandleMisc();

        for (int i = 0; i < m_skills.Count; i++) {
            m_skills[i].OnUpdate();
        }
        bool refreshBuffHud = false;
        // Iterates backward so that removing an ended buff does not skip the next one; the HUD is
        // refreshed once, only if something expired.
        for (int i = m_buffs.Count - 1; i >= 0; i--) {
            m_buffs[i].OnUpdate();
            if (m_buffs[i].isEnd) {
                m_buffs[i].Destroy();
                m_buffs.RemoveAt(i);
                refreshBuffHud = true;
            }
        }
        // Queued buffs go through the full AddBuff rules and leave the queue in reverse order of
        // queuing.
        for (int i = m_buffIds.Count - 1; i >= 0; i--) {
            AddBuff(m_buffIds[i]);
            m_buffIds.RemoveAt(i);
        }
        if (refreshBuffHud)
        {
            SingletonWindow<HUDWindow>.Instance.RefreshBuffs();
        }

        // In the start scene, distance grows by how far z passes the stored total distance; other
        // non-rainbow scenes add 1 score per frame. Outside boss and rainbow scenes, Infinite and
        // Task modes drain 3 * hpRatio HP per second.
        var mode = Module<KupaoModeMgr>.Instance.To<KupaoModeInfinite>();
        if (mode.isStarted && !mode.isEnd) {
            if (Singleton<SceneHelper>.Instance.type == mode.startScene) {
                var dis = cachedTr.position.z - Singleton<KupaoData>.Instance.GetTotalDistance();   
                if (dis > 0) {
                    _playerInfo.AddDistance(dis);
                }
            } else if (!Singleton<SceneHelper>.Instance.rainbowType) {
                _playerInfo.AddScore(1f);
            }

            if (!Singleton<SceneHelper>.Instance.bossType && !Singleton<SceneHelper>.Instance.rainbowType) {
                if (mode.type == IKupaoMode.Types.Infinite)
                {
                    _playerInfo.AddHp(-Time.deltaTime * 3f * Singleton<KupaoData>.Instance.buffParms.hpRatio);
                }
                else if (mode.type == IKupaoMode.Types.Task)
                {
                    _playerInfo.AddHp(-Time.deltaTime * 3f * Singleton<KupaoData>.Instance.buffParms.hpRatio);
                }
            }
        }
    }

    public float GetTotalSpeed()
    {
        // For example, speed 30 with both ratios at 1.5 and damping 1 gives 67.5, which is capped
        // at 60.
        var speed = this.speed * _speedRatio1 * _speedRatio2 * damping;
        speed = Mathf.Min(speed, SpeedLimitMax);
        return speed;
    }

    public bool IsPlayingAnim(string stateName)
    {
        // Reads the cached state, which PlayAnim and HandleAnimation keep current.
        return _curStateInfo.IsName(stateName);
    }

    public void PlayAnim(string stateName, float duration=0f)
    {
        if (string.IsNullOrEmpty(stateName))
            return;
        // Restarts the state at time 0 on all layers, and Update(0) applies it at once, so the
        // state read back already reflects the new clip within this frame.
        _animator.Play(stateName, -1, 0f);
        _animator.Update(0f);
        _curStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
    }

    void Setup()
    {
        // Adds every skill of this job whose open level is at or below the player's level, then
        // refills HP to its maximum.
        List<ConfigSkillData> datas = ConfigSkillDataMgr.GetByJob(_data.id);
        for (int i = 0; i < datas.Count; i++)
        {
            if (datas[i].open_lv <= _playerInfo.level)
            {
                m_skills.Add(new Skill(datas[i].id));
            }
        }
        _playerInfo.hp = _playerInfo.hpMax;
    }

    public Skill FindSkillByUIPos(int pos)
    {
        Skill skill = null;
        // Returns the highest-level skill at the given UI slot; on equal levels the earlier one
        // stays, and the result is null if none match.
        for (int i = 0; i < m_skills.Count; i++)
        {
            if (m_skills[i].data.ui_pos == pos) {
                if (skill == null || skill.level < m_skills[i].level) {
                    skill = m_skills[i];
                }
            }
        }
        return skill;
    }

    // 志向同专精系的技能
    public Skill FindMaxLvSkill(int type)
    {
        // On equal levels the earlier skill in the list is kept; the result is null when no skill
        // has this type.
        Skill skill = null;
        for (int i = 0; i < m_skills.Count; i++)
        {
            if (m_skills[i].type == type) {
                if (skill == null || skill.level < m_skills[i].level) {
                    skill = m_skills[i];
                }
            }
        }
        return skill;
    }

    public Skill FindSkillByUIPosMaxLv(int pos)
    {
        // Finds the skill shown at the slot, then returns the highest-level skill sharing its
        // type, which may sit at a different slot.
        Skill skill = FindSkillByUIPos(pos);
        if (skill != null) {
            skill = FindMaxLvSkill(skill.type);
        }
        return skill;
    }

    public void ClearSkills()
    {
        // Destroys each skill before emptying the list.
        for (int i = 0; i < m_skills.Count; i++) {
            m_skills[i].Destroy();
        }
        m_skills.Clear();
    }

    public void AddBuff(int buffId)
    {
        // Buff.Create may return null, for example for an unknown id, and then nothing changes.
        Buff buff = Buff.Create(buffId);
        if (buff == null)
            return;

        // 处理互斥
        BuffMutex(buff);

        // 处理覆盖
        if (buff.overlapFlags != Buff.OverlapFlags.None) {
            // Overlap handling expects at most one existing buff of the same type; with more, only
            // the first is considered and the error is logged.
            List<Buff> oldBuffs = FindBuffs(buff.type);
            if (oldBuffs.Count > 0) {
                if (oldBuffs.Count > 1) {
                    Logger.Error("Overlap buffs count = {0}, must be 1.", oldBuffs.Count);
                }

                // With Replace, a lower-level newcomer is dropped, while an equal or higher level
                // replaces the old buff.
                if (buff.overlapFlags == Buff.OverlapFlags.Replace) {
                    if (buff.level < oldBuffs[0].level) {
                        return;
                    }
                }
                else if (buff.overlapFlags == Buff.OverlapFlags.Overlap) {
                    // With Overlap, a lower-level newcomer only adds its Duration to the old buff.
                    // Otherwise the new buff inherits the old buff's remaining seconds: an old
                    // level-2 buff with 5 s left, hit by a new level-2 buff, gives the new buff 5
                    // extra seconds.
                    if (buff.level < oldBuffs[0].level) {
                        oldBuffs[0].overlapTimes += buff.Duration;
                        return;
                    } else {
                        buff.overlapTimes += oldBuffs[0].remainSeconds;
                    }
                }

                oldBuffs[0].Destroy();
                m_buffs.Remove(oldBuffs[0]);
            }
        }

        buff.Start();
        m_buffs.Add(buff);
        SingletonWindow<HUDWindow>.Instance.RefreshBuffs();
    }

    public void AddBuff(Buff.Types type, int level)
    {
        // Ids are encoded as type * 100 + level, so type 3 at level 2 becomes 302.
        AddBuff((int)type * 100 + level);
    }
 
    public void AddLateBuff(int buffId)
    {
        // Deferred until Update's buff pass; ids queued while paused wait until the pause ends.
        m_buffIds.Add(buffId);
    }

    public void AddLateBuff(Buff.Types type, int level)
    {
        AddLateBuff((int)type * 100 + level);
    }

    public void RemoveBuff(Buff.Types type)
    {
        // Walks backward so that removing a buff leaves the remaining indexes valid.
        for (int i = m_buffs.Count - 1; i >= 0; i--) {
            if (m_buffs[i].type == type) {
                m_buffs[i].Destroy();
                m_buffs.RemoveAt(i);
            }
        }
    }

    public bool HasBuffs(Buff.Types type)
    {
        for (int i = 0; i < m_buffs.Count; i++)
        {
            if (m_buffs[i].type == type)
            {
                return true;
            }
        }
        return false;
    }

    public List<Buff> FindBuffs(int buffId)
    {
        // Returns a new list on each call, so callers can change it without affecting m_buffs.
        List<Buff> buffs = new List<Buff>();
        for (int i = 0; i < m_buffs.Count; i++){
            if (m_buffs[i].buffId == buffId)
            {
                buffs.Add(m_buffs[i]);
            }
        }
        return buffs;
    }

    public List<Buff> FindBuffs(Buff.Types type)
    {
        List<Buff> buffs = new List<Buff>();
        for (int i = 0; i < m_buffs.Count; i++)
        {
            if (m_buffs[i].type == type)
            {
                buffs.Add(m_buffs[i]);
            }
        }
        return buffs;
    }

    public void ClearBuffs()
    {
        for (int i = 0; i < m_buffs.Count; i++)
        {
            m_buffs[i].Destroy();
        }
        m_buffs.Clear();
    }

    void BuffMutex(Buff buff)
    {
        // Mutex group 0 means no group. Other buffs in the same group are removed, while buffs of
        // the same type are kept for the overlap rules in AddBuff.
        if (buff.data.mutex == 0)
            return;

        for (int i = m_buffs.Count - 1; i >= 0; i--) {
            if (m_buffs[i].type != buff.type && m_buffs[i].data.mutex == buff.data.mutex) {
                m_buffs[i].Destroy();
                m_buffs.RemoveAt(i);
            }
        }
    }

    public void SetPause(bool val)
    {
        _isPaused = val;
    }

    public void SetScale(float scale)
    {
        // Sets only the target; HandleMisc moves the transform toward it over several frames.
        this.scale = scale;
    }

	public void Jump()
	{
		if (isDead || _isJump || m_isJumpPad || _isDrop)
            return;

        // A jump cancels an active roll, counting it; the arc itself is driven by MoveRun from the
        // jump clip's normalizedTime.
        if (_isRoll) {
            OnRollEnd();
        }
		
		_isJump = true;

        SoundManager.PlayAudio("tiaoyue");
    }

    void OnJumpEnd()
    {
        _isJump = false;
        Singleton<KupaoData>.Instance.numJumps++;
	}

    void OnJumpOverObstacle(Item item)
    {
        Logger.Debug("Jump over obstacle {0}", item.name);
    }

	public void AddShield(int value)
	{
		_shield += value;
		// A negative value removes shield, and the total stays within 0..ShieldMax; for example, 1
		// + 1 stays at 1.
		_shield = Mathf.Max(Mathf.Min(_shield, ShieldMax), 0);
	}

	public void SetSpeedup()
    {
        // Task mode uses the dungeon's DeltaSpeed instead of speedDelta; either way the base speed
        // stops at 50.
        if (Module<KupaoModeMgr>.Instance.taskMode) {
            speed += Module<KupaoModeMgr>.Instance.To<KupaoModeTask>().dungeonData.DeltaSpeed;
        } else {
            speed += speedDelta;
        }
        speed = Mathf.Min(speed, SpeedLimitMax2);
    }

    public void JumpPad(Vector3 jumpPadPos, Item.JumpPadParms jpp)
    {
        if (isDead || m_isJumpPad) {
            return;
        }

        // A zero or negative duration is refused before any state changes.
        if (jpp.duration <= 0f) {
            Logger.Error("Jump pad duration illegal");
            return;
        }

        if (_isJump) {
            OnJumpEnd();
        }

        var dstPos = jumpPadPos + jpp.delta;
        var srcPos = cachedTr.position;
        // Both inner control points sit at the midpoint raised by height, which makes a single arc
        // from the current position to the pad target.
        var middlePos = srcPos + (dstPos - srcPos) * 0.5f;
        middlePos.y += jpp.height;
        m_jumpPadPather.SetParms(srcPos, middlePos, middlePos, dstPos, jpp.duration);
        m_jumpPadParms = jpp;
        m_isJumpPad = true;
        // The lane is taken from the path's end x: with trackWidth 2 and end x 1.8, the ratio 0.9
        // rounds to lane 1.
        _targetTrack = (int)Mathf.Round(m_jumpPadPather.bezier.GetPoint(1f).x / Singleton<SceneHelper>.Instance.trackWidth);
        _curTrack = _targetTrack;
    }

    void OnJumpPadEnd()
    {
        m_isJumpPad = false;
    }

    public void SetTransparent(float value)
    {
        // Changes the shared materials, so every renderer using them changes too; only the alpha
        // of _TintColor is set.
        var sharedMaterials = _renderer.sharedMaterials;
        for (int i = 0; i < sharedMaterials.Length; i++)
        {
            Color c = sharedMaterials[i].GetColor("_TintColor");
            c.a = value;
            sharedMaterials[i].SetColor("_TintColor", c);
        }
    }
    
    public void ResumeFlyingSnd()
    {
		// Resumes the looping sound that StopFlyingSnd stops.
		SoundManager.ResumeLoopAudioPlay();
	}

    public void StopFlyingSnd()
    {
		SoundManager.StopLoopAudioPlay();
	}
}
