/*
 * Fills a scroll table with one supporter row per configured supporter. The template cell is
 * cloned for each supporter, the clones are bound to the supporter data in order, and the template
 * is then destroyed. While enabled, the tab listens to the game controller for changes in gold,
 * crystals, supporter death and supporter recovery, and refreshes the table through UpdateContent.
 * Subscriptions are removed in OnDisable, so a hidden tab does not refresh.
 */
using UnityEngine;

public class UiSupportersTabContent : UiTabContent
{
    [SerializeField] UiScrollTable uiScrollTable = default;
    [SerializeField] UiSupporterCell uiSupporterCellPrefab = default;

    #region - Initialize -
    private void OnEnable()
    {
        GameController.onGoldChanged += OnGoldChanged;
        GameController.onCrystalsChanged += OnCrystalsChanged;
        GameController.onSupporterDead += OnSupporterDead;
        GameController.onSupporterRecover += OnSupporterRecover;
    }

    private void OnDisable()
    {
        GameController.onGoldChanged -= OnGoldChanged;
        GameController.onCrystalsChanged -= OnCrystalsChanged;
        GameController.onSupporterDead -= OnSupporterDead;
        GameController.onSupporterRecover -= OnSupporterRecover;
    }

    private void OnGoldChanged(double value)
    {
        UpdateContent();
    }

    private void OnCrystalsChanged(long value)
    {
        // Crystals only pay for recovering supporters, so a refresh is needed only when some
        // unlocked supporter is dead.
        foreach(var item in SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData)
        {
            if (item.IsAvaliable && !item.IsAlive)
            {
                UpdateContent();
                // Returns after the first match, so the table is refreshed at most once per
                // change.
                return;
            }
        }
    }

    private void OnSupporterDead(int value)
    {
        UpdateContent();
    }

    private void OnSupporterRecover(int value)
    {
        UpdateContent();
    }

    protected override void Init()
    {
        base.Init();
        // Content Scroll
        uiScrollTable.Init();
        UiSupporterCell[] uiSupporterCells = new UiSupporterCell[SingletonScriptableObject<GameConfig>.Instance.supporterCount];
        for (int i = 0; i < uiSupporterCells.Length; i++)
        {
            // Each clone goes under the template's parent, and cell i is bound to
            // SupporterData[i].
            uiSupporterCells[i] = Instantiate(uiSupporterCellPrefab, uiSupporterCellPrefab.transform.parent);
            uiSupporterCells[i].Init(SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[i]);
        }
        Destroy(uiSupporterCellPrefab.gameObject);
        // The cells are added to the table only after the template is gone. The table then forces
        // an update so every row draws once.
        uiScrollTable.uiScrollCells.AddRange(uiSupporterCells);
        uiScrollTable.ForcedUpdateCells();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();
        // Later refreshes go through NeedUpdate, not the forced update used during Init.
        uiScrollTable.NeedUpdate();
    }
    #endregion
}
