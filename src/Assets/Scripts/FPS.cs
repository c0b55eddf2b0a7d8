/*
 * Shows frame rate and frame time on a label, updated about once per second of real time. Without
 * a label it disables itself in Start.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    public static FPS Instance;
    public UILabel InfoLabel;
    private float _updateInterval = 1.0f;

    private float _lastInterval;
    private int _frames = 0;

    public void Show(bool show)
    {
        InfoLabel.enabled = show;
        this.enabled = show;
    }
	
	void Start ()
    {
        if (null == InfoLabel)
        {
            this.enabled = false;
            return;
        }
	
        _lastInterval = Time.realtimeSinceStartup;
        _frames = 0;
	}

    void Update()
    {
        _frames++;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > _lastInterval + _updateInterval)
        {
            // Example: 45 frames over 1.5 s give 30 FPS and 1000 / 30 = 33.3 ms.
            float fps = _frames / (timeNow - _lastInterval);
            float ms = 1000.0f/Mathf.Max(fps, 0.00001f);
            InfoLabel.text = string.Format("{0:f1}ms {1:f2}FPS", ms, fps);
            _frames= 0;
            _lastInterval = timeNow;
        }
    }
}
