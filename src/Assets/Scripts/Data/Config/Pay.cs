/// <summary>
/// 支付渠道, 对应计费点表的platform字段
/// </summary>
public class Pay
{
    public enum PayEnum
    {
        appchina = 1,
    }
}
