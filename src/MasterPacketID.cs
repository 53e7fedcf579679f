//Packets of the master server, sent as the first byte
public enum MasterPacketID : byte
{
    GetServers = 1
}
