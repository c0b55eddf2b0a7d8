/// <summary>
/// Row record; ConfigTengDataMgr sums effect by type and id threshold.
/// </summary>
public class ConfigTengData : ConfigBase
{
	public  int		id;
	public	int		type;
	public  int		effect;		// 影响幅度
	public	string	tip;		// 说明
}
