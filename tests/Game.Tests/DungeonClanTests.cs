using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Daily and clan dungeons (I1, I2) and clans (J1-J5), played by linked players on one server.
public class DungeonClanTests
{
	// One device (data folder) a player; the idle players' folders are set aside.
	sealed class Players : IDisposable
	{
		public Session S;
		string current;

		public Session Play(string player, bool tutorialDone = true)
		{
			if (S != null) { S.Quit(); Directory.Move(S.DataPath, S.DataPath + "." + current); }
			bool known = S != null && Directory.Exists(S.DataPath + "." + player);
			if (known) Directory.Move(S.DataPath + "." + player, S.DataPath);
			Environment.SetEnvironmentVariable("GAME_SOCIAL_ID", "id-" + player);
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
			return S;
		}

		public void Dispose()
		{
			S?.Dispose();
			Environment.SetEnvironmentVariable("GAME_SOCIAL_ID", null);
			Environment.SetEnvironmentVariable("GAME_SOCIAL_NAME", null);
		}
	}

	static void Type<T>(string text) where T : Component => Session.Find<T>().GetComponentsInChildren<InputField>()[0].text = text;

	static bool Shows(string key) => Session.Find<MessageWindow>()?.GetComponentsInChildren<Text>().Any(t => t.text == Localization.Instance.Get(key)) == true;

	static void Ok(Session s, string key)
	{
		if (!s.Until(() => Shows(key), 40)) Console.WriteLine("DBG siege " + DataCenter.Instance.SiegeManager.Siege + " net " + TimeManager.Instance.NetworkDateTime + " real " + DateTime.UtcNow + " t " + Time.time);
		Assert.True(Shows(key), "no message " + key);
		s.Do("call MessageWindow OnClickOkButton", "wait 2");
	}

	static bool ClanScreen() => Session.Find<ClanController>()?.PageUiTabs?.IsInit == true;

	static void ToClans(Session s)
	{
		s.Do("call InterfaceController OnClickClansButton");
		Assert.True(s.Until(ClanScreen, 20));
		s.Do("wait 1");
	}

	static void Home(Session s, string controller)
	{
		s.Do("call " + controller + " OnClickHomeButton");
		Assert.True(s.Until(() => Session.Find<InterfaceController>() != null, 20));
		s.Do("wait 3");
	}

	// Crystals earned in play: counted on the device and sent to the server as the game does.
	static void Earn(Session s, int crystals)
	{
		DataCenter.Instance.Crystals += crystals;
		s.Do("call GameController ChangeCurrency 0 " + crystals, "wait 1");
	}

	static void Found(Session s, string clan)
	{
		Earn(s, 500);
		ToClans(s);
		s.Do("call UiWithoutClanContent OnClickCreateClanButton", "wait 1");
		Type<CreateClanWindow>(clan);
		s.Do("call CreateClanWindow OnClickCreateButton");
		Assert.True(s.Until(() => ClanManager.Instance.IsClanMember && ClanScreen(), 20));
		s.Do("wait 1");
	}

