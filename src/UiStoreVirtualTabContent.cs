/*
 * Store tab that lists group-0 store items in a scroll table next to an add-friends cell. Init
 * clones the cell template once for each such item, destroys the template and hands the clones to
 * the table. Later changes in crystals, active skill use or video availability all just mark the
 * table for update.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiStoreVirtualTabContent : UiTabContent
{
    [SerializeField]
    private UiScrollTable uiScrollTable;
    [SerializeField]
    private UiStoreAddFriendsCell uiStoreAddFriendsCell;
    [SerializeField]
    private UiStoreCell uiStoreCellPrefab;

    private void OnEnable()
    {
        GameController.onCrystalsChanged += OnCrystalsChanged;
        ActiveSkillManager.onUseActiveSkill += OnUseActiveSkill;
        AdsController.onVideoAvailableChanged += OnChangeVideoAvailability;
    }

    private void OnDisable()
    {
        GameController.onCrystalsChanged -= OnCrystalsChanged;
        ActiveSkillManager.onUseActiveSkill -= OnUseActiveSkill;
        AdsController.onVideoAvailableChanged -= OnChangeVideoAvailability;
    }

    /// <summary>
    /// The three event handlers ignore their arguments and only request a table refresh.
    /// </summary>
    private void OnCrystalsChanged(long value)
    {
        UpdateContent();
    }

    private void OnUseActiveSkill(int id)
    {
        UpdateContent();
    }

    private void OnChangeVideoAvailability(bool value)
    {
        UpdateContent();
    }

    protected override void Init()
    {
        base.Init();

        uiScrollTable.Init();
        uiStoreAddFriendsCell.Init();

        List<UiStoreCell> cells = new List<UiStoreCell>();
        for (int i = 0; i < DataCenter.Instance.StoreItemManager.StoreItems.Length; i++)
        {
            // Only items with groupIndex 0 get a cell here.
            if (DataCenter.Instance.StoreItemManager.StoreItems[i].groupIndex != 0)
            {
                continue;
            }

            // Each clone is placed under the template's own parent, next to it.
            UiStoreCell cell = Instantiate(uiStoreCellPrefab, uiStoreCellPrefab.transform.parent);
            cell.Init(DataCenter.Instance.StoreItemManager.StoreItems[i]);
            cells.Add(cell);
        }

        // The template is removed once all clones exist, so only real item cells remain.
        Destroy(uiStoreCellPrefab.gameObject);

        // The clones are appended to the table's existing cells, and the forced update draws them
        // at once.
        uiScrollTable.uiScrollCells.AddRange(cells.ToArray());
        uiScrollTable.ForcedUpdateCells();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        // NeedUpdate marks the table rather than forcing a redraw like the one done in Init.
        uiScrollTable.NeedUpdate();
    }
}
