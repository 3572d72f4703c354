/// <summary>
/// Values a debuff applies to: gold amount, critical damage, supporter damage.
/// </summary>
public enum E_DebuffType
{
    GoldAmount,
    CriticalDamage,
    SupporterDamage
}
