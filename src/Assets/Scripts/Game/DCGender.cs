/// <summary>
/// DC性别
/// </summary>
public enum DCGender {
    
    /// <summary>
    /// 未知
    /// </summary>
    DC_UNKNOWN       = 0,

    /// <summary>
    /// 男
    /// </summary>
    DC_MALE          = 1,

    /// <summary>
    /// 女
    /// </summary>
    DC_FEMALE        = 2,
}
