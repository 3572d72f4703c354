/*
 * One selectable row in the alliance tab, showing a clan name and the name of its siege building.
 * Set(data) stores an allied siege that OnClickAlliance reports; Set() fills the row for the
 * player's own clan and building.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceAttackCell : MonoBehaviour
{
    public System.Action<Response.AllianceSiege> onClickAlliance;
    [SerializeField] private Text clanNameText;
    [SerializeField] private Text buildingNameText;
    [SerializeField] private Toggle cellToogle;

    private Response.AllianceSiege allianceSiege;
    public Toggle CellToggle { get { return cellToogle; } }
    public void Set(Response.AllianceSiege data)
    {
        allianceSiege = data;
        clanNameText.text = allianceSiege.clan_name;
        buildingNameText.text = Localization.Instance.Get($"building_name_{allianceSiege.building.id}");
    }


    /// <summary>
    /// Leaves allianceSiege untouched. The tab reads this row's toggle in OnClickSelfClan instead.
    /// </summary>
    public void Set()
    {
        clanNameText.text = ClanManager.Instance.ClanMember.name;
        buildingNameText.text = Localization.Instance.Get($"building_name_{DataCenter.Instance.SiegeManager.Siege.Building.id}");
    }

    public void OnClickAlliance()
    {
        // Reports only while the toggle is on, so a call on deselection reports nothing.
        if (cellToogle.isOn)
        {
            onClickAlliance?.Invoke(allianceSiege);
        }
    }
}
