/// <summary>
/// DC上报模式
/// </summary>
public enum DCReportMode {
    /// <summary>
    /// 默认上报模式，按照不同情况选择不同的服务器段上传
    /// </summary>
    DC_DEFAULT     = 1,
    /// <summary>
    /// 登录之后上传所有数据
    /// </summary>
    DC_AFTER_LOGIN = 2,
}
