/// <summary>
/// Slots of user_ship.port: [1] is the port the ship sails to.
/// </summary>
public enum REGION
{
    DEST = 1,
}
