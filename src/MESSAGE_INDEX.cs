/// <summary>
/// msg_index values of alarms and news.
/// </summary>
public class MESSAGE_INDEX
{
    public enum NEW_ALARM
    {
        LONG_CONTRACT_NOT_START = 1,
        LONG_CONTRACT_NOT_ENOUGH = 3,
    }

    // News up to SUBTRACT_EVENT_4 are shown once their date has come (free mode); later ones
    // only on their day. Port news: 1 = port opened.
    public enum NEW_NEWS_SHIP
    {
        SUBTRACT_EVENT_4 = 5,
    }

    public enum NEW_NEWS_PORT
    {
        HAPPEN_STRIKE = 13,
        END_STRIKE = 14,
    }
}
