//Shown by name in the server list, sent as a number
public enum GameType
{
    Deathmatch,
    TeamDeathmatch,
    CaptureTheFlag
}
