/// <summary>
/// Stat an Effect targets, from damage and gold to boss life and stage monsters.
/// </summary>
public enum E_EffectType
{
    AllDamage,
    GoldAmount,
    CriticalChance,
    CriticalDamage,
    BossLife,
    FragmentAmount,
    SupportersDamage,
    TotalDPS,
    TapDamage,
    ActiveSkill,
    SupporterDamage,
    StageMonster,
    BossGoldAmount,
    ChestGoldAmount
}
