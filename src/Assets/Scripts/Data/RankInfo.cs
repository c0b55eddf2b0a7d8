/// <summary>
/// 排行榜一项 (存档)
/// </summary>
public class RankInfo
{
    public string name;
    public string device_id;
    public int score;
    public int image_id;
    public int rank;
}
