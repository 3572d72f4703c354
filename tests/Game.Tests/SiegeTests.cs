using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Steps;

// Sieges: the clan enters a siege on a map building, members attack it or help an ally (helpers: AllianceSiegeTests.cs, Players.cs).
public partial class AllianceSiegeTests
{
	/// <summary>
	/// The button is found by GameObject name, inactive ones included; First throws when no button
	/// has that name.
	/// </summary>
	static bool Enabled<T>(string button) where T : Component => Session.Find<T>().GetComponentsInChildren<Button>(true).First(b => b.name == button).interactable;

	static void OpenBuilding(Session s, int building)
	{
		// Tab 2 of the clan page is the map. The building is chosen by its index in the
		// UiMapItem#n command.
		ClanController.Instance.PageUiTabs.OnClickTabButton(2);
		s.Do("wait 2", "call UiMapItem#" + building + " OnClickButton", "wait 2");
	}

	// The owner enters the clan into the siege on a building.
	static void Join(Session s, int building)
	{
		ToClans(s);
		OpenBuilding(s, building);
		// The join prompt is confirmed with Ok, then Ok waits up to 40 seconds for the join
		// message and closes it.
		s.Do("call BuildingInfoWindow OnClickJoinButton", "wait 1", "call MessageWindow OnClickOkButton");
		Ok(s, "msg_siege_join");
	}

	// The owner enters the clan into a siege on building 3, which then begins; the siege window open.
	static void StartSiege(Session s)
	{
		Join(s, 3);
		// A start one second before the server clock makes the siege already begun. Home with
		// siege: true waits until the siege button shows.
		s.Server.SiegeStart = Now - 1;
		Home(s, siege: true);
		s.Do("call InterfaceController OnClickSiegeButton", "wait 2");
	}

	[Fact]
	public void OwnerEntersTheClanIntoASiege()
	{
		using var p = new Players(true);
		AnnsWolves(p);
		Join(p.S, 6);
		Assert.True(p.S.Until(ClanScreen));
		Assert.Equal(6, DataCenter.Instance.SiegeManager.Siege.Building.id);
		Assert.Equal(1400, ClanManager.Instance.ClanMember.total_rubies);
	}

	/// <summary>
	/// Server times are compared with the server's clock, not the test machine's.
	/// </summary>
	static long Now => GameServer.Server.Clock().ToUnixTimeSeconds();

	// The siege window's attack button, then the timed fight in SiegeScene until its result.
	static void Fight(Session s)
	{
		Assert.True(Enabled<SiegeInfoWindow>("attackButton"));
		s.Do("call SiegeInfoWindow OnClickAttackButton");
		Assert.True(s.Until(() => Session.Find<SiegeController>() != null));
		// At most 40 rounds of one tap and one second, stopping as soon as any MessageWindow
		// appears; the caller's Ok asserts which result it is.
		for (int i = 0; i < 40 && Session.Find<MessageWindow>() == null; i++) s.Do("tap Enemy", "wait 1");
	}

	[Fact]
	public void MemberAttacksInASiege()
	{
		using var p = new Players(true);
		AnnsWolves(p);
		StartSiege(p.S);
		Fight(p.S);
		Ok(p.S, "msg_siege_end_attack_rework");
		// One own attack leaves RemainsAttack at 2.
		Assert.True(p.S.Until(() => Session.Find<InterfaceController>() != null && DataCenter.Instance.SiegeManager.Siege.RemainsAttack == 2, 20));
		p.S.Do("call InterfaceController OnClickSiegeButton", "wait 2");
		Assert.True(DataCenter.Instance.SiegeManager.Siege.TotalClanDamage > 0);
		// The siege ends: the winners' crystals, collected on the next game scene, stay after the next sync.
		p.S.Do("call SiegeInfoWindow OnClickCloseButton", "call GameController ReceivengCurrencies", "wait 2");
		long crystals = DataCenter.Instance.Crystals;
		ToClans(p.S);
		// An end one second in the past closes the siege; going home brings up the victory window.
		p.S.Server.SiegeEnd = Now - 1;
		Home(p.S);
		Assert.True(p.S.Until(() => Session.Find<SiegeVictoryWindow>()?.IsShow() == true, 20));
		p.S.Do("call SiegeVictoryWindow OnClickOkButton", "wait 1", "call GiftChestWindow OnClickGetButton", "wait 2", "call GameController ReceivengCurrencies", "wait 2");
		// After the chest and another collect, crystals must have grown by exactly the first siege
		// reward's value.
		Assert.Equal(crystals + DataCenter.Instance.SiegeManager.SiegeRewards[0].value, DataCenter.Instance.Crystals);
	}

