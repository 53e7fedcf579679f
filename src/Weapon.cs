//None is an unset choice; the game falls back to the M16
public enum Weapon
{
    None = 0,
    M16,
    AK47,
    Shotgun,
    SniperRifle,
    Rifle
}
