/// <summary>
/// 玩家接口及体系
/// </summary>
public class User : Singleton<User> {

}

/// <summary>
/// 账号类型
/// 
/// DC中对应的类型
///
/// </summary>
public enum AccountType {
    /// <summary>
    /// Values 0–5 equal DCAccountType's, but TYPE1–TYPE10 are 11–20 here and 6–15 there. A plain
    /// cast between the two enums does not map the reserved types.
    /// </summary>
    ANONYMOUS       = 0,
    REGISTERED      = 1,
    SINA_WEIBO      = 2,
    QQ              = 3,
    QQ_WEIBO        = 4,
    ND91            = 5,
    TYPE1           = 11,
    TYPE2           = 12,
    TYPE3           = 13,
    TYPE4           = 14,
    TYPE5           = 15,
    TYPE6           = 16,
    TYPE7           = 17,
    TYPE8           = 18,
    TYPE9           = 19,
    TYPE10          = 20,
}

/// <summary>
/// 购买请求返回状态
/// </summary>
public enum BuyResult {
    /// <summary>
    /// The three outcomes a purchase request reports.
    /// </summary>
    Success     = 0,
    Fail        = 1,
    Interrupt   = 2
}
