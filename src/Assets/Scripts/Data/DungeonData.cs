/// <summary>
/// 当前关卡 (存档)
/// </summary>
public class DungeonData
{
    public int cur;
    public int Cur_StarReward_Lv;
}
