/*
 * Drives a city character with two animators: the root one plays the In, Out, Out2 and Stay
 * states, and the first child's one plays run, born and the two idle states. Update watches the
 * child animator; once the current idle has played past one full loop, ChangeOtherIdle picks the
 * next idle, shows its matching effects and restarts both animators. PlayIn and the PlayOut
 * methods clear idle, so no idle switching happens during those states. outEnd activates
 * nextCityPlayer and starts its In state.
 */
using UnityEngine;
using System.Collections.Generic;

public class CityPlayer : MonoBehaviour
{
	private Animator animator;
	private Animator _animator;
	public CityPlayer nextCityPlayer;
	public GameObject shadow;
	
	private bool isStart = false;
	private List<string> idles = new List<string>();
	private string idle = string.Empty;
	
    public static readonly string Born = "Base Layer.born";
	public static readonly string Idle = "Base Layer.idle";
	public static readonly string Run = "Base Layer.run";
	public static readonly string In = "Base Layer.in";
	public static readonly string Out = "Base Layer.out";
	public static readonly string Out2 = "Base Layer.out2";
	public static readonly string Stay = "Base Layer.stay";
	
	public List<GameObject> idle01_effects = new List<GameObject>();
	public List<GameObject> idle02_effects = new List<GameObject>();
	public List<GameObject> other_effects = new List<GameObject>();
	
	public Animation idle02_animation = new Animation();
	
	private void Awake () 
	{
		animator = gameObject.GetComponent<Animator> ();
		// Needs at least one child; the idle and born states below are played on this animator.
		_animator = gameObject.transform.GetChild(0).gameObject.GetComponent<Animator>();
		idles.Add("Base Layer.idle_01");
		idles.Add("Base Layer.idle_02");
	}
	
	private void Update ()
	{
		// idle is empty during the In and Out states. normalizedTime above 1 means the state has
		// played past its first full loop.
		if (!idle.Equals(string.Empty) && IsPlayFinished(idle))
		{
			ChangeOtherIdle();
		}
	}
	
	/// <summary>
	/// Sets isStart so that ChangeOtherIdle plays idle_02 first, then marks the switch window as
	/// done loading.
	/// </summary>
	private void inEnd()
	{
		isStart = true;
		idle = idles[1];
		ChangeOtherIdle();
		
		if (SingletonWindow<SwitchWindow>.Instance != null)
		{
			SingletonWindow<SwitchWindow>.Instance.LoadDone = true;
		}
	}
	
	private void outEnd()
	{
		if (nextCityPlayer != null)
		{
			nextCityPlayer.gameObject.SetActive(true);
			// Places the next character far off along x before its In state plays.
			nextCityPlayer.transform.localPosition = new Vector3(999, 0, 0);
			
			nextCityPlayer.GetComponent<CityPlayer>().PlayIn();
		}
		
		gameObject.SetActive(false);
	}
	
	public void PlayIn()
	{
		animator.Play (In, 0, 0);
		_animator.Play (Run, 0, 0);
		
		HideAllEffect();
		
		idle = string.Empty;
		
		Transform levelupEffect = transform.Find("role_huluwalvup_effect01");
		if (levelupEffect != null)
		{
			levelupEffect.gameObject.SetActive(false);
		}
	}
	
	public void PlayOut()
	{
		animator.Play (Out, 0, 0);
		_animator.Play (Run, 0, 0);
		
		HideAllEffect();
		
		idle = string.Empty;
	}
	
	public void PlayOut2()
	{
		animator.Play (Out2, 0, 0);
		_animator.Play (Run, 0, 0);
		
		HideAllEffect();
		
		idle = string.Empty;
	}
	
	private bool IsPlaying (string stateName)
	{
		return _animator.GetCurrentAnimatorStateInfo (0).IsName (stateName);
	}

	private bool IsPlayFinished (string stateName)
	{
		AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo (0);
		return info.IsName(stateName) && info.normalizedTime > 1;
	}

