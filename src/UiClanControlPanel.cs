/*
 * Shows the clan control panel and passes its button clicks on to whatever handlers a caller
 * assigns. Show turns the panel on, then UpdateData decides which of the open and close buttons is
 * visible and which owner-level controls are usable. Each click method plays the "Click" sound and
 * then invokes its matching Action if one is set, so a click with no handler only plays the sound.
 * Hide turns the panel off and clears every handler, so a caller must assign them again each time
 * the panel is reused.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UiClanControlPanel : MonoBehaviour
{

	public Action onClickEditDescriptionButton;
	public Action onClickEditClanColorButton;
	/// <summary>
	/// Both the open and the close button raise this one handler: the open button passes true and
	/// the close button passes false.
	/// </summary>
	public Action<bool> onClickOpenButton;
	public Action onClickEditClanMessageButton;
	public Action onClickDismissClanButton;
	public Action onClickChangeOwnerButton;
	public Action onClickBackButton;
	public Action onClickSelectCoOwnerButton;
	public Action onClickEditPretenderMinLvl;
	public Action onClickEditShortName;
	public Action onClickExitButton;
	public Action onClickUpgradeSkills;

	[SerializeField] Button openButton;
	[SerializeField] Button closeButton;
	[SerializeField] Button changeOwnerButton;
	[SerializeField] Button changeCoownerButton;
	[SerializeField] Button dismissClanButton;
	[SerializeField] Button exitButton;
	[SerializeField] Button upgradeSkillButton;

	public void Show( Response.Clan clan )
	{
		gameObject.SetActive( true );
		UpdateData( clan );
	}

	public void UpdateData( Response.Clan clan )
	{
		// The is_open flag sets which button of the pair shows. An open clan shows only the close
		// button, and a closed clan shows only the open button, so exactly one of the two is
		// visible.
		if( clan.is_open )
		{
			openButton.gameObject.SetActive( false );
			closeButton.gameObject.SetActive( true );
		}
		else
		{
			openButton.gameObject.SetActive( true );
			closeButton.gameObject.SetActive( false );
		}
		// For a co-owner, the change-owner, change-co-owner and dismiss buttons stay on screen but
		// cannot be pressed, and the exit button appears. For any other role, those three buttons
		// can be pressed and the exit button is hidden.
		if( SingletonMonoBehaviour<ClanManager>.Instance.IsCoowner )
		{
			changeOwnerButton.interactable = false;
			changeCoownerButton.interactable = false;
			dismissClanButton.interactable = false;
			exitButton.gameObject.SetActive( true );
		}
		else
		{
			changeOwnerButton.interactable = true;
			changeCoownerButton.interactable = true;
			dismissClanButton.interactable = true;
			exitButton.gameObject.SetActive( false );
		}
	}

	public void Hide()
	{
		gameObject.SetActive( false );
		// Setting the handlers to null drops the references to the callers' closures. A click made
		// after a later Show then fires nothing until new handlers are assigned.
		onClickEditDescriptionButton = null;
		onClickEditClanColorButton = null;
		onClickOpenButton = null;
		onClickEditClanMessageButton = null;
		onClickDismissClanButton = null;
		onClickChangeOwnerButton = null;
		onClickBackButton = null;
		onClickEditPretenderMinLvl = null;
		onClickSelectCoOwnerButton = null;
		onClickExitButton = null;
		onClickEditShortName = null;
		onClickUpgradeSkills = null;
	}

	public void OnClickEditDescriptionButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickEditDescriptionButton != null )
			onClickEditDescriptionButton();
	}

	public void OnClickEditClanColorButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickEditClanColorButton != null )
			onClickEditClanColorButton();
	}

	public void OnClickOpenButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickOpenButton != null )
			onClickOpenButton( true );
	}

	/// <summary>
	/// The close button reuses onClickOpenButton with false, so one handler changes the clan's open
	/// state in both directions.
	/// </summary>
	public void OnClickCloseButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickOpenButton != null )
			onClickOpenButton( false );
	}

	public void OnClickEditClanMessageButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickEditClanMessageButton != null )
			onClickEditClanMessageButton();
	}

	public void OnClickDismissClanButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickDismissClanButton != null )
			onClickDismissClanButton();
	}

	public void OnClickChangeOwnerButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickChangeOwnerButton != null )
			onClickChangeOwnerButton();
	}

	public void OnClickBackButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickBackButton != null )
			onClickBackButton();
	}

	public void OnClickSelectCoOwner()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickSelectCoOwnerButton != null )
			onClickSelectCoOwnerButton();
	}

	public void OnClickEditPretenderMinLvl()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickEditPretenderMinLvl != null )
			onClickEditPretenderMinLvl();
	}

	public void OnClickEditShortName()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickEditShortName != null )
			onClickEditShortName();
	}

	public void OnClickExitButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickExitButton != null )
			onClickExitButton();
	}

	public void OnClickUpgradeSkills()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickUpgradeSkills != null )
			onClickUpgradeSkills();
	}
}
