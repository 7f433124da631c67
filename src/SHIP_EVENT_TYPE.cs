/// <summary>
/// user_ship.event_type of a random ship event (2 is a port strike).
/// </summary>
public enum SHIP_EVENT_TYPE
{
    HIDDEN_FEE = 1,
    PIRATE_EMERGENCY = 3,
}
