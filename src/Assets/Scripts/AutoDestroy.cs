/*
 * Destroys its game object delayTime seconds after the component first starts.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public float delayTime;

    void Start()
    {
        Destroy(gameObject, delayTime);
    }
}
