/// <summary>
/// 已拥有的角色及其等级 (存档)
/// </summary>
public class PlayerData
{
    public int id;
    public int level;

    public PlayerData() { }

    public PlayerData(int id, int level)
    {
        this.id = id;
        this.level = level;
    }
}
