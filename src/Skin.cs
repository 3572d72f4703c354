/*
 * An inventory item for a head, body or weapon skin, with its effect, currency and price.
 * Ownership is a saved flag keyed by skinId, which Count reports as 1 or 0, and Use asks the game
 * controller to dress the hero in this skin.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Skin", menuName = "ScriptableObject/Skin", order = 1)]
public class Skin : InventoryItem
{
    public int skinId;
    public E_SkinType skinType;
    public SkinItem[] skinItems;
    public ObscuredFloat effectValue;
    public E_EffectType effectType;
    public E_Currency currency;
    public ObscuredInt price;

    public bool IsOpen
    {
        set => ObscuredPrefs.SetBool($"skin_is_open_{skinId}", value);
        get => ObscuredPrefs.GetBool($"skin_is_open_{skinId}", false);
    }
    public override int Count => IsOpen ? 1 : 0;
    public override Sprite ItemIcon => BundleManager.Instance.GetAsset<Sprite>(GameConfig.Instance.bundleUi, $"SkinIcon_{skinId}");

    public override void Use()
    {
        GameController.Instance.DressSkin(skinId);
    }
}
