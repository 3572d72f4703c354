/// <summary>
/// Source of a hit, passed with the damage to Enemy.onAttacked.
/// </summary>
public enum E_AttackType
{
    Normal,
    Critical,
    Supporters,
    WeakPoint,
    Turret,
    ActiveSkill
}
