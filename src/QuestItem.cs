/*
 * An inventory item whose large and small icons load from the UI bundle by names built from its
 * id.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "QuestItem", menuName = "ScriptableObject/QuestItem", order = 1)]
public class QuestItem : InventoryItem
{
    public override Sprite ItemIcon => BundleManager.Instance.GetAsset<Sprite>(GameConfig.Instance.bundleUi, $"Quest_item_icon_{id}");
    public Sprite SmallIcon => BundleManager.Instance.GetAsset<Sprite>(GameConfig.Instance.bundleUi, $"Quest_item_small_icon_{id}");
}
