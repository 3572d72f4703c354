/// <summary>
/// Sent to the server as an int; the chat tabs are in this order.
/// </summary>
public enum E_ChatType
{
    World = 0,
    Clan = 1,
    Private = 2,
    Alliance = 3,
    Premium = 4
}
