/*
 * Each frame sets the object's rotation to the camera's rotation combined with its starting local
 * rotation. It uses the assigned camera or Camera.main, and skips frames when neither exists.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    public Camera camera;
    private Quaternion direction = new Quaternion();

    private void Start()
    {
        direction.x = transform.localRotation.x;
        direction.y = transform.localRotation.y;
        direction.z = transform.localRotation.z;
        direction.w = transform.localRotation.w;
    }

	private void Update () 
    {
        Camera cam = null;
        if (null != camera)
        {
            cam = camera;
        }
        else
        {
            cam = Camera.main;
            if (!cam) return;
        }

        transform.rotation = cam.transform.rotation * direction;
	}
}
