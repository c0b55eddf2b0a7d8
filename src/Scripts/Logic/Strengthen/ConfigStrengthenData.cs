/// <summary>
/// Row record whose id the manager reads as itemId * 1000 + lv.
/// </summary>
public class ConfigStrengthenData : ConfigBase
{
	public int			id;
	public int			item_id;
	public int			lv;
	public int[]		buff_id;
	public int			need_gold;
	public float		value;
	public int			open_type;
	public int			open_lv;
}
