/*
 * Lists achievements in a window built from one cell prefab. The first Show clones the prefab once
 * per configured achievement, binds each clone to the achievement at the same index, then destroys
 * the prefab. Every Show refreshes all cells and subscribes to per-achievement updates; Hide
 * removes that subscription and the close callback.
 */
using System;
using UnityEngine;

public class AchievementsWindow : Window
{
    public Action onClickCloseButton;

    [SerializeField] private UiAchievementCell uiAchievementCellPrefab;

    private UiAchievementCell[] uiAchievementCells;

    private bool isInit;

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        if (!isInit)
        {
            Init();
        }

        UpdateContent();

        // This is paired with the removal in Hide, so Show and Hide alternate to keep one
        // subscription.
        AchievementManager.onAchievementUpdate += UpdateCell;
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        AchievementManager.onAchievementUpdate -= UpdateCell;

        // The close action is cleared on hide, so it must be assigned again for each showing.
        onClickCloseButton = null;
    }

    private void Init()
    {
        isInit = true;

        uiAchievementCells = new UiAchievementCell[SingletonScriptableObject<GameConfig>.Instance.achievementCount];

        for (int i = 0; i < uiAchievementCells.Length; i++)
        {
            uiAchievementCells[i] = Instantiate(uiAchievementCellPrefab, uiAchievementCellPrefab.transform.parent);
            // Cell i is bound to achievement i, so the manager's list needs at least
            // achievementCount entries.
            uiAchievementCells[i].Init(SingletonResources<DataCenter>.Instance.AchievementManager.Achievements[i]);
        }

        // The prefab is only a template under the shared parent. Removing it leaves just the
        // clones, and the isInit guard keeps this from running twice.
        Destroy(uiAchievementCellPrefab.gameObject);
    }

    public void UpdateContent()
    {
        for (int i = 0; i < uiAchievementCells.Length; i++)
        {
            uiAchievementCells[i].UpdateCell();
        }
    }

    public void UpdateCell(int id)
    {
        // The id is used directly as an index into the cells, in the order set up in Init.
        uiAchievementCells[id].UpdateCell();
    }

    public override void OnClickCloseButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }
}
