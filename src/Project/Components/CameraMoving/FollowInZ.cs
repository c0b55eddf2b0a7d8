/*
 * Each frame, unless time is stopped or no Player exists, places this object at the player's
 * bounds centre, zeroing X or Y when its flag is set.
 */
using UnityEngine;

public class FollowInZ : MonoBehaviour
{
	public bool 		fixedXAxis;
	public bool 		fixedYAxis;

	Transform		cachedTr;

	private void Awake()
	{			
		cachedTr = transform;
	}

	private void Update()
	{
		if (Time.timeScale == 0.0f || null == Player.Instance)
		{
			return;
		}
        
		Vector3 tempV3 = Player.Instance.bounds.center;

		if (fixedXAxis)
		{
			tempV3.x = 0.0f;
		}

		if(fixedYAxis)
		{
			tempV3.y = 0.0f;
		}

		cachedTr.position = tempV3;
	}
}
