/*
 * Dungeons and clans are played through Session command scripts ("call", "tap", "wait") and the
 * statically imported Steps helpers, each run waiting with Until for the next controller or window
 * to appear before going on. Players.Play gives a session for a named player. AtClanDungeon chains
 * Found, Home and ToClanDungeon, and AttackClanBoss starts from the clan dungeon tab and returns
 * to it. This lets the cooldown test call AttackClanBoss twice in a row.
 */
using UnityEngine.UI;
using Xunit;
using static Steps;

// Daily and clan dungeons and clans, played by linked players on one server.
public partial class DungeonClanTests
{
	// Ann's clan Wolves, with Ann at its dungeon.
	static Session AtClanDungeon(Players p)
	{
		// The session belongs to the player named Ann.
		var s = p.Play("Ann");
		Found(s, "Wolves");
		Home(s);
		ToClanDungeon(s);
		return s;
	}

	static void ToClanDungeon(Session s)
	{
		s.Do("call InterfaceController OnClickDungeonButton");
		// Waits up to 20 seconds for the menu's tab pages to finish initialising before the clan
		// dungeon button is clicked.
		Assert.True(s.Until(() => Session.Find<DungeonMenuController>()?.PageUiTabs?.IsInit == true, 20));
		// The waits around the click give the menu and then the clan tab time to load.
		s.Do("wait 1", "call DungeonMenuController OnClickClanDungeonButton", "wait 1");
	}

	// A timed clan dungeon attack of a few taps; the end message leads back to the dungeon menu.
	static void AttackClanBoss(Session s)
	{
		s.Do("call UiClanDungeonTabContent OnClickAttackButton");
		Assert.True(s.Until(() => Session.Find<ClanDungeonController>() != null, 20));
		s.Do("wait 1");
		// Ten taps 0.2 s apart give about two seconds of attack before the timed end message
		// appears.
		for (int i = 0; i < 10; i++) s.Do("tap Enemy", "wait 0.2");
		Ok(s, "msg_clan_dungeon_end_attack");
		// The attack ends back on the clan dungeon tab, which is where the next attack starts
		// from.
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
		// Ann has no clan at this point, so the clan dungeon button only shows the unable message.
		s.Do("wait 1", "call DungeonMenuController OnClickClanDungeonButton");
		Ok(s, "msg_clan_dungeon_unable");
		// A hero strong enough to clear a stage in a few taps.
		DataCenter.Instance.HeroData.Level = 300;
		s.Do("call UiDungeonTabContent OnClickAttackDungeonButton");
		Assert.True(s.Until(() => Session.Find<DungeonController>() != null, 20));
		s.Do("wait 1");
		// The loop stops as soon as stage 2 is reached, which means exactly one stage is cleared,
		// with at most 100 taps.
		for (int i = 0; i < 100 && DataCenter.Instance.StageManager.CurrentStage < 2; i++) s.Do("tap Enemy", "wait 0.3");
		s.Do("call DungeonController OnClickExitButton", "call MessageWindow OnClickOkButton");
		Assert.True(s.Until(() => Session.Find<DungeonRewardWindow>() != null, 20));
		// One stage of ten cleared: a tenth of the dungeon's 100 crystals.
		Assert.Equal(10, DataCenter.Instance.Crystals);
		s.Do("call DungeonRewardWindow OnClickGetButton");
		Assert.True(s.Until(() => Session.Find<UiDungeonTabContent>() != null, 20));
		s.Do("wait 2");
		// Once the reward is taken, CheckDungeonTime is false, so there is no second entry that
		// day.
		Assert.False(DataCenter.Instance.DungeonManager.CheckDungeonTime());
		Home(s, "DungeonMenuController");
		// The balance is still 10 after the return home, so nothing more was paid.
		Assert.Equal(10, DataCenter.Instance.Crystals);
	}

	[Fact]
	public void ClanDungeonAttackCooldownCutByAdAndLeaderboard()
	{
		using var p = new Players();
		var s = AtClanDungeon(p);
		// A clan dungeon starts with three attacks. Each attack uses one and moves NextAttackTime
		// past the network time.
		Assert.Equal(3, (int)DataCenter.Instance.ClanDungeonManager.ClanDungeon.RemainsAttack);
		AttackClanBoss(s);
		var dungeon = DataCenter.Instance.ClanDungeonManager.ClanDungeon;
		Assert.Equal(2, (int)dungeon.RemainsAttack);
		Assert.True(dungeon.TotalClanDamage > 0);
		Assert.True(dungeon.NextAttackTime > TimeManager.Instance.NetworkDateTime);
		Assert.Contains(Session.Find<UiLeaderboardTabContent>().GetComponentsInChildren<Text>(), t => t.text == "1. Ann");
		// An attack during the cooldown brings up the ad offer. Accepting it ends the cooldown
		// within ten seconds.
		s.Do("call UiClanDungeonTabContent OnClickAttackButton");
		Ok(s, "msg_clan_dungeon_ads");
		Assert.True(s.Until(() => dungeon.NextAttackTime < TimeManager.Instance.NetworkDateTime, 10));
		AttackClanBoss(s);
		Assert.Equal(1, (int)DataCenter.Instance.ClanDungeonManager.ClanDungeon.RemainsAttack);
	}

	[Fact]
	public void ClanScreenNeedsTutorialAndClanCostsCrystals()
	{
		using var p = new Players();
		// With the tutorial unfinished, the clans button shows a message and opens no
		// ClanController.
		var s = p.Play("Ann", tutorialDone: false);
		s.Do("call InterfaceController OnClickClansButton", "wait 1");
		Assert.True(Shows("msg_clans_complete_tutorial"));
		Assert.Null(Session.Find<ClanController>());
		s.Do("call MessageWindow OnClickOkButton");
		// Both static flags must be set before the clan screen can be reached.
		TutorialController.IsCompleteBasicTutorial = TutorialController.IsCompleteTutorialQuests = true;
		// The final balance of 100 crystals is what remains of these 600 after the clan is paid
		// for.
		Earn(s, 600);
		ToClans(s);
		Assert.False(ClanManager.Instance.IsClanMember);
		s.Do("call UiWithoutClanContent OnClickCreateClanButton", "wait 1");
		Type<CreateClanWindow>("Wolves");
		// Real money: the billing stand-in leaves the purchase unpaid, so no clan.
		s.Do("call CreateClanWindow OnClickCreateForRealButton", "wait 3");
		// No loading window is left open, and the real-money purchase flag stays false.
		Assert.Null(Session.Find<LoadingWindow>());
		Assert.False(DataCenter.Instance.IsClanCreationPurchased);
		s.Do("call CreateClanWindow OnClickCreateButton");
		// Creating the clan makes Ann its owner, under the name typed into the window.
		Assert.True(s.Until(() => ClanManager.Instance.IsClanMember && ClanScreen(), 20));
		Assert.True(ClanManager.Instance.IsOwner);
		Assert.Equal("Wolves", ClanManager.Instance.ClanMember.name);
		Home(s);
		Assert.Equal(100, DataCenter.Instance.Crystals);
	}
}
