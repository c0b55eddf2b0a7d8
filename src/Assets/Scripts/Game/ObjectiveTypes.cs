/// <summary>
/// 游戏目标类型（判断 任务、成就类别）
/// </summary>
public enum ObjectiveTypes
{
    /// <summary>
    /// The codes start at 101, and each new type needs its own number.
    /// </summary>
    Score = 101, //获得分数
    PickupItems = 102, //获得道具数
    Fly_distance = 103 //飞行距离
}
