/*
 * Drives an obstacle's scripted behaviour as the player approaches. An Init overload copies
 * settings from another instance or from map config, then calls the parameterless Init, which
 * resets per-spawn state and precomputes targets. Each frame, Update separately arms motion,
 * action, animation and angle rotation once the player is within each one's radius, and plays the
 * hit sound once. Position changes from motion and action are gathered in one vector and written
 * back at the end of the frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class ObstacleAi : MonoBehaviour
{
	public class AnimDef
	{
		public const string Init = "game_init";
		public const string Hit = "game_hit";
	}

	public enum MotionTypes
	{
		Static,
		Forward,
		Backward,
		Bounce,
	}

	public const float MotionTriggerDistanceDefault = 100f;
	public const float MotionMoveDistanceDefault = 0f;
	public const float MotionSpeedDefault = 20f;

	public enum ActionTypes
	{
		None,
		KeepLeft,
		KeepRight,
		Ascend,
		Descend,
	}

	public const float ActionTriggerDistanceDefault = 40f;
	public const float ActionMoveDistanceDefault = 3f;
	public const float ActionMoveSpeedDefault = 10f;

	public const float AnimTriggerDistanceDefault = 40f;
	public const float RotationTriggerDistanceDefault = 60f;

	public enum RotateTypes
	{
		None,
		CycleX,
		CycleY,
		CycleZ,
		AngleX,
		AngleY,
		AngleZ,
	}

	public MotionTypes motionType = MotionTypes.Static;
	public float motionTriggerDistance = MotionTriggerDistanceDefault;
	public float motionMoveDistance = MotionMoveDistanceDefault;	// positive float - forward, negative float - backward
	public float motionSpeed = MotionSpeedDefault;

	public ActionTypes actionType = ActionTypes.None;
	public float actionTriggerDistance = ActionTriggerDistanceDefault;
	public float actionMoveDistance = ActionMoveDistanceDefault;
	public float actionMoveSpeed = ActionMoveSpeedDefault;

	public string animName = string.Empty;
	public float animTriggerDistance = AnimTriggerDistanceDefault;

	public string randomPositionX = string.Empty;
	public float activeDistanceMin = 0f;
	public float activeDistanceMax = 0f;

	public RotateTypes rotationType = RotateTypes.None;
	public float rotationTriggerDistance = RotationTriggerDistanceDefault;
	public float rotationAngles;

	Item m_item;
	Vector3 m_originLocalPos = Vector3.zero;
	Quaternion m_originLocalRot = Quaternion.identity;
	Vector3 m_originPos = Vector3.zero;
	Animator m_animator;
	Vector3 m_motionDir = Vector3.zero;
	Vector3 m_motionDstPos = Vector3.zero;
	Vector3 m_actionDstPos = Vector3.zero;
	Quaternion m_rotationAngles = Quaternion.identity;
	Queue<string> m_anims = new Queue<string>();

	bool m_motionTriggered;
	bool m_actionTriggered;
	bool m_animTriggered;
	bool m_rotationTriggered;
	bool m_soundPlayed;
	bool m_paused;
	bool m_animHit;
	/// <summary>
	/// Shared by every instance. Each Cycle-type Init advances it by 5 degrees modulo 360, so
	/// successive spinning obstacles start at 0, 5, 10 and so on, wrapping back to 0 after 72
	/// spawns.
	/// </summary>
	static float m_startAngles = 0f;

	public bool paused
	{
		get { return m_paused; }
		set { m_paused = value; }
	}

	public Item item
	{
		get { return m_item; }
		// When this component sits on a child of the item's object, its local pose is recorded
		// here so Init can restore it when the object is reused. The setter reads value.transform,
		// so value must not be null.
		set
		{
			m_item = value;
			if(transform != m_item.transform)
			{
				m_originLocalPos = transform.localPosition;
				m_originLocalRot = transform.localRotation;
			}
		}
	}

	public Vector3 originPos
	{
		get { return m_originPos; }
		set { m_originPos = value; }
	}

	public void Init()
	{
		// rnd positionX
		if(!string.IsNullOrEmpty(randomPositionX))
		{
			// randomPositionX is a comma-separated list such as "-2,0,2". One entry is picked with
			// Utils.Rnd and parsed with the invariant culture, so a dot is always the decimal
			// separator. If parsing fails, the item keeps its current position.
			var rndXs = randomPositionX.Split(new char[]{','});
			var pos = m_item.transform.position;
			if(float.TryParse(rndXs[Utils.Rnd(0, rndXs.Length)], NumberStyles.Float, CultureInfo.InvariantCulture, out pos.x))
			{
				m_item.transform.position = pos;
			}
		}

		if(transform != m_item.transform)
		{
			transform.localPosition = m_originLocalPos;
			transform.localRotation = m_originLocalRot;
		}

		m_animator = GetComponent<Animator>();
		// Captured after the random X shift, so Bounce oscillates around the shifted position.
		m_originPos = transform.position;

		switch(motionType)
		{
			case MotionTypes.Static:
			default:
				m_motionDir = Vector3.zero;
				break;

			case MotionTypes.Forward:
				m_motionDir = Vector3.forward;
				break;

			case MotionTypes.Backward:
				m_motionDir = Vector3.back;
				break;

			case MotionTypes.Bounce:
				m_motionDir = Vector3.up;
				break;
		}

		// Zero means no clamp. Otherwise the stop point is the current z plus the distance: from z
		// 50, a distance of 10 clamps motion at 60 and -10 clamps it at 40.
		m_motionDstPos = Vector3.zero;
		if(motionMoveDistance != 0)
		{
			m_motionDstPos = transform.position;
			m_motionDstPos.z += motionMoveDistance;
		}

		// Only the axis the action moves is written; None leaves the destination untouched.
		switch(actionType)
		{
			case ActionTypes.KeepLeft:
				m_actionDstPos.x = transform.position.x - actionMoveDistance;
				break;

			case ActionTypes.KeepRight:
				m_actionDstPos.x = transform.position.x + actionMoveDistance;
				break;

			case ActionTypes.Ascend:
				m_actionDstPos.y = transform.position.y + actionMoveDistance;
				break;

			case ActionTypes.Descend:
				m_actionDstPos.y = transform.position.y - actionMoveDistance;
				break;
		}

		switch(rotationType)
		{
			case RotateTypes.CycleX:
				transform.Rotate(m_startAngles, 0, 0);
				break;

			case RotateTypes.CycleY:
				transform.Rotate(0, m_startAngles, 0);
				break;

			case RotateTypes.CycleZ:
				transform.Rotate(0, 0, m_startAngles);
				break;

			case RotateTypes.AngleX:
				m_rotationAngles = Quaternion.Euler(rotationAngles, 0, 0);
				break;

			case RotateTypes.AngleY:
				m_rotationAngles = Quaternion.Euler(0, rotationAngles, 0);
				break;

			case RotateTypes.AngleZ:
				m_rotationAngles = Quaternion.Euler(0, 0, rotationAngles);
				break;
		}

		if(rotationType >= RotateTypes.CycleX && rotationType <= RotateTypes.CycleZ)
		{
			m_startAngles += 5;
			m_startAngles %= 360;
		}

		// reset
		m_motionTriggered = false;
		m_actionTriggered = false;
		m_animTriggered = false;
		m_rotationTriggered = false;
		m_soundPlayed = false;
		m_paused = false;
		m_animHit = false;
		m_anims.Clear();

		// animName is a comma-separated list. game_hit is pulled out as a flag and played only
		// when the item is hit; the other names are queued to play in order once triggered. Empty
		// entries, as in "a,,b", are skipped.
		if(!string.IsNullOrEmpty(animName))
		{
			string[] anims = animName.Split(new char[]{','});
			for(int i = 0; i < anims.Length; i++)
			{
				if(!string.IsNullOrEmpty(anims[i]))
				{
					if(anims[i] == AnimDef.Hit)
					{
						m_animHit = true;
					}
					else
					{
						m_anims.Enqueue(anims[i]);
					}
				}
			}
		}

		// A zero bound is ignored. With min 500 and a total distance of 300 the item is hidden,
		// and a later Init shows it again once the distance is inside the range.
		if(activeDistanceMin > 0 || activeDistanceMax > 0)
		{
			float dist = Singleton<KupaoData>.Instance.GetTotalDistance();
			if(activeDistanceMin > 0 && activeDistanceMin > dist || activeDistanceMax > 0 && activeDistanceMax < dist)
			{
				m_item.gameObject.SetActive(false);
			}
			else if(!m_item.gameObject.activeSelf)
			{
				m_item.gameObject.SetActive(true);
			}
		}

		// Update skips obstacles farther ahead than this value. It is at least 200 and no smaller
		// than any trigger radius, including the sound radius, so the skip never hides a trigger
		// that would have fired.
		triggerDistMax = Mathf.Max(200, motionTriggerDistance, actionTriggerDistance, animTriggerDistance, rotationTriggerDistance, m_item.data.snd_trigger_dist);
	}

	/// <summary>
	/// Copies every tunable setting from another instance, then re-runs Init so the derived targets
	/// are rebuilt.
	/// </summary>
	public void Init(ObstacleAi other)
	{
		motionType = other.motionType;
		motionTriggerDistance = other.motionTriggerDistance;
		motionMoveDistance = other.motionMoveDistance;
		motionSpeed = other.motionSpeed;

		actionType = other.actionType;
		actionTriggerDistance = other.actionTriggerDistance;
		actionMoveDistance = other.actionMoveDistance;
		actionMoveSpeed = other.actionMoveSpeed;

		animName = other.animName;
		animTriggerDistance = other.animTriggerDistance;

		randomPositionX = other.randomPositionX;
		activeDistanceMin = other.activeDistanceMin;
		activeDistanceMax = other.activeDistanceMax;

		rotationType = other.rotationType;
		rotationTriggerDistance = other.rotationTriggerDistance;
		rotationAngles = other.rotationAngles;
		Init();
	}

	public void Init(ConfigMapObjectData cmod)
	{
		var fields = cmod.fields;
		motionType = fields.motion_type;
		motionTriggerDistance = fields.motion_trigger_distance;
		motionMoveDistance = fields.motion_move_distance;
		motionSpeed = fields.motion_speed;

		actionType = fields.action_type;
		actionTriggerDistance = fields.action_trigger_distance;
		actionMoveDistance = fields.action_move_distance;
		actionMoveSpeed = fields.action_move_speed;

		animName = fields.anim_name;
		animTriggerDistance = fields.anim_trigger_distance;

		randomPositionX = cmod.rnd_x;
		activeDistanceMin = fields.active_distance_min;
		activeDistanceMax = fields.active_distance_max;

		rotationType = fields.rotation_type;
		rotationTriggerDistance = fields.rotation_trigger_distance;
		rotationAngles = fields.rotation_angles;
		Init();
	}

	/// <summary>
	/// Plays the item's hit sound once per Init, on the first frame the player is within
	/// snd_trigger_dist in full 3D distance. Comparing squared lengths avoids a square root.
	/// </summary>
	void UpdateSound()
	{
		if(m_soundPlayed) return;
		if(Player.Instance == null) return;
		if(m_item == null) return;

		Vector3 dv = Player.Instance.cachedTr.position - transform.position;
		if(dv.sqrMagnitude > m_item.data.snd_trigger_dist * m_item.data.snd_trigger_dist) return;

		SoundManager.PlayAudio(m_item.data.hit_soundfx);
		m_soundPlayed = true;
	}

	float triggerDistMax;

	/// <summary>
	/// Each behaviour is armed in one frame and starts moving the next, and each is armed
	/// independently of the others.
	/// </summary>
	void Update()
	{
		if(Player.Instance == null) return;
		if(m_paused) return;
		if(m_item == null) return;

		Vector3 dv = transform.position - Player.Instance.cachedTr.position;
		// Only distance along z ahead of the player is tested, so obstacles behind the player keep
		// updating.
		if(dv.z > triggerDistMax) return;

		var vPos = transform.position;

		// motion
		if(m_motionTriggered)
		{
			if(motionType != MotionTypes.Bounce)
			{
				// Motion is clamped only on z, at the stop point set in Init, in the direction
				// given by the sign of motionMoveDistance.
				vPos += m_motionDir * Time.deltaTime * motionSpeed;

				if(motionMoveDistance > 0)
				{
					vPos.z = Mathf.Min(vPos.z, m_motionDstPos.z);
				}
				else if(motionMoveDistance < 0)
				{
					vPos.z = Mathf.Max(vPos.z, m_motionDstPos.z);
				}
			}
			else
			{
				// For Bounce, the target swings 0.5 above and below the origin once per second,
				// since sin(2πt) has a one-second period. The obstacle chases that target at
				// ActionMoveSpeedDefault, 10 units per second.
				float wave = Mathf.Sin(Time.time * Mathf.PI * 2);
				Vector3 v = m_originPos + m_motionDir * wave * 0.5f;
				vPos = Vector3.MoveTowards(vPos, v, Time.deltaTime * ActionMoveSpeedDefault);
			}
		}
		else
		{
			Vector3 v = Player.Instance.cachedTr.position - vPos;
			// Trigger tests compare squared lengths, so a radius of 100 is checked against 10000.
			if(v.sqrMagnitude <= motionTriggerDistance * motionTriggerDistance)
			{
				m_motionTriggered = true;
			}
		}

		// action
		if(m_actionTriggered)
		{
			// Each action moves one axis at actionMoveSpeed and clamps at the destination; for
			// example, KeepLeft from x 0 with distance 3 stops at -3.
			if(actionType == ActionTypes.KeepLeft)
			{
				vPos.x -= Time.deltaTime*actionMoveSpeed;
				vPos.x = Mathf.Max(m_actionDstPos.x, vPos.x);
			}
			else if(actionType == ActionTypes.KeepRight)
			{
				vPos.x += Time.deltaTime*actionMoveSpeed;
				vPos.x = Mathf.Min(m_actionDstPos.x, vPos.x);
			}
			else if(actionType == ActionTypes.Ascend)
			{
				vPos.y += Time.deltaTime*actionMoveSpeed;
				vPos.y = Mathf.Min(m_actionDstPos.y, vPos.y);
			}
			else if(actionType == ActionTypes.Descend)
			{
				vPos.y -= Time.deltaTime*actionMoveSpeed;
				vPos.y = Mathf.Max(m_actionDstPos.y, vPos.y);
			}
		}
		else
		{
			Vector3 v = Player.Instance.cachedTr.position - vPos;
			if(v.sqrMagnitude <= actionTriggerDistance * actionTriggerDistance)
			{
				m_actionTriggered = true;
			}
		}

		// anim
		if (m_animator != null)
		{
			var animState = m_animator.GetCurrentAnimatorStateInfo(0);

			// Once the item is hit, the hit animation takes priority over the queue. Play restarts
			// a clip only when it is not already the current state, so the clip is not reset every
			// frame.
			if(m_animHit && m_item.isHit)
			{
				if(!animState.IsName(AnimDef.Hit))
				{
					m_animator.Play(AnimDef.Hit, -1, 0f);
				}
			}
			else if (m_animTriggered)
			{
				if(m_anims.Count > 0)
				{
					if (!animState.IsName(m_anims.Peek()))
					{
						m_animator.Play(m_anims.Peek(), -1, 0f);
					}
					else if (animState.normalizedTime >= 1f && !animState.loop)
					{
						m_anims.Dequeue();
					}
				}
			}
			else
			{
				if(!animState.IsName(AnimDef.Init))
				{
					m_animator.Play(AnimDef.Init, -1, 0f);
				}

				Vector3 v = Player.Instance.cachedTr.position - vPos;
				if(v.sqrMagnitude <= animTriggerDistance * animTriggerDistance)
				{
					m_animTriggered = true;
				}
			}
		}

		// rotation
		switch(rotationType)
		{
			// Cycle rotations spin at 100 degrees per second from Init onward, with no trigger
			// distance.
			case RotateTypes.CycleX:
				transform.Rotate(100f * Time.deltaTime, 0, 0);
				break;

			case RotateTypes.CycleY:
				transform.Rotate(0, 100f * Time.deltaTime, 0);
				break;

			case RotateTypes.CycleZ:
				transform.Rotate(0, 0, 100f * Time.deltaTime);
				break;

			case RotateTypes.AngleX:
			case RotateTypes.AngleY:
			case RotateTypes.AngleZ:
				if(m_rotationTriggered)
				{
					// Turns toward the fixed target at 30 degrees per second, so a 90 degree
					// target takes 3 seconds.
					transform.localRotation = Quaternion.RotateTowards(transform.localRotation, m_rotationAngles, Time.deltaTime * 30f);
				}
				else
				{
					Vector3 v = Player.Instance.cachedTr.position - vPos;
					if(v.sqrMagnitude <= rotationTriggerDistance * rotationTriggerDistance)
					{
						m_rotationTriggered = true;
					}
				}
				break;
		}

		// Written once, so the motion and action changes made this frame take effect together.
		transform.position = vPos;

		UpdateSound();
	}
}
