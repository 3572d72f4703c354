/*
 * Tests clans as linked players: searching and applying, the owner's control panel, changing
 * owners, donating, levelling up and skill upgrades. Control, Edit and Confirm press the owner's
 * buttons and check the answer message through Ok. Confirm can also wait for the clan screen after
 * a scene reload. Row finds a member row by its shown name and presses it through a numbered step
 * call. Apply and WithPretenders set up a clan with applicants, switching players with
 * Players.Play, so the order of Play calls decides whose ClanManager state is read.
 */
using System;
using System.Linq;
using UnityEngine.UI;
using Xunit;
using static Steps;

// Clans: finding and joining a clan, running it, growing it; helpers in DungeonClanTests.cs and Players.cs.
public partial class DungeonClanTests
{
	// A button of the control panel, opened from the clan panel when it is not open yet.
	static void Control(Session s, string button)
	{
		// The panel is opened only when it is absent, so Control can be called again while the
		// panel is still open.
		if (Session.Find<UiClanControlPanel>() == null) s.Do("call UiClanPanel OnClickControlButton");
		s.Do("call UiClanControlPanel " + button, "wait 1");
	}

	// An owner's action through the control panel that asks for a text in the InputWindow.
	static void Edit(Session s, string button, string text, string done)
	{
		Control(s, button);
		Type<InputWindow>(text);
		s.Do("call InputWindow OnClickOkButton");
		Ok(s, done);
	}

	// Yes to the question, then the answer; with reload, until the clan screen is back.
	static void Confirm(Session s, string done, bool reload = false)
	{
		s.Do("call MessageWindow OnClickOkButton", "wait 1");
		Ok(s, done);
		// Actions that reload the scene pass reload, and this waits up to 20 s for the clan
		// screen.
		if (reload) Assert.True(s.Until(ClanScreen, 20));
	}

	// Presses a button of the member list row showing that name (the player's tap on that row).
	static void Row(Session s, string name, string button)
	{
		var cells = UnityEngine.Object.FindObjectsOfType<UiClanMemberCell>();
		// The row is found by an exact match of the name among the texts of each cell.
		int i = Array.FindIndex(cells, c => c.GetComponentsInChildren<Text>().Any(t => t.text == name));
		Assert.True(i >= 0, "no row " + name);
		// The step names the cells from #1, so a row found at index 0 is pressed as
		// UiClanMemberCell#1.
		s.Do("call UiClanMemberCell#" + (i + 1) + " " + button, "wait 1");
	}

	static void Apply(Session s)
	{
		ToClans(s);
		// Apply sends the application from the first clan row of the search list.
		s.Do("call UiWithoutClanContent OnClickSearchClanButton", "wait 2", "call UiClanCell OnClickCreatePretenderButton");
		Ok(s, "msg_clan_pretender_create");
		Assert.True(s.Until(ClanScreen, 20));
	}

	// Ann's clan Wolves, Bob (user id bob) and Cid applying to it; Ann plays next.
	static Session WithPretenders(Players p, out int bob)
	{
		Found(p.Play("Ann"), "Wolves");
		Apply(p.Play("Bob"));
		// User.Id is read while Bob is the active player, so it is his id.
		bob = User.Id;
		Apply(p.Play("Cid"));
		// All three players are set up, and Ann's session is handed back for the owner's steps.
		return p.Play("Ann");
	}

	[Fact]
	public void PretenderBelowMinimumStageIsStoppedThenAppliesAndCancels()
	{
		using var p = new Players();
		var s = p.Play("Ann");
		Found(s, "Wolves");
		Edit(s, "OnClickEditPretenderMinLvl", "100", "msg_clan_set_pretenders_min_stage");
		Assert.Equal(100, ClanManager.Instance.ClanMember.pretender_min_stage);
		s = p.Play("Bob");
		ToClans(s);
		s.Do("call UiWithoutClanContent OnClickSearchClanButton", "wait 2");
		// Search rows show a rank prefix, as in "1. Wolves".
		Assert.Contains(Session.Find<UiClanCell>().GetComponentsInChildren<Text>(), t => t.text == "1. Wolves");
		s.Do("call UiClanCell OnClickCreatePretenderButton");
		// Bob's highest stage is below the minimum of 100, so the application is refused.
		Ok(s, "msg_clan_pretender_lvl_to_small");
		// Bob plays on past the minimum.
		Statistics.HighestStage = 150;
		// The second try goes through the clan's info window rather than the row.
		s.Do("call UiClanCell OnClickInfoButton", "wait 1", "call ClanInfoWindow OnClickCreatePretenderButton");
		Ok(s, "msg_clan_pretender_create");
		Assert.True(s.Until(ClanScreen, 20));
		Assert.Equal("Wolves", ClanManager.Instance.ClanPretender.name);
		// An applicant is not a member until the owner accepts.
		Assert.False(ClanManager.Instance.IsClanMember);
		s.Do("call UiWithoutClanContent OnClickSearchClanButton", "wait 2", "call UiClanCell OnClickCancelPretenderButton");
		Ok(s, "msg_clan_pretender_cancel");
		Assert.True(s.Until(ClanScreen, 20));
		Assert.Null(ClanManager.Instance.ClanPretender);
	}

