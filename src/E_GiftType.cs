/// <summary>
/// The server's gift_type number; only its number is used, to name the gift's text.
/// </summary>
public enum E_GiftType
{
}
