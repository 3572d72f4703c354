/*
 * Chat tab bar whose indexes map to world 0, clan 1, private 2 and alliance 3 in the notice
 * handlers. While enabled it listens to chat, clan, alliance and timer events. A badge lights for
 * a tab that gets a message while not shown. The clan and alliance tabs are enabled or disabled as
 * membership changes, and the input placeholder refreshes every second. Sending parses a leading
 * "#id " prefix into a private message, checks login, ban and crystal balance for world messages,
 * and charges crystals after a successful non-premium world send.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiChatTabs : UiTabs
{
	[SerializeField]
	private Text clanMessageText;

	[SerializeField]
	private InputField inputField;

	[SerializeField]
	private Text inputPlaceholderText;

	[SerializeField]
	private GameObject worldNoticeGO;

	[SerializeField]
	private GameObject clanNoticeGO;

	[SerializeField]
	private GameObject privateNoticeGO;

	[SerializeField]
	private GameObject allianceNoticeGO;

	/// <summary>
	/// Every subscription here has a matching removal in OnDisable. Removal succeeds with a new
	/// delegate of the same method and target, so no handler outlives the disabled object.
	/// </summary>
	protected virtual void OnEnable()
	{
		TimeManager.onEverySecondUpdate += new System.Action(UpdatePlaceholderText);
		ChatController.onClanMessageReceived += new System.Action(OnClanMessageReceived);
		ChatController.onPrivateMessageReceived += new System.Action(OnPrivateMessageReceived);
		ChatController.onAllianceMessageReceived += new System.Action(OnAllianceMessageReceived);
		ChatController.onChatTabReady += new System.Action<int>(OnClickProfileButton);
		ClanManager.onClanMemberChanged += new System.Action<Response.Clan>(OnClanMemberChanged);
		AllianceManager.onAlliancMemberChanged += new System.Action<Response.Alliance>(OnAllianceChanged);
		ClanManager.onClanMessageChanged += new System.Action<string>(OnClanMessageChanged);
	}

	protected virtual void OnDisable()
	{
		TimeManager.onEverySecondUpdate -= new System.Action(UpdatePlaceholderText);
		ChatController.onClanMessageReceived -= new System.Action(OnClanMessageReceived);
		ChatController.onPrivateMessageReceived -= new System.Action(OnPrivateMessageReceived);
		ChatController.onAllianceMessageReceived -= new System.Action(OnAllianceMessageReceived);
		ChatController.onChatTabReady -= new System.Action<int>(OnClickProfileButton);
		ClanManager.onClanMemberChanged -= new System.Action<Response.Clan>(OnClanMemberChanged);
		AllianceManager.onAlliancMemberChanged -= new System.Action<Response.Alliance>(OnAllianceChanged);
		ClanManager.onClanMessageChanged -= new System.Action<string>(OnClanMessageChanged);
	}

	private void OnWorldMessageReceived()
	{
		if (ActiveTabIndex != 0)
		{
			worldNoticeGO.SetActive(true);
		}
	}

	protected void OnClanMessageReceived()
	{
		if (ActiveTabIndex != 1)
		{
			clanNoticeGO.SetActive(true);
		}
	}

	protected void OnPrivateMessageReceived()
	{
		if (ActiveTabIndex != 2)
		{
			privateNoticeGO.SetActive(true);
		}
	}

	protected void OnAllianceMessageReceived()
	{
		if (ActiveTabIndex != 3)
		{
			allianceNoticeGO.SetActive(true);
		}
	}

	/// <summary>
	/// Losing the clan disables tab 1 and, if it was open, falls back to tab 0. The base switch
	/// skips the override's badge clearing and placeholder update until the next per-second
	/// refresh.
	/// </summary>
	protected void OnClanMemberChanged(Response.Clan value)
	{
		if (value == null)
		{
			uiTabButtons[1].Interactable = false;
			if (ActiveTabIndex == 1)
			{
				base.SetActiveTabIndex(0);
			}
		}
		else
		{
			uiTabButtons[1].Interactable = true;
			clanMessageText.text = string.Format(Localization.Instance.Get("clan_message"), value.message);
		}
	}

	/// <summary>
	/// Same rule as the clan handler, applied to the alliance tab at index 3.
	/// </summary>
	protected void OnAllianceChanged(Response.Alliance value)
	{
		if (value == null)
		{
			uiTabButtons[3].Interactable = false;
			if (ActiveTabIndex == 3)
			{
				base.SetActiveTabIndex(0);
			}
		}
		else
		{
			uiTabButtons[3].Interactable = true;
		}
	}

	/// <summary>
	/// Opens the private tab and prefills the addressee; an id of 42 gives "#42 ".
	/// </summary>
	protected void OnClickProfileButton(int id)
	{
		base.SetActiveTabIndex(2);
		inputField.text = "#" + id + " ";
		inputField.ActivateInputField();
		inputField.Select();
	}

	protected void OnClanMessageChanged(string value)
	{
		clanMessageText.text = string.Format(Localization.Instance.Get("clan_message"), value);
	}

	/// <summary>
	/// Sets tab interactivity from the current clan and alliance state, since the change events
	/// only cover later updates. It then clears all badges, routes message clicks from every
	/// content to OnClickMessage, and takes the input character limit from the config.
	/// </summary>
	public override void Init()
	{
		base.Init();
		if (SingletonMonoBehaviour<ClanManager>.Instance.IsClanMember)
		{
			uiTabButtons[1].Interactable = true;
			clanMessageText.text = string.Format(Localization.Instance.Get("clan_message"), SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.message);
		}
		else
		{
			uiTabButtons[1].Interactable = false;
		}
		if (SingletonMonoBehaviour<AllianceManager>.Instance.Alliance != null)
		{
			uiTabButtons[3].Interactable = true;
		}
		else
		{
			uiTabButtons[3].Interactable = false;
		}
		worldNoticeGO.SetActive(false);
		clanNoticeGO.SetActive(false);
		privateNoticeGO.SetActive(false);
		allianceNoticeGO.SetActive(false);
		foreach (UiTabContent tabContent in TabContents)
		{
			((UiChatTabContent)tabContent).onClickMessage = OnClickMessage;
		}
		inputField.characterLimit = (int)SingletonScriptableObject<GameConfig>.Instance.chatMessageCharacterLimit;
	}

	/// <summary>
	/// Unlike the base switch, this also clears the chosen tab's badge and refreshes the
	/// placeholder.
	/// </summary>
	public override void SetActiveTabIndex(int index)
	{
		base.SetActiveTabIndex(index);
		switch ((E_ChatType)index)
		{
		case E_ChatType.World:
			worldNoticeGO.SetActive(false);
			break;
		case E_ChatType.Private:
			privateNoticeGO.SetActive(false);
			break;
		case E_ChatType.Clan:
			clanNoticeGO.SetActive(false);
			break;
		case E_ChatType.Alliance:
			allianceNoticeGO.SetActive(false);
			break;
		}
		UpdatePlaceholderText();
	}

	/// <summary>
	/// The world placeholder shows the message price, using a different text key for premium
	/// players. The other tabs use fixed keys. Because this runs every second, it also keeps the
	/// shown tab's badge cleared.
	/// </summary>
	protected void UpdatePlaceholderText()
	{
		switch ((E_ChatType)ActiveTabIndex)
		{
		case E_ChatType.World:
			if (SingletonResources<DataCenter>.Instance.IsPremium)
			{
				inputPlaceholderText.text = string.Format(Localization.Instance.Get("chat_input_placeholder2"), SingletonMonoBehaviour<ChatController>.Instance.GetWorldMessagePrice());
			}
			else
			{
				inputPlaceholderText.text = string.Format(Localization.Instance.Get("chat_input_placeholder"), SingletonMonoBehaviour<ChatController>.Instance.GetWorldMessagePrice());
			}
			worldNoticeGO.SetActive(false);
			break;
		case E_ChatType.Private:
			inputPlaceholderText.text = Localization.Instance.Get("chat_input_placeholder3");
			privateNoticeGO.SetActive(false);
			break;
		case E_ChatType.Clan:
			inputPlaceholderText.text = Localization.Instance.Get("chat_input_placeholder2");
			clanNoticeGO.SetActive(false);
			break;
		case E_ChatType.Alliance:
			inputPlaceholderText.text = Localization.Instance.Get("chat_input_placeholder2");
			allianceNoticeGO.SetActive(false);
			break;
		}
	}

	private void OnClickMessage(int userId)
	{
		Debug.Log("OnClickMessage " + userId);
		inputField.text = "#" + userId + " ";
		inputField.ActivateInputField();
		inputField.Select();
	}

	/// <summary>
	/// Reads inputField.text rather than the value argument, and ignores empty input. Without a
	/// social token, outside the game scene a warning clears the input on OK. In the game scene, OK
	/// starts LoginService instead.
	/// </summary>
	public void OnEndEditInputField(string value)
	{
		if (string.IsNullOrEmpty(inputField.text))
		{
			return;
		}
		if (string.IsNullOrEmpty(User.SocialToken))
		{
			if (SceneController.Instance.CurrScenePath != "Scenes/GameScene")
			{
				MessageWindow window = WindowManager.Instance.GetWindow<MessageWindow>();
				if (window != null)
				{
					window.onClickOkButton = (() => {
						window.Hide(true);
						inputField.text = "";
					});
					window.Show(Localization.Instance.Get("msg_chat_need_social_warn"));
				}
			}
			else
			{
				MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
				if (messageWindow != null)
				{
					messageWindow.onClickCancelButton = (() => {
						messageWindow.Hide();
					});
					messageWindow.onClickOkButton = (() => {
						messageWindow.Hide();
						GameController.Instance.LoginService();
					});
					messageWindow.Show(Localization.Instance.Get("msg_chat_need_social"));
				}
			}
			return;
		}
		string text = inputField.text;
		E_ChatType chatType = ((UiChatTabContent)ActiveTabContent).ChatType;
		int userId = 0;
		// Splits at the first space into at most two parts. For "#42 hi there", the parts are
		// "#42" and "hi there", so userId is 42. For "#42" alone, or "#abc hi", userId stays 0.
		string[] array = inputField.text.Split(new char[1] { ' ' }, 2);
		if (array.Length > 1 && array[0].Contains("#"))
		{
			int.TryParse(array[0].Substring(1), out userId);
		}
		if (userId > 0)
		{
			text = inputField.text.Substring(array[0].Length + 1);
			chatType = E_ChatType.Private;
			// A prefixed message becomes private and switches to tab 2 through the base switch.
			base.SetActiveTabIndex(2);
		}
		else
		{
			// Without an id, the private tab only shows a format hint. World messages stop if the
			// player is chat-banned, or if crystals are below the price and the player is not
			// premium.
			if (chatType == E_ChatType.Private)
			{
				MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
				if (messageWindow != null)
				{
					messageWindow.onClickOkButton = (() => {
						messageWindow.Hide(true);
					});
					messageWindow.Show(Localization.Instance.Get("msg_chat_private_format"));
				}
				return;
			}
			if (chatType == E_ChatType.World)
			{
				if (User.IsChatBanned)
				{
					MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
					if (messageWindow != null)
					{
						messageWindow.onClickOkButton = (() => {
							messageWindow.Hide();
						});
						messageWindow.Show(Localization.Instance.Get("msg_chat_banned"));
					}
					return;
				}
				if (SingletonResources<DataCenter>.Instance.Crystals < SingletonMonoBehaviour<ChatController>.Instance.GetWorldMessagePrice() && !SingletonResources<DataCenter>.Instance.IsPremium)
				{
					MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
					if (messageWindow != null)
					{
						messageWindow.onClickOkButton = (() => {
							messageWindow.Hide();
						});
						messageWindow.Show(Localization.Instance.Get("msg_few_cristals"));
					}
					return;
				}
			}
		}
		// Input such as "#42 " leaves empty text, so nothing is sent and the input is kept.
		if (string.IsNullOrEmpty(text))
		{
			return;
		}
		LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
		loadingWindow.Show(false);
		// On success, a non-premium world message deducts the price through GameController in the
		// game scene, or directly from DataCenter elsewhere. It then records the send time as
		// network-time ticks. Failure shows the localized error_<code>.
		SingletonMonoBehaviour<ChatController>.Instance.SendMassage(chatType, userId, text, delegate
		{
			loadingWindow.Hide(false);
			if (chatType == E_ChatType.World && !SingletonResources<DataCenter>.Instance.IsPremium)
			{
				if (SceneController.Instance != null && SceneController.Instance.CurrScenePath == "Scenes/GameScene")
				{
					GameController.Instance.ChangeCrystals(-SingletonMonoBehaviour<ChatController>.Instance.GetWorldMessagePrice());
				}
				else
				{
					SingletonResources<DataCenter>.Instance.Crystals -= SingletonMonoBehaviour<ChatController>.Instance.GetWorldMessagePrice();
				}
				ChatController.LastSendWorldMessageTime = SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks;
			}
		}, delegate(int code, string message)
		{
			loadingWindow.Hide(false);
			MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
			if (messageWindow != null)
			{
				messageWindow.onClickOkButton = (() => {
					messageWindow.Hide(true);
				});
				messageWindow.Show(Localization.Instance.Get("error_" + code));
			}
		});
		// The input is cleared as soon as sending starts, without waiting for the result.
		inputField.text = null;
	}
}
