/*
 * Plays the boss attack sound when Attack is invoked.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BossGeckoSound : MonoBehaviour
{
	void Attack()
	{
		SoundManager.PlayAudio("b_gongji");
	}
}
