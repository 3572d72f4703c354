/*
 * Plays event and chat flows as a returning player, and checks them through the game's windows and
 * the ChatController. Veteran sets the GAME_SOCIAL_ID environment variable, logs in as a guest or
 * through the service, and marks the tutorial done. It then quits and starts a new Session from
 * the first one, so the later run goes past the tutorial. Dispose clears that variable after each
 * test. Say types into the chat input and fires its end-edit handler. Shows, Has and Listed read
 * the shown message window, the live UI texts and the chat lists the tests assert on.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChatEventTests : IDisposable
{
	// A player past the tutorial on a later run (the network process then reaches events); socialId null: a guest.
	static Session Veteran(string socialId, string nickname)
	{
		// The variable is set before the Session starts, so the login sees it; null leads to the
		// guest button below.
		Environment.SetEnvironmentVariable("GAME_SOCIAL_ID", socialId);
		var s = new Session();
		// The first start may show a MessageWindow before the login window, so either one is
		// waited for and the message is dismissed.
		Assert.True(s.Until(() => Session.Find<MessageWindow>() != null || Session.Find<LoginWindow>() != null));
		if (Session.Find<MessageWindow>() != null) s.Do("call MessageWindow OnClickOkButton");
		Assert.True(s.Until(() => Session.Find<LoginWindow>() != null));
		s.Do(socialId == null ? "call LoginWindow OnClickGuestButton" : "call LoginWindow OnClickServiceButton");
		Assert.True(s.Until(() => Session.Find<InputWindow>() != null));
		// The nickname goes into the InputField and is confirmed in the InputWindow.
		s.Do("call InputField set_text " + nickname, "call InputWindow OnClickOkButton");
		Assert.True(s.Until(() => Session.Find<InterfaceController>() != null));
		// Both tutorial flags are set while the first run is live; the run is then quit and a new
		// Session made from it.
		TutorialController.IsCompleteBasicTutorial = TutorialController.IsCompleteTutorialQuests = true;
		s.Quit();
		s = new Session(s);
		Assert.True(s.Until(() => Session.Find<InterfaceController>() != null));
		s.Do("wait 5");
		// The limited rewards come first: the player collects them, then the network process goes on.
		while (Session.Find<GiftWindow>() != null) s.Do("call GiftWindow OnClickGetButton", "wait 2");
		return s;
	}

	/// <summary>
	/// xUnit disposes each test's instance, so clearing the variable here keeps one test's social
	/// id out of the next.
	/// </summary>
	public void Dispose() => Environment.SetEnvironmentVariable("GAME_SOCIAL_ID", null);

	/// <summary>
	/// The window's texts are compared with the localized text of the key. With no MessageWindow
	/// the ?. gives null, and == true turns that into false.
	/// </summary>
	static bool Shows(string key) => Session.Find<MessageWindow>()?.GetComponentsInChildren<Text>().Any(t => t.text == Localization.Instance.Get(key)) == true;

	/// <summary>
	/// This is a substring match, so "3" is found in any longer text as well; t.text?. skips texts
	/// that are null.
	/// </summary>
	static bool Has<T>(string text) where T : Component =>
		UnityEngine.Object.FindObjectsOfType<T>().Any(c => c.GetComponentsInChildren<Text>().Any(t => t.text?.Contains(text) == true));

	static void Say(Session s, string text)
	{
		// Inactive input fields are included, the first one is taken, and the end-edit call sends
		// the text as a finished entry.
		Session.Find<UiChatTabs>().GetComponentsInChildren<InputField>(true)[0].text = text;
		s.Do("call UiChatTabs OnEndEditInputField x");
	}

	/// <summary>
	/// This needs an exact match of a message's text in the list of that chat type.
	/// </summary>
	static bool Listed(E_ChatType type, string text) => ChatController.Instance.GetMessages(type).Any(m => m.text == text);

	[Fact]
	public void JoinEventSyncScoreAndOpenLeaderboardProfile()
	{
		using var s = Veteran("e-1", "Ivy");
		Assert.True(InterfaceController.Instance.EventButton.gameObject.activeSelf);
		s.Do("call InterfaceController OnClickEventButton", "call EventWindow OnClickButton", "call LeagueWindow OnClickButton",
			"call TimeTravelWindow OnClickOkButton");
		// Time travel asks for a captcha before the scene reloads.
		s.SolveCaptcha();
		var game = Session.Find<GameController>();
		// game holds the GameController from before the jump; the wait ends only when that one is
		// gone and a new one is live, which marks the reload.
		Assert.True(s.Until(() => game == null && Session.Find<GameController>() != null));
		Assert.True(s.Until(() => DataCenter.Instance.EventManager.CurrentEvent?.IsMemeber == true));
		// A stage score waits for the sync loop (events/setScore).
		DataCenter.Instance.EventManager.CurrentEvent.Score = 3;
		// Clearing IsSyncScore after setting Score marks the score unsent; the wait below ends
		// once the sync loop has sent it and set the flag again.
		DataCenter.Instance.EventManager.CurrentEvent.IsSyncScore = false;
		Assert.True(s.Until(() => DataCenter.Instance.EventManager.CurrentEvent.IsSyncScore));
		// A member's button only closes the window; the leaderboard shows the score and opens the profile.
		s.Do("call InterfaceController OnClickEventButton");
		Assert.True(s.Until(() => Has<UiLeaderboardCell>("Ivy")));
		Assert.True(Has<UiLeaderboardCell>("3"));
		s.Do("call UiLeaderboardCell OnClickItem");
		Assert.True(s.Until(() => Has<ProfileWindow>("Ivy")));
		// For a member, the event window's button closes the windows instead of opening the
		// league, which the two null checks show.
		s.Do("call ProfileWindow OnClickCloseButton", "call EventWindow OnClickButton");
		Assert.Null(Session.Find<EventWindow>());
		Assert.Null(Session.Find<LeagueWindow>());
	}

	[Fact]
	public void GuestsAreSentToSignInForEventAndChat()
	{
		using var s = Veteran(null, "Kim");
		s.Do("call InterfaceController OnClickEventButton", "call EventWindow OnClickButton");
		// A guest is stopped with the sign-in message both at the event button and when sending a
		// chat message.
		Assert.True(Shows("msg_event_need_social"));
		s.Do("call MessageWindow OnClickCancelButton", "call UiMenuTabs OnClickTabButton 3");
		Say(s, "hello");
		Assert.True(Shows("msg_chat_need_social"));
		Assert.Null(Session.Find<LeagueWindow>());
		Assert.False(DataCenter.Instance.EventManager.CurrentEvent.IsMemeber);
	}

	[Fact]
	public void SendWorldAndPrivateMessages()
	{
		using var s = Veteran("c-1", "Jo");
		// The balances as the server holds them, then crystals earned in play.
		s.Do("call GameController ReceivengCurrencies", "wait 2");
		Steps.Earn(s, 10);
		long crystals = DataCenter.Instance.Crystals;
		s.Do("call UiMenuTabs OnClickTabButton 3");
		Say(s, "hello world");
		Assert.True(s.Until(() => Listed(E_ChatType.World, "hello world"), 5));
		// The first world message leaves the crystals unchanged.
		Assert.Equal(crystals, DataCenter.Instance.Crystals);
		// Within chatPrice2Time of the last world message the price is chatWorldMessagePrice2.
		Say(s, "hello again");
		Assert.True(s.Until(() => Listed(E_ChatType.World, "hello again"), 5));
		// The second message comes soon after, so it costs chatWorldMessagePrice2; if the base is
		// 100, the check expects 100 minus that price.
		Assert.Equal(crystals - GameConfig.Instance.chatWorldMessagePrice2, DataCenter.Instance.Crystals);
		// The price stays paid after the next sync of the balances.
		s.Do("call GameController ReceivengCurrencies", "wait 2");
		Assert.Equal(crystals - GameConfig.Instance.chatWorldMessagePrice2, DataCenter.Instance.Crystals);
		// "#1 psst" is listed in the private chat as "psst" with to_user_id 1, and the chat
		// switches to tab 2.
		Say(s, "#1 psst");
		Assert.True(s.Until(() => Listed(E_ChatType.Private, "psst"), 5));
		Assert.Equal(2, Session.Find<UiChatTabs>().ActiveTabIndex);
		Assert.Equal(1, ChatController.Instance.GetMessages(E_ChatType.Private).Last().to_user_id);
	}

	[Fact]
	public void ChatRefusesBannedPoorAndUnaddressedButPremiumIsFree()
	{
		using var s = Veteran("c-2", "Lu");
		s.Do("call UiMenuTabs OnClickTabButton 3");
		User.IsChatBanned = true;
		Say(s, "banned words");
		Assert.True(Shows("msg_chat_banned"));
		s.Do("call MessageWindow OnClickOkButton");
		User.IsChatBanned = false;
		Say(s, "first");
		Assert.True(s.Until(() => Listed(E_ChatType.World, "first"), 5));
		// With no crystals a world message is refused with msg_few_cristals.
		DataCenter.Instance.Crystals = 0;
		Say(s, "too poor");
		Assert.True(Shows("msg_few_cristals"));
		s.Do("call MessageWindow OnClickOkButton");
		DataCenter.Instance.IsPremium = true;
		Say(s, "premium talk");
		Assert.True(s.Until(() => Listed(E_ChatType.World, "premium talk"), 5));
		// The premium player's message was sent while holding 0 crystals, and the balance is still
		// 0.
		Assert.Equal(0, DataCenter.Instance.Crystals);
		s.Do("call UiChatTabs OnClickTabButton 2");
		// A private message without the # address is refused with the format message.
		Say(s, "to nobody");
		Assert.True(Shows("msg_chat_private_format"));
		// After 12 s none of the refused texts has been listed in the world chat.
		s.Do("wait 12");
		Assert.False(Listed(E_ChatType.World, "banned words") || Listed(E_ChatType.World, "too poor") || Listed(E_ChatType.World, "to nobody"));
	}

	[Fact]
	public void ReadChatOpenProfilePremiumChatAndNews()
	{
		using var s = Veteran("c-3", "Max");
		s.Do("call UiMenuTabs OnClickTabButton 3");
		Say(s, "anyone here?");
		Assert.True(s.Until(() => Has<UiChatCell>("anyone here?"), 15));
		s.Do("call UiChatCell OnClickButton");
		Assert.True(s.Until(() => Has<ProfileWindow>("Max")));
		// A premium player's world message is listed in the premium chat too; the others' are not.
		UnityEngine.Purchasing.StandardPurchasingModule.MarkPaid("premiumAccount");
		s.Do("call ProfileWindow OnClickCloseButton", "call InterfaceController OnClickPremiumButton", "wait 0.5", "call PremiumWindow OnClickOkButton", "wait 2");
		Assert.True(DataCenter.Instance.IsPremium);
		Say(s, "premium here");
		Assert.True(s.Until(() => Listed(E_ChatType.Premium, "premium here"), 15));
		s.Do("call InterfaceController OnClickPremiumChatButton", "wait 1");
		Assert.True(Has<PremiumChatWindow>("premium here"));
		// The message sent before going premium is not shown in the premium chat.
		Assert.False(Has<PremiumChatWindow>("anyone here?"));
		// The news tab of the settings window (services/getNews).
		s.Do("call PremiumChatWindow OnClickCloseButton", "call InterfaceController OnClickSettingsButton");
		// Tab 2 of the settings window is the news tab; the wait ends when any of its texts is
		// filled.
		Session.Find<SettingsWindow>().UiTabs.OnClickTabButton(2);
		Assert.True(s.Until(() => Session.Find<UiNewsTabContent>()?.GetComponentsInChildren<Text>().Any(t => t.text.Length > 0) == true));
	}
}
