//Packets of the game server, sent as the first byte
public enum PacketID : byte
{
    PlayerJoin = 1,
    PlayerMove,
    PlayerShoot,
    PlayerWeapon,
    PlayerDie,
    PlayerRespawn,
    DamagePlayer
}
