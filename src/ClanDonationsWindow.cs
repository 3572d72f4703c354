/*
 * Shows clan donation lists in two tabs: tab 0 holds rubies and tab 1 holds clan points. Show()
 * loads them for the whole clan, and Show(userId) loads them for one user. A successful request
 * stores the list, hides the loading indicator and fills both tabs. A failed one closes the window
 * and shows the localized error. Hide aborts a request still in flight, and disabling the object
 * hides both tabs' cells.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ClanDonationsWindow : Window
{
	public System.Action onClickCloseButton;

	[SerializeField]
	private UiTabs uiTabs;

	[SerializeField]
	private GameObject loadingGO;

	private int id;

	private UnityWebRequest getDonationsListRequest;

	private Response.DonationList donationsList;

	private void OnDisable()
	{
		((UiClanDonationsTabContent)uiTabs.TabContents[0]).HideCells();
		((UiClanDonationsTabContent)uiTabs.TabContents[1]).HideCells();
	}

	public override void Show(bool animation = true)
	{
		base.Show(animation);
		loadingGO.SetActive(true);
		StartCoroutine(GetDonationList());
	}

	/// <summary>
	/// Only this overload resets to the default tab. The id is stored before the coroutine passes
	/// it to the request.
	/// </summary>
	public void Show(int userId, bool animation = true)
	{
		base.Show(animation);
		loadingGO.SetActive(true);
		id = userId;
		uiTabs.SetActiveTabIndex(uiTabs.DefaultActiveTabIndex);
		StartCoroutine(GetUserDonationList());
	}

	public override void Hide(bool animation = true)
	{
		base.Hide(animation);
		if (getDonationsListRequest != null && !getDonationsListRequest.isDone)
		{
			getDonationsListRequest.Abort();
		}
		onClickCloseButton = null;
	}

	private void UpdateContent()
	{
		// Tabs are initialised lazily, the first time content arrives.
		if (!uiTabs.IsInit)
		{
			uiTabs.Init();
		}
		((UiClanDonationsTabContent)uiTabs.TabContents[0]).Set(donationsList.rubies);
		((UiClanDonationsTabContent)uiTabs.TabContents[1]).Set(donationsList.clan_points);
	}

	public override void OnClickCloseButton()
	{
		if (onClickCloseButton != null)
		{
			onClickCloseButton();
		}
	}

	/// <summary>
	/// The coroutine only starts the request and ends at once, and results arrive through the
	/// callbacks. The request is kept in a field so Hide can abort it.
	/// </summary>
	private System.Collections.IEnumerator GetDonationList()
	{
		getDonationsListRequest = SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerGetDonationsList(delegate(Response.DonationList value)
		{
			donationsList = value;
			loadingGO.SetActive(false);
			UpdateContent();
		}, delegate(int code, string message)
		{
			Hide(true);
			MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
			if (messageWindow != null)
			{
				messageWindow.onClickOkButton = (() => {
					messageWindow.Hide(true);
				});
				messageWindow.Show(Localization.Instance.Get("error_" + code));
			}
		});
		yield break;
	}

	private System.Collections.IEnumerator GetUserDonationList()
	{
		getDonationsListRequest = SingletonMonoBehaviour<NetworkController>.Instance.ClansOwnerGetUserDonationsList(id, delegate(Response.DonationList value)
		{
			donationsList = value;
			loadingGO.SetActive(false);
			UpdateContent();
		}, delegate(int code, string message)
		{
			Hide(true);
			MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
			if (messageWindow != null)
			{
				messageWindow.onClickOkButton = (() => {
					messageWindow.Hide(true);
				});
				messageWindow.Show(Localization.Instance.Get("error_" + code));
			}
		});
		yield break;
	}
}
