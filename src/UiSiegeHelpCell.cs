/*
 * One allied clan's block in a help table: a "Name:" header, plus one ranked row per member with
 * damage and attack count, drawn from a pool of cloned rows that grows but never shrinks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiSiegeHelpCell : MonoBehaviour
{
    [SerializeField] private UiSiegeTableCell uiSiegeTableCellPrefab;
    private List<UiSiegeTableCell> uiSiegeTableCells = new List<UiSiegeTableCell>();
    [Space]
    [SerializeField] private Text clanNameText;
    private Response.AllianceHelpDamage allianceHelp;

    public void SetData(Response.AllianceHelpDamage data)
    {
        allianceHelp = data;
        uiSiegeTableCellPrefab.gameObject.SetActive(false);
        // The header is the clan name followed by a colon.
        clanNameText.text = string.Format("{0}:", allianceHelp.clan_name);

        // Hides every pooled row first, so fewer members leave no old rows showing.
        for (int i = 0; i < uiSiegeTableCells.Count; i++)
        {
            uiSiegeTableCells[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < allianceHelp.members.Length; i++)
        {
            if (uiSiegeTableCells.Count <= i)
            {
                var cell = Instantiate(uiSiegeTableCellPrefab, uiSiegeTableCellPrefab.transform.parent);
                uiSiegeTableCells.Add(cell);
            }
            uiSiegeTableCells[i].gameObject.SetActive(true);
            // Member ranks follow array order starting at 1.
            uiSiegeTableCells[i].Set(string.Format("{0}. {1}", i + 1, allianceHelp.members[i].name), allianceHelp.members[i].damage, allianceHelp.members[i].attack_count, true);
        }
    }
}
