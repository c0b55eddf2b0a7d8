/*
 * Score-upload request whose GetRequire renders its fields as a query string, percent-encoding the
 * two text fields.
 */
using UnityEngine;

public class SendScorePktReq : HttpPacketBase
{
    // 设备ID
    public string id;
    // 分数
    public int score;
    // 用户名
    public string name;
    // 头像
    public int image_id;

    public SendScorePktReq()
    {
        action_ = "sendrank?";
    }

    public override string GetRequire()
    {
        return "id=" + Escape(id) + "&score=" + score + "&name=" + Escape(name) + "&image_id=" + image_id;
    }

    private static string Escape(string value)
    {
        // Null or empty becomes empty; otherwise "a b&c" becomes "a%20b%26c".
        return string.IsNullOrEmpty(value) ? string.Empty : System.Uri.EscapeDataString(value);
    }
}
