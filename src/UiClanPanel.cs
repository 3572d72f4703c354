/*
 * Shows the clan summary: the name with an optional short tag, the level, rating, minimum stage,
 * building, member count and totals. Show sets the donations button's visibility from
 * ClanManager's owner and co-owner flags, then calls UpdateData. UpdateData uses the isOwner
 * argument to decide between the level-up button and the exit button. The control and exit clicks
 * are blocked with a message while a siege has started. The donations click opens
 * ClanDonationsWindow directly instead of going through a handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiClanPanel : MonoBehaviour
{
	public Action onClickLevelUpButton;
	public Action onClickContributionButton;
	public Action onClickControlButton;
	public Action onClickExitButton;
	public Action onClickClanSkillButton;

	[SerializeField] Text nameText;
	[SerializeField] Text levelText;
	[SerializeField] Text ratingText;
	[SerializeField] Text buildingText;
	[SerializeField] Text membersText;
	[SerializeField] Text descriptionText;
	[SerializeField] Text pretenderLvlText;
	[SerializeField] Text totalRubiesText;
	[SerializeField] Text totalClanPointsText;
	[SerializeField] Button levelUpButton;
	[SerializeField] Text levelUpButtonText;
	[SerializeField] Button controlButton;
	[SerializeField] Button exitButton;
	[SerializeField] Button donationsButton;

	public void Show( Response.Clan clan, bool isOwner )
	{
		gameObject.SetActive( true );
		donationsButton.gameObject.SetActive( SingletonMonoBehaviour<ClanManager>.Instance.IsOwner || SingletonMonoBehaviour<ClanManager>.Instance.IsCoowner );
		UpdateData( clan, isOwner );
	}

	public void UpdateData( Response.Clan clan, bool isOwner )
	{
		// The short name is added as a tag only when it is present. For example, "AB" with
		// "Wolves" gives "[AB] Wolves", and an empty or null short name gives just "Wolves".
		nameText.text = string.IsNullOrEmpty( clan.short_name ) ? clan.name : string.Format( "[{0}] {1}", clan.short_name, clan.name );
		levelText.text = string.Format( Localization.Instance.Get( "clan_level" ), clan.level );
		ratingText.text = string.Format( Localization.Instance.Get( "clan_rating2" ), clan.rating );
		pretenderLvlText.text = string.Format( Localization.Instance.Get( "clan_min_stage_panel" ), clan.pretender_min_stage );
		// A building_id of 0 or less shows the no-building text. A positive id builds a key such
		// as "building_name_3" for the building name.
		if( clan.building_id > 0 )
		{
			buildingText.text = string.Format( Localization.Instance.Get( "clan_building2" ), Localization.Instance.Get( $"building_name_{clan.building_id}" ) );
		}
		else
		{
			buildingText.text = Localization.Instance.Get( "clan_building_no" );
		}
		membersText.text = string.Format( Localization.Instance.Get( "clan_members2" ), clan.members_count, clan.place_max );
		descriptionText.text = clan.description;
		totalRubiesText.text = clan.total_rubies.ToDecimalDisplay();
		totalClanPointsText.text = clan.points.ToDecimalDisplay();
		// This isOwner comes from the caller. It is separate from the ClanManager flags that Show
		// and OnClickDonationsButton check.
		if( isOwner )
		{
			// A level-up cost of 0 or less hides the level-up button. Otherwise the button shows
			// the cost and is enabled only when total_rubies covers it. For example, 500 rubies
			// against a cost of 800 leaves it visible but disabled.
			if( clan.level_up_cost > 0 )
			{
				levelUpButton.gameObject.SetActive( true );
				levelUpButton.interactable = clan.total_rubies >= clan.level_up_cost;
				levelUpButtonText.text = clan.level_up_cost.ToDecimalDisplay();
			}
			else
			{
				levelUpButton.gameObject.SetActive( false );
			}
			controlButton.gameObject.SetActive( true );
			exitButton.gameObject.SetActive( false );
		}
		else
		{
			// A non-owner never sees the level-up button, but still gets the control button and
			// also the exit button.
			levelUpButton.gameObject.SetActive( false );
			controlButton.gameObject.SetActive( true );
			exitButton.gameObject.SetActive( true );
		}
	}

	/// <summary>
	/// Hide clears the level-up, contribution, control and exit handlers.
	/// </summary>
	public void Hide()
	{
		gameObject.SetActive( false );
		onClickLevelUpButton = null;
		onClickContributionButton = null;
		onClickControlButton = null;
		onClickExitButton = null;
	}

	public void OnClickLevelUpButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickLevelUpButton != null )
			onClickLevelUpButton();
	}

	public void OnClickContributionButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickContributionButton != null )
			onClickContributionButton();
	}

	public void OnClickClanSkillButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickClanSkillButton != null )
			onClickClanSkillButton();
	}

	public void OnClickControlButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		// While a siege has status Start, the control panel cannot be opened. The player gets an
		// OK message window instead of the handler.
		if( SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Status == E_SiegeStatus.Start )
		{
			MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
			messageWindow.onClickOkButton = () =>
			{
				messageWindow.Hide( false );
			};
			messageWindow.Show( Localization.Instance.Get( "msg_siege_control" ), false );
		}
		else
		{
			if( onClickControlButton != null )
				onClickControlButton();
		}
	}

	public void OnClickExitButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		// The same siege check also blocks leaving the clan while a siege is running.
		if( SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Status == E_SiegeStatus.Start )
		{
			MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
			messageWindow.onClickOkButton = () =>
			{
				messageWindow.Hide( false );
			};
			messageWindow.Show( Localization.Instance.Get( "msg_siege_control" ), false );
		}
		else
		{
			if( onClickExitButton != null )
				onClickExitButton();
		}
	}

	public void OnClickDonationsButton()
	{
		// The role is checked again at click time. If the player is neither owner nor co-owner,
		// the click does nothing, not even the sound.
		if( SingletonMonoBehaviour<ClanManager>.Instance.IsOwner || SingletonMonoBehaviour<ClanManager>.Instance.IsCoowner )
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
			ClanDonationsWindow clanDonationsWindow = WindowManager.Instance.GetWindow<ClanDonationsWindow>();
			clanDonationsWindow.onClickCloseButton = () =>
			{
				clanDonationsWindow.Hide( true );
			};
			clanDonationsWindow.Show( true );
		}
	}
}
