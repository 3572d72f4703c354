/*
 * The top block of the clan damage table: the clan's total damage, plus one row per alliance entry
 * with its damage and attack count. Rows come from a pool cloned from the prefab under its parent;
 * rows not needed are hidden, not destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiSiegeClanTopCell : MonoBehaviour
{
    [SerializeField] private UiSiegeTableCell uiSiegeTableCellPrefab;
    private List<UiSiegeTableCell> uiSiegeTableCells = new List<UiSiegeTableCell>();
    [Space]
    [SerializeField] private Text nameText;
    [SerializeField] private Text totalDamageText;
    private Response.ClanDamageInfo clanDamage;

    public void SetData(Response.ClanDamageInfo data)
    {
        // The prefab is only a template.
        uiSiegeTableCellPrefab.gameObject.SetActive(false);
        clanDamage = data;
        nameText.text = Localization.Instance.Get("siege_total_clan_damage");
        totalDamageText.text = clanDamage.total_damage.ToDecimalDisplay();

        // Hides every pooled row first, so a shorter list shows none of the previous rows.
        for (int i = 0; i < uiSiegeTableCells.Count; i++)
        {
            uiSiegeTableCells[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < clanDamage.alliance_damage.Length; i++)
        {
            if (uiSiegeTableCells.Count <= i)
            {
                var cell = Instantiate(uiSiegeTableCellPrefab, uiSiegeTableCellPrefab.transform.parent);
                uiSiegeTableCells.Add(cell);
            }
            uiSiegeTableCells[i].gameObject.SetActive(true);
            // Rank is 1-based from array order.
            uiSiegeTableCells[i].Set(string.Format("{0}. {1}", i + 1, clanDamage.alliance_damage[i].name), clanDamage.alliance_damage[i].damage, clanDamage.alliance_damage[i].attack_count, true);
        }
        // Turns off the separator under the last visible row: with 3 entries, that is cell 2. The
        // guard keeps an empty list from indexing -1.
        if (clanDamage.alliance_damage.Length > 0)
        {
            uiSiegeTableCells[clanDamage.alliance_damage.Length - 1].SetSeparator(false);
        }
    }
}
