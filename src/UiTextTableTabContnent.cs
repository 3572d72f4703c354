/*
 * Renders a list of siege text rows from UiTextCell clones of a hidden prefab, or a single summary
 * text in emptyText instead. SetData first hides every pooled row. It then writes a summary when
 * the siege is waiting and the caller passes isJoins, otherwise draws one row per entry. An empty
 * array shows the empty-list message. Whenever datas is non-empty, SiegeManager.Siege must be set,
 * because its Status is read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI 공성 입찰 탭, 공성 참여 탭 UI 데이터
/// </summary>
public class UiTextTableTabContnent : UiTabContent
{
    [SerializeField] private UiTextCell uiTextCellPrefab;   // 입찰한 클랜 리스트를 보여줌
    /// <summary>
    /// The pool only grows; rows are never destroyed, and extra ones are hidden by SetData.
    /// </summary>
    List<UiTextCell> uiTextCells = new List<UiTextCell>();  // 여러 부분에서 쓰기 용이하게 출력하기 위해 list로 저장
    [SerializeField] private Text emptyText;    // 목록이 비었거나 요약을 보여줄 때 사용

    /// <summary>
    /// 초기화 함수
    /// </summary>
    protected override void Init()
    {
        base.Init();
        // The prefab itself is hidden so that only its clones show; the clones are created under
        // the prefab's parent.
        uiTextCellPrefab.gameObject.SetActive(false);
    }

    /// <summary>
    /// 활성화 함수
    /// </summary>
    public override void Show()
    {
        base.Show();
    }

    /// <summary>
    /// Data 구조를 클랜의 체력, 공격력, 방어력의 합계 순으로 보내주는 함수
    /// </summary>
    public void SetData(UiTextCell.Data[] datas, bool isJoins = false)
    {
        // 최초 비활성화 시킴
        for (int i = 0; i < uiTextCells.Count; i++)
        {
            // Hides leftovers: with 5 pooled cells and 3 entries, cells 3 and 4 stay hidden.
            uiTextCells[i].gameObject.SetActive(false);
        }

        // 입찰리스트 표시
        if (datas.Length > 0)
        {
            // 공성전 대기인 경우
            if (SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Status == E_SiegeStatus.Wait && isJoins)
            {
                // While the siege is waiting, a summary is shown instead of the individual rows.
                emptyText.gameObject.SetActive(true);

                //동맹에 가입된 클랜이 있을때
                if (SingletonMonoBehaviour<AllianceManager>.Instance.Alliance != null)
                {
                    if (datas.Length == 1)
                    {
                        // With one entry, the alliance wording is used only when that entry's
                        // allianceId matches the player's alliance id.
                        emptyText.text = datas[0].allianceId == SingletonMonoBehaviour<AllianceManager>.Instance.Alliance.id ? string.Format(Localization.Instance.Get("siege_registered_clan_with_alliance"), datas[0].level) : string.Format(Localization.Instance.Get("siege_registered_clan"), datas[0].level);
                    }
                    else
                    {
                        int clanLevel = 0;
                        bool isIncludedAlliance = false;
                        for (int i = 0; i < datas.Length; i++)
                        {
                            // Keeps the highest level, so levels 3, 7 and 5 give 7. Because it
                            // starts at 0, a result below 0 is never reported.
                            clanLevel = clanLevel > datas[i].level ? clanLevel : datas[i].level;
                            if (SingletonMonoBehaviour<AllianceManager>.Instance.Alliance.id == datas[i].allianceId)
                            {
                                isIncludedAlliance = true;
                            }
                        }
                        // The summary receives the entry count and the highest level; the alliance
                        // wording is used if any entry belongs to the player's alliance.
                        emptyText.text = isIncludedAlliance ? string.Format(Localization.Instance.Get("siege_registered_clans_with_alliance"), datas.Length, clanLevel) : string.Format(Localization.Instance.Get("siege_registered_clans"), datas.Length, clanLevel);
                    }
                }
                else
                {
                    if (datas.Length == 1)
                    {
                        emptyText.text = string.Format(Localization.Instance.Get("siege_registered_clan"), datas[0].level);
                    }
                    else
                    {
                        int clanLevel = 0;
                        for (int i = 0; i < datas.Length; i++)
                        {
                            clanLevel = clanLevel > datas[i].level ? clanLevel : datas[i].level;
                        }
                        // Same count and highest-level summary as above, without the alliance
                        // check.
                        emptyText.text = string.Format(Localization.Instance.Get("siege_registered_clans"), datas.Length, clanLevel);
                    }
                }
            }
            else
            {
                // The summary text is hidden while the rows are drawn.
                emptyText.gameObject.SetActive(false);

                // 입찰 리스트를 보여줌
                for (int i = 0; i < datas.Length; i++)
                {
                    // 모자른 부분 띄움
                    if (uiTextCells.Count <= i)
                    {
                        // Creates a clone only when the pool has fewer cells than the current
                        // index needs.
                        UiTextCell uiTextCell = Instantiate(uiTextCellPrefab, uiTextCellPrefab.transform.parent);
                        uiTextCells.Add(uiTextCell);
                    }
                    // 입찰리스트의 텍스트를 표시
                    uiTextCells[i].gameObject.SetActive(true);
                    uiTextCells[i].Set(datas[i]);
                }
            }
        }
        else
        {
            // 클랜이 없어요!
            emptyText.gameObject.SetActive(true);
            emptyText.text = Localization.Instance.Get("empty_list");
        }
    }
}
