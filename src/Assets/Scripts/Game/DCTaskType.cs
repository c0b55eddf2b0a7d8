/// <summary>
/// DC任务类型
/// </summary>
public enum DCTaskType {
    
    /// <summary>
    /// 新手任务
    /// </summary>
    DC_GuideLine      = 1,

    /// <summary>
    /// 主线任务
    /// </summary>
    DC_MainLine      = 2,

    /// <summary>
    /// 支线任务
    /// </summary>
    DC_BranchLine     = 3,

    /// <summary>
    /// 日常任务
    /// </summary>
    DC_Daily          = 4,

    /// <summary>
    /// 活动任务
    /// </summary>
    DC_Activity       = 5,

    /// <summary>
    /// 其它任务
    /// </summary>
    DC_Other          = 6,

}
