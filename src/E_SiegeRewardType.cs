/// <summary>
/// Siege reward kind; only Winner is defined.
/// </summary>
public enum E_SiegeRewardType
{
    Winner
}
