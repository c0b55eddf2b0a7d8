/*
 * Pauses the run once and hands this step's guide config to GuideWindow when the player comes
 * within triggerDist. It acts only while GuideWindow reports a flying or Hama guide and stepId is
 * non-zero.
 */
using UnityEngine;

public class GuideStep : MonoBehaviour
{
    public int stepId;
    public float triggerDist;
    public bool isLastStep;

    ConfigGuideData _config;
    bool _triggered;

    Transform _cachedTr;

    void Awake()
    {
        _cachedTr = transform;
        // Looked up once in Awake, so stepId must already be set on the component before the
        // object awakes.
        _config = ConfigGuideDataMgr.Get(stepId);
    }

    void Update()
    {
        if (Player.Instance == null || stepId == 0)
            return;

        if (!GuideWindow.HasFlyingGuide && !GuideWindow.HasHamaGuide)
            return;

        if (!_triggered)
        {
            if ((Player.Instance.cachedTr.position - _cachedTr.position).magnitude <= triggerDist)
            {
                // Set before the guide starts, so a step can fire only once per object, even if
                // the player stays in range.
                _triggered = true;

                Module<KupaoModeMgr>.Instance.KupaoMode.Pause(true, pauseCamera: true);

                SingletonWindow<GuideWindow>.Instance.CurrentNewbieGuideId = stepId;
                SingletonWindow<GuideWindow>.Instance.DoFlyingGuide(_config);
            }
        }
    }
}
