/// <summary>
/// 奖励界面类型
/// </summary>
public static class ConfigRewardDataMgr
{
    public enum RewardType
    {
        Diamond = 3,    //钻石购买: 显示当前计费点的礼包内容
    }
}
