/// <summary>
/// Argument of GameTimer.StopTimer: HOUR also saves the play time to the server.
/// </summary>
public enum UPDATE_TYPE
{
    MIN = 0,
    HOUR = 1,
}
