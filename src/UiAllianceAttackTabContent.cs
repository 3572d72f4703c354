/*
 * The third leaderboard tab: a fixed row for the player's clan, one row per allied clan siege, and
 * a damage table for whichever row is picked. Rows come from pools that only grow; each refresh
 * hides every pooled row, then reuses or clones as many as needed from the prefab under the
 * prefab's parent. Picking an ally loads that building's clan damage from the network, while
 * picking the own clan uses the leaderboard given to SetData. Either way, onClanClick then reports
 * the building and a clan id, which is zero for the own clan.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UiAllianceAttackTabContent : UiTabContent
{
    /// <summary>
    /// SiegeInfoWindow calls UpdateView from this, so the id switches its attack button between own
    /// and alliance mode.
    /// </summary>
    public System.Action<Response.Building, int> onClanClick;
    [SerializeField] private UiAllianceAttackCell selfClan;
    [SerializeField] private UiAllianceAttackCell allianceAttackCellPrefab;
    [SerializeField] private UiSiegeTableCell buildingDamageCellPrefab;
    private List<UiAllianceAttackCell> uiAllianceAttackCells = new List<UiAllianceAttackCell>();
    private List<UiSiegeTableCell> buildingDamageCells = new List<UiSiegeTableCell>();
    private Response.LeaderboardData siegeLeaderboardData;
    private Response.AllianceSiege[] allianceSieges;

    private void OnDisable()
    {
        for (int i = 0; i < buildingDamageCells.Count; i++)
        {
            buildingDamageCells[i].gameObject.SetActive(false);
        }
        // Reports the own building with id 0, so leaving the tab returns the window to own-clan
        // mode.
        onClanClick?.Invoke(DataCenter.Instance.SiegeManager.Siege.Building, 0);
    }

    protected override void Init()
    {
        base.Init();
        // The prefabs are only templates, hidden so they never appear as rows.
        allianceAttackCellPrefab.gameObject.SetActive(false);
        buildingDamageCellPrefab.gameObject.SetActive(false);
        selfClan.Set();
    }

    /// <summary>
    /// Fills the ally rows from an explicit array. Unlike the other overload, it does not store the
    /// leaderboard.
    /// </summary>
    public void SetData(Response.AllianceSiege[] data)
    {
        for (int i = 0; i < buildingDamageCells.Count; i++)
        {
            buildingDamageCells[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < uiAllianceAttackCells.Count; i++)
        {
            uiAllianceAttackCells[i].gameObject.SetActive(false);
        }
        if (data.Length > 0)
        {
            for (int i = 0; i < data.Length; i++)
            {
                // The pool grows only when the index passes its size: with 2 pooled cells and 4
                // entries, cells 2 and 3 are cloned.
                if (uiAllianceAttackCells.Count <= i)
                {
                    var cell = Instantiate(allianceAttackCellPrefab, allianceAttackCellPrefab.transform.parent);
                    uiAllianceAttackCells.Add(cell);
                }
                uiAllianceAttackCells[i].gameObject.SetActive(true);
                uiAllianceAttackCells[i].Set(data[i]);
                uiAllianceAttackCells[i].onClickAlliance = OnClickAlliance;
            }
        }
    }


    /// <summary>
    /// Stores the leaderboard for OnClickSelfClan and takes the ally list from the shared Siege,
    /// not from data.
    /// </summary>
    public void SetData(Response.LeaderboardData data)
    {
        siegeLeaderboardData = data;
        allianceSieges = DataCenter.Instance.SiegeManager.Siege.AllianceSiege;
        for (int i = 0; i < buildingDamageCells.Count; i++)
        {
            buildingDamageCells[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < uiAllianceAttackCells.Count; i++)
        {
            uiAllianceAttackCells[i].gameObject.SetActive(false);
        }
        if (allianceSieges.Length > 0)
        {
            for (int i = 0; i < allianceSieges.Length; i++)
            {
                if (uiAllianceAttackCells.Count <= i)
                {
                    var cell = Instantiate(allianceAttackCellPrefab, allianceAttackCellPrefab.transform.parent);
                    uiAllianceAttackCells.Add(cell);
                }
                uiAllianceAttackCells[i].gameObject.SetActive(true);
                uiAllianceAttackCells[i].Set(allianceSieges[i]);
                uiAllianceAttackCells[i].onClickAlliance = OnClickAlliance;
            }
        }
    }
    private void OnClickAlliance(Response.AllianceSiege value)
    {
        // Rows are filled and onClanClick raised only when the request succeeds.
        NetworkController.Instance.ClansMembersSiegeGetBuildingLeaderboard(DataCenter.Instance.SiegeManager.Siege.Id, value.building.id, (Response.BuildingLeaderboard data) =>
        {

            for (int i = 0; i < buildingDamageCells.Count; i++)
            {
                buildingDamageCells[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < data.clans.Length; i++)
            {
                if (buildingDamageCells.Count <= i)
                {
                    var c = Instantiate(buildingDamageCellPrefab, buildingDamageCellPrefab.transform.parent);
                    buildingDamageCells.Add(c);
                }
                buildingDamageCells[i].gameObject.SetActive(true);
                // Rank is 1-based from array order: the first entry reads "1. " followed by the
                // clan name.
                buildingDamageCells[i].Set(string.Format("{0}. {1}", i + 1, data.clans[i].name), data.clans[i].damage);
            }
            // Raised after the table is filled, passing the ally's clan id.
            onClanClick?.Invoke(value.building, value.clan_id);

        }, (code, message) =>
        {
            // On error, shows a message keyed error_{code}, and the table stays hidden.
            var window = WindowManager.Instance.GetWindow<MessageWindow>();
            window.onClickOkButton = () => window.Hide();
            window.Show(Localization.Instance.Get($"error_{code}"));
        });
    }

    public void OnClickSelfClan()
    {
        // Needs SetData(LeaderboardData) to have run first, since it reads the stored leaderboard.
        if (selfClan.CellToggle.isOn)
        {
            for (int i = 0; i < buildingDamageCells.Count; i++)
            {
                buildingDamageCells[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < siegeLeaderboardData.clans.Length; i++)
            {
                if (buildingDamageCells.Count <= i)
                {
                    var c = Instantiate(buildingDamageCellPrefab, buildingDamageCellPrefab.transform.parent);
                    buildingDamageCells.Add(c);
                }
                buildingDamageCells[i].gameObject.SetActive(true);
                buildingDamageCells[i].Set(string.Format("{0}. {1}", i + 1, siegeLeaderboardData.clans[i].name), siegeLeaderboardData.clans[i].damage);
            }
            // Id 0 returns the window to own-clan mode.
            onClanClick?.Invoke(DataCenter.Instance.SiegeManager.Siege.Building, 0);
        }
    }
}
