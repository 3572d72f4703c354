/// <summary>
/// The store the build sells through, sent to the server as an int.
/// </summary>
public enum E_StoreType
{
}
