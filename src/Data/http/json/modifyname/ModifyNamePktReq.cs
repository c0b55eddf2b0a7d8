/*
 * Request packet for modifyname? whose query string carries id, name and image_id. id and name are
 * URL-escaped, so a null value for either one throws.
 */
using CodeTitans.JSon;

public class ModifyNamePktReq : HttpPacketBase
{
    public string id;   
    public string name;
    public int image_id;

    public ModifyNamePktReq()
    : base()
    {
        action_ = "modifyname?";
    }

    public override string GetRequire()
    {
        return "id=" + System.Uri.EscapeDataString(id) + "&name=" + System.Uri.EscapeDataString(name) + "&image_id=" + image_id;
    }
}
