/*
 * Builds a normal-artifact-only version of the artifact tab. Init clones one prefab row per normal
 * artifact, sorts the rows owned-first by rarity through sibling order, and passes the header and
 * rows to the scroll table. Buy and sell events force a full redraw, while fragment changes only
 * flag the table for a lazy update. Event points are not watched, and enabling the tab does not
 * force a redraw.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UiNormalArtifactTabContent : UiTabContent
{
    [SerializeField] private UiScrollTable uiScrollTable;
    [SerializeField] private UiArtifactTopCell uiArtifactTopCell;
    [SerializeField] private UiArtifactCell uiArtifactCellPrefab;

    private void OnEnable()
    {
        GameController.onBuyArtifact += OnBuyArtifact;
        GameController.onSellArtifact += OnSellArtifact;
        GameController.onFragmentsChanged += OnFragmentsChanged;
    }

    private void OnDisable()
    {
        GameController.onBuyArtifact -= OnBuyArtifact;
        GameController.onSellArtifact -= OnSellArtifact;
        GameController.onFragmentsChanged -= OnFragmentsChanged;
    }

    private void OnBuyArtifact(int value)
    {
        ForcedUpdateContent();
    }

    private void OnSellArtifact(int value, double fragments, double crystals)
    {
        ForcedUpdateContent();
    }

    private void OnFragmentsChanged(long value)
    {
        UpdateContent();
    }

    protected override void Init()
    {
        base.Init();

        uiScrollTable.Init();
        uiArtifactTopCell.Init();

        UiArtifactCell[] uiArtifactCells = new UiArtifactCell[SingletonScriptableObject<GameConfig>.Instance.artifactCount];

        for (int i = 0; i < uiArtifactCells.Length; i++)
        {
            uiArtifactCells[i] = Instantiate(uiArtifactCellPrefab, uiArtifactCellPrefab.transform.parent);
            // Row i shows Artifacts[i]; SortingContent later looks rows up by artifact.id, so ids
            // must match these positions.
            uiArtifactCells[i].Init(SingletonResources<DataCenter>.Instance.ArtifactManager.Artifacts[i], true);
        }

        SortingContent(uiArtifactCells);

        // The template row is destroyed once every clone exists.
        Destroy(uiArtifactCellPrefab.gameObject);

        uiScrollTable.uiScrollCells.Add(uiArtifactTopCell);
        uiScrollTable.uiScrollCells.AddRange(uiArtifactCells);

        uiScrollTable.ForcedUpdateCells();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        uiScrollTable.NeedUpdate();
    }

    /// <summary>
    /// Public entry point that redraws every cell immediately instead of waiting for the lazy
    /// update.
    /// </summary>
    public void ForcedUpdateContent()
    {
        uiScrollTable.ForcedUpdateCells();
    }

    private void SortingContent(UiArtifactCell[] uiArtifactCells)
    {
        List<Artifact> artifacts = SingletonResources<DataCenter>.Instance.ArtifactManager.Artifacts.ToList();

        // Owned before unowned, then descending rarity within each group; calling UpGameObject in
        // this order makes the sibling order match the sort.
        artifacts.Sort((x, y) => x.Level <= 0 || y.Level <= 0 ? x.Level <= 0 ? y.Level <= 0 ? y.rarity.CompareTo(x.rarity) : 1 : -1 : y.rarity.CompareTo(x.rarity));

        foreach (Artifact artifact in artifacts)
        {
            uiArtifactCells[artifact.id].UpGameObject();
        }
    }
}
