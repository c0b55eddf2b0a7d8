using System.Collections.Generic;

/**
 * 游戏状态管理：按名字切换状态，每帧更新当前状态 */
public class GameStateMgr : Singleton<GameStateMgr>
{
    private List<GameState> m_states = new List<GameState>();
    private GameState m_current;

    public GameStateMgr()
    {
        m_states.Add(new GameState_Login());
        m_states.Add(new GameState_Main());
        m_states.Add(new GameState_Kupao());
        m_states.Add(new GameState_Task());
    }

    public void ChangeState(string name)
    {
        GameState next = m_states.Find(s => s.IsState(name));
        if (next == null)
        {
            Logger.Error("ChangeState: unknown state {0}", name);
            return;
        }
        Logger.Debug("ChangeState: {0}", name);
        Scheduler.Clear();
        if (m_current != null)
            m_current.OnExit();
        m_current = next;
        m_current.OnEnter();
    }

    public void Update()
    {
        if (m_current != null)
            m_current.Update();
    }
}
