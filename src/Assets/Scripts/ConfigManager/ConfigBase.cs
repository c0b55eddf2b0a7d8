/// <summary>
/// 配置表记录基类
/// </summary>
public class ConfigBase
{
}
