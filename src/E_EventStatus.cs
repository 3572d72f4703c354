/// <summary>
/// The server's event status numbers.
/// </summary>
public enum E_EventStatus
{
    Wait = 0,
    Start = 1,
    End = 2
}
