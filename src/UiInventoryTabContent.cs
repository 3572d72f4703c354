/*
 * Shows the inventory as a grid of slots with a detail panel. Init clones inventoryCellsCount
 * slots from a prefab. Each refresh packs items with a positive count into the first slots in
 * inventory order, clears the remaining slots, and adds slots when items outgrow the grid.
 * Clicking a slot makes its item the single selection through the IsActive flag, fills the panel
 * and redraws every slot; the panel button hands the selected item to onClickPanelButton.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiInventoryTabContent : UiTabContent
{
    /// <summary>
    /// Raised with the selected item when the panel button is pressed; the grid is repacked and
    /// redrawn right after.
    /// </summary>
    public System.Action<InventoryItem> onClickPanelButton;

    [SerializeField] private UiInventoryCell uiInventoryCellPrefab;

    [Space]
    [SerializeField] private GameObject infoPanel;
    [SerializeField] private Image panelIcon;
    [SerializeField] private Image panelBorder;
    [SerializeField] private Text panelItemNameText;
    [SerializeField] private Text panelItemEffectsText;
    [SerializeField] private Text panelItemSetBonusText;
    [SerializeField] private Text panelItemCountText;
    [SerializeField] private Button panelButton;

    [Space]
    [SerializeField] private GameObject infoGO;

    /// <summary>
    /// Slots in layout order. The list only grows and slots are never removed, so emptied slots
    /// stay visible as blanks.
    /// </summary>
    private List<UiInventoryCell> uiInventoryCells;

    /// <summary>
    /// The item whose IsActive flag is set; kept so that flag can be cleared on the next click or
    /// when the tab hides.
    /// </summary>
    private InventoryItem activeItem;

    private void OnEnable()
    {
        infoGO.SetActive(true);
    }

    /// <summary>
    /// Hides the panel and drops the selection flag, so reopening the tab shows no selection.
    /// </summary>
    private void OnDisable()
    {
        infoPanel.SetActive(false);
        if (activeItem != null)
        {
            activeItem.IsActive = false;
        }
    }

    protected override void Init()
    {
        base.Init();

        uiInventoryCells = new List<UiInventoryCell>();

        for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.inventoryCellsCount; i++)
        {
            UiInventoryCell uiInventoryCell = Instantiate(uiInventoryCellPrefab, uiInventoryCellPrefab.transform.parent);
            uiInventoryCells.Add(uiInventoryCell);
        }

        UpdateCells();

        infoPanel.SetActive(false);
    }

    /// <summary>
    /// Repacks items into slots first, then redraws every slot so the selection markers match.
    /// </summary>
    public override void UpdateContent()
    {
        UpdateCells();

        for (int i = 0; i < uiInventoryCells.Count; i++)
        {
            uiInventoryCells[i].UpdateCell();
        }
    }

    private void UpdateCells()
    {
        int uiInventoryCellsIndex = 0;
        // Items with Count 0 are skipped, so slots hold only items actually held, packed with no
        // gaps.
        for (int i = 0; i < SingletonResources<DataCenter>.Instance.InventoryManager.InventoryItems.Count; i++)
        {
            if (SingletonResources<DataCenter>.Instance.InventoryManager.InventoryItems[i].Count > 0)
            {
                // Filled slots get the click callback and empty ones lose it below, so clicking an
                // empty slot only plays the sound.
                uiInventoryCells[uiInventoryCellsIndex].onClickCell = OnClickCell;
                uiInventoryCells[uiInventoryCellsIndex].Init(SingletonResources<DataCenter>.Instance.InventoryManager.InventoryItems[i]);
                uiInventoryCellsIndex++;

                // When the filled slots reach the end of the list, one more empty slot is
                // appended, so the grid always keeps a free slot. For example, with 12 slots,
                // holding a 12th item makes 13 slots.
                if (uiInventoryCellsIndex >= uiInventoryCells.Count)
                {

                    UiInventoryCell uiInventoryCell = Instantiate(uiInventoryCellPrefab, uiInventoryCellPrefab.transform.parent);
                    uiInventoryCell.Init();
                    uiInventoryCell.gameObject.SetActive(true);
                    uiInventoryCells.Add(uiInventoryCell);
                }
            }
        }
        // Leftover slots are cleared at any grid size, so a freed slot does not keep its old item.
        if (SingletonScriptableObject<GameConfig>.Instance.inventoryCellsCount <= uiInventoryCells.Count)
        {
            for (int i = uiInventoryCellsIndex; i < uiInventoryCells.Count; i++)
            {
                uiInventoryCells[i].onClickCell = null;
                uiInventoryCells[i].Init();
            }
        }
        if (uiInventoryCells.Count > SingletonScriptableObject<GameConfig>.Instance.inventoryCellsCount)
        {
            // After growth, empty slots are added until Count is a multiple of 6: the bound is read
            // again after each one, so 14 slots become 18 and a later refresh adds none.
            for (int i = 0; i < (uiInventoryCells.Count % 6); i++)
            {
                UiInventoryCell uiInventoryCell = Instantiate(uiInventoryCellPrefab, uiInventoryCellPrefab.transform.parent);
                uiInventoryCell.gameObject.SetActive(true);
                uiInventoryCell.onClickCell = null;
                uiInventoryCell.Init();
                uiInventoryCells.Add(uiInventoryCell);
            }
        }

        // The prefab stays in the scene as the template for later growth, so it is hidden instead
        // of destroyed.
        uiInventoryCellPrefab.gameObject.SetActive(false);
    }

    /// <summary>
    /// Deselects the previous item before selecting the new one, so only one IsActive flag is set.
    /// It then fills the panel and redraws all slots to move the marker.
    /// </summary>
    private void OnClickCell(InventoryItem item)
    {
        if (activeItem != null)
        {
            activeItem.IsActive = false;
        }
        activeItem = item;
        activeItem.IsActive = true;

        ShowItemInfo(activeItem);

        UpdateContent();
    }

    private void ShowItemInfo(InventoryItem inventoryItem)
    {
        infoPanel.SetActive(true);
        panelIcon.sprite = inventoryItem.ItemIcon;
        // Border_2 is the default border; only letters switch it to Border_3 below.
        panelBorder.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "Border_2");
        // The use button appears only for items flagged as usable.
        panelButton.gameObject.SetActive(inventoryItem.isUsable);

        switch (inventoryItem.itemType)
        {
            case E_ItemType.Letter:
                panelBorder.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "Border_3");
                panelItemNameText.text = Localization.Instance.Get("inventory_item_name_" + inventoryItem.id);
                panelItemEffectsText.gameObject.SetActive(false);
                panelItemSetBonusText.gameObject.SetActive(false);
                panelItemCountText.gameObject.SetActive(true);
                panelItemCountText.text = string.Format(Localization.Instance.Get("inventory_item_count"), inventoryItem.Count);
                break;
            case E_ItemType.Item:
                panelItemNameText.text = Localization.Instance.Get("inventory_item_name_" + inventoryItem.id);
                panelItemEffectsText.gameObject.SetActive(false);
                panelItemSetBonusText.gameObject.SetActive(false);
                panelItemCountText.gameObject.SetActive(true);
                panelItemCountText.text = string.Format(Localization.Instance.Get("inventory_item_count"), inventoryItem.Count);
                break;
            case E_ItemType.Currency:
                panelItemNameText.text = Localization.Instance.Get("inventory_item_name_" + inventoryItem.id);
                panelItemEffectsText.gameObject.SetActive(false);
                panelItemSetBonusText.gameObject.SetActive(false);
                panelItemCountText.gameObject.SetActive(true);
                panelItemCountText.text = string.Format(Localization.Instance.Get("inventory_item_count"), inventoryItem.Count);
                break;
            case E_ItemType.Skin:
                // Skins show their effect as a percent and a set bonus instead of a count. The
                // name and effect keys use skinId, while the set-bonus key uses the item id.
                Skin skin = (Skin)inventoryItem;
                panelItemEffectsText.gameObject.SetActive(true);
                panelItemNameText.text = Localization.Instance.Get("skin_name_" + skin.skinId);
                panelItemEffectsText.text = string.Format(Localization.Instance.Get("skin_effect_" + skin.skinId),
                            skin.effectValue * 100);
                panelItemSetBonusText.gameObject.SetActive(true);
                panelItemSetBonusText.text = Localization.Instance.Get("inventory_item_setbonus_" + inventoryItem.id);
                panelItemCountText.gameObject.SetActive(false);
                break;
            case E_ItemType.QuestItem:
                // Quest items take their name from a separate key prefix.
                panelItemNameText.text = Localization.Instance.Get("quest_item_name_" + inventoryItem.id);
                panelItemEffectsText.gameObject.SetActive(false);
                panelItemSetBonusText.gameObject.SetActive(false);
                panelItemCountText.gameObject.SetActive(true);
                panelItemCountText.text = string.Format(Localization.Instance.Get("inventory_item_count"), inventoryItem.Count);
                break;
            default:
                break;
        }
    }



    /// <summary>
    /// Repacks and redraws the grid after the handler runs, so any count changes it made appear.
    /// </summary>
    public void OnClickPanelButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        onClickPanelButton?.Invoke(activeItem);

        UpdateContent();
    }
}
