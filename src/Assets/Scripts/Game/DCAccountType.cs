/// <summary>
/// DC账号类型
/// </summary>
public enum DCAccountType {
    
    /// <summary>
    /// 匿名账号
    /// </summary>
    DC_Anonymous      = 0,

    /// <summary>
    /// 游客
    /// </summary>
    DC_Registered     = 1,

    /// <summary>
    /// 新浪微博
    /// </summary>
    DC_SianWeibo      = 2,

    /// <summary>
    /// QQ
    /// </summary>
    DC_QQ             = 3,

    /// <summary>
    /// 腾讯微博
    /// </summary>
    DC_TencentWeibo   = 4,

    /// <summary>
    /// 91账号
    /// </summary>
    DC_ND91           = 5,

    /// <summary>
    /// 预留1
    /// </summary>
    DC_Type1          = 6,

    /// <summary>
    /// 预留2
    /// </summary>
    DC_Type2          = 7,

    /// <summary>
    /// 预留3
    /// </summary>
    DC_Type3          = 8,

    /// <summary>
    /// 预留4
    /// </summary>
    DC_Type4          = 9,

    /// <summary>
    /// 预留5
    /// </summary>
    DC_Type5          = 10,

    /// <summary>
    /// 预留6
    /// </summary>
    DC_Type6          = 11,

    /// <summary>
    /// 预留7
    /// </summary>
    DC_Type7          = 12,

    /// <summary>
    /// 预留8
    /// </summary>
    DC_Type8          = 13,

    /// <summary>
    /// 预留9
    /// </summary>
    DC_Type9          = 14,

    /// <summary>
    /// 预留10
    /// </summary>
    DC_Type10         = 15,
}
