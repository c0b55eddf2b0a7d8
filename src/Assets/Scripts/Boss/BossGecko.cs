/*
 * Runs the gecko boss as a per-frame state machine in Update, keyed on m_action. The boss first
 * retreats to a far spacing and waits. Attack() makes it close in, after which it plays three QTE
 * attack rounds. It then opens a counter QTE whose result either damages it or counts as a miss,
 * and afterwards it retreats again. m_airSpacing, shared by the Near and Far states, places the
 * boss along z relative to the camera target. Outside code feeds input through SetQTE and reads
 * IsQTE, IsSkipInput, isDead, isEnd and hpPercent.
 */
using UnityEngine;

/// <summary>
/// ボスゲッコー
/// </summary>
public class BossGecko : MonoBehaviour
{
	public Transform cachedTr;
	public Transform cachedTrHead;
	public Transform cachedTrSpine;

	/// <summary>
	/// 死亡しているかどうか
	/// </summary>
	public bool isDead
	{
		get
		{
			return m_hp <= 0;
		}
	}

	/// <summary>
	/// 終了しているかどうか
	/// </summary>
	public bool isEnd
	{
		get
		{
			return m_action == ActionTypes.End;
		}
	}

	/// <summary>
	/// HPの割合
	/// </summary>
	public float hpPercent
	{
		get
		{
			// Can drop below zero because each counter hit takes 35 HP, so 100→65→30→-5 gives
			// -0.05 after the third hit.
			return m_hp / (float)HpMax;
		}
	}

	/// <summary>
	/// These are z offsets from the camera target. Near and Far move at 30 units per second, so
	/// travelling between -25 and -10 takes 0.5 seconds.
	/// </summary>
	const float AirSpacingFar = -25.0f;
	const float AirSpacingNear = -10.0f;

	Animator m_animator = null;
	AnimatorStateInfo m_stateInfo;
	ActionTypes m_action = ActionTypes.None;
	float m_airSpacing = 0.0f;
	QTE m_QTE = new QTE();
	/// <summary>
	/// Counts finished attack rounds since the last approach. It is reset to 0 when Near reaches
	/// its spacing.
	/// </summary>
	int m_attackCount = 0;
	const int AttackCountMax = 3;
	int m_hp = HpMax;
	const int HpMax = 100;

	GameObject m_shadow = null;

	class AnimDef
	{
		public const string Idle = "idle";
		public const string Run = "run";
		public const string Drop = "drop";
		public const string AttackUp = "attack_up";
		public const string AttackDown = "attack_down";
		public const string AttackLeft = "attack_left";
		public const string AttackRight = "attack_right";
		public const string Hurt = "hurt";
		public const string Miss = "miss";
		public const string Die = "die";
	}

	/// <summary>
	/// アクションタイプ
	/// </summary>
	enum ActionTypes
	{
		None = 0,
		Appear1,        //出現中
		Run,            //走る
		Near,           //近い
		Far,            //遠い
		Attack1,        //攻撃１
		Attack2,        //攻撃２
		Detack1,        //デタック１
		Detack2,        //デタック２
		Idle,           //待機
		Hurt,           //被弾
		Miss,           //はずれ
		Disappear,      //消失中
		End,            //終了
    }

	void Awake()
	{
		m_animator = GetComponentInChildren<Animator>();
		m_action = ActionTypes.Appear1;
		m_airSpacing = 0.0f;
		
		// m_shadow stays null until this callback runs, which is why Update checks it before
		// moving the shadow.
		Singleton<AssetMgr>.Instance.LoadEffect("role_shadow_effect01", (GameObject prefab) =>
		{
			m_shadow = Utils.Instantiate(prefab, cachedTr);
			m_shadow.transform.localPosition = Vector3.zero;
			m_shadow.transform.localScale = Vector3.one * 12.0f;
		}, false);
	}

	void Start()
	{
	}

	void OnDestroy()
	{
	}

	void Update()
	{
		if (Player.Instance == null)
		{
			return;
		}

		// The boss is pinned to x=0, y=0 and camera z plus spacing only before Disappear, so
		// during the death animation and End it stays where it last was.
		if (m_action < ActionTypes.Disappear)
		{
			cachedTr.position = new Vector3(0.0f, 0.0f, CameraController.Instance.targetTransform.position.z + m_airSpacing);
		}

		if (m_shadow != null)
		{
			// The shadow follows the boss on the ground plane, just above y=0.
			m_shadow.transform.position = new Vector3(cachedTr.position.x, 0.1f, cachedTr.position.z);
		}

		m_stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);

