/*
 * Toggles a list of effect objects by index, all hidden on Awake. Play restarts the particle
 * systems under the chosen object, and indices at or past the list's count are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class CityPlayerEffect : MonoBehaviour
{
	public List<GameObject> effects = new List<GameObject>();
	
	private void Awake ()
	{
		HideAllEffect();
	}
	
	public void Play (int i)
	{
		if (i >= effects.Count)
		{
			return;
		}
		
		effects[i].SetActive(true);
		ParticleSystem[] ps = effects[i].GetComponentsInChildren<ParticleSystem>();
		for (int j = 0; j < ps.Length; j++)
		{
			ps[j].Stop();
			ps[j].Play();
		}
	}
	
	public void Stop (int i)
	{
		if (i >= effects.Count)
		{
			return;
		}
		
		effects[i].SetActive(false);
	}
	
	public void HideAllEffect ()
	{
		for (int i = 0; i < effects.Count; i++)
		{
			effects[i].SetActive(false);
		}
	}
}
