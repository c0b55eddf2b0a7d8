/*
 * Builds a ModifyNamePktAck from the JSON reply; is_modify_succeed is true only when status_code
 * equals StatusCodeDef.ModifyNameSucceed.
 */
using CodeTitans.JSon;

public class ModifyNamePktFactory : HttpPacketFactory
{
    public ModifyNamePktFactory(): base()

    {
    }

    public override HttpPacketBase Create(IJSonObject json)
    {
        ModifyNamePktAck http_packet_ack_ = new ModifyNamePktAck();
        http_packet_ack_.is_modify_succeed = json["status_code"].Int32Value == StatusCodeDef.ModifyNameSucceed;

        return http_packet_ack_;
    }

    public override string GetPacketAction()
    {
        return "modifyname?";
    }
}
