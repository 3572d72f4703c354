/// <summary>
/// Currencies; Drop.Collect credits the first eight, and each value indexes GameConfig.dropColors.
/// </summary>
public enum E_Currency
{
    Gold,
    Crystal,
    Fragment,
    TimeTravelPotion,
    EventPoint,
    QuestItem,
    Like,
    Letter,
    Ads,
    Real,
    Free
}
