/// <summary>
/// 计费点购买记录 (存档)
/// </summary>
public class PurchaseData
{
    public int purchase_id;
    public int buy_timestamp;
    public int buy_num;

    public PurchaseData() { }

    public PurchaseData(int purchase_id, int buy_timestamp, int buy_num)
    {
        this.purchase_id = purchase_id;
        this.buy_timestamp = buy_timestamp;
        this.buy_num = buy_num;
    }
}
