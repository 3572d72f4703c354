using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests
{
	// First run up to LoginWindow; with a previous session: the same server, its data folder emptied (another device).
	static Session ToLogin(Session previous = null)
	{
		// The old session is quit before its DataPath is deleted with everything in it, so no
		// running game is still using the folder as it goes.
		if (previous != null) { previous.Quit(); Directory.Delete(previous.DataPath, true); }
		var s = new Session(previous);
		// A MessageWindow may come up before the login window, so both are awaited; if it does, OK
		// dismisses it before LoginWindow alone is awaited.
		Assert.True(s.Until(() => Session.Find<MessageWindow>() != null || Session.Find<LoginWindow>() != null));
		if (Session.Find<MessageWindow>() != null) s.Do("call MessageWindow OnClickOkButton");
		Assert.True(s.Until(() => Session.Find<LoginWindow>() != null));
		return s;
	}

	// First run to GameScene as a guest, or signing in with the service (the sign-in setting given).
	static Session Play(Session previous, string nickname, bool signIn = false)
	{
		var s = ToLogin(previous);
		// Either button has to lead to the nickname InputWindow, whether or not the sign-in
		// succeeds.
		s.Do(signIn ? "call LoginWindow OnClickServiceButton" : "call LoginWindow OnClickGuestButton");
		Assert.True(s.Until(() => Session.Find<InputWindow>() != null));
		// Do runs its commands in order: the nickname is typed into the InputField first, then
		// confirmed.
		s.Do("call InputField set_text " + nickname, "call InputWindow OnClickOkButton");
		// Both controllers must exist before the game counts as reached; three more seconds then
		// pass under Do before the session is handed back.
		Assert.True(s.Until(() => Session.Find<GameController>() != null && Session.Find<InterfaceController>() != null));
		s.Do("wait 3");
		return s;
	}

	// The open message window shows the localized text of the key.
	static bool Shows(string key, params object[] args)
	{
		var w = Session.Find<MessageWindow>();
		// The key's localized format gets args filled in, e.g. Shows("error_app_version", "9.0")
		// looks for that text with 9.0 in place; the result is false when no MessageWindow is
		// open.
		string text = string.Format(Localization.Instance.Get(key), args);
		return w != null && w.GetComponentsInChildren<Text>().Any(t => t.text == text);
	}

	static void SignedIn(string id, Action run)
	{
		Environment.SetEnvironmentVariable("GAME_SOCIAL_ID", id);
		Environment.SetEnvironmentVariable("GAME_SOCIAL_NAME", id == null ? null : "Name " + id);
		// The variables are cleared in finally, so a failed assertion inside run leaves no
		// signed-in id for later tests; a null id also sets the name to null.
		try { run(); }
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SOCIAL_ID", null);
			Environment.SetEnvironmentVariable("GAME_SOCIAL_NAME", null);
		}
	}

	[Fact]
	public void SignInAtFirstRunLinksTheAccount() => SignedIn("g-100", () =>
	{
		using var s = Play(null, "Ann", true);
		Assert.Equal("g-100", User.SocialToken);
		Assert.Equal("playGames", User.SocialType);
		Assert.Equal("Ann", User.Nickname);
	});

	[Fact]
	public void OutdatedVersionStopsAtLoading()
	{
		using var s = new Session();
		// With the server asking for version 9.0, loading must stop on that error, and it stays
		// there after OK and five seconds, with no LoginWindow and User.Id still 0.
		s.Server.AppVersion = "9.0";
		Assert.True(s.Until(() => Shows("error_app_version", "9.0")));
		s.Do("call MessageWindow OnClickOkButton", "wait 5");
		Assert.True(Shows("error_app_version", "9.0"));
		Assert.Null(Session.Find<LoginWindow>());
		Assert.Equal(0, User.Id);
	}

	[Fact]
	public void LinkInGameSwitchToBoundAccountAndLogOut()
	{
		// first holds the id of the account that g-200 gets bound to; it is compared after the
		// second device and again after logout.
		int first = 0;
		// s is reassigned inside the lambda when Play runs again, so it is not declared with using
		// and is disposed explicitly at the end.
		Session s = Play(null, "Ann");
		SignedIn("g-200", () =>
		{
			s.Do("call InterfaceController OnClickSettingsButton", "call SettingsWindow OnClickSocialLoginButton");
			Assert.True(s.Until(() => User.SocialToken == "g-200" && Shows("msg_save_progress")));
			first = User.Id;
			// Another device, a guest, signs in with the same id: 411, then the bound account replaces the guest.
			s = Play(s, "Bob");
			Assert.NotEqual(first, User.Id);
			s.Do("call InterfaceController OnClickSettingsButton", "call SettingsWindow OnClickSocialLoginButton");
			Assert.True(s.Until(() => Shows("error_411")));
			// OK on the 411 error moves this device onto the bound account, which is why User.Id
			// returns to first with Ann's nickname.
			s.Do("call MessageWindow OnClickOkButton");
			Assert.True(s.Until(() => User.Id == first && Session.Find<GameController>() != null));
			Assert.Equal("Ann", User.Nickname);
			Assert.Equal("g-200", User.SocialToken);
		});
		// Logged in, the same button logs out: data wiped (the chat and a claimed tutorial quest too), back to the loading screen.
		ChatController.Instance.SendMassage(E_ChatType.World, 0, "bye", null, null);
		// The chat must hold a message with an id above 0 before logout, so that the reset of
		// LastMessageId to 0 afterwards shows the chat was wiped.
		Assert.True(s.Until(() => ChatController.LastMessageId > 0, 15));
		QuestManager quests = DataCenter.Instance.QuestManager;
		// The first quest is added and completed, so logout has a claimed quest to clear from
		// CurrentQuests.
		quests.AddQuest(quests.Quests[0].quest);
		quests.CompleteQuest(quests.Quests[0].quest);
		s.Do("wait 3", "call InterfaceController OnClickSettingsButton", "call SettingsWindow OnClickSocialLoginButton");
		Assert.True(s.Until(() => Shows("msg_logout_user")));
		s.Do("call MessageWindow OnClickOkButton");
		Assert.True(s.Until(() => Session.Find<LoadingControlller>() != null));
		// Logout leaves the token as "" rather than null; the guest that LoginWindow then creates
		// gets an id other than first.
		Assert.Equal("", User.SocialToken);
		Assert.True(s.Until(() => Session.Find<LoginWindow>() != null));
		Assert.NotEqual(first, User.Id);
		Assert.Equal(0, ChatController.LastMessageId);
		Assert.Empty(ChatController.Instance.GetMessages(E_ChatType.World));
		Assert.Empty(quests.CurrentQuests);
		s.Dispose();
	}

	[Fact]
	public void NeedsSocialPromptWithoutSignInShowsLoginError()
	{
		using var s = Play(null, "Cid");
		s.Do("call InterfaceController OnClickClansButton");
		Assert.True(s.Until(() => Shows("msg_clans_need_social")));
		s.Do("call MessageWindow OnClickOkButton");
		// No sign-in id is set outside SignedIn, so the sign-in offered after OK fails, and the
		// error names Google Play Games while no ClanController opens.
		Assert.True(s.Until(() => Shows("msg_login_error", Localization.Instance.Get("login_google_play_games"))));
		Assert.True(string.IsNullOrEmpty(User.SocialToken));
		Assert.Null(Session.Find<ClanController>());
	}

	[Fact]
	public void PaidRenameOnlyAfterPayment()
	{
		using var s = Play(null, "Eve");
		// Store item 21 bought before MarkPaid must open no InputWindow and leave the rename
		// unpurchased.
		s.Do("call GameController BuyStoreItem 21", "wait 2");
		Assert.Null(Session.Find<InputWindow>());
		Assert.False(DataCenter.Instance.IsChangeNicknamePurchased);
		// A cancelled logout leaves no handler on the message window: OK on the purchase message only closes it.
		s.Do("call InterfaceController ShowLogoutUserWindow", "call MessageWindow OnClickCancelButton");
		UnityEngine.Purchasing.StandardPurchasingModule.MarkPaid("changeNickname");
		s.Do("call GameController BuyStoreItem 21");
		Assert.True(s.Until(() => Session.Find<InputWindow>() != null && Session.Find<MessageWindow>() != null));
		// OK on the purchase message must leave the rename window up and start no reload through
		// LoadingControlller, as a logout handler left on the window would.
		s.Do("call MessageWindow OnClickOkButton", "wait 3");
		Assert.NotNull(Session.Find<InputWindow>());
		Assert.Null(Session.Find<LoadingControlller>());
		s.Do("call InputField set_text Evelyn", "call InputWindow OnClickOkButton");
		Assert.True(s.Until(() => Session.Find<MessageWindow>() != null));
		s.Do("call MessageWindow OnClickOkButton");
		Assert.True(s.Until(() => User.Nickname == "Evelyn" && Session.Find<InputWindow>() == null));
		// The paid rename is used up: once the nickname has changed, the purchased flag is false
		// again.
		Assert.False(DataCenter.Instance.IsChangeNicknamePurchased);
	}

	[Fact]
	public void SaveThenLoadProgressRestoresIt() => SignedIn("g-300", () =>
	{
		using var s = Play(null, "Fay", true);
		DataCenter.Instance.Gold = 5000;
		s.Do("call InterfaceController OnClickSettingsButton", "call SettingsWindow OnClickSaveProgressButton");
		Assert.True(s.Until(() => Shows("msg_save_progress")));
		s.Do("call MessageWindow OnClickOkButton");
		// Gold is lowered to 7 after saving 5000, so a 5000 after loading can only come from the
		// saved progress.
		DataCenter.Instance.Gold = 7;
		s.Do("call InterfaceController OnClickSettingsButton", "call SettingsWindow OnClickLoadProgressButton");
		// Checked without Until, so the load confirmation must already be open when the click
		// returns.
		Assert.True(Shows("msg_load_progress"));
		// The current GameController is kept so the wait below can see it read as null and a new
		// one created by the reload.
		var game = Session.Find<GameController>();
		s.Do("call MessageWindow OnClickOkButton");
		Assert.True(s.Until(() => game == null && Session.Find<GameController>() != null));
		Assert.Equal(5000, DataCenter.Instance.Gold);
	});

	[Fact]
	public void InviteLinkSharedAndRedeemedGivesGifts()
	{
		// s, link and inviter are set inside the lambda and read after it.
		Session s = null;
		string link = null;
		int inviter = 0;
		SignedIn("g-400", () =>
		{
			s = Play(null, "Gil", true);
			inviter = User.Id;
			s.Do("call InterfaceController OnClickSettingsButton", "call SettingsWindow OnClickInviteFriendsButton", "wait 1");
			string shared = NativeShare.LastShared.Text;
			// Adding 5 skips the characters of "link=", and the rest is URL-unescaped, so %3D
			// becomes =.
			link = Uri.UnescapeDataString(shared.Substring(shared.IndexOf("link=") + 5));
		});
		Assert.EndsWith("invite_code=user_" + inviter, link);
		// The friend, signed in on another device, opens the link while playing.
		SignedIn("g-500", () => s = Play(s, "Hal", true));
		// Crystals before redeeming: the gift must add exactly 50, and the stored InviteCode is
		// cleared once it is used.
		long crystals = DataCenter.Instance.Crystals;
		Firebase.DynamicLinks.DynamicLinks.RaiseReceived(link);
		Assert.True(s.Until(() => Session.Find<GiftWindow>() != null));
		s.Do("call GiftWindow OnClickGetButton");
		Assert.True(s.Until(() => DataCenter.Instance.Crystals == crystals + 50));
		Assert.Null(DataCenter.Instance.InviteCode);
		s.Dispose();
	}

	[Fact]
	public void LaterRunSignedInAsAnotherPlayerSwitchesToTheBoundAccountOrKeepsItsOwn()
	{
		Session s = null;
		int other = 0;
		// other is the account bound to g-600; the same device then plays as g-700, whose account
		// becomes mine.
		SignedIn("g-600", () => { s = Play(null, "Ola", true); other = User.Id; });
		SignedIn("g-700", () => s = Play(s, "Pat", true));
		int mine = User.Id;
		// The session is quit but kept, and unlike ToLogin the later sessions below keep this
		// device's data folder.
		s.Quit();
		SignedIn("g-600", () =>
		{
			var later = new Session(s);
			Assert.True(later.Until(() => Session.Find<GameController>() != null));
			// Signed in as g-600 on a device last used by g-700, the game goes straight to the
			// account bound to g-600, with its nickname and token.
			Assert.Equal(other, User.Id);
			Assert.Equal("Ola", User.Nickname);
			Assert.Equal("g-600", User.SocialToken);
			later.Quit();
		});
		Assert.NotEqual(mine, other);
		// An id the server does not know: the lookup's error, then the account this device has.
		SignedIn("g-800", () =>
		{
			using var later = new Session(s);
			Assert.True(later.Until(() => Shows("error_404")));
			later.Do("call MessageWindow OnClickOkButton");
			Assert.True(later.Until(() => Session.Find<GameController>() != null));
			// After the 404 the device keeps the account it has now, which is other, because the
			// run just before switched it to g-600.
			Assert.Equal(other, User.Id);
			Assert.Equal("g-600", User.SocialToken);
		});
	}

	[Fact]
	public void FailedVkSignInAtFirstRunFallsBackToGuestPlay()
	{
		using var s = ToLogin();
		s.Do("call LoginWindow OnClickVkButton");
		Assert.True(s.Until(() => Session.Find<InputWindow>() != null));
	}
}
