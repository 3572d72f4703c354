/*
 * Tab listing special artifacts in a scroll table. Init builds one artifact cell per configured
 * special artifact count, puts the top cell first in the table list, then redraws all cells.
 * Event-point changes only request a deferred table refresh, which runs at most once per frame
 * through the table's LateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiSpecialArtifactTabContent : UiTabContent {
    [SerializeField] private UiScrollTable uiScrollTable;
    [SerializeField] private UiArtifactTopCell uiArtifactTopCell;
    [SerializeField] private UiArtifactCell uiArtifactCellPrefab;

    private void OnEnable() {
        GameController.onEventPointChanged += this.OnEventPointChanged;
    }

    private void OnDisable() {
        GameController.onEventPointChanged -= this.OnEventPointChanged;
    }

    private void OnEventPointChanged(int value) {
        this.UpdateContent();
    }

    protected override void Init() {
        base.Init();

        this.uiScrollTable.Init();
        this.uiArtifactTopCell.Init();

        // The count comes from config while cell i reads SpecialArtifacts[i], so the artifact list
        // must hold at least that many entries.
        UiArtifactCell[] uiArtifactCells = new UiArtifactCell[SingletonScriptableObject<GameConfig>.Instance.specialArtifactCount];

        for (int index = 0; index < uiArtifactCells.Length; index++) {
            uiArtifactCells[index] = Instantiate(this.uiArtifactCellPrefab, this.uiArtifactCellPrefab.transform.parent);
            uiArtifactCells[index].Init(SingletonResources<DataCenter>.Instance.ArtifactManager.SpecialArtifacts[index], false);
        }

        Destroy(this.uiArtifactCellPrefab.gameObject);

        this.uiScrollTable.uiScrollCells.Add(this.uiArtifactTopCell);
        this.uiScrollTable.uiScrollCells.AddRange(uiArtifactCells);

        this.uiScrollTable.ForcedUpdateCells();
    }

    public override void UpdateContent() {
        base.UpdateContent();

        this.uiScrollTable.NeedUpdate();
    }

    /// <summary>
    /// Redraws every cell immediately, whatever its visibility, unlike the deferred UpdateContent.
    /// </summary>
    public void ForcedUpdateContent() {
        this.uiScrollTable.ForcedUpdateCells();
    }
}
