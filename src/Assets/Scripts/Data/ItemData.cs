/// <summary>
/// 道具数据 (存档)
/// </summary>
public class ItemData
{
    public int id;
    public int num;

    public ItemData() { }

    public ItemData(int id, int num)
    {
        this.id = id;
        this.num = num;
    }
}
