/// <summary>
/// World map sizes.
/// </summary>
public class MapInfo
{
    public enum PORT
    {
        NUM = 90,
    }
}
