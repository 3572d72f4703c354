/// <summary>
/// Enemy kind; Show starts a boss timer only for Boss and SpecialBoss.
/// </summary>
public enum E_EnemyType
{
    Normal,
    Boss,
    SpecialBoss,
    Chest
}