	[Fact]
	public void AnAttackAbortedAfterTheSiegeEndedGoesHome()
	{
		using var p = new Players(true);
		AnnsWolves(p);
		StartSiege(p.S);
		p.S.Do("call SiegeInfoWindow OnClickAttackButton");
		Assert.True(p.S.Until(() => Session.Find<SiegeController>() != null));
		// The end is 10 seconds ahead, and the 12 one-second rounds outlast it. The abort
		// therefore reaches the server after the end, and it answers error_425.
		p.S.Server.SiegeEnd = Now + 10;
		for (int i = 0; i < 12; i++) p.S.Do("tap Enemy", "wait 1");
		p.S.Do("call SiegeController OnClickAbortButton", "call MessageWindow OnClickOkButton");
		Ok(p.S, "error_425");
		Assert.True(p.S.Until(() => Session.Find<InterfaceController>() != null));
		p.S.Do("wait 3");
		// The ended siege leaves no siege button at home.
		Assert.False(InterfaceController.Instance.SiegeButton.gameObject.activeSelf);
	}

	[Fact]
	public void MemberHelpsAnAllyInASiege()
	{
		using var p = new Players(true);
		InviteBears(p, 200);
		AnswerInvite(p.S, "OnClickAcceptInviteButton");
		Join(p.S, 1);
		// After the invite is accepted and building 1 is joined, play switches to Ann, who starts
		// the siege.
		p.Play("Ann");
		StartSiege(p.S);
		// Tab 2 lists the allies. The Bears row is ticked and chosen before the attack, so the
		// fight counts as help.
		Session.Find<SiegeInfoWindow>().GetComponentsInChildren<UiTabs>()[0].OnClickTabButton(2);
		p.S.Do("wait 1");
		var ally = Row<UiAllianceAttackCell>("Bears");
		ally.CellToggle.isOn = true;
		ally.OnClickAlliance();
		p.S.Do("wait 2");
		Fight(p.S);
		Ok(p.S, "msg_siege_end_attack_alliance_rework");
		Assert.True(p.S.Until(() => Session.Find<InterfaceController>() != null && DataCenter.Instance.SiegeManager.Siege.AllianceRemainsAttack == 0, 20));
		// Helping spends the alliance attack, down to 0, while the clan's own RemainsAttack stays
		// at 3.
		Assert.Equal(3, (int)DataCenter.Instance.SiegeManager.Siege.RemainsAttack);
	}

	[Fact]
	public void SiegeNeedsRubiesAndOnlyOwnersRunAlliancesAndSieges()
	{
		using var p = new Players(true);
		p.Play("Bob");
		// Found with 0 crystals means Earn adds none before the clan is founded.
		Found(p.S, "Bears", 0);
		p.Play("Cara");
		ToClans(p.S);
		p.S.Do("call UiWithoutClanContent OnClickSearchClanButton", "wait 2");
		Row<UiClanCell>("Bears").OnClickCreatePretenderButton();
		Ok(p.S, "msg_clan_pretender_create");
		p.Play("Bob");
		ToClans(p.S);
		Row<UiClanMemberCell>("Cara").OnClickButton();
		p.S.Do("call MessageWindow OnClickOkButton");
		Ok(p.S, "msg_clan_pretender_accept");
		OpenBuilding(p.S, 3);
		// For the owner the join button is active, but the server refuses with
		// msg_siege_high_price and the siege keeps no building.
		Assert.True(Active(Session.Find<BuildingInfoWindow>(), "joinButton"));
		p.S.Do("call BuildingInfoWindow OnClickJoinButton");
		Ok(p.S, "msg_siege_high_price");
		Assert.Null(DataCenter.Instance.SiegeManager.Siege.Building);
		p.Play("Cara");
		ToClans(p.S);
		Assert.True(ClanManager.Instance.IsClanMember);
		p.S.Do("call ClanController OnClickAllianceButton");
		// As a member, Cara is refused the alliance screen. At the building the join button is
		// inactive and its label reads building_member_join.
		Ok(p.S, "msg_alliance_not_allow_create_alliance");
		OpenBuilding(p.S, 3);
		Assert.False(Active(Session.Find<BuildingInfoWindow>(), "joinButton"));
		Assert.Equal(Localization.Instance.Get("building_member_join"), Session.Find<BuildingInfoWindow>().GetComponentsInChildren<Text>().First(x => x.name == "joinText").text);
	}
}
