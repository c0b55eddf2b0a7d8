/// <summary>
/// Plain row record; ConfigSkillDataMgr keys these by id and matches job and open_lv in its
/// searches.
/// </summary>
public class ConfigSkillData : ConfigBase
{
	public int			id;
	public string		name;
	public int			type;
	public int			passive_type;
	public	int			job;
	public int			open_lv;
	public float		duration;
	public float		cooldown;
	public int			flags;
	public int[]		buffs;
	public int			buff_flags;
	public string		desc;
	public string		icon;
	public int			ui_pos;
	public string		snd;
	public string		effect;
}
