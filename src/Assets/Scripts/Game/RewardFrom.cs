/// <summary>
/// 奖励来源（RewardWindow的类型）
/// </summary>
public static class RewardFrom
{
    public const int BonusInLevel = 0;  // 副本奖励
}
