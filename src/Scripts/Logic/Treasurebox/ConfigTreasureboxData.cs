/// <summary>
/// Row record; weight_1 and weight_2 bias the manager's two random draws.
/// </summary>
public class ConfigTreasureboxData : ConfigBase
{
	public int			id;
	public int			item_id;
	public int			num;
	public int			item_type;
	public int			condition_type;
	public int			condition;
	public int			weight_1;
	public int			weight_2;
}
