/// <summary>
/// One tip row. type lists every loading screen that may show it.
/// </summary>
public class ConfigTipsData : ConfigBase
{
	public  int			id;
	public	int[]		type;		// 加载界面使用: 11=关卡 | 12=挑战 | 13=竞技 | 14=宝箱 | 15=PK领奖
	public	string		caption;	// 标题文本
	public	string		content;	// 提示文本
	public	int			num;
}
