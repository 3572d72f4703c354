/*
 * Shows one inventory slot. Init binds an item, or an empty slot when given null. UpdateCell shows
 * the selection marker from the item's IsActive flag, and a click plays a sound and passes the
 * bound item to the owner's callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiInventoryCell : UiScrollCell
{
    public System.Action<InventoryItem> onClickCell;

    [SerializeField] private Image iconImage;
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Sprite[] backgrounds;
    [SerializeField] private GameObject selectedGO;

    private InventoryItem inventoryItem;

    /// <summary>
    /// Clears the item's selection flag when the slot hides, so the item does not come back
    /// selected.
    /// </summary>
    private void OnDisable()
    {
        if (inventoryItem != null)
        {
            inventoryItem.IsActive = false;
        }
    }

    public void Init(InventoryItem item = null)
    {
        inventoryItem = item;
        if (inventoryItem != null)
        {
            switch (inventoryItem.itemType)
            {
                case E_ItemType.QuestItem:
                    // Quest items take their icon through the QuestItem type rather than through
                    // the base class.
                    QuestItem questItem = (QuestItem)inventoryItem;
                    iconImage.sprite = questItem.ItemIcon;
                    break;
                default:
                    iconImage.sprite = inventoryItem.ItemIcon;
                    break;
            }
            iconImage.gameObject.SetActive(true);
            backgroundImage.gameObject.SetActive(true);

        }
        else
        {
            iconImage.gameObject.SetActive(false);
            backgroundImage.gameObject.SetActive(false);
        }
    }

    public override void UpdateCell()
    {
        base.UpdateCell();

        // Selection is stored on the item, not the cell, so the marker follows whichever slot
        // currently holds the active item.
        if (inventoryItem != null && inventoryItem.IsActive == true)
        {
            selectedGO.SetActive(true);
        }
        else
        {
            selectedGO.SetActive(false);
        }
    }

    public void OnClickCell()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        onClickCell?.Invoke(inventoryItem);
    }
}
