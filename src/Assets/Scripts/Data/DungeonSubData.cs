/// <summary>
/// 关卡星数 (存档)
/// </summary>
public class DungeonSubData
{
    public int dung_id;
    public int dung_st;

    public DungeonSubData() { }

    public DungeonSubData(int dung_id, int dung_st)
    {
        this.dung_id = dung_id;
        this.dung_st = dung_st;
    }
}
