using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// K1, K2: alliances, run by linked players on one server (the siege jobs are in SiegeTests.cs).
public partial class AllianceSiegeTests
{
	// Linked players on one server, one device each: a player's data folder is moved into the session's folder while it plays.
	sealed class Players : IDisposable
	{
		public Session S;
		string current;

		public void Play(string player)
		{
			if (S != null) { S.Quit(); Directory.Move(S.DataPath, S.DataPath + "." + current); }
			bool known = S != null && Directory.Exists(S.DataPath + "." + player);
			if (known) Directory.Move(S.DataPath + "." + player, S.DataPath);
			Environment.SetEnvironmentVariable("GAME_SOCIAL_ID", "g-" + player);
			Environment.SetEnvironmentVariable("GAME_SOCIAL_NAME", player);
			S = new Session(S);
			current = player;
			if (!known)
			{
				Assert.True(S.Until(() => Session.Find<MessageWindow>() != null || Session.Find<LoginWindow>() != null));
				if (Session.Find<MessageWindow>() != null) S.Do("call MessageWindow OnClickOkButton");
				Assert.True(S.Until(() => Session.Find<LoginWindow>() != null));
				S.Do("call LoginWindow OnClickServiceButton");
				Assert.True(S.Until(() => Session.Find<InputWindow>() != null));
				S.Do("call InputField set_text " + player, "call InputWindow OnClickOkButton");
			}
			Assert.True(S.Until(() => Session.Find<InterfaceController>() != null));
			S.Do("wait 3");
			if (known) return;
			// A player who has played the tutorial before.
			TutorialController.IsCompleteBasicTutorial = TutorialController.IsCompleteTutorialQuests = true;
			S.Quit();
			S = new Session(S);
			Assert.True(S.Until(() => Session.Find<InterfaceController>() != null));
			if (S.Until(() => Session.Find<GiftWindow>() != null, 5)) S.Do("call GiftWindow OnClickGetButton", "wait 2");
		}

		public void Dispose()
		{
			// The siege is kept in a static, which would outlive this run in later tests.
			DataCenter.Instance.SiegeManager.SetSiege(null);
			S?.Dispose();
			Environment.SetEnvironmentVariable("GAME_SOCIAL_ID", null);
			Environment.SetEnvironmentVariable("GAME_SOCIAL_NAME", null);
		}
	}

	static void Enter<T>(string text) where T : Component => Session.Find<T>().GetComponentsInChildren<InputField>()[0].text = text;

	static bool Shows(string key) => Session.Find<MessageWindow>()?.GetComponentsInChildren<Text>().Any(t => t.text == Localization.Instance.Get(key)) == true;

	static void Ok(Session s, string key)
	{
		Assert.True(s.Until(() => Shows(key), 10), "no message " + key);
		s.Do("call MessageWindow OnClickOkButton", "wait 3");
	}

	static bool InClans() => Session.Find<ClanController>()?.PageUiTabs.IsInit == true;

	static void ToClans(Session s)
	{
		if (Session.Find<ClanController>() == null) s.Do("call InterfaceController OnClickClansButton");
		Assert.True(s.Until(() => InClans(), 20));
		s.Do("wait 2");
	}

	// Crystals as a reward gives them, mirrored to the server.
	static void Grant(Session s, int crystals)
	{
		DataCenter.Instance.Crystals += crystals;
		NetworkController.Instance.ChangeCurrency(0, crystals, null, null);
		s.Do("wait 1");
	}

	// The player founds a clan for crystals and donates rubies to it.
	static void Found(Session s, string clan, int rubies)
	{
		Grant(s, 1000 + rubies);
		ToClans(s);
		s.Do("call UiWithoutClanContent OnClickCreateClanButton", "wait 1");
		Enter<CreateClanWindow>(clan);
		s.Do("call CreateClanWindow OnClickCreateButton");
		Assert.True(s.Until(() => ClanManager.Instance.IsClanMember && InClans(), 20));
		s.Do("wait 3");
		if (rubies > 0) Donate(s, rubies);
	}

