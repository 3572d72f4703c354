using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AllianceSiegeTests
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

	static void ToClans(Session s)
	{
		if (Session.Find<ClanController>() == null) s.Do("call InterfaceController OnClickClansButton");
		Assert.True(s.Until(() => Session.Find<ClanController>()?.PageUiTabs.IsInit == true, 20));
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
		Assert.True(s.Until(() => ClanManager.Instance.IsClanMember && Session.Find<ClanController>()?.PageUiTabs.IsInit == true, 20));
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
		Assert.True(s.Until(() => Session.Find<ClanController>()?.PageUiTabs.IsInit == true));
	}

	static T Live<T>(Func<T, bool> which) where T : Component => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(which);

	static void Invite(Session s, string clan)
	{
		ToAlliance(s);
		s.Do("call UiAllianceContent OnClickSendInvite", "wait 2");
		Live<UiClanCell>(c => c.GetComponentsInChildren<Text>().Any(t => t.text.EndsWith(". " + clan))).OnClickCreatePretenderButton();
		Ok(s, "msg_alliance_invite_sended");
	}

	static void AnswerInvite(Session s, string answer)
	{
		ToAlliance(s);
		s.Do("call UiWithoutAllianceContent OnClickShowInvitesButton", "wait 1", "call UiAllianceCell " + answer, "wait 3");
		Assert.True(s.Until(() => Session.Find<ClanController>()?.PageUiTabs.IsInit == true));
	}

	static bool Enabled<T>(string button) where T : Component => Session.Find<T>().GetComponentsInChildren<Button>(true).First(b => b.name == button).interactable;

	static bool Active(Component c, string child) => c.GetComponentsInChildren<Transform>(true).First(x => x.name == child).gameObject.activeSelf;

	static void OpenBuilding(Session s, int building)
	{
		ClanController.Instance.PageUiTabs.OnClickTabButton(2);
		s.Do("wait 2", "call UiMapItem#" + building + " OnClickButton", "wait 2");
	}

	// The owner enters the clan into the siege on a building.
	static void Join(Session s, int building)
	{
		ToClans(s);
		OpenBuilding(s, building);
		s.Do("call BuildingInfoWindow OnClickJoinButton", "wait 1", "call MessageWindow OnClickOkButton");
		Ok(s, "msg_siege_join");
	}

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
		Assert.True(p.S.Until(() => Session.Find<ClanController>()?.PageUiTabs.IsInit == true));
		Assert.Null(AllianceManager.Instance.Alliance);
	}

	[Fact]
	public void OwnerEntersTheClanIntoASiege()
	{
		using var p = new Players();
		p.Play("Ann");
		Found(p.S, "Wolves", 2000);
		Join(p.S, 6);
		Assert.True(p.S.Until(() => Session.Find<ClanController>()?.PageUiTabs.IsInit == true));
		Assert.Equal(6, DataCenter.Instance.SiegeManager.Siege.Building.id);
		Assert.Equal(1400, ClanManager.Instance.ClanMember.total_rubies);
	}

	static long Now => GameServer.Server.Clock().ToUnixTimeSeconds();

	// The siege window's attack button, then the timed fight in SiegeScene until its result.
	static void Fight(Session s)
	{
		Assert.True(Enabled<SiegeInfoWindow>("attackButton"));
		s.Do("call SiegeInfoWindow OnClickAttackButton");
		Assert.True(s.Until(() => Session.Find<SiegeController>() != null));
		for (int i = 0; i < 40 && Session.Find<MessageWindow>() == null; i++) s.Do("tap Enemy", "wait 1");
	}

	[Fact]
	public void MemberAttacksInASiege()
	{
		using var p = new Players();
		p.Play("Ann");
		Found(p.S, "Wolves", 2000);
		Join(p.S, 3);
		p.S.Server.SiegeStart = Now - 1;
		Home(p.S);
		p.S.Do("call InterfaceController OnClickSiegeButton", "wait 2");
		Fight(p.S);
		Ok(p.S, "msg_siege_end_attack_rework");
		Assert.True(p.S.Until(() => InterfaceController.Instance != null && DataCenter.Instance.SiegeManager.Siege.RemainsAttack == 2, 20));
		p.S.Do("call InterfaceController OnClickSiegeButton", "wait 2");
		Assert.True(DataCenter.Instance.SiegeManager.Siege.TotalClanDamage > 0);
	}

	[Fact]
	public void AnAttackEndingAfterTheSiegeGoesHome()
	{
		using var p = new Players();
		p.Play("Ann");
		Found(p.S, "Wolves", 2000);
		Join(p.S, 3);
		p.S.Server.SiegeStart = Now - 1;
		Home(p.S);
		p.S.Do("call InterfaceController OnClickSiegeButton", "wait 2");
		p.S.Server.SiegeEnd = Now + 10;
		Fight(p.S);
		Ok(p.S, "error_425");
		Assert.True(p.S.Until(() => Session.Find<InterfaceController>() != null));
		p.S.Do("wait 3");
		Assert.False(InterfaceController.Instance.SiegeButton.gameObject.activeSelf);
	}

	[Fact]
	public void MemberHelpsAnAllyInASiege()
	{
		using var p = new Players();
		p.Play("Bob");
		Found(p.S, "Bears", 200);
		p.Play("Ann");
		Found(p.S, "Wolves", 2000);
		CreateAlliance(p.S, "North");
		Invite(p.S, "Bears");
		p.Play("Bob");
		AnswerInvite(p.S, "OnClickAcceptInviteButton");
		Join(p.S, 1);
		p.Play("Ann");
		Join(p.S, 3);
		p.S.Server.SiegeStart = Now - 1;
		Home(p.S);
		p.S.Do("call InterfaceController OnClickSiegeButton", "wait 2");
		Session.Find<SiegeInfoWindow>().GetComponentsInChildren<UiTabs>()[0].OnClickTabButton(2);
		p.S.Do("wait 1");
		var ally = Live<UiAllianceAttackCell>(c => c.GetComponentsInChildren<Text>().Any(t => t.text == "Bears"));
		ally.CellToggle.isOn = true;
		ally.OnClickAlliance();
		p.S.Do("wait 2");
		Fight(p.S);
		p.S.Do("call MessageWindow OnClickOkButton");
		Assert.True(p.S.Until(() => InterfaceController.Instance != null && DataCenter.Instance.SiegeManager.Siege.AllianceRemainsAttack == 0, 20));
		Assert.Equal(3, (int)DataCenter.Instance.SiegeManager.Siege.RemainsAttack);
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
		var invited = Live<UiClanCell>(c => c.GetComponentsInChildren<Text>().Any(t => t.text.EndsWith(". Bears")));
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
		Live<UiAllianceMemberCell>(c => c.allianceMember.name == "Bears").OnClickDismiss();
		p.S.Do("call MessageWindow OnClickOkButton", "wait 2");
		Assert.Null(Live<UiAllianceMemberCell>(c => c.allianceMember.name == "Bears"));
		Home(p.S, false);
		ToAlliance(p.S);
		Assert.Equal("Wolves", AllianceManager.Instance.Alliance.members.Single().name);
		p.S.Do("call UiAllianceContent OnClickDismissButton", "call MessageWindow OnClickOkButton");
		Ok(p.S, "msg_alliance_dismiss_success");
		Assert.True(p.S.Until(() => Session.Find<ClanController>()?.PageUiTabs.IsInit == true));
		Assert.Null(AllianceManager.Instance.Alliance);
	}

	[Fact]
	public void AllianceNeedsRubiesAClanOwnerAndRoom()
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
			Assert.True(p.S.Until(() => ClanManager.Instance.ClanMember.level == level && Session.Find<ClanController>()?.PageUiTabs.IsInit == true));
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

	[Fact]
	public void SiegeNeedsRubiesAndOnlyOwnersRunAlliancesAndSieges()
	{
		using var p = new Players();
		p.Play("Bob");
		Found(p.S, "Bears", 0);
		p.Play("Cara");
		ToClans(p.S);
		p.S.Do("call UiWithoutClanContent OnClickSearchClanButton", "wait 2");
		Live<UiClanCell>(c => c.GetComponentsInChildren<Text>().Any(t => t.text.EndsWith(". Bears"))).OnClickCreatePretenderButton();
		Ok(p.S, "msg_clan_pretender_create");
		p.Play("Bob");
		ToClans(p.S);
		Live<UiClanMemberCell>(c => c.GetComponentsInChildren<Text>().Any(t => t.text == "Cara")).OnClickButton();
		p.S.Do("call MessageWindow OnClickOkButton");
		Ok(p.S, "msg_clan_pretender_accept");
		OpenBuilding(p.S, 3);
		Assert.True(Active(Session.Find<BuildingInfoWindow>(), "joinButton"));
		p.S.Do("call BuildingInfoWindow OnClickJoinButton");
		Ok(p.S, "msg_siege_high_price");
		Assert.Null(DataCenter.Instance.SiegeManager.Siege.Building);
		p.Play("Cara");
		ToClans(p.S);
		Assert.True(ClanManager.Instance.IsClanMember);
		p.S.Do("call ClanController OnClickAllianceButton");
		Ok(p.S, "msg_alliance_not_allow_create_alliance");
		OpenBuilding(p.S, 3);
		Assert.False(Active(Session.Find<BuildingInfoWindow>(), "joinButton"));
		Assert.Equal(Localization.Instance.Get("building_member_join"), Session.Find<BuildingInfoWindow>().GetComponentsInChildren<Text>().First(x => x.name == "joinText").text);
	}
}