	[Fact]
	public void OwnerTakesOrRefusesPretendersAndSetsUpTheClan()
	{
		using var p = new Players();
		var s = WithPretenders(p, out int bob);
		Earn(s, 300);
		ToClans(s);
		Row(s, "Bob", "OnClickButton");
		Confirm(s, "msg_clan_pretender_accept");
		Row(s, "Cid", "OnClickCancelButton");
		Confirm(s, "msg_clan_pretender_cancel");
		// Bob is accepted and Cid refused, which leaves two members.
		Assert.Equal(2, ClanManager.Instance.ClanMember.members_count);
		// The skills shown and hidden again bring back no spare row: the two members alone.
		s.Do("call UiClanPanel OnClickClanSkillButton", "wait 1", "call UiClanPanel OnClickClanSkillButton", "wait 1");
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<UiClanMemberCell>().Length);
		Donate(s, 200);
		Edit(s, "OnClickEditDescriptionButton", "Hunters", "msg_clan_description");
		Edit(s, "OnClickEditClanMessageButton", "Hi", "msg_clan_message");
		// "W" is too short and is refused with the minimum-length message; "WF" is then typed into
		// the same window.
		Edit(s, "OnClickEditShortName", "W", "msg_clan_short_name_characters_min");
		Type<InputWindow>("WF");
		s.Do("call InputWindow OnClickOkButton");
		Ok(s, "msg_clan_change_short_name");
		Control(s, "OnClickCloseButton");
		Ok(s, "msg_clan_close");
		Control(s, "OnClickEditClanColorButton");
		// The third color button is bought and selected; the check below expects color_id 2.
		s.Do("call UiClanColorButton#3 OnClickButton", "call ClanColorsWindow OnClickBuyButton");
		Ok(s, "msg_clan_buy_color");
		s.Do("call ClanColorsWindow OnClickSelectButton");
		Ok(s, "msg_clan_set_color");
		s.Do("call ClanColorsWindow OnClickCloseButton", "wait 1");
		Control(s, "OnClickSelectCoOwner");
		Row(s, "Bob", "OnClickButton");
		// Setting a co-owner reloads the scene, so Confirm waits for the clan screen.
		Confirm(s, "msg_clan_owner_set_coowner", true);
		s.Do("wait 1");
		// The scene was loaded again: all of it comes back from the server.
		var clan = ClanManager.Instance.ClanMember;
		// The closed clan shows is_open false, and total_rubies is 100 of the 200 donated after
		// the steps in between.
		Assert.Equal(("Hunters", "Hi", "WF", false, 2, 100L), (clan.description, clan.message, clan.short_name, clan.is_open, clan.color_id, clan.total_rubies));
		Assert.Equal(bob, ClanManager.Instance.CoOwner);
		Control(s, "OnClickSelectCoOwner");
		Row(s, "Bob", "OnClickCancelButton");
		Confirm(s, "msg_clan_owner_cancel_coowner", true);
		// With the co-owner cancelled, CoOwner reads 0.
		Assert.Equal(0, ClanManager.Instance.CoOwner);
		s.Do("wait 1", "call UiClanPanel OnClickDonationsButton", "wait 1");
		Assert.Contains(Session.Find<ClanDonationsWindow>().GetComponentsInChildren<Text>(), t => t.text == "200");
		s.Do("call ClanDonationsWindow OnClickCloseButton", "wait 1");
		// One member's donations.
		Row(s, "Bob", "OnClickDonationsButton");
		// Bob donated nothing, so his donations window has no "200".
		Assert.DoesNotContain(Session.Find<ClanDonationsWindow>().GetComponentsInChildren<Text>(), t => t.text == "200");
		s.Do("call ClanDonationsWindow OnClickCloseButton", "wait 1");
		Row(s, "Ann", "OnClickDonationsButton");
		Assert.Contains(Session.Find<ClanDonationsWindow>().GetComponentsInChildren<Text>(), t => t.text == "200");
		s.Do("call ClanDonationsWindow OnClickCloseButton", "wait 1");
		Row(s, "Bob", "OnClickProfileButton");
		Assert.True(s.Until(() => Session.Find<ProfileWindow>()?.GetComponentsInChildren<Text>().Any(t => t.text == "Bob") == true, 5));
	}

	[Fact]
	public void MemberIsRefusedOwnerActionsAndTheClanChangesHands()
	{
		using var p = new Players();
		var s = WithPretenders(p, out _);
		ToClans(s);
		Row(s, "Bob", "OnClickButton");
		Confirm(s, "msg_clan_pretender_accept");
		Row(s, "Cid", "OnClickButton");
		Confirm(s, "msg_clan_pretender_accept");
		s.Do("call UiClanPanel OnClickControlButton", "wait 1");
		// With the control panel open, the cancel button on Cid's row kicks him.
		Row(s, "Cid", "OnClickCancelButton");
		Confirm(s, "msg_clan_members_kick");
		s = p.Play("Bob");
		ToClans(s);
		Assert.False(ClanManager.Instance.IsOwner);
		// A member editing the description gets error_403, and the description stays empty.
		Edit(s, "OnClickEditDescriptionButton", "Mine now", "error_403");
		Assert.Equal("", ClanManager.Instance.ClanMember.description);
		s = p.Play("Ann");
		ToClans(s);
		Control(s, "OnClickChangeOwnerButton");
		Row(s, "Bob", "OnClickButton");
		// After the owner change Ann is no longer owner, so she can leave; Bob is then owner and
		// alone, with a count of 1.
		Confirm(s, "msg_clan_owner_change", true);
		s.Do("wait 1");
		Assert.False(ClanManager.Instance.IsOwner);
		s.Do("call UiClanPanel OnClickExitButton");
		Confirm(s, "msg_clan_exit", true);
		Assert.False(ClanManager.Instance.IsClanMember);
		s = p.Play("Bob");
		ToClans(s);
		Assert.True(ClanManager.Instance.IsOwner);
		Assert.Equal(1, ClanManager.Instance.ClanMember.members_count);
		Control(s, "OnClickDismissClanButton");
		Confirm(s, "msg_clan_dismiss", true);
		Assert.False(ClanManager.Instance.IsClanMember);
	}

	[Fact]
	public void MemberDonatesAndOwnerLevelsUpAndUpgradesASkill()
	{
		using var p = new Players();
		var s = AtClanDungeon(p);
		AttackClanBoss(s);
		Home(s, "DungeonMenuController");
		Earn(s, 1500);
		ToClans(s);
		// A donation must stay below the crystals the player holds.
		s.Do("call UiClanPanel OnClickContributionButton", "wait 1");
		Type<ContributionClanWindow>("1500");
		s.Do("call ContributionClanWindow CheckInputField");
		// Typing 1500 while holding 1500 crystals is refused with the over-max message.
		Ok(s, "msg_clan_donate_over_max");
		s.Do("call ContributionClanWindow OnClickCloseButton", "wait 1");
		Donate(s, 1200);
		// 1500 earned minus the 1200 donated leaves 300 crystals.
		Assert.Equal(300, DataCenter.Instance.Crystals);
		s.Do("call UiClanPanel OnClickLevelUpButton");
		Confirm(s, "msg_clan_levelup", true);
		s.Do("wait 1", "call UiClanPanel OnClickClanSkillButton", "wait 1", "call UiClanSkillCell OnClickUpgradeButton");
		Confirm(s, "msg_clan_skill_upgrade_success");
		Home(s);
		// Levelling up and the skill upgrade are paid from the clan, so the player's 300 crystals
		// are unchanged.
		Assert.Equal(300, DataCenter.Instance.Crystals);
		ToClans(s);
		var clan = ClanManager.Instance.ClanMember;
		// The clan is at level 2 with 100 rubies left and 0 points, and its first skill is at
		// level 1.
		Assert.Equal((2, 100L, 0.0), (clan.level, clan.total_rubies, clan.points));
		Assert.Equal(1, DataCenter.Instance.ClanSkillManager.ClanSkills[0].Level);
	}
}