	static void Donate(Session s, int rubies)
	{
		ClanController.Instance.PageUiTabs.OnClickTabButton(0);
		s.Do("call UiClanPanel OnClickContributionButton", "wait 1");
		Enter<ContributionClanWindow>(rubies.ToString());
		s.Do("call ContributionClanWindow CheckInputField", "call ContributionClanWindow OnClickContributeButton");
		Ok(s, "msg_clan_contribute");
	}

	static void ToAlliance(Session s)
	{
		ToClans(s);
		s.Do("call ClanController OnClickAllianceButton", "wait 1");
	}

	static void CreateAlliance(Session s, string name)
	{
		ToAlliance(s);
		s.Do("call UiWithoutAllianceContent OnClickCreateAllianceButton", "wait 1");
		Enter<CreateAllianceWindow>(name);
		s.Do("call CreateAllianceWindow OnClickCreateButton", "wait 1", "call MessageWindow OnClickOkButton");
		Ok(s, "alliance_created");
		Assert.True(s.Until(() => InClans()));
	}

	// The live row of that type showing the text (or a text ending with it).
	static T Row<T>(string text) where T : Component =>
		UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.GetComponentsInChildren<Text>().Any(t => t.text == text || t.text.EndsWith(". " + text)));

	static void Invite(Session s, string clan)
	{
		ToAlliance(s);
		s.Do("call UiAllianceContent OnClickSendInvite", "wait 2");
		Row<UiClanCell>(clan).OnClickCreatePretenderButton();
		Ok(s, "msg_alliance_invite_sended");
	}

	static void AnswerInvite(Session s, string answer)
	{
		ToAlliance(s);
		s.Do("call UiWithoutAllianceContent OnClickShowInvitesButton", "wait 1", "call UiAllianceCell " + answer, "wait 3");
		Assert.True(s.Until(() => InClans()));
	}

	static bool Active(Component c, string child) => c.GetComponentsInChildren<Transform>(true).First(x => x.name == child).gameObject.activeSelf;

	static void Home(Session s, bool siege = true)
	{
		s.Do("call ClanController OnClickHomeButton");
		Assert.True(s.Until(() => Session.Find<InterfaceController>() != null && (!siege || InterfaceController.Instance.SiegeButton.gameObject.activeSelf), 20));
		s.Do("wait 2");
	}

	[Fact]
	public void OwnerCreatesAnAlliance()
	{
		using var p = new Players();
		p.Play("Ann");
		Found(p.S, "Wolves", 2000);
		CreateAlliance(p.S, "North");
		Assert.Equal("North", AllianceManager.Instance.Alliance.name);
		Assert.Equal(User.Id, AllianceManager.Instance.Alliance.owner_id);
		Assert.Equal("Wolves", AllianceManager.Instance.Alliance.members.Single().name);
		Assert.Equal(1000, ClanManager.Instance.ClanMember.total_rubies);
	}

	[Fact]
	public void ClanAcceptsAnInviteAndLeaves()
	{
		using var p = new Players();
		p.Play("Bob");
		Found(p.S, "Bears", 0);
		p.Play("Ann");
		Found(p.S, "Wolves", 2000);
		CreateAlliance(p.S, "North");
		Invite(p.S, "Bears");
		p.Play("Bob");
		AnswerInvite(p.S, "OnClickAcceptInviteButton");
		Assert.Equal("North", AllianceManager.Instance.Alliance.name);
		Assert.Equal(2, AllianceManager.Instance.Alliance.members.Length);
		ToAlliance(p.S);
		p.S.Do("call UiAllianceContent OnClickLeaveButton", "call MessageWindow OnClickOkButton", "wait 3");
		Assert.True(p.S.Until(() => InClans()));
		Assert.Null(AllianceManager.Instance.Alliance);
	}

	[Fact]
	public void OnlyTheAllianceOwnerKicksAndDismissesAfterInvitesAreAnswered()
	{
		using var p = new Players();
		p.Play("Bob");
		Found(p.S, "Bears", 0);
		p.Play("Ann");
		Found(p.S, "Wolves", 2000);
		CreateAlliance(p.S, "North");
		Invite(p.S, "Bears");
		p.Play("Bob");
		ToAlliance(p.S);
		p.S.Do("call UiWithoutAllianceContent OnClickShowInvitesButton", "wait 1", "call UiAllianceCell OnClickInfoButton", "wait 2");
		Assert.Contains(Session.Find<ClanInfoWindow>().GetComponentsInChildren<Text>(), x => x.text.Contains("Wolves"));
		p.S.Do("call ClanInfoWindow OnClickCloseButton");
		AnswerInvite(p.S, "OnClickRejectInviteButton");
		Assert.Null(Session.Find<UiAllianceCell>());
		Home(p.S, false);
		ToClans(p.S);
		Assert.Empty(AllianceManager.Instance.AllianceInvites.invites);
		Assert.Null(AllianceManager.Instance.Alliance);
		p.Play("Ann");
		Invite(p.S, "Bears");
		p.S.Do("call UiTopClanTabContent OnClickBackToAllianceButton", "call UiAllianceContent OnClickSendInvite", "wait 2");
		var invited = Row<UiClanCell>("Bears");
		Assert.True(Active(invited, "cancelPretenderButton"));
		invited.OnClickCancelPretenderButton();
		Ok(p.S, "msg_alliance_cancel_invite");
		Invite(p.S, "Bears");
		p.Play("Bob");
		AnswerInvite(p.S, "OnClickAcceptInviteButton");
		ToAlliance(p.S);
		var view = Session.Find<UiAllianceContent>();
		Assert.True(Active(view, "leaveButton"));
		Assert.False(Active(view, "kickButton") || Active(view, "inviteButton") || Active(view, "dismissButton"));
		p.Play("Ann");
		ToAlliance(p.S);
		view = Session.Find<UiAllianceContent>();
		Assert.True(Active(view, "kickButton") && Active(view, "inviteButton") && Active(view, "dismissButton"));
		Assert.False(Active(view, "leaveButton"));
		p.S.Do("call UiAllianceContent OnClickKickButton");
		Row<UiAllianceMemberCell>("Bears").OnClickDismiss();
		p.S.Do("call MessageWindow OnClickOkButton", "wait 2");
		Assert.Null(Row<UiAllianceMemberCell>("Bears"));
		Home(p.S, false);
		ToAlliance(p.S);
		Assert.Equal("Wolves", AllianceManager.Instance.Alliance.members.Single().name);
		p.S.Do("call UiAllianceContent OnClickDismissButton", "call MessageWindow OnClickOkButton");
		Ok(p.S, "msg_alliance_dismiss_success");
		Assert.True(p.S.Until(() => InClans()));
		Assert.Null(AllianceManager.Instance.Alliance);
	}

	[Fact]
	public void AllianceNeedsRubiesAndRoom()
	{
		using var p = new Players();
		p.Play("Bob");
		Found(p.S, "Bears", 0);
		ToAlliance(p.S);
		p.S.Do("call UiWithoutAllianceContent OnClickCreateAllianceButton", "wait 1");
		Assert.False(Enabled<CreateAllianceWindow>("createButton"));
		p.S.Do("call CreateAllianceWindow OnClickCloseButton");
		Grant(p.S, 10000);
		Donate(p.S, 10000);
		for (int level = 2; level <= 5; level++)
		{
			p.S.Do("call UiClanPanel OnClickLevelUpButton", "call MessageWindow OnClickOkButton");
			Ok(p.S, "msg_clan_levelup");
			Assert.True(p.S.Until(() => ClanManager.Instance.ClanMember.level == level && InClans()));
		}
		p.Play("Ann");
		Found(p.S, "Wolves", 1000);
		CreateAlliance(p.S, "North");
		Invite(p.S, "Bears");
		p.Play("Bob");
		AnswerInvite(p.S, "OnClickAcceptInviteButton");
		Ok(p.S, "error_400");
		Assert.Null(AllianceManager.Instance.Alliance);
	}
}
