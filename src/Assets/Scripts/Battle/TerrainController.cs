/*
 * Keeps a ring of piece controllers running: the first piece is built in Start, and when the
 * current piece ends, the next one (wrapping round) is built from its end position.
 */
using UnityEngine;
public class TerrainController : SceneController
{
    public static TerrainController Instance;
    public override Types type
    {
        get { return Types.Terrain; }
    }
    int m_curIdx = -1;
    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }
    void OnDestroy()
    {
        Instance = null;
    }

    protected override void Start()
    {
        base.Start();
        if(controllers.Length > 0)
        {
            // m_curIdx stays -1 when there are no controllers, and Update returns early in that
            // case.
            m_curIdx = 0;
            controllers[0].Create();
        }
    }

    protected override void Update()
    {
        base.Update();
        if (controllers.Length <= 0 || Player.Instance == null)
            return;
        if(controllers[m_curIdx].isEnd)
        {
            // With three controllers, index 2 wraps to 0.
            int nextIdx = (m_curIdx + 1) % controllers.Length;
            if (controllers[nextIdx].isEmpty)
            {
                // The next piece starts where the current one ends and is only built if it is
                // empty.
                controllers[nextIdx].startPos = controllers[m_curIdx].endPos;
                controllers[nextIdx].Create();
                if (controllers[nextIdx].isEmpty)
                {
                    Logger.Error("PieceController '{0}' is empty", controllers[nextIdx].name);
                }
            }
            // The index moves on only after the ended piece has become empty.
            if (controllers[m_curIdx].isEmpty)
            {
                m_curIdx = nextIdx;
            }
        }
    }
}
