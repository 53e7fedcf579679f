//A packet waiting to be sent to the game server
public class Response
{
    public PacketID PacketID;
    public string Body;

    public Response(PacketID packetId, string body)
    {
        PacketID = packetId;
        Body = body;
    }
}
