/// <summary>
/// Kinds of item: plain items, quest items, letters, currencies and skins.
/// </summary>
public enum E_ItemType
{
    Item,
    QuestItem,
    Letter,
    Currency,
    Skin
}
