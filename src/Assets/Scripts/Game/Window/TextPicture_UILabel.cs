using UnityEngine;
using System.Text.RegularExpressions;

// 图文混排标签：srcText 中的道具图标标记 [item=ID] 以道具名称显示
public class TextPicture_UILabel : UILabel
{
    private static readonly Regex ItemToken = new Regex(@"\[item=(\d+)\]");

    private string m_srcText;

    public string srcText
    {
        get { return m_srcText; }
        set
        {
            m_srcText = value;
            text = value == null ? null : ItemToken.Replace(value, m =>
            {
                ConfigItemData item = ConfigItemDataMgr.Get(int.Parse(m.Groups[1].Value));
                return item != null ? item.name : string.Empty;
            });
        }
    }

    // 在 content 末尾写入道具图标标记
    public static void ReplaceItemId(int itemId, ref string content)
    {
        content += string.Format("[item={0}]", itemId);
    }
}
