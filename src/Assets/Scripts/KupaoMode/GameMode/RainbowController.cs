/*
 * Runs the rainbow stage: showing it builds the track, resets a timer and attaches a speed-line
 * effect, and once Duration seconds of updates pass it sets the mode's transmit to None. Hiding it
 * frees the effect, the dynamic objects and the track.
 */
using UnityEngine;

public class RainbowController : SceneController
{
    public static RainbowController Instance = null;

    private float m_seconds = 0;
    private GameObject m_speedLine = null;

    public override SceneController.Types type { get { return SceneController.Types.Rainbow; } }

    /// <summary>
    /// Stage length in seconds; Update compares the accumulated frame time with it.
    /// </summary>
    public override float Duration { get { return 20f; } }

    //=====================================================
    // Mono
    //=====================================================

    protected override void Awake()
    {
        base.Awake();

        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    protected override void Start()
    {
        base.Start();

        controllers[0].Show(false);
    }

    protected override void Update()
    {
        base.Update();

        // The counter keeps running past Duration, so transmit is set every frame until the stage
        // is hidden; only OnBegin resets it.
        m_seconds += Time.deltaTime;

        if (m_seconds >= Duration)
        {
            // 转场
            Module<KupaoModeMgr>.Instance.KupaoMode.transmit = IKupaoMode.TransmitTypes.None;
        }
    }

    //=====================================================
    // Private
    //=====================================================

    private void OnBegin()
    {
        controllers[0].Create();

        m_seconds = 0;

        Singleton<AssetMgr>.Instance.LoadEffect("role_sudux1_effect01", (GameObject prefab) =>
        {
            m_speedLine = Singleton<CachePools>.Instance.Alloc(prefab, LayerDefine.Instance.Effects3);
            m_speedLine.transform.localPosition = Vector3.zero;
        }, false);
    }

    private void OnEnd()
    {
        Utils.SafeDestroy(ref m_speedLine);

        ClearDynamicObjects();
        controllers[0].Clear();
    }

    protected override void OnShow(bool show)
    {
        base.OnShow(show);

        if (show)
        {
            OnBegin();
        }
        else
        {
            OnEnd();
        }
    }
}
