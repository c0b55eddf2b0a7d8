/// <summary>
/// 礼包弹出与购买记录 (存档)
/// </summary>
public class GiftBagData
{
    public string giftBagId;
    public int open_timestamp;
    public int open_times;
    public int buy_num;

    public GiftBagData() { }

    public GiftBagData(string giftBagId, int open_timestamp, int open_times, int buy_num)
    {
        this.giftBagId = giftBagId;
        this.open_timestamp = open_timestamp;
        this.open_times = open_times;
        this.buy_num = buy_num;
    }
}
