/// <summary>
/// Plain row record whose id keys ConfigSignGiftDataMgr's lookup dictionary.
/// </summary>
public class ConfigSignGiftData : ConfigBase
{
	public int			id;
	public int			day;
	public int			item_id;
	public int			item_num;
	public int			type;
}
