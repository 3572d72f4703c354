/// <summary>
/// Siege table kind: a table of clans or of members.
/// </summary>
public enum E_SiegeTableType
{
    Clans,
    Members
}
