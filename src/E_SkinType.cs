/// <summary>
/// Slot a skin is worn in: head, body or weapon.
/// </summary>
public enum E_SkinType
{
    Head,
    Body,
    Weapon
}
