/*
 * Clan version of the chat tabs. While enabled, it attaches inherited handlers to per-second time
 * ticks and to chat and clan events. OnDisable removes exactly the same set, so repeated enable
 * and disable cycles do not add duplicate subscriptions. Both the profile-click event and the
 * chat-tab-ready event go to OnClickProfileButton.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiClanChatTabs : UiChatTabs
{
	protected override void OnEnable()
	{
		TimeManager.onEverySecondUpdate += UpdatePlaceholderText;
		ChatController.onClanMessageReceived += OnClanMessageReceived;
		ChatController.onPrivateMessageReceived += OnPrivateMessageReceived;
		ChatController.onClickProfileMessageButton += OnClickProfileButton;
		ChatController.onChatTabReady += OnClickProfileButton;
		ClanManager.onClanMemberChanged += OnClanMemberChanged;
        ClanManager.onClanMessageChanged += OnClanMessageChanged;
    }

    protected override void OnDisable()
    {
		TimeManager.onEverySecondUpdate -= UpdatePlaceholderText;
		ChatController.onClanMessageReceived -= OnClanMessageReceived;
		ChatController.onPrivateMessageReceived -= OnPrivateMessageReceived;
		ChatController.onClickProfileMessageButton -= OnClickProfileButton;
		ChatController.onChatTabReady -= OnClickProfileButton;
		ClanManager.onClanMemberChanged -= OnClanMemberChanged;
        ClanManager.onClanMessageChanged -= OnClanMessageChanged;
    }
}
