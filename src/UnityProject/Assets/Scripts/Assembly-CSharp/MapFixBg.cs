/*
 * Keeps a target at a fixed vertical offset from this object, holding the target's starting x and
 * z.
 */
using UnityEngine;

public class MapFixBg : MonoBehaviour {


    public Transform target;
    private float myposY;
    private float targetposY;
    private float DistanceY;
    private float targetposX;
    private float targetposZ;

	// Use this for initialization
	void Awake () {
        myposY = this.transform.localPosition.y;
        targetposY = target.localPosition.y;
        // Offset measured once, in local space, before any Update.
        DistanceY = myposY - targetposY;
        targetposX = target.localPosition.x;
        targetposZ = target.localPosition.z;
       
	}

    // Update is called once per frame
    void Update () {
        // Each frame the target follows this object's local y, minus the stored offset.
        target.localPosition = new Vector3(targetposX, this.transform.localPosition.y - DistanceY, targetposZ);
    }
}
