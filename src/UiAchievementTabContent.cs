/*
 * Builds one achievement row per configured achievement from a template cell. It refreshes a
 * single row whenever the achievement manager reports a change, and listens only while the tab is
 * enabled.
 */
using UnityEngine;

public class UiAchievementTabContent : UiTabContent
{
    [SerializeField] UiAchievementCell uiAchievementCellPrefab = default;
    [Space]
    [SerializeField] GameObject infoGO = default;
    private UiAchievementCell[] uiAchievementCells = default;

    #region - Initialize -
    private void OnEnable()
    {
        // Subscribed only while enabled, so a hidden tab gets no row updates.
        AchievementManager.onAchievementUpdate += UpdateCell;

        infoGO.SetActive(true);
    }

    private void OnDisable()
    {
        AchievementManager.onAchievementUpdate -= UpdateCell;
    }

    protected override void Init()
    {
        base.Init();
        //Content
        uiAchievementCells = new UiAchievementCell[SingletonScriptableObject<GameConfig>.Instance.achievementCount];
        for (int i = 0; i < uiAchievementCells.Length; i++)
        {
            // Each clone goes under the template's parent, and row i is bound to Achievements[i].
            uiAchievementCells[i] = Instantiate(uiAchievementCellPrefab, uiAchievementCellPrefab.transform.parent);
            uiAchievementCells[i].Init(SingletonResources<DataCenter>.Instance.AchievementManager.Achievements[i]);
        }
        // The template is destroyed after cloning, so only the bound rows remain in the list.
        Destroy(uiAchievementCellPrefab.gameObject);

        UpdateContent();
    }

    public override void UpdateContent()
    {
        for(int i = 0; i < uiAchievementCells.Length; i++)
            uiAchievementCells[i].UpdateCell();
    }

    public void UpdateCell(int id)
    {
        // The id is used directly as an array index, so it must fall in 0 to achievementCount - 1.
        uiAchievementCells[id].UpdateCell();
    }
    #endregion
}
