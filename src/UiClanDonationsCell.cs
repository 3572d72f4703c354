/*
 * Fills one row of a donation list with the donor name, the formatted value and the date, and
 * colours all three texts by donation type. A profile click reports the stored donor id.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiClanDonationsCell : MonoBehaviour
{
	public Action<int> onClickProfile;

	[SerializeField] Text nameText;
	[SerializeField] Text valueText;
	[SerializeField] Text dateText;
	[SerializeField] Color clanDungeonColor;

	int id;

	public void Set( Response.Donation donation )
	{
		id = donation.id;
		// The text template is chosen by donation type. For example, type 2 reads the key
		// "clan_donation_name_type_2", and the donor name fills its {0}.
		nameText.text = string.Format( Localization.Instance.Get( $"clan_donation_name_type_{donation.donation_type}" ), donation.name );
		valueText.text = donation.value.ToDecimalDisplay();
		dateText.text = donation.date.UnixTimeToDateTime().ToString( "dd.MM.yyyy" );
		// Siege rows are red, clan dungeon rows use the colour set in the inspector, and every
		// other type is white.
		switch( (E_DonationType) donation.donation_type )
		{
			case E_DonationType.Siege:
				nameText.color = Color.red;
				valueText.color = Color.red;
				dateText.color = Color.red;
				break;
			case E_DonationType.ClanDungeon:
				nameText.color = clanDungeonColor;
				valueText.color = clanDungeonColor;
				dateText.color = clanDungeonColor;
				break;
			default:
				nameText.color = Color.white;
				valueText.color = Color.white;
				dateText.color = Color.white;
				break;
		}
	}

	public void OnClickProfile()
	{
		// An id of 0 counts as having no profile, so the click is ignored.
		if( onClickProfile != null && id != 0 )
			onClickProfile( id );
	}
}
