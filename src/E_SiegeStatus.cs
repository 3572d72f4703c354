/// <summary>
/// The server's siege status numbers; Wait is the state before the start.
/// </summary>
public enum E_SiegeStatus
{
    Wait = 0,
    Start = 1,
    End = 2
}