		if (m_action == ActionTypes.Appear1)
		{
			// Appear1 switches straight to Far, so the boss first backs off to the far spacing.
			m_action = ActionTypes.Far;
		}
		else if (m_action == ActionTypes.Run)
		{
			if (!m_stateInfo.IsName(AnimDef.Run))
			{
				PlayAnim(AnimDef.Run);
			}

			// Run holds at far spacing until Attack() switches to Near, or goes to Idle if the
			// player dies.
			if (Player.Instance.isDead)
			{
				m_action = ActionTypes.Idle;
			}
		}
		else if (m_action == ActionTypes.Near)
		{
			if (!m_stateInfo.IsName(AnimDef.Run))
			{
				PlayAnim(AnimDef.Run);
			}

			m_airSpacing += Time.deltaTime * 30.0f;
			// The clamp makes the >= test hit exactly. For example, from -25 it reaches -10 after
			// 0.5 seconds.
			m_airSpacing = Mathf.Min(m_airSpacing, AirSpacingNear);
			if (m_airSpacing >= AirSpacingNear)
			{
				m_action = ActionTypes.Attack1;
				m_attackCount = 0;
				{
					// When a prompt starts, time slows to 0.1 and the HUD shows the prompt. This
					// handler stays installed for every later QTE.
					m_QTE.handleStart = (QTE.Types type) =>
					{
						Time.timeScale = 0.1f;
						SingletonWindow<HUDWindow>.Instance.ShowQTE(type);
					};
				}
				// This camera state is popped once Far reaches the far spacing or the death
				// animation ends.
				CameraController.Instance.PushState(CameraController.StateDef.BossAttack, false);
			}
		}
		else if (m_action == ActionTypes.Far)
		{
			if (!m_stateInfo.IsName(AnimDef.Run))
			{
				PlayAnim(AnimDef.Run);
			}

			m_airSpacing -= Time.deltaTime * 30.0f;
			m_airSpacing = Mathf.Max(m_airSpacing, AirSpacingFar);
			if (m_airSpacing <= AirSpacingFar)
			{
				if (Player.Instance.isDead)
				{
					m_action = ActionTypes.Idle;
				}
				else
				{
					m_action = ActionTypes.Run;
				}

				CameraController.Instance.PopState(CameraController.StateDef.BossAttack);
			}
		}
		else if (m_action == ActionTypes.Attack1)
		{
			// Attack1 lasts one frame: it sets up the round and hands over to Attack2 on the next
			// frame.
			m_action = ActionTypes.Attack2;

			{
				m_QTE.handleEnd = (QTE.Types type1, QTE.Types type2) =>
				{
					// Restores normal time, hides the prompt by passing Max and shows whether the
					// input matched.
					Time.timeScale = 1.0f;

					SingletonWindow<HUDWindow>.Instance.ShowQTE(QTE.Types.Max);
					SingletonWindow<HUDWindow>.Instance.ShowQTEStatus(type1, type1 == type2);

					if (type1 != type2)
					{
						// A wrong input hurts the player. In task mode this is scaled, so with
						// damage_mul 1.5 it becomes -300.
						int damage = -200;
						if (Module<KupaoModeMgr>.Instance.taskMode)
						{
							var task = Module<KupaoModeMgr>.Instance.To<KupaoModeTask>();
							damage = (int)(damage * task.dungeonData.damage_mul);
						}

						Item.TryDie(damage, false);
					}
				};
			}
			{
				// 上下左右のタイミングを設定
				m_QTE.SetTime(QTE.Types.Up, 0.612f, 0.756f);
				// All four directions open at 0.612 and close at different points.
				m_QTE.SetTime(QTE.Types.Down, 0.612f, 0.774f);
				m_QTE.SetTime(QTE.Types.Left, 0.612f, 0.954f);
				m_QTE.SetTime(QTE.Types.Right, 0.612f, 0.90f);
			}
			QTE.Types type = QTE.Types.Max;
			switch (Utils.Rnd(0, 3))
			{
				case 0:
					type = QTE.Types.Up;
					break;
				case 1:
					type = QTE.Types.Down;
					break;
				case 2:
					// The side prompt follows the player's track: -1 gives Left, 1 gives Right,
					// any other value picks at random.
					if (Player.Instance.targetTrack == -1)
					{
						type = QTE.Types.Left;
					}
					else if (Player.Instance.targetTrack == 1)
					{
						type = QTE.Types.Right;
					}
					else
					{
						type = Utils.RndBool() ? QTE.Types.Left : QTE.Types.Right;
					}
					break;
			}

			m_QTE.Start(type);

			// Switching back to run means Attack2's IsName check fails on its first frame, so the
			// attack animation starts fresh.
			PlayAnim(AnimDef.Run);
		}
		else if (m_action == ActionTypes.Attack2)
		{
            string animName = string.Empty;
            string effectName = string.Empty;
			// Each attack animation is the mirror of the prompt, so an Up prompt plays
			// attack_down.
			switch (m_QTE.type)
			{
				case QTE.Types.Up:
					{
                        animName = AnimDef.AttackDown;
                        effectName = "role_gekoattack_down";
                    }
					break;
				case QTE.Types.Down:
					{
                        animName = AnimDef.AttackUp;
                        effectName = "role_gekoattack_up";
					}
					break;
				case QTE.Types.Left:
					{
                        animName = AnimDef.AttackRight;
                        effectName = "role_gekoattack_right";
					}
					break;
				case QTE.Types.Right:
					{
                        animName = AnimDef.AttackLeft;
                        effectName = "role_gekoattack_left";
					}
					break;
			}

			if (!m_stateInfo.IsName(animName))
			{
				// Played only on the first frame of the round, together with a pooled effect
				// parented to the boss that is freed after 3.0.
				PlayAnim(animName);
                Singleton<AssetMgr>.Instance.LoadEffect(effectName,
                    (GameObject prefab) =>
                    {
                        var obj = Singleton<CachePools>.Instance.Alloc(prefab, cachedTr);
                        obj.transform.localPosition = Vector3.zero;
                        obj.transform.localRotation = Quaternion.identity;
                        Utils.BindAutoFreePools(obj, 3.0f, null);
                    }, true);
            }
			else if (m_stateInfo.normalizedTime >= 1.0f)
			{
				if (Player.Instance.isDead)
				{
					m_action = ActionTypes.Idle;
				}
				else
				{
					// Each finished animation counts one round. Counts 1 and 2 loop back to
					// Attack1, and 3 goes to the counter phase.
					++m_attackCount;
					if (m_attackCount >= AttackCountMax)
					{
						m_action = ActionTypes.Detack1;
					}
					else
					{
						m_action = ActionTypes.Attack1;
					}
				}
			}

			// Ticks the QTE every frame of the round so its timing advances.
			m_QTE.Update();
		}
		else if (m_action == ActionTypes.Detack1)
		{
			m_action = ActionTypes.Detack2;

			// Starts the counter phase: the player attacks, and a Max-type QTE opens with a window
			// of 0.13 to 0.8.
			Player.Instance.Attack();

			{
				m_QTE.handleEnd = (QTE.Types type1, QTE.Types type2) =>
				{
					Time.timeScale = 1.0f;

					SingletonWindow<HUDWindow>.Instance.ShowQTE(QTE.Types.Max);
					SingletonWindow<HUDWindow>.Instance.ShowQTEStatus(type1, type1 == type2);

					if (type1 != type2)
					{
						// A wrong input only leads to the miss animation and a retreat, with no HP
						// loss.
						m_action = ActionTypes.Miss;
					}
					else
					{
						// A correct input costs 35 HP, so the third successful counter (30→-5)
						// kills the boss. Both outcomes play the same hit sound, then a different
						// voice line after a 500.0 delay.
						m_hp -= 35;
						if (isDead)
						{
							SoundManager.PlayAudio("b_shouji");
							Scheduler.RegisterEvent(500.0f, new FunctionPointer(() =>
							{
								SoundManager.PlayVoice("b_jifei");
							}));
							m_action = ActionTypes.Disappear;
						}
						else
						{
							SoundManager.PlayAudio("b_shouji");
							Scheduler.RegisterEvent(500.0f, new FunctionPointer(() =>
							{
								SoundManager.PlayVoice("b_shibai");
							}));
							m_action = ActionTypes.Hurt;
						}
					}
				};
			}
			{
				m_QTE.SetTime(QTE.Types.Max, 0.13f, 0.8f);
			}
			m_QTE.Start(QTE.Types.Max);
		}
		else if (m_action == ActionTypes.Detack2)
		{
			switch (m_QTE.type)
			{
				case QTE.Types.Up:
					{
					}
					break;
				case QTE.Types.Down:
					{
					}
					break;
				case QTE.Types.Left:
					{
					}
					break;
				case QTE.Types.Right:
					{
					}
					break;
			}

			// Only this tick matters here; the phase lasts until handleEnd sets Miss, Hurt or
			// Disappear.
			m_QTE.Update();
		}
		else if (m_action == ActionTypes.Idle)
		{
			if (!m_stateInfo.IsName(AnimDef.Idle))
			{
				PlayAnim(AnimDef.Idle);
			}

			// Idle waits for the player to be alive again, then retreats to Far.
			if (!Player.Instance.isDead)
			{
				m_action = ActionTypes.Far;
			}
		}
		else if (m_action == ActionTypes.Hurt)
		{
			if (!m_stateInfo.IsName(AnimDef.Hurt))
			{
				PlayAnim(AnimDef.Hurt);
			}
			else if (m_stateInfo.normalizedTime >= 1.0f)
			{
				// After the hurt animation the boss retreats, and another Attack() call is needed
				// to start the next approach.
				m_action = ActionTypes.Far;
			}
		}
		else if (m_action == ActionTypes.Miss)
		{
			if (!m_stateInfo.IsName(AnimDef.Miss))
			{
				PlayAnim(AnimDef.Miss);
			}
			else if (m_stateInfo.normalizedTime >= 1.0f)
			{
				m_action = ActionTypes.Far;
			}
		}
		else if (m_action == ActionTypes.Disappear)
		{
			if (!m_stateInfo.IsName(AnimDef.Die))
			{
				PlayAnim(AnimDef.Die);
			}
			else if (m_stateInfo.normalizedTime >= 1.0f)
			{
				// Once the death animation finishes, isEnd turns true and the boss-attack camera
				// state is popped.
				m_action = ActionTypes.End;

				CameraController.Instance.PopState(CameraController.StateDef.BossAttack);
			}
		}
		else if (m_action == ActionTypes.End)
		{
		}
	}

	/// <summary>
	/// アニメーションを再生
	/// </summary>
	/// <param name="stateName">アニメーション名</param>
	void PlayAnim(string stateName)
	{
		// An empty name is ignored, so a null or empty name never reaches the Animator.
		if (string.IsNullOrEmpty(stateName))
		{
			return;
		}

		// Playing from time 0 and then calling Update(0) applies the state at once, so the
		// refreshed m_stateInfo already names the new animation for the checks later in this
		// frame.
		m_animator.Play(stateName, -1, 0.0f);
		m_animator.Update(0.0f);

		m_stateInfo = m_animator.GetCurrentAnimatorStateInfo(0);
	}

	/// <summary>
	/// 出現
	/// </summary>
	public void Appear()
	{
		m_action = ActionTypes.Appear1;
	}

	/// <summary>
	/// 攻撃
	/// </summary>
	public void Attack()
	{
		// This overrides whatever state the boss is in and starts the approach from the current
		// spacing.
		m_action = ActionTypes.Near;
	}

	public void SetQTE(QTE.Types type)
	{
		// Forwards the player's chosen direction to the QTE, which ends it and calls whichever
		// handleEnd the current phase installed.
		m_QTE.End(type);
	}

	public bool IsQTE()
	{
		return m_QTE.isStarted;
	}

	/// <summary>
	/// 入力のスキップが可能かどうか
	/// </summary>
	/// <returns>入力を受け取るかどうか</returns>
	public bool IsSkipInput()
	{
		// Input is skipped during round setup, during Attack2 before its QTE has started, and
		// throughout the counter phase.
		if (m_action == ActionTypes.Attack1 || ((m_action == ActionTypes.Attack2) && !m_QTE.isStarted))
		{
			return true;
		}
		if (m_action == ActionTypes.Detack1 || m_action == ActionTypes.Detack2)
		{
			return true;
		}
		return false;
	}
}
