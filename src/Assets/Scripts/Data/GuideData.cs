/// <summary>
/// 新手引导进度 (存档)
/// </summary>
public class GuideData
{
    public int guide_id;
}
