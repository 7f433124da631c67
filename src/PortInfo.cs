/// <summary>
/// Port sizes: pier levels 0..MAX_PIER_LEVEL-1 (total_income has one more slot), and the number of ports.
/// Global's field of the same name holds the ports themselves.
/// </summary>
public enum PortInfo
{
    MAX_PIER_LEVEL = 4,
    TOTAL_PORT_NUM = 90,
}
