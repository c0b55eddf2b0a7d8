/// <summary>
/// Row record; ConfigTerrainDataMgr looks it up by id or name.
/// </summary>
public class ConfigTerrainData : ConfigBase
{
	public int		id;
	public string	name;
	public int[]	scenes;
}