	/// <summary>
	/// Choice order: right after a start, idle_02; after idle_02, always idle_01; otherwise
	/// Range(0, 100) below 55 gives idle_01, so idle_01 comes 55% of the time and idle_02 45%.
	/// CrossFade with zero duration and time 0 restarts both states at once.
	/// </summary>
	private void ChangeOtherIdle()
	{
		if (isStart)
		{
			idle = idles[1];
			isStart = false;
		}
		else if (idle.Equals(idles[1]))
		{
			idle = idles[0];
		}
		else
		{
			int c = UnityEngine.Random.Range(0, 100);
			if (c < 55)
			{
				idle = idles[0];
			}
			else
			{
				idle = idles[1];
			}
		}
		
		if (idle.Equals(idles[0]))
		{
			PlayIdle01Effect();
		}
		else
		{
			PlayIdle02Effect();
		}
		
		_animator.CrossFade (idle, 0, 0, 0);
		animator.CrossFade (Stay, 0, 0, 0);
	}
	
	/// <summary>
	/// Resets the pose and plays the born state; isStart makes the idle chosen after born finishes
	/// idle_02.
	/// </summary>
	public void PlayerBorn ()
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		
		isStart = true;
		idle = Born;
		
		HideAllEffect();
		
		_animator.CrossFade (idle, 0, 0, 0);
		animator.CrossFade (Stay, 0, 0, 0);
	}
	
	/// <summary>
	/// Turns off both idle effect sets, stops idle02_animation and resets the child's scale, so the
	/// next idle starts from a neutral state.
	/// </summary>
	private void HideAllEffect()
	{
		for (int i = 0; i < idle01_effects.Count; i++)
		{
			idle01_effects[i].SetActive(false);
		}
		
		for (int i = 0; i < idle02_effects.Count; i++)
		{
			idle02_effects[i].SetActive(false);
		}
		
		if (idle02_animation != null)
		{
			idle02_animation.Stop();
		}
		
		_animator.transform.localScale = Vector3.one;
	}
	
	public void ActiveOtherEffect (bool active)
	{
		for (int i = 0; i < other_effects.Count; i++)
		{
			other_effects[i].SetActive(active);
		}
	}
	
	private void PlayIdle01Effect()
	{
		for (int i = 0; i < idle01_effects.Count; i++)
		{
			idle01_effects[i].SetActive(true);
			ParticleSystem[] ps = idle01_effects[i].GetComponentsInChildren<ParticleSystem>();
			for (int j = 0; j < ps.Length; j++)
			{
				// Stop then Play restarts each particle system from the beginning, even if it was
				// already playing.
				ps[j].Stop();
				ps[j].Play();
			}
		}
		
		for (int i = 0; i < idle02_effects.Count; i++)
		{
			idle02_effects[i].SetActive(false);
		}
		
		if (idle02_animation != null)
		{
			idle02_animation.Stop();
		}
		
		_animator.transform.localScale = Vector3.one;
	}
	
	public void ShowShadow(bool show)
	{
		if (shadow != null)
		{
			shadow.SetActive(show);
		}
	}
	
	private void PlayIdle02Effect()
	{	
		for (int i = 0; i < idle01_effects.Count; i++)
		{
			idle01_effects[i].SetActive(false);
		}
		
		for (int i = 0; i < idle02_effects.Count; i++)
		{
			idle02_effects[i].SetActive(true);
			ParticleSystem[] ps = idle02_effects[i].GetComponentsInChildren<ParticleSystem>();
			for (int j = 0; j < ps.Length; j++)
			{
				ps[j].Stop();
				ps[j].Play();
			}
		}
		
		if (idle02_animation != null)
		{
			idle02_animation.Stop();
			// Stopping first makes the animation replay from its beginning.
			idle02_animation.Play();
		}
		
		_animator.transform.localScale = Vector3.one;
	}
}
