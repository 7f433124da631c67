/// <summary>
/// Message box texts shown by GameManager (indices of the message table).
/// </summary>
public enum MESSAGE
{
    UPDATE_APP = 10,
    ON_MAINTENANCE = 11,
    DUPLICATE_LOGIN = 15,
    MAINTENANCE_START_CALL = 16,
    BANKRUPT_CAUTION = 44,
    PLAY_TIME_END = 46,
    SKIPPED_W_MSG = 48,
}
