/*
 * A base data asset for inventory entries, holding id, icon name, type and usability. Count,
 * ItemIcon and Use can be overridden, and the default icon loads the named sprite from the UI
 * bundle.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "InventoryItem", menuName = "ScriptableObject/InventoryItem", order = 1)]
public class InventoryItem : ScriptableObject
{
    public int id;
    public string icon;
    public E_ItemType itemType;
    public bool isUsable;

    public bool IsActive { get; set; }
    public virtual int Count { get; set; }
    public virtual Sprite ItemIcon => BundleManager.Instance.GetAsset<Sprite>(GameConfig.Instance.bundleUi, icon);

    public virtual void Use() { }
}
