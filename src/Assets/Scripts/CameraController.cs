/*
 * Drives a follow camera whose framing comes from named camera configuration states, kept in a
 * stack of state names. ChangeState replaces the top of the stack, PushState adds to it, and
 * PopState removes one entry and re-applies whatever is then on top. Applying a state either snaps
 * field of view, offset and look-at point to the configured values or sets speeds that reach them
 * over the transition time. After the transition, motion flags can hand offset and look-at over to
 * bezier animators. Each LateUpdate eases the target pose, blends these values, adds random shake
 * and then places and aims the camera.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CameraController : MonoBehaviour
{
	// 状态
	public class StateDef
	{
		public const string
			Normal = "Normal",			// 普通模式
			Propeller = "Propeller",	// 飞翔道具
			Jump = "Jump",				// 跳跃状态
			Appear = "Appear",			// 镜头动画
			Impact = "Impact",			// 碰撞
			ToInvert = "ToInvert",		// 世界翻转
			ToNormal = "ToNormal",		// 世界反转
			BossAttack = "BossAttack",	// boss出现
			Reward = "Reward";			// 奖励界面
	}

	public enum Types
	{
		Normal,	// 普通
	}

	public struct TargetTransform
	{
		public Vector3 position;
		public Quaternion rotation;

		public TargetTransform(Vector3 p, Quaternion r)
		{
			position = p;
			rotation = r;
		}
	}

	public static CameraController Instance;

	public Transform cachedTr;
	private List<string> _stateInfos = new List<string>();
	public Transform target;

	private Camera _camera;
	private bool _paused = false;
	private ConfigCameraData _data;
	private float _transitionTime;
	private TargetTransform _targetTransform;
	private float _shake;

	private struct MotionParms<T>
	{
		public T val;
		public float time;
	}

	private MotionParms<float> _fov = new MotionParms<float>();
	private MotionParms<Vector3> _position = new MotionParms<Vector3>();
	private MotionParms<Vector3> _lookat = new MotionParms<Vector3>();

	private BezierAnimator
		_posPather = new BezierAnimator(),
		_lookatPather = new BezierAnimator();

	public ConfigCameraData stateData { get { return _data; } }

	public TargetTransform targetTransform
	{
		get { return _targetTransform; }
		set { _targetTransform = value; }
	}

	public Camera camera { get { return _camera; } }

	public float shake { get { return _shake; } set { _shake = value; } }

	public void SetPause(bool pause)
	{
		_paused = pause;
	}

	// for debug
	void OnDrawGizmos()
	{
		if (Instance == null)
			return;

		Gizmos.color = Color.yellow;

		Gizmos.DrawWireSphere(_targetTransform.position, 1f);
	}

	void OnPostRender()
	{
		InputController.Instance.TouchDraw();
	}

	void Awake()
	{
		Instance = this;
		cachedTr = transform;
		_camera = GetComponentInChildren<Camera>();
		_camera.depth = -4;
		_camera.cullingMask = LayerDef.BitMask("Model", "Floor");
	}

	void Start()
	{

	}

	void LateUpdate()
	{
		// Nothing moves until a state has been applied, and the camera freezes while time is
		// stopped or SetPause(true) is in effect.
		if (_data == null || Time.timeScale == 0f || _paused)
			return;

		SetupTargetTransform(false);

		_transitionTime += Time.deltaTime;

		// Clamping keeps the timer from growing without bound, so that once transition is reached
		// the else branch runs every frame.
		_transitionTime = Mathf.Min(_transitionTime, _data.transition);

		if (_transitionTime < _data.transition)
		{
			_fov.val = Mathf.MoveTowards(_fov.val, _data.fov, Time.deltaTime * _fov.time);
			_position.val = Vector3.MoveTowards(_position.val, _data.pos_v3s[0], Time.deltaTime * _position.time);
			_lookat.val = Vector3.MoveTowards(_lookat.val, _data.lookat_v3s[0], Time.deltaTime * _lookat.time);
		}
		else
		{
			// Bit 0x1 of motion gives the offset to the position animator and bit 0x2 gives the
			// look-at point to its own animator, matching the SetParms calls in
			// ChangeStateInternal.
			if ((_data.motion & 0x1) != 0)
			{
				_posPather.Update();
				_position.val = _posPather.deltaPosition;
			}
			if ((_data.motion & 0x2) != 0)
			{
				_lookatPather.Update();
				_lookat.val = _lookatPather.deltaPosition;
			}
		}

		_camera.fieldOfView = _fov.val;

		if (_data.type == (int)Types.Normal)
		{
			Vector3 randVec = Vector3.zero;
			if (_shake != 0)
			{
                randVec = UnityEngine.Random.insideUnitSphere * _shake;
			}

			// The offset is rotated by the target's rotation, so it stays behind or above the
			// target as the target turns.
			cachedTr.position = _targetTransform.position + _targetTransform.rotation * _position.val + randVec;
			cachedTr.LookAt(_targetTransform.position + _lookat.val + randVec);
		}
	}

	private void SetupTargetTransform(bool clearIfTargetNull)
	{
		if (target != null)
		{
			float y = target.position.y;

			if (Player.Instance != null && Player.Instance.cachedTr == target)
			{
				y = Player.Instance.curY;
			}

			// Height eases toward the target at 10 units per second, so with a frame of 0.02 s a
			// jump from 0 to 3 moves the tracked height by only 0.2 that frame.
			y = Mathf.MoveTowards(_targetTransform.position.y, y, Time.deltaTime * 10);

			// Only 60% of the target's sideways x is followed, so a target at x = 5 is tracked at
			// x = 3.
			_targetTransform.position = new Vector3(target.position.x * 0.6f, y, target.position.z);
			_targetTransform.rotation = target.rotation;
		}
		else
		{
			if (clearIfTargetNull)
			{
				_targetTransform.position = Vector3.zero;
				_targetTransform.rotation = Quaternion.identity;
			}
		}
	}

	public void ChangeState(string state, bool rightNow = false)
	{
		if (ChangeStateInternal(state, rightNow))
		{
			if (_stateInfos.Count > 0)
			{
				_stateInfos[_stateInfos.Count - 1] = state;
			}
			else
			{
				_stateInfos.Add(state);
			}
		}
	}

	public void PushState(string state, bool rightNow = false)
	{
		if (ChangeStateInternal(state, rightNow))
		{
			_stateInfos.Add(state);
		}
	}

	public void PopState(string state = "")
	{
		if (!string.IsNullOrEmpty(state))
		{
			// The last matching entry is removed even when it is not on top, and an unknown name
			// leaves the stack and camera unchanged.
			int index = _stateInfos.FindLastIndex((s) => s == state);
			if (index < 0)
			{
				return;
			}

			_stateInfos.RemoveAt(index);
		} 
		else 
		{
			if (_stateInfos.Count > 0)
			{
				_stateInfos.RemoveAt(_stateInfos.Count - 1);
			}
		}

		if (_stateInfos.Count <= 0)
		{
			Logger.Error("Camera State stack is empty");
			return;
		}

		ChangeStateInternal(_stateInfos[_stateInfos.Count - 1]);

		// This mismatch is logged when the new top could not be loaded, since _data then still
		// holds the earlier state.
		if (_stateInfos[_stateInfos.Count - 1] != _data.name)
		{
			Logger.Error("Pop state '{0}' error, top state '{1}', current state '{2}'", state, _stateInfos[_stateInfos.Count - 1], _data.name);
		}
	}

	public void ClearState()
	{
		_stateInfos.Clear();
	}

	private bool ChangeStateInternal(string state, bool rightNow = false)
	{
		// Re-applying the current state returns false, so ChangeState and PushState record nothing
		// in the stack for it.
		if (_data != null && _data.name == state)
		{
			return false;
		}

        ConfigCameraData d = ConfigCameraDataMgr.Get(state);

		if (d == null)
		{
			Logger.Error("ConfigCameraData is null by {0}", state);
			return false;
		}

		_data = d;

		if ((_data.motion & 0x1) != 0)
		{
            _posPather.SetParms(_data.pos_v3s, _data.duration);
		}
		if ((_data.motion & 0x2) != 0)
		{
            _lookatPather.SetParms(_data.lookat_v3s, _data.duration);
		}

		_transitionTime = 0f;

		// A zero transition must snap here, because the speed formula below would divide by it.
		if (rightNow || _data.transition == 0)
		{
			SetupTargetTransform(true);
			_fov.val = d.fov;
			_fov.time = 0;
			
			_position.val = d.pos_v3s[0];
			_position.time = 0;
			
			_lookat.val = d.lookat_v3s[0];
			_lookat.time = 0;
		}
		else
		{
			// Each speed is the remaining gap over the transition time, so going from a fov of 60
			// to 40 in 0.5 s gives 40 degrees per second.
			_fov.time = Mathf.Abs(_data.fov - _fov.val) / _data.transition;
			
			_position.time = (_data.pos_v3s[0] - _position.val).magnitude / _data.transition;
			
			_lookat.time = (_data.lookat_v3s[0] - _lookat.val).magnitude / _data.transition;
		}

		return true;
	}
}
