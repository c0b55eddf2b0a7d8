/// <summary>
/// 道具类型
/// </summary>
public enum ItemType
{
    SpurtItem   = 1,    // 冲刺
    MagnetItem  = 2,    // 磁铁
    DoubleGold  = 3,    // 双倍金币
    DoubleScore = 4,    // 双倍分数
}
