/// <summary>
/// Sound effects. Global loads Sound/effect/NAME for each member in this order and PlayEffect
/// indexes the list by the value, so members run 0..N-1 without gaps.
/// </summary>
public enum SFX
{
    ACTION_LIST,
    BID_RESULT_FAIL,
    BID_RESULT_SUCCESS,
    HELP,
    LOG_OUT,
    NEW_ALARM,
    NEW_MAIL,
    NEW_NEWS,
    NEW_REPORT,
    NORMAL_BUTTON,
    OPEN_WINDOW,
    SHIPYARD,
    SHIP_PORT_SELECT,
    SLIDING_WINDOW,
    SORT,
    TAB,
    TIME_CONTROL,
    TIME_START,
    TIME_STOP,
}
