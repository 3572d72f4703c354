/// <summary>
/// Lifecycle states of an active skill: unavailable, available, executing, rolling back.
/// </summary>
public enum E_ActiveSkillStatus
{
    Unavailable,
    Available,
    Executing,
    Rollback
}
