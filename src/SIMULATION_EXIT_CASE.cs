/// <summary>
/// Why GameTimer ends play after the server's reply.
/// </summary>
public enum SIMULATION_EXIT_CASE
{
    NONE = 0,
    EXIT_BUTTON = 1,
    RELOGIN = 2,
    APP_EXIT = 3,
}
