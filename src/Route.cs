/// <summary>
/// Route limits: a ship line is drawn with up to this many legs per clone.
/// </summary>
public static class Route
{
    public const int Max_Ship_Route_Num = 3;
}
