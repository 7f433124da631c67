/// <summary>
/// Modes of ShipModelView.changeShipModel besides 2 (shipyard) and 3 (regular route setup).
/// </summary>
public enum last_shipview_mode
{
    SHIP_PLAYER = 1,
}
