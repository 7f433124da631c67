/// <summary>
/// Message box group used by GameTimer: a box with OK only.
/// </summary>
public enum SHOW_MB_TYPE
{
    OK = 1,
}
