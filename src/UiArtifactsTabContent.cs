/*
 * Builds and drives the artifact tab. Init clones one prefab row per normal artifact and per
 * special artifact, orders the normal rows, then hands the header cell and all rows to the scroll
 * table. While enabled it listens to GameController events: buying or selling an artifact forces
 * every cell to redraw, while fragment or event point changes only flag the table for a lazy
 * update.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UiArtifactsTabContent : UiTabContent
{
    [SerializeField] private UiScrollTable uiScrollTable;
    [SerializeField] private UiArtifactTopCell uiArtifactTopCell;
    [SerializeField] private UiArtifactCell uiArtifactCellPrefab;

    /// <summary>
    /// Subscriptions exist only while the tab is enabled and are removed in OnDisable, so a hidden
    /// tab ignores events; a forced redraw on each enable picks up changes made in the meantime.
    /// </summary>
    private void OnEnable()
    {
        GameController.onBuyArtifact += OnBuyArtifact;
        GameController.onSellArtifact += OnSellArtifact;
        GameController.onFragmentsChanged += OnFragmentsChanged;
        GameController.onEventPointChanged += OnEventPointsChanged;

        ForcedUpdateContent();
    }

    private void OnDisable()
    {
        GameController.onBuyArtifact -= OnBuyArtifact;
        GameController.onSellArtifact -= OnSellArtifact;
        GameController.onFragmentsChanged -= OnFragmentsChanged;
        GameController.onEventPointChanged -= OnEventPointsChanged;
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

    private void OnEventPointsChanged(int value)
    {
        UpdateContent();
    }

    protected override void Init()
    {
        base.Init();

        uiScrollTable.Init();
        uiArtifactTopCell.Init();

        // Rows 0 to artifactCount-1 are normal artifacts and the rest are special, indexed from
        // zero: with artifactCount 20, row 22 shows SpecialArtifacts[2].
        UiArtifactCell[] uiArtifactCells = new UiArtifactCell[SingletonScriptableObject<GameConfig>.Instance.artifactCount +
            SingletonScriptableObject<GameConfig>.Instance.specialArtifactCount];

        for (int i = 0; i < uiArtifactCells.Length; i++)
        {
            if (i < SingletonScriptableObject<GameConfig>.Instance.artifactCount)
            {
                uiArtifactCells[i] = Instantiate(uiArtifactCellPrefab, uiArtifactCellPrefab.transform.parent);
                uiArtifactCells[i].Init(SingletonResources<DataCenter>.Instance.ArtifactManager.Artifacts[i], true);
            }
            else
            {
                int specialArtifactId = i - SingletonScriptableObject<GameConfig>.Instance.artifactCount;
                uiArtifactCells[i] = Instantiate(uiArtifactCellPrefab, uiArtifactCellPrefab.transform.parent);
                uiArtifactCells[i].Init(SingletonResources<DataCenter>.Instance.ArtifactManager.SpecialArtifacts[specialArtifactId], false);
            }
        }

        // SortingContent looks rows up by artifact.id, so a normal artifact's id must equal its
        // position in Artifacts.
        SortingContent(uiArtifactCells);

        // The prefab is a row in the scene used only as a template; it is destroyed once all
        // clones exist.
        Destroy(uiArtifactCellPrefab.gameObject);

        // The table's list holds the header first, then the rows in creation order, not in the
        // sorted visual order.
        uiScrollTable.uiScrollCells.Add(uiArtifactTopCell);
        uiScrollTable.uiScrollCells.AddRange(uiArtifactCells);

        uiScrollTable.ForcedUpdateCells();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        uiScrollTable.NeedUpdate();
    }

    private void ForcedUpdateContent()
    {
        uiScrollTable.ForcedUpdateCells();
    }

    private void SortingContent(UiArtifactCell[] uiArtifactCells)
    {
        List<Artifact> artifacts = SingletonResources<DataCenter>.Instance.ArtifactManager.Artifacts.ToList();

        // Owned artifacts (Level > 0) come before unowned ones, and within each group higher
        // rarity comes first. For example, x owned and y unowned gives -1, so x goes first; when
        // both are owned, y.rarity is compared to x.rarity to sort by descending rarity.
        artifacts.Sort((x, y) => x.Level <= 0 || y.Level <= 0 ? x.Level <= 0 ? y.Level <= 0 ? y.rarity.CompareTo(x.rarity) : 1 : -1 : y.rarity.CompareTo(x.rarity));

        foreach (Artifact artifact in artifacts)
        {
            // Each call moves a row to the end, so the last row moved ends up last, and the normal
            // rows end up after the special rows.
            uiArtifactCells[artifact.id].UpGameObject();
        }
    }
}