	// A button of the control panel, opened from the clan panel when it is not open yet.
	static void Control(Session s, string button)
	{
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

	// Yes to the question, then the answer.
	static void Confirm(Session s, string done)
	{
		s.Do("call MessageWindow OnClickOkButton", "wait 1");
		Ok(s, done);
	}

	static void Donate(Session s, int crystals)
	{
		s.Do("call UiClanPanel OnClickContributionButton", "wait 1");
		Type<ContributionClanWindow>(crystals.ToString());
		s.Do("call ContributionClanWindow CheckInputField", "call ContributionClanWindow OnClickContributeButton");
		Ok(s, "msg_clan_contribute");
	}

	// Presses a button of the member list row showing that name (the player's tap on that row).
	static void Row(Session s, string name, string button)
	{
		var cells = UnityEngine.Object.FindObjectsOfType<UiClanMemberCell>();
		int i = Array.FindIndex(cells, c => c.GetComponentsInChildren<Text>().Any(t => t.text == name));
		Assert.True(i >= 0, "no row " + name);
		s.Do("call UiClanMemberCell#" + (i + 1) + " " + button, "wait 1");
	}

	static void Apply(Session s)
	{
		ToClans(s);
		s.Do("call UiWithoutClanContent OnClickSearchClanButton", "wait 2", "call UiClanCell OnClickCreatePretenderButton");
		Ok(s, "msg_clan_pretender_create");
		Assert.True(s.Until(ClanScreen, 20));
	}

	static void ToClanDungeon(Session s)
	{
		s.Do("call InterfaceController OnClickDungeonButton");
		Assert.True(s.Until(() => Session.Find<DungeonMenuController>()?.PageUiTabs?.IsInit == true, 20));
		s.Do("wait 1", "call DungeonMenuController OnClickClanDungeonButton", "wait 1");
	}

	// A timed clan dungeon attack of a few taps; the end message leads back to the dungeon menu.
	static void AttackClanBoss(Session s)
	{
		s.Do("call UiClanDungeonTabContent OnClickAttackButton");
		Assert.True(s.Until(() => Session.Find<ClanDungeonController>() != null, 20));
		s.Do("wait 1");
		for (int i = 0; i < 10; i++) s.Do("tap Enemy", "wait 0.2");
		Ok(s, "msg_clan_dungeon_end_attack");
		Assert.True(s.Until(() => Session.Find<UiClanDungeonTabContent>() != null, 20));
		s.Do("wait 1");
	}

	[Fact]
	public void DailyDungeonPaysCrystalsOncePerDay()
	{
		using var p = new Players();
		var s = p.Play("Ann");
		s.Do("call InterfaceController OnClickDungeonButton");
		Assert.True(s.Until(() => Session.Find<UiDungeonTabContent>() != null, 20));
		s.Do("wait 1", "call DungeonMenuController OnClickClanDungeonButton");
		Ok(s, "msg_clan_dungeon_unable");
		DataCenter.Instance.HeroData.Level = 300;
		s.Do("call UiDungeonTabContent OnClickAttackDungeonButton");
		Assert.True(s.Until(() => Session.Find<DungeonController>() != null, 20));
		s.Do("wait 1");
		for (int i = 0; i < 100 && DataCenter.Instance.StageManager.CurrentStage < 2; i++) s.Do("tap Enemy", "wait 0.3");
		s.Do("call DungeonController OnClickExitButton", "call MessageWindow OnClickOkButton");
		Assert.True(s.Until(() => Session.Find<DungeonRewardWindow>() != null, 20));
		// One stage of ten cleared: a tenth of the dungeon's 100 crystals.
		Assert.Equal(10, DataCenter.Instance.Crystals);
		s.Do("call DungeonRewardWindow OnClickGetButton");
		Assert.True(s.Until(() => Session.Find<UiDungeonTabContent>() != null, 20));
		s.Do("wait 2");
		Assert.False(DataCenter.Instance.DungeonManager.CheckDungeonTime());
		Home(s, "DungeonMenuController");
		Assert.Equal(10, DataCenter.Instance.Crystals);
	}

	[Fact]
	public void ClanDungeonAttackCooldownCutByAdAndLeaderboard()
	{
		using var p = new Players();
		var s = p.Play("Ann");
		Found(s, "Wolves");
		Home(s, "ClanController");
		ToClanDungeon(s);
		Assert.Equal(3, (int)DataCenter.Instance.ClanDungeonManager.ClanDungeon.RemainsAttack);
		AttackClanBoss(s);
		var dungeon = DataCenter.Instance.ClanDungeonManager.ClanDungeon;
		Assert.Equal(2, (int)dungeon.RemainsAttack);
		Assert.True(dungeon.TotalClanDamage > 0);
		Assert.True(dungeon.NextAttackTime > TimeManager.Instance.NetworkDateTime);
		Assert.Contains(Session.Find<UiLeaderboardTabContent>().GetComponentsInChildren<Text>(), t => t.text == "1. Ann");
		s.Do("call UiClanDungeonTabContent OnClickAttackButton");
		Ok(s, "msg_clan_dungeon_ads");
		Assert.True(s.Until(() => dungeon.NextAttackTime < TimeManager.Instance.NetworkDateTime, 10));
		AttackClanBoss(s);
		Assert.Equal(1, (int)DataCenter.Instance.ClanDungeonManager.ClanDungeon.RemainsAttack);
	}

	[Fact]
	public void ClanScreenNeedsLinkAndTutorialAndClanCostsCrystals()
	{
		Environment.SetEnvironmentVariable("GAME_SOCIAL_ID", null);
		using (var guest = Session.NewPlayer("Gus"))
		{
			guest.Do("call InterfaceController OnClickClansButton", "wait 1");
			Assert.True(Shows("msg_clans_need_social"));
			Assert.Null(Session.Find<ClanController>());
		}
		using var p = new Players();
		var s = p.Play("Ann", tutorialDone: false);
		s.Do("call InterfaceController OnClickClansButton", "wait 1");
		Assert.True(Shows("msg_clans_complete_tutorial"));
		Assert.Null(Session.Find<ClanController>());
		s.Do("call MessageWindow OnClickOkButton");
		TutorialController.IsCompleteBasicTutorial = TutorialController.IsCompleteTutorialQuests = true;
		Earn(s, 600);
		ToClans(s);
		Assert.False(ClanManager.Instance.IsClanMember);
		s.Do("call UiWithoutClanContent OnClickCreateClanButton", "wait 1");
		Type<CreateClanWindow>("Wolves");
		// Real money: the billing stand-in leaves the purchase unpaid, so no clan.
		s.Do("call CreateClanWindow OnClickCreateForRealButton", "wait 3");
		Assert.Null(Session.Find<LoadingWindow>());
		Assert.False(DataCenter.Instance.IsClanCreationPurchased);
		s.Do("call CreateClanWindow OnClickCreateButton");
		Assert.True(s.Until(() => ClanManager.Instance.IsClanMember && ClanScreen(), 20));
		Assert.True(ClanManager.Instance.IsOwner);
		Assert.Equal("Wolves", ClanManager.Instance.ClanMember.name);
		Home(s, "ClanController");
		Assert.Equal(100, DataCenter.Instance.Crystals);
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
		Assert.Contains(Session.Find<UiClanCell>().GetComponentsInChildren<Text>(), t => t.text == "1. Wolves");
		s.Do("call UiClanCell OnClickCreatePretenderButton");
		Ok(s, "msg_clan_pretender_lvl_to_small");
		Statistics.HighestStage = 150;
		s.Do("call UiClanCell OnClickInfoButton", "wait 1", "call ClanInfoWindow OnClickCreatePretenderButton");
		Ok(s, "msg_clan_pretender_create");
		Assert.True(s.Until(ClanScreen, 20));
		Assert.Equal("Wolves", ClanManager.Instance.ClanPretender.name);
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
		var s = p.Play("Ann");
		Found(s, "Wolves");
		Apply(p.Play("Bob"));
		int bob = User.Id;
		Apply(p.Play("Cid"));
		Console.SetError(Console.Out);
		s = p.Play("Ann");
		Earn(s, 300);
		ToClans(s);
		Row(s, "Bob", "OnClickButton");
		Confirm(s, "msg_clan_pretender_accept");
		Row(s, "Cid", "OnClickCancelButton");
		Confirm(s, "msg_clan_pretender_cancel");
		Assert.Equal(2, ClanManager.Instance.ClanMember.members_count);
		Donate(s, 200);
		Edit(s, "OnClickEditDescriptionButton", "Hunters", "msg_clan_description");
		Edit(s, "OnClickEditClanMessageButton", "Hi", "msg_clan_message");
		Edit(s, "OnClickEditShortName", "W", "msg_clan_short_name_characters_min");
		Type<InputWindow>("WF");
		s.Do("call InputWindow OnClickOkButton");
		Ok(s, "msg_clan_change_short_name");
		Control(s, "OnClickCloseButton");
		Ok(s, "msg_clan_close");
		Control(s, "OnClickEditClanColorButton");
		s.Do("call UiClanColorButton#3 OnClickButton", "call ClanColorsWindow OnClickBuyButton");
		Ok(s, "msg_clan_buy_color");
		s.Do("call ClanColorsWindow OnClickSelectButton");
		Ok(s, "msg_clan_set_color");
		s.Do("call ClanColorsWindow OnClickCloseButton", "wait 1");
		Control(s, "OnClickSelectCoOwner");
		Row(s, "Bob", "OnClickButton");
		Confirm(s, "msg_clan_owner_set_coowner");
		Assert.True(s.Until(ClanScreen, 20));
		s.Do("wait 1");
		// The scene was loaded again: all of it comes back from the server.
		var clan = ClanManager.Instance.ClanMember;
		Assert.Equal(("Hunters", "Hi", "WF", false, 2, 100L), (clan.description, clan.message, clan.short_name, clan.is_open, clan.color_id, clan.total_rubies));
		Assert.Equal(bob, ClanManager.Instance.CoOwner);
		Control(s, "OnClickSelectCoOwner");
		Row(s, "Bob", "OnClickCancelButton");
		Confirm(s, "msg_clan_owner_cancel_coowner");
		Assert.True(s.Until(ClanScreen, 20));
		Assert.Equal(0, ClanManager.Instance.CoOwner);
		s.Do("wait 1", "call UiClanPanel OnClickDonationsButton", "wait 1");
		Assert.Contains(Session.Find<ClanDonationsWindow>().GetComponentsInChildren<Text>(), t => t.text == "200");
	}

	[Fact]
	public void MemberIsRefusedOwnerActionsAndTheClanChangesHands()
	{
		using var p = new Players();
		var s = p.Play("Ann");
		Found(s, "Wolves");
		Apply(p.Play("Bob"));
		Apply(p.Play("Cid"));
		s = p.Play("Ann");
		ToClans(s);
		Row(s, "Bob", "OnClickButton");
		Confirm(s, "msg_clan_pretender_accept");
		Row(s, "Cid", "OnClickButton");
		Confirm(s, "msg_clan_pretender_accept");
		s.Do("call UiClanPanel OnClickControlButton", "wait 1");
		Row(s, "Cid", "OnClickCancelButton");
		Confirm(s, "msg_clan_members_kick");
		s = p.Play("Bob");
		ToClans(s);
		Assert.False(ClanManager.Instance.IsOwner);
		Edit(s, "OnClickEditDescriptionButton", "Mine now", "error_403");
		Assert.Equal("", ClanManager.Instance.ClanMember.description);
		s = p.Play("Ann");
		ToClans(s);
		Control(s, "OnClickChangeOwnerButton");
		Row(s, "Bob", "OnClickButton");
		Confirm(s, "msg_clan_owner_change");
		Assert.True(s.Until(ClanScreen, 20));
		s.Do("wait 1");
		Assert.False(ClanManager.Instance.IsOwner);
		s.Do("call UiClanPanel OnClickExitButton");
		Confirm(s, "msg_clan_exit");
		Assert.True(s.Until(ClanScreen, 20));
		Assert.False(ClanManager.Instance.IsClanMember);
		s = p.Play("Bob");
		ToClans(s);
		Assert.True(ClanManager.Instance.IsOwner);
		Assert.Equal(1, ClanManager.Instance.ClanMember.members_count);
		Control(s, "OnClickDismissClanButton");
		Confirm(s, "msg_clan_dismiss");
		Assert.True(s.Until(ClanScreen, 20));
		Assert.False(ClanManager.Instance.IsClanMember);
	}

	[Fact]
	public void MemberDonatesAndOwnerLevelsUpAndUpgradesASkill()
	{
		using var p = new Players();
		var s = p.Play("Ann");
		Found(s, "Wolves");
		Home(s, "ClanController");
		ToClanDungeon(s);
		AttackClanBoss(s);
		Home(s, "DungeonMenuController");
		Earn(s, 1500);
		ToClans(s);
		// A donation must stay below the crystals the player holds.
		s.Do("call UiClanPanel OnClickContributionButton", "wait 1");
		Type<ContributionClanWindow>("1500");
		s.Do("call ContributionClanWindow CheckInputField");
		Ok(s, "msg_clan_donate_over_max");
		s.Do("call ContributionClanWindow OnClickCloseButton", "wait 1");
		Donate(s, 1200);
		Assert.Equal(300, DataCenter.Instance.Crystals);
		s.Do("call UiClanPanel OnClickLevelUpButton");
		Confirm(s, "msg_clan_levelup");
		Assert.True(s.Until(ClanScreen, 20));
		s.Do("wait 1", "call UiClanPanel OnClickClanSkillButton", "wait 1", "call UiClanSkillCell OnClickUpgradeButton");
		Confirm(s, "msg_clan_skill_upgrade_success");
		Home(s, "ClanController");
		Assert.Equal(300, DataCenter.Instance.Crystals);
		ToClans(s);
		var clan = ClanManager.Instance.ClanMember;
		Assert.Equal((2, 100L, 0.0), (clan.level, clan.total_rubies, clan.points));
		Assert.Equal(1, DataCenter.Instance.ClanSkillManager.ClanSkills[0].Level);
	}
}
