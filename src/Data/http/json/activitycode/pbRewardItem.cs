/// <summary>
/// Holds one reward entry: an item's base_id and its num count.
/// </summary>
public class pbRewardItem
{
    public pbRewardItem()
    {}

    public int base_id { get; set; }

    public int num { get; set; }
}
