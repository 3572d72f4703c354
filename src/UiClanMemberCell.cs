/*
 * Shows one clan member row and, depending on the cell type, chooses which of the contribution
 * area, the action button and the cancel button appear. Set stores the member and writes the fixed
 * texts. SetCellType must be called after Set, because it reads the stored member for the online
 * status and for the owner check. Clicks pass the stored member, or its id, to the assigned
 * handlers. The main button is blocked with a message while a siege has started.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiClanMemberCell : MonoBehaviour
{
	public enum E_CellType
	{
		Normal,
		Control,
		ChangeOwner,
		Pretender,
	}

	public Action<Response.ClanMember> onClickButton;
	public Action<Response.ClanMember> onClickCancelButton;
	public Action<Response.ClanMember> onClickProfileButton;
	public Action<int> onClickDonationsButton;

	[SerializeField] Text nameText;
	[SerializeField] Text satgeText;
	[SerializeField] Text aliasLastOnlineText;
	[SerializeField] Text lastOnlineText;
	[SerializeField] Text onlineText;
	[SerializeField] RectTransform contributionRT;
	[SerializeField] Text contributionText;
	[SerializeField] Text clanPointText;
	[SerializeField] Button button;
	[SerializeField] RectTransform buttonRT;
	[SerializeField] Text buttonText;
	[SerializeField] Button cancelButton;
	[Space]
	[SerializeField] float longButtonWight;
	[SerializeField] float shortButtonWight;

	/// <summary>
	/// The cell type is kept so that OnClickDonationsButton can refuse pretender rows.
	/// </summary>
	E_CellType cellType;

	Response.ClanMember clanMember;

	public void Set( Response.ClanMember clanMember )
	{

		this.clanMember = clanMember;


		nameText.text = clanMember.name;
		satgeText.text = clanMember.stage_high.ToString();
		contributionText.text = clanMember.total_rubies.ToDecimalDisplay();
		clanPointText.text = clanMember.total_clan_points.ToDecimalDisplay();
	}

	public void SetCellType( E_CellType cellType )
	{
		// A member counts as online if their last online time is within 5 minutes of network time.
		// For example, at a network time of 12:00, a last-online time of 11:56 shows the online
		// label, while 11:54 shows the last-online time instead.
		if( clanMember.online_last_time.UnixTimeToDateTime() >= SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.AddMinutes( -5 ) )
		{
			aliasLastOnlineText.gameObject.SetActive( false );
			lastOnlineText.gameObject.SetActive( false );
			onlineText.gameObject.SetActive( true );
		}
		else
		{
			aliasLastOnlineText.gameObject.SetActive( true );
			lastOnlineText.gameObject.SetActive( true );
			lastOnlineText.text = clanMember.online_last_time.ToDateTimeChatFormat();
			onlineText.gameObject.SetActive( false );
		}

		this.cellType = cellType;
		switch( cellType )
		{
			case E_CellType.Pretender:
				contributionRT.gameObject.SetActive( false );
				button.gameObject.SetActive( true );
				// Accepting a pretender is enabled only while the clan has a free place. For
				// example, 19 members out of 20 places enables the button, and 20 out of 20
				// disables it.
				button.interactable = SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.members_count < SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.place_max;
				// Pretender and Control rows, where the cancel button can be visible, use
				// shortButtonWight. Normal and ChangeOwner rows, where it is hidden, use
				// longButtonWight.
				buttonRT.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, shortButtonWight );
				buttonText.text = Localization.Instance.Get( "clan_accept_pretender_btn" );
				cancelButton.gameObject.SetActive( true );
				break;
			case E_CellType.Normal:
				contributionRT.gameObject.SetActive( true );
				contributionRT.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, longButtonWight );
				button.gameObject.SetActive( false );
				cancelButton.gameObject.SetActive( false );
				break;
			case E_CellType.Control:
				contributionRT.gameObject.SetActive( true );
				contributionRT.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, shortButtonWight );
				button.gameObject.SetActive( false );
				// The cancel button is never shown on the owner's row.
				cancelButton.gameObject.SetActive( clanMember.name != SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.owner );
				break;
			case E_CellType.ChangeOwner:
				contributionRT.gameObject.SetActive( false );
				button.gameObject.SetActive( true );
				button.interactable = true;
				buttonRT.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, longButtonWight );
				buttonText.text = Localization.Instance.Get( "clan_appoint_owner_btn" );
				cancelButton.gameObject.SetActive( false );
				break;
		}
	}

	public void OnClickButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );

		// While a siege has status Start, the member action shows a message window and the handler
		// is never called.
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
			if( onClickButton != null )
				onClickButton.Invoke( clanMember );
		}
	}

	public void OnClickCancelButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickCancelButton != null )
			onClickCancelButton.Invoke( clanMember );
	}

	public void OnClickProfileButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickProfileButton != null )
			onClickProfileButton.Invoke( clanMember );
	}

	public void OnClickDonationsButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		// Pretender rows never open donations, even if a handler is set.
		if( onClickDonationsButton != null && cellType != E_CellType.Pretender )
			onClickDonationsButton( clanMember.id );
	}
}
