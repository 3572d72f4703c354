/// <summary>
/// The server's reward and currency type numbers; the numbers also name the GiftIcon_N sprites and
/// gift_currency_N texts.
/// </summary>
public enum E_GiftCurrency
{
    Crystals = 0,
    Fragments = 1,
    TimeTravelPotion = 2,
    GainPoint = 3,
    EventPoint = 4,
    Golds = 5,
    RemoveEnemy = 6,
    TotalDPS = 7,
    GoldMultipier = 8,
    SkinHead = 9,
    SkinBody = 10,
    SkinWeapon = 11,
    ClanPoint = 12,
    ForUndo = 13,
    ForHint = 14
}
