/// <summary>
/// Background music for Global.PlayBGM: 0 is the looped title track, others rotate the game tracks.
/// </summary>
public enum BGM
{
    TITLE = 0,
    GAME_MAIN = 1,
}
