/// <summary>
/// The four play modes: normal stages, dungeon, clan dungeon and siege.
/// </summary>
public enum E_GameMode
{
    Normal,
    Dungeon,
    ClanDungeon,
    Siege
}
