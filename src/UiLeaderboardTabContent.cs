/*
 * Fills a leaderboard tab from response data, showing members with their damage or clans with a
 * level derived from damage, depending on isMembers. Rows are cloned from a hidden template cell
 * into the same parent and kept in a list to be reused by later updates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiLeaderboardTabContent : UiTabContent {

    [SerializeField]
    private UiDungeonLeaderboardCell uiLeaderboardCellPrefab;

    public bool isMembers = true;

    private List<UiDungeonLeaderboardCell> uiDungeonLeaderboardCells = new List<UiDungeonLeaderboardCell>();

    public void UpdateCells(Response.LeaderboardData data) {
        // Hides the template and every existing cell first, so rows left from a longer earlier
        // list stay hidden.
        uiLeaderboardCellPrefab.gameObject.SetActive(false);
        for(int i = 0; i < uiDungeonLeaderboardCells.Count; i++) {
            uiDungeonLeaderboardCells[i].gameObject.SetActive(false);
        }

        if(isMembers) {
            if(data.members != null) {
                for(int i = 0; i < data.members.Length; i++) {
                    // Creates cells only when the list is shorter than the data. With 3 cells and
                    // 5 members, two cells are added; with 2 members, the third cell stays hidden.
                    // Labels are ranked from 1, as "1. name".
                    if(uiDungeonLeaderboardCells.Count <= i) {
                        UiDungeonLeaderboardCell uiDungeonLeaderboardCell = Instantiate(uiLeaderboardCellPrefab, uiLeaderboardCellPrefab.transform.parent);
                        uiDungeonLeaderboardCells.Add(uiDungeonLeaderboardCell);
                    }
                    uiDungeonLeaderboardCells[i].Init(data.members[i].id, $"{i + 1}. {data.members[i].name}", data.members[i].damage);
                    uiDungeonLeaderboardCells[i].gameObject.SetActive(true);
                }
            }
        } else {
            if(data.clans != null) {
                for(int i = 0; i < data.clans.Length; i++) {
                    if(uiDungeonLeaderboardCells.Count <= i) {
                        UiDungeonLeaderboardCell uiDungeonLeaderboardCell = Instantiate(uiLeaderboardCellPrefab, uiLeaderboardCellPrefab.transform.parent);
                        uiDungeonLeaderboardCells.Add(uiDungeonLeaderboardCell);
                    }
                    // Clan rows show the level that ClanDungeonManager.CalculateLevel returns for
                    // the clan's damage, not the raw damage.
                    uiDungeonLeaderboardCells[i].Init(data.clans[i].id, $"{i + 1}. {data.clans[i].name}", SingletonResources<DataCenter>.Instance.ClanDungeonManager.CalculateLevel((float)data.clans[i].damage));
                    uiDungeonLeaderboardCells[i].gameObject.SetActive(true);
                }
            }
        }
    }
}
