/*
 * Siege leaderboard tab built on pooled row cells and helper cells. SetData hides every pooled
 * cell, then fills rows from either the members list or the clans list. It clones more cells from
 * the templates only when a list outgrows the pool. The members view also lists alliance helpers
 * and may show a clan summary at the top, while the clans view uses only row cells.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UiSiegeTableTabContent : UiTabContent {

	[SerializeField]
	private UiSiegeClanTopCell uiSiegeTopCell;

	[SerializeField]
	private UiSiegeHelpCell uiSiegeHelpCellPrefab;

	[SerializeField]
	private UiSiegeTableCell uiSiegeTableCellPrefab;

	[SerializeField]
	private Text emptyText;

	private Response.LeaderboardData siegeLeaderboardData;
	private List<UiSiegeTableCell> uiSiegeTableCells = new List<UiSiegeTableCell>();
	private List<UiSiegeHelpCell> uiSiegeHelpCells = new List<UiSiegeHelpCell>();

	protected override void Init() {
		base.Init();

		// The hidden template stays as the source for clones; clones copy its inactive state, so
		// each is activated before use.
		uiSiegeTableCellPrefab.gameObject.SetActive(false);
	}

	public override void Show() {
		base.Show();
	}

	public void SetData(Response.LeaderboardData data, E_SiegeTableType tableType) {
		this.siegeLeaderboardData = data;

		// 모든 정보 비활성화
		for(int i = 0; i < uiSiegeTableCells.Count; i++) {
			// Pooled cells are only hidden, never destroyed, so a shorter list leaves the extra
			// cells invisible.
			uiSiegeTableCells[i].gameObject.SetActive(false);
		}
		for(int i = 0; i < uiSiegeHelpCells.Count; i++) {
			uiSiegeHelpCells[i].gameObject.SetActive(false);
		}

		switch(tableType) {
			// 에이스와 지능캐 도움 때문에 한 div로 감
			case E_SiegeTableType.Members:
				// Keeps the helper template out of the list; only its clones display data.
				uiSiegeHelpCellPrefab.gameObject.SetActive(false);

				// 멤버가 없으면
				if(siegeLeaderboardData.members.Length == 0 && siegeLeaderboardData.alliance_help.Length == 0) {
					// The empty text shows only when both members and helpers are empty; either
					// non-empty list hides it below.
					emptyText.gameObject.SetActive(true);
					emptyText.text = Localization.Instance.Get("empty_list");
				}

				if(siegeLeaderboardData.members.Length != 0) {
					emptyText.gameObject.SetActive(false);

					// 데이터 정보로 Set
					for(int i = 0; i < siegeLeaderboardData.members.Length; i++) {
						// 정보를 더 넣어야하는 상황인데, 기존 셀 수보다 많을 경우엔 UiSiegeTableCell 생성
						if(uiSiegeTableCells.Count <= i) {
							// The clone is appended, so index i always matches members[i] and the
							// pool only grows.
							UiSiegeTableCell uiSiegeTableCell = Instantiate(uiSiegeTableCellPrefab, uiSiegeTableCellPrefab.transform.parent);
							uiSiegeTableCells.Add(uiSiegeTableCell);
						}

						uiSiegeTableCells[i].gameObject.SetActive(true);
						// Rows are numbered from 1, e.g. the third member reads "3. " before its
						// name; passing attack_count selects the member layout.
						uiSiegeTableCells[i].Set(string.Format("{0}. {1}", i + 1, siegeLeaderboardData.members[i].name), siegeLeaderboardData.members[i].damage, siegeLeaderboardData.members[i].attack_count);
					}
				}

				// 도우미 정보
				if(siegeLeaderboardData.alliance_help.Length != 0) {
					emptyText.gameObject.SetActive(false);

					// Help cells are hidden at the start of SetData, so only the helper rows for
					// this list are shown.
					for(int i = 0; i < siegeLeaderboardData.alliance_help.Length; i++) {
						// 정보를 더 넣어야 하는 상황이면 UiSiegeHelpCell 생성
						if(uiSiegeHelpCells.Count <= i) {
							UiSiegeHelpCell uiSiegeHelpCell = Instantiate(uiSiegeHelpCellPrefab, uiSiegeHelpCellPrefab.transform.parent);
							uiSiegeHelpCells.Add(uiSiegeHelpCell);
						}

						uiSiegeHelpCells[i].gameObject.SetActive(true);
						uiSiegeHelpCells[i].SetData(siegeLeaderboardData.alliance_help[i]);
					}
				}

				// 클랜 Top
				if((siegeLeaderboardData.clan_damage.alliance_damage.Length > 1)
					|| (siegeLeaderboardData.clan_damage.alliance_damage.Length == 1 &&  siegeLeaderboardData.clan_damage.alliance_damage[0].id !=  SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.id)
				) {
					// Shown when there are several alliance entries, or one whose id differs from
					// the current clan member's id.
					uiSiegeTopCell.gameObject.SetActive(true);
					uiSiegeTopCell.SetData(siegeLeaderboardData.clan_damage);
				}
                else {
					uiSiegeTopCell.gameObject.SetActive(false);
				}
				break;

			// 클랜 정보
			case E_SiegeTableType.Clans:
				if(siegeLeaderboardData.clans.Length == 0) {
					emptyText.gameObject.SetActive(true);
					emptyText.text = Localization.Instance.Get("empty_list");
					// Returns early, leaving every row cell hidden from the loop above.
					return;
				}

                emptyText.gameObject.SetActive(false);

                // 데이터 정보로 Set
                for(int i = 0; i < siegeLeaderboardData.clans.Length; i++) {
                    // 정보를 더 넣어야하는 상황인데, 기존 셀 수보다 많을 경우엔 UiSiegeTableCell 생성
                    if(uiSiegeTableCells.Count <= i) {
                        UiSiegeTableCell uiSiegeTableCell = Instantiate(uiSiegeTableCellPrefab, uiSiegeTableCellPrefab.transform.parent);
                        uiSiegeTableCells.Add(uiSiegeTableCell);
                    }

                    uiSiegeTableCells[i].gameObject.SetActive(true);
                    // No attack count is passed, so clan rows use the wide layout without the
                    // count column.
                    uiSiegeTableCells[i].Set(string.Format("{0}. {1}", i + 1, siegeLeaderboardData.clans[i].name), siegeLeaderboardData.clans[i].damage);
                }
				break;
		}
	}
}
