/// <summary>
/// 每日任务 (存档)
/// </summary>
public class TaskData
{
    public int Reflesh_Task_TimeStamp;
    private int m_haveAddScoringMultiple;

    // 任务奖励的得分倍数
    public int HaveAddScoringMultiple
    {
        get { return m_haveAddScoringMultiple; }
        set {
            m_haveAddScoringMultiple = value;
            if (GameData.taskData == this && GameAction.scoringMultipleChangeAction != null) {
                GameAction.scoringMultipleChangeAction();
            }
        }
    }
}
