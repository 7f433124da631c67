/// <summary>
/// Counts and codes used while loading the user data.
/// </summary>
public class MyConstants
{
    public enum SHIP_TYPE
    {
        NUM = 21,
    }

    public enum ITEM
    {
        NUM = 13,
    }

    public enum PORT_WHARF_SIZE
    {
        NUM = 4,
    }

    public enum SHIP_LICENSE
    {
        NUM = 6,
    }

    public enum NEWS
    {
        NEW_RELEASE = 6,
    }

    public enum MESSAGE_TYPE
    {
        ONE = 1,
        THREE = 3,
    }
}
