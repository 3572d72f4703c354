/// <summary>
/// Enemy life state; Attacked and InstantlyKill do nothing unless it is Live.
/// </summary>
public enum E_EnemyStatus
{
    Live,
    Dead
}
