/// <summary>
/// 最高分 (存档)
/// </summary>
public class ResultData
{
    public int LastKuapoHighScore;
    public int KuapoHighScoreTimestamp;
    public int LastLevelHighScore;
}
