using System;

/// <summary>
/// 回调行为
/// </summary>
public static class GameAction
{
    /// <summary>
    /// 道具数量变化
    /// </summary>
    /// <value>The item change action.</value>
    public static Action<int, int> itemChangeAction = null;

    /// <summary>
    /// 角色衣服数量变化
    /// </summary>
    /// <value>The player change action.</value>
    public static Action<int, int> playerChangeAction = null;

    /// <summary>
    /// 装扮模型发生替换
    /// </summary>
    /// <value>The switch player action.</value>
    public static Action<int> switchPlayerAction = null;

    /// <summary>
    /// 副本改变回调
    /// </summary>
    public static Action dungeonChangeAction = null;

    /// <summary>
    /// 体力改变回调
    /// </summary>
    public static Action<int, int> tiliChangeAction = null;

    /// <summary>
    /// 得分倍数改变回调
    /// </summary>
    /// <value>The scoring multiple change action.</value>
    public static Action scoringMultipleChangeAction = null;
    
    /// <summary>
    /// 任务改变回调
    /// </summary>
    /// <value>The task change action.</value>
    public static Action taskChangeAction = null;

    /// <summary>
    /// 统计任务改变回调
    /// </summary>
    public static Action taskComputeAction = null;

    /// <summary>
    /// 提示信息改变回调
    /// </summary>
    public static Action giftBagChangeAction = null;

}
