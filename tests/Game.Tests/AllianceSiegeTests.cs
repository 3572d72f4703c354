/*
 * Drives the alliance screens through Session steps with linked players on one server, then checks
 * the AllianceManager and ClanManager state the game holds afterwards. The setup helpers build on
 * each other: Found wraps Steps.Found and Donate, AnnsWolves founds Ann's clan, and InviteBears
 * chains both with CreateAlliance and Invite. CreateAlliance, Invite and AnswerInvite each go
 * through ToAlliance before pressing their buttons. Players.Play switches the active player, so
 * the order of Play calls decides whose state each later assertion reads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Steps;

// Alliances, run by linked players on one server (the siege tests are in SiegeTests.cs).
public partial class AllianceSiegeTests
{
	// The player founds a clan for crystals and donates rubies to it.
	static void Found(Session s, string clan, int rubies)
	{
		// Steps.Found gets 1000 above the rubies asked for: 2000 rubies make it 3000, and the
		// donation below is then drawn from that.
		Steps.Found(s, clan, 1000 + rubies);
		// Zero rubies skips the donation, which is the default for Bob's Bears in InviteBears.
		if (rubies > 0) Donate(s, rubies);
	}

	// Ann founds the clan Wolves with 2000 rubies.
	static void AnnsWolves(Players p)
	{
		p.Play("Ann");
		Found(p.S, "Wolves", 2000);
	}

	// Bob's clan Bears invited to the alliance North of Ann's clan Wolves; Bob plays next.
	static void InviteBears(Players p, int bearsRubies = 0)
	{
		// Bob founds Bears first, so the clan already exists when Ann later searches for it to
		// invite.
		p.Play("Bob");
		Found(p.S, "Bears", bearsRubies);
		AnnsWolves(p);
		CreateAlliance(p.S, "North");
		Invite(p.S, "Bears");
		// The helper ends on Bob, so the caller's next steps answer the invite as the invited
		// clan.
		p.Play("Bob");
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
		Type<CreateAllianceWindow>(name);
		// The create button is followed by dismissing the message window, and Ok then checks the
		// alliance_created message.
		s.Do("call CreateAllianceWindow OnClickCreateButton", "wait 1", "call MessageWindow OnClickOkButton");
		Ok(s, "alliance_created");
		// Creating the alliance brings the clan screen back, and this waits for it before the
		// caller goes on.
		Assert.True(s.Until(ClanScreen));
	}

	// The live row of that type showing the text (or a text ending with it).
	static T Row<T>(string text) where T : Component =>
		UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.GetComponentsInChildren<Text>().Any(t => t.text == text || t.text.EndsWith(". " + text)));

	static void Invite(Session s, string clan)
	{
		ToAlliance(s);
		s.Do("call UiAllianceContent OnClickSendInvite", "wait 2");
		// The invite button is pressed on the row component itself, since several UiClanCell rows
		// are live and a plain step call could not tell them apart.
		Row<UiClanCell>(clan).OnClickCreatePretenderButton();
		Ok(s, "msg_alliance_invite_sended");
	}

	static void AnswerInvite(Session s, string answer)
	{
		ToAlliance(s);
		s.Do("call UiWithoutAllianceContent OnClickShowInvitesButton", "wait 1", "call UiAllianceCell " + answer, "wait 3");
		Assert.True(s.Until(ClanScreen));
	}

	/// <summary>
	/// Passing true makes hidden children searchable as well, so a button that is switched off is
	/// still found. First throws if no child has that name, and activeSelf ignores the parents'
	/// state.
	/// </summary>
	static bool Active(Component c, string child) => c.GetComponentsInChildren<Transform>(true).First(x => x.name == child).gameObject.activeSelf;

	[Fact]
	public void OwnerCreatesAnAlliance()
	{
		using var p = new Players(true);
		AnnsWolves(p);
		CreateAlliance(p.S, "North");
		Assert.Equal("North", AllianceManager.Instance.Alliance.name);
		Assert.Equal(User.Id, AllianceManager.Instance.Alliance.owner_id);
		Assert.Equal("Wolves", AllianceManager.Instance.Alliance.members.Single().name);
		// 2000 rubies were donated and 1000 are left, so creating the alliance took 1000.
		Assert.Equal(1000, ClanManager.Instance.ClanMember.total_rubies);
	}

	[Fact]
	public void ClanAcceptsAnInviteAndLeaves()
	{
		using var p = new Players(true);
		InviteBears(p);
		AnswerInvite(p.S, "OnClickAcceptInviteButton");
		Assert.Equal("North", AllianceManager.Instance.Alliance.name);
		Assert.Equal(2, AllianceManager.Instance.Alliance.members.Length);
		ToAlliance(p.S);
		p.S.Do("call UiAllianceContent OnClickLeaveButton", "call MessageWindow OnClickOkButton", "wait 3");
		Assert.True(p.S.Until(ClanScreen));
		Assert.Null(AllianceManager.Instance.Alliance);
	}

	[Fact]
	public void OnlyTheAllianceOwnerKicksAndDismissesAfterInvitesAreAnswered()
	{
		using var p = new Players(true);
		InviteBears(p);
		ToAlliance(p.S);
		// The invite's info button opens the inviting clan's window, which must name Wolves.
		p.S.Do("call UiWithoutAllianceContent OnClickShowInvitesButton", "wait 1", "call UiAllianceCell OnClickInfoButton", "wait 2");
		Assert.Contains(Session.Find<ClanInfoWindow>().GetComponentsInChildren<Text>(), x => x.text.Contains("Wolves"));
		p.S.Do("call ClanInfoWindow OnClickCloseButton");
		AnswerInvite(p.S, "OnClickRejectInviteButton");
		Assert.Null(Session.Find<UiAllianceCell>());
		Home(p.S);
		ToClans(p.S);
		// After going home and back to the clans, the rejected invite is gone and Bob has no
		// alliance.
		Assert.Empty(AllianceManager.Instance.AllianceInvites.invites);
		Assert.Null(AllianceManager.Instance.Alliance);
		p.Play("Ann");
		Invite(p.S, "Bears");
		// A second Invite leaves the top clan tab open, so the back button returns to the alliance
		// before the invite list opens again.
		p.S.Do("call UiTopClanTabContent OnClickBackToAllianceButton", "call UiAllianceContent OnClickSendInvite", "wait 2");
		var invited = Row<UiClanCell>("Bears");
		// Bears is already invited, so its row shows the cancel button rather than the invite one.
		Assert.True(Active(invited, "cancelPretenderButton"));
		invited.OnClickCancelPretenderButton();
		Ok(p.S, "msg_alliance_cancel_invite");
		Invite(p.S, "Bears");
		p.Play("Bob");
		AnswerInvite(p.S, "OnClickAcceptInviteButton");
		ToAlliance(p.S);
		var view = Session.Find<UiAllianceContent>();
		Assert.True(Active(view, "leaveButton"));
		// An ordinary member sees only the leave button, and the owner (checked next) sees the
		// opposite set.
		Assert.False(Active(view, "kickButton") || Active(view, "inviteButton") || Active(view, "dismissButton"));
		p.Play("Ann");
		ToAlliance(p.S);
		view = Session.Find<UiAllianceContent>();
		Assert.True(Active(view, "kickButton") && Active(view, "inviteButton") && Active(view, "dismissButton"));
		Assert.False(Active(view, "leaveButton"));
		p.S.Do("call UiAllianceContent OnClickKickButton");
		Row<UiAllianceMemberCell>("Bears").OnClickDismiss();
		p.S.Do("call MessageWindow OnClickOkButton", "wait 2");
		// Row returns null once no Bears row is left, which shows the kick went through.
		Assert.Null(Row<UiAllianceMemberCell>("Bears"));
		Home(p.S);
		ToAlliance(p.S);
		Assert.Equal("Wolves", AllianceManager.Instance.Alliance.members.Single().name);
		p.S.Do("call UiAllianceContent OnClickDismissButton", "call MessageWindow OnClickOkButton");
		Ok(p.S, "msg_alliance_dismiss_success");
		Assert.True(p.S.Until(ClanScreen));
		Assert.Null(AllianceManager.Instance.Alliance);
	}

	[Fact]
	public void AllianceNeedsRubiesAndRoom()
	{
		using var p = new Players(true);
		p.Play("Bob");
		Found(p.S, "Bears", 0);
		ToAlliance(p.S);
		p.S.Do("call UiWithoutAllianceContent OnClickCreateAllianceButton", "wait 1");
		// Bob's clan holds no rubies, so the create button stays disabled.
		Assert.False(Enabled<CreateAllianceWindow>("createButton"));
		p.S.Do("call CreateAllianceWindow OnClickCloseButton");
		Earn(p.S, 10000);
		Donate(p.S, 10000);
		// This raises the clan from level 2 up to 5; each pass waits until the clan screen shows
		// the new level.
		for (int level = 2; level <= 5; level++)
		{
			p.S.Do("call UiClanPanel OnClickLevelUpButton", "call MessageWindow OnClickOkButton");
			Ok(p.S, "msg_clan_levelup");
			Assert.True(p.S.Until(() => ClanManager.Instance.ClanMember.level == level && ClanScreen()));
		}
		p.Play("Ann");
		Found(p.S, "Wolves", 1000);
		CreateAlliance(p.S, "North");
		Invite(p.S, "Bears");
		p.Play("Bob");
		AnswerInvite(p.S, "OnClickAcceptInviteButton");
		// Accepting the invite to Ann's North is refused with error_400, and Bob is left without
		// an alliance.
		Ok(p.S, "error_400");
		Assert.Null(AllianceManager.Instance.Alliance);
	}
}
