using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Linked players on one server, one device (data folder) each: the player's folder is moved into the session's folder while it plays.
public sealed class Players : IDisposable
{
	public Session S;
	string current;
	readonly bool rerun;

	// rerun: a new player's first run is followed by a second one (tutorial done, gifts collected), as for a player who played before.
	public Players(bool rerun = false) => this.rerun = rerun;

	public Session Play(string player, bool tutorialDone = true)
	{
		if (S != null) { S.Quit(); Directory.Move(S.DataPath, S.DataPath + "." + current); }
		ClearSiege();
		bool known = S != null && Directory.Exists(S.DataPath + "." + player);
		if (known) Directory.Move(S.DataPath + "." + player, S.DataPath);
		Environment.SetEnvironmentVariable("GAME_SOCIAL_ID", "g-" + player);
		Environment.SetEnvironmentVariable("GAME_SOCIAL_NAME", player);
		S = new Session(S);
		current = player;
		if (!known)
		{
			// The bundle prompt, unless this device's engine already holds the bundles.
			Assert.True(S.Until(() => Session.Find<MessageWindow>() != null || Session.Find<LoginWindow>() != null));
			if (Session.Find<MessageWindow>() != null) S.Do("call MessageWindow OnClickOkButton");
			Assert.True(S.Until(() => Session.Find<LoginWindow>() != null));
			S.Do("call LoginWindow OnClickServiceButton");
			Assert.True(S.Until(() => Session.Find<InputWindow>() != null));
			S.Do("call InputField set_text " + player, "call InputWindow OnClickOkButton");
		}
		Assert.True(S.Until(() => Session.Find<InterfaceController>() != null));
		S.Do("wait 3");
		TutorialController.IsCompleteBasicTutorial = TutorialController.IsCompleteTutorialQuests = tutorialDone;
		if (known || !rerun) return S;
		S.Quit();
		S = new Session(S);
		Assert.True(S.Until(() => Session.Find<InterfaceController>() != null));
		if (S.Until(() => Session.Find<GiftWindow>() != null, 5)) S.Do("call GiftWindow OnClickGetButton", "wait 2");
		return S;
	}

	// A new run of the game: the static siege of the last run (in this test process) is gone.
	static void ClearSiege() => typeof(SiegeManager).GetField("siege", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

	public void Dispose()
	{
		// The siege static would outlive this run in later tests.
		ClearSiege();
		S?.Dispose();
		Environment.SetEnvironmentVariable("GAME_SOCIAL_ID", null);
		Environment.SetEnvironmentVariable("GAME_SOCIAL_NAME", null);
	}
}

// The steps of a linked player shared by the clan, alliance and siege tests.
public static class Steps
{
	public static void Type<T>(string text) where T : Component => Session.Find<T>().GetComponentsInChildren<InputField>()[0].text = text;

	// The text of the key, its {n} placeholders standing for any value.
	public static bool Shows(string key) => Session.Find<MessageWindow>()?.GetComponentsInChildren<Text>().Any(t => Regex.IsMatch(t.text, "^" + Regex.Replace(Regex.Escape(Localization.Instance.Get(key)), @"\\\{\d+}", ".*") + "$")) == true;

	public static void Ok(Session s, string key)
	{
		Assert.True(s.Until(() => Shows(key), 40), "no message " + key);
		s.Do("call MessageWindow OnClickOkButton", "wait 3");
	}

	public static bool ClanScreen() => Session.Find<ClanController>()?.PageUiTabs?.IsInit == true;

	public static void ToClans(Session s)
	{
		if (Session.Find<ClanController>() == null) s.Do("call InterfaceController OnClickClansButton");
		Assert.True(s.Until(ClanScreen, 20));
		s.Do("wait 2");
	}

	// From a screen back home; with siege, until the siege button shows.
	public static void Home(Session s, string controller = "ClanController", bool siege = false)
	{
		s.Do("call " + controller + " OnClickHomeButton");
		Assert.True(s.Until(() => Session.Find<InterfaceController>() != null && (!siege || InterfaceController.Instance.SiegeButton.gameObject.activeSelf), 20));
		s.Do("wait 3");
	}

	// Crystals earned in play: counted on the device and sent to the server.
	public static void Earn(Session s, int crystals)
	{
		DataCenter.Instance.Crystals += crystals;
		NetworkController.Instance.ChangeCurrency(0, crystals, null, null);
		s.Do("wait 1");
	}

	// The player is given crystals and founds a clan (for 500 of them).
	public static void Found(Session s, string clan, int crystals = 500)
	{
		Earn(s, crystals);
		ToClans(s);
		s.Do("call UiWithoutClanContent OnClickCreateClanButton", "wait 1");
		Type<CreateClanWindow>(clan);
		s.Do("call CreateClanWindow OnClickCreateButton");
		Assert.True(s.Until(() => ClanManager.Instance.IsClanMember && ClanScreen(), 20));
		s.Do("wait 3");
	}

	public static void Donate(Session s, int crystals)
	{
		ClanController.Instance.PageUiTabs.OnClickTabButton(0);
		s.Do("call UiClanPanel OnClickContributionButton", "wait 1");
		Type<ContributionClanWindow>(crystals.ToString());
		s.Do("call ContributionClanWindow CheckInputField", "call ContributionClanWindow OnClickContributeButton");
		Ok(s, "msg_clan_contribute");
	}
}
