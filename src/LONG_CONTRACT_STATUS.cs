/// <summary>
/// user_long_contract.status. The code also uses 1 running, 2 complete and 3 failed as literals.
/// </summary>
public enum LONG_CONTRACT_STATUS
{
    WAITING_FOR_START = 0,
}
