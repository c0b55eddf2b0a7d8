/// <summary>
/// 签到 (存档)
/// </summary>
public class SignData
{
    public int Login_Reward_TimeStamp;
    public int Login_Reward_Day;
    public int Login_Interrupt;
    public int Login_First_Flag;
    public int Buy_Player_Flag;
    public int Day_Reward_Flags;    // 第n天奖励领过一次: 第n位

    public int GetDayRewardFlag(int day)
    {
        return (Day_Reward_Flags >> day) & 1;
    }

    public void SetDayRewardFlag(int day, int flag)
    {
        Day_Reward_Flags = flag != 0 ? Day_Reward_Flags | (1 << day) : Day_Reward_Flags & ~(1 << day);
    }
}
