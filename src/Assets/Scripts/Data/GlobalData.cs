/// <summary>
/// 玩家主数据 (存档)
/// </summary>
public class GlobalData
{
    public int curPlayerId;
    public int lastAddTiliTime;
    public int doublegold_infinite;
    public int bless_task;
    public int bless_infinite;
    public int canModifyName = 1;
    public int lastRank;
    public string name;

    private int m_tili;
    private int m_tili_infinite;

    // 体力
    public int tili
    {
        get { return m_tili; }
        set { m_tili = value; TiliChange(); }
    }

    // 无限体力 0/1
    public int tili_infinite
    {
        get { return m_tili_infinite; }
        set { m_tili_infinite = value; TiliChange(); }
    }

    // 所有角色加的生命
    public int allPlayerAddLife
    {
        get { return ConfigTengDataMgr.GetCurAddLife(); }
    }

    // 得分倍数, 至少为1
    public int scoringMultiple
    {
        get { return 1 + ConfigTengDataMgr.GetCurAddScoringMultiple() + GameData.taskData.HaveAddScoringMultiple; }
    }

    // 每局可满血复活次数
    public int everyGameCanReFullLife
    {
        get { return ConfigTengDataMgr.GetReFullLifeTimes(); }
    }

    private void TiliChange()
    {
        if (GameData.globalData == this && GameAction.tiliChangeAction != null) {
            GameAction.tiliChangeAction(m_tili, m_tili_infinite);
        }
    }
}
