using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The main screen as the player plays it: the fight, the hero, supporters, artifacts and time travel; the basic
// tutorial's play (its test: BackgroundRulesTests). Bosses, stages, revives and the chest's pick: GameplayRulesTests.
public class MainScreenTests
{
	internal static DataCenter Dc => DataCenter.Instance;
	internal static bool Live<T>() where T : UnityEngine.Object => Session.Find<T>() != null;

	// Taps the enemy until it dies, then picks up what it dropped.
	internal static void Kill(Session s)
	{
		int killed = Statistics.KilledEnemy;
		// Between locations no enemy is shown for a moment.
		for (int i = 0; i < 2000 && Statistics.KilledEnemy == killed && s.Until(() => Live<Enemy>(), 10); i++) s.Do("tap Enemy");
		Assert.True(Statistics.KilledEnemy > killed);
		s.Do("wait 0.6");
		Collect(s);
		s.Do("wait 1");
	}

	// Taps each drop on the ground once (a picked drop flies to its counter); a tap strikes the enemy too, so none
	// while an event boss is up, which its points alone are to beat.
	static void Collect(Session s)
	{
		int n = UnityEngine.Object.FindObjectsOfType<Drop>().Length;
		for (int k = 1, live; k <= n && Dc.CurrentEnemy?.EnemyType != E_EnemyType.SpecialBoss && (live = UnityEngine.Object.FindObjectsOfType<Drop>().Length) > 0; k++) s.Do("tap Drop#" + Math.Min(k, live));
	}

	// A player past the basic tutorial and its quests, back in GameScene.
	internal static Session Veteran()
	{
		var first = Session.NewPlayer();
		TutorialController.IsCompleteBasicTutorial = TutorialController.IsCompleteTutorialQuests = true;
		first.Quit();
		var s = new Session(first);
		Assert.True(s.Until(() => Live<InterfaceController>()));
		s.Do("wait 3");
		return s;
	}

	internal static void ClosePopups(Session s)
	{
		if (Live<GiftWindow>()) s.Do("call GiftWindow OnClickGetButton");
		if (Live<MessageWindow>()) s.Do("call MessageWindow OnClickOkButton");
	}

	internal static void Tab(Session s, int index) => s.Do("call UiMenuTabs OnClickTabButton " + index, "wait 1.1");

	// Buys the first skill and uses it; it is then in its cooldown.
	internal static ActiveSkill SkillInCooldown(Session s)
	{
		Dc.Gold = 1e9;
		for (int i = 0; i < 3; i++) s.Buy<UiHeroCell>();
		s.Do("wait 0.5", "call UiActiveSkillCell OnClickUpgradeButton", "wait 0.5", "call UiActiveSkillView OnClickButton", "wait 40");
		ActiveSkill skill = Dc.ActiveSkillManager.ActiveSkills[0];
		Assert.Equal(E_ActiveSkillStatus.Rollback, skill.Status);
		return skill;
	}

	[Fact]
	public void TapsHurtTheEnemyAndItsDropsPayItsGold()
	{
		using var s = Session.NewPlayer();
		double dps = 0;
		Action<double> onDps = v => dps = Math.Max(dps, v);
		GameController.onTotalDPSUpdated += onDps;
		try
		{
			Enemy enemy = Dc.CurrentEnemy;
			double hp = enemy.Hp, gold = enemy.Gold;
			s.Do("tap Enemy");
			Assert.True(enemy.Hp <= hp - Dc.HeroData.Damage + 1e-9);
			Assert.True(Live<TextFly>());
			while (enemy.EnemyStatus == E_EnemyStatus.Live) s.Do("tap Enemy");
			Assert.Equal(1, Statistics.KilledEnemy);
			Assert.True(Live<Drop>());
			Assert.Equal(0, Dc.Gold);
			Assert.Equal(gold, Dc.CachedGold);
			s.Do("wait 0.6");
			double value = Session.Find<Drop>().Value;
			s.Do("tap Drop");
			Assert.InRange(Dc.Gold, value, gold);
			// The others are picked up by themselves after their time on the ground.
			s.Do("wait 6");
			Assert.Equal(gold, Dc.Gold);
			Assert.Equal(gold, Statistics.CollectedGold);
			Assert.Equal(0, Dc.CachedGold);
			s.Do("wait 1.5");
			Assert.True(dps > 0);
			Assert.Equal(2, Dc.StageManager.CurrentEnemyNumber);
			Assert.Equal(E_EnemyStatus.Live, Dc.CurrentEnemy.EnemyStatus);
		}
		finally
		{
			GameController.onTotalDPSUpdated -= onDps;
		}
	}

	// Each step as its hint says: kill, pick up gold, upgrade the hero, hire a supporter, meet the boss, hit a weak
	// point, beat the boss, tap the robot, learn a skill, use it.
	internal static void PlayBasicTutorial(Session s)
	{
		for (int i = 0; i < 500 && !TutorialController.IsCompleteBasicTutorial; i++)
		{
			// A boss that outlasted its timer took a supporter: the player closes that offer.
			if (Live<SupporterRecoverWindow>()) s.Do("call SupporterRecoverWindow OnClickCloseButton");
			bool boss = Dc.CurrentEnemy.EnemyType == E_EnemyType.Boss && Dc.CurrentEnemy.EnemyStatus == E_EnemyStatus.Live;
			switch (TutorialController.Step)
			{
				case 2:
					if (Dc.Gold < Dc.HeroData.BaseUpgradePrice) Kill(s);
					else s.Buy<UiHeroCell>();
					break;
				case 3:
					if (Dc.Gold < Dc.SupporterManager.SupporterData[0].BaseUpgradePrice) Kill(s);
					else { Tab(s, 1); s.Buy<UiSupporterCell>(); Tab(s, 0); }
					break;
				case 5:
					// Weak points come now and then while the boss lives; the supporter may beat it first.
					if (!boss) s.Do("wait 1");
					else if (s.Until(() => Live<WeakPoint>(), 1)) s.Do("tap WeakPoint");
					break;
				case 7:
					// Some robot bonuses are offered for an ad: the player watches it.
					if (Live<MessageWindow>()) s.Do("call MessageWindow OnClickOkButton");
					else if (s.Until(() => Session.Find<Robot>()?.Interactable == true, 5)) s.Do("tap Robot");
					break;
				case 8:
					if (Dc.Gold < Dc.ActiveSkillManager.ActiveSkills[0].Price) Kill(s);
					else s.Do("call UiActiveSkillCell OnClickUpgradeButton");
					break;
				case 9:
					s.Do("call UiActiveSkillView OnClickButton");
					break;
				default:
					Kill(s);
					break;
			}
			s.Do("wait 0.1");
		}
		Assert.True(TutorialController.IsCompleteBasicTutorial);
	}

	[Fact]
	public void HeroUpgradeSpendsGoldForLevelAndDamage()
	{
		using var s = Veteran();
		HeroData hero = Dc.HeroData;
		Dc.Gold = 2;
		s.Buy<UiHeroCell>();
		Assert.Equal(1, hero.Level);
		Assert.Equal(2, Dc.Gold);
		// The price of the next level: (level + 2) * 1.074^(level + 1), rounded down.
		Assert.Equal(Math.Floor(3 * Math.Pow(1.074, 2)), (double)hero.BaseUpgradePrice);
		Dc.Gold = 100000;
		double damage = hero.Damage, price = hero.BaseUpgradePrice;
		s.Buy<UiHeroCell>();
		Assert.Equal(2, hero.Level);
		Assert.Equal(100000 - price, Dc.Gold);
		Assert.True(hero.Damage > damage);
		Assert.Equal(Math.Floor(4 * Math.Pow(1.074, 3)), (double)hero.BaseUpgradePrice);
		int amount = hero.GetUpgradableLevel(Dc.Gold);
		int step = amount >= 1000 ? 1000 : amount >= 500 ? 500 : amount >= 100 ? 100 : amount;
		double gold = Dc.Gold, bulk = hero.GetPrice(step);
		Assert.True(step >= 10 && bulk <= gold);
		s.Buy<UiHeroCell>(true);
		Assert.Equal(2 + step, hero.Level);
		Assert.Equal(gold - bulk, Dc.Gold);
		// Gold got after the bulk label was worked out buys no more than the label shows (+100).
		Dc.Gold = hero.GetPrice(151);
		s.Buy<UiHeroCell>();
		int level = hero.Level;
		Dc.Gold = 1e25;
		s.Buy<UiHeroCell>(true);
		Assert.Equal(level + 100, hero.Level);
	}

	[Fact]
	public void SupporterIsHiredLevelledGivenPassivesEvolvedAndShown()
	{
		using var s = Veteran();
		SupporterData sup = Dc.SupporterManager.SupporterData[0];
		// With the artifact that makes supporters cheaper: the price shown is the price paid.
		Dc.ArtifactManager.Artifacts[5].Level = 1;
		Dc.ArtifactManager.UpdateData();
		sup.UpdateInfo();
		Tab(s, 1);
		Dc.Gold = 1000;
		double price = sup.BaseUpgradePrice;
		Assert.Equal(49, price);
		s.Buy<UiSupporterCell>();
		Assert.True(sup.Level == 1 && sup.IsAvaliable && sup.IsAlive);
		Assert.Equal(1000 - price, Dc.Gold);
		Assert.True(SingletonMonoBehaviour<ObjectManager>.Instance.Supporters[0].gameObject.activeSelf);
		Assert.True(Dc.CurrentSupportsDamage > 0);
		Dc.Gold = 1e60;
		s.Do("wait 1.1");
		for (int i = 0; i < 10 && sup.Level < sup.MaxLevel; i++) { s.Buy<UiSupporterCell>(true); s.Do("wait 1.1"); }
		Assert.Equal(1000, sup.Level);
		int unlocked = GameConfig.Instance.GetPassiveSkillUnlockedCount(sup.Level);
		Assert.Equal(0, sup.OpenPassiveSkillCount);
		sup.passiveSkillIds[1] = 0; // two own-damage passives: both count
		for (int i = 0; i < 20 && sup.OpenPassiveSkillCount < unlocked; i++) { s.Buy<UiSupporterCell>(); s.Do("wait 1.1"); }
		Assert.Equal(unlocked, sup.OpenPassiveSkillCount);
		Assert.Equal(sup.passiveSkillValues[0] + sup.passiveSkillValues[1], Dc.PassiveSkillManager.SupporterDamageModifiers[0], 4);
		s.Buy<UiSupporterCell>();
		s.Do("wait 1.1");
		Assert.Equal(1, sup.EvolveCount);
		Assert.Equal(2000, sup.MaxLevel);
		s.Do("call UiSupporterCell OnClickInfoButton", "wait 0.5");
		Assert.True(Session.Find<SupporterWindow>().IsShow());
	}

	[Fact]
	public void TimeTravelResetsTheRunAndPaysFragments()
	{
		using var s = Veteran();
		// A skill used before the travel is not ready after it, when it is no longer owned.
		ActiveSkill skill = SkillInCooldown(s);
		GameplayRulesTests.MeetTheBoss(s);
		for (int i = 0; i < 100 && Dc.StageManager.CurrentStage < 8; i++) Kill(s);
		long bonus = Dc.GetTimeTravelBonus(true);
		Assert.True(bonus > 0);
		Tab(s, 0);
		s.Do("call UiTimeTravelCell OnClickButton", "wait 0.5", "call TimeTravelWindow OnClickOkButton", "wait 0.5");
		Assert.True(Session.Find<CaptchaWindow>().IsShow());
		var game = GameController.Instance;
		// A scrambled captcha is refused; turned upright, it lets the travel go.
		s.Do("call CaptchaWindow OnClickOkButton", "wait 1");
		Assert.True(Session.Find<CaptchaWindow>().IsShow() && GameController.Instance == game);
		s.SolveCaptcha();
		Assert.True(s.Until(() => GameController.Instance != null && GameController.Instance != game && Live<InterfaceController>(), 30));
		s.Do("wait 3");
		Assert.Equal(1, Dc.StageManager.CurrentStage);
		Assert.Equal(1, Dc.HeroData.Level);
		Assert.Equal(0, Dc.SupporterManager.SupporterData[0].Level);
		Assert.Equal(1, Statistics.TimeTravelCount);
		Assert.Equal(bonus, Dc.Fragments);
		Assert.Equal(0, skill.Level);
		Assert.Equal(E_ActiveSkillStatus.Unavailable, skill.Status);
	}

	static int Cell(int artifactId, bool normal)
	{
		var cells = UnityEngine.Object.FindObjectsOfType<UiArtifactCell>();
		var f = typeof(UiArtifactCell).GetField("artifact", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		var n = typeof(UiArtifactCell).GetField("isNormal", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
		return Array.FindIndex(cells, c => ((Artifact)f.GetValue(c)).id == artifactId && (bool)n.GetValue(c) == normal) + 1;
	}

	[Fact]
	public void ArtifactFromAChestIsUpgradedAndSold()
	{
		var s = Veteran();
		Dc.Fragments = 100;
		Tab(s, 2);
		s.Do("call UiArtifactTopCell OnClickBuyButton", "wait 0.5", "call UiChest#2 OnClickButton");
		ArtifactManager artifacts = Dc.ArtifactManager;
		Assert.Equal(1, (int)artifacts.OwnedNormalArtifactCount);
		Artifact artifact = artifacts.Artifacts.Single(a => a.Level > 0);
		Assert.Equal(100 - GameConfig.Instance.GetNextArtifactPrice(0), Dc.Fragments);
		s.Do("wait 1");
		s.Do("call GachaWindow OnClickGetButton", "wait 0.5");
		Assert.False(Live<GachaWindow>());
		long fragments = Dc.Fragments;
		s.Do("call UiArtifactCell#" + Cell(artifact.id, true) + " OnClickUpgradeButton");
		Assert.Equal(2, artifact.Level);
		Assert.Equal(fragments - GameConfig.Instance.GetArtifactUpgradePrice(1, artifact.costCoX, artifact.costCoY), Dc.Fragments);
		Artifact special = artifacts.SpecialArtifacts[0];
		// A special artifact (won in a dungeon, opened on the server) is upgraded with event points.
		NetworkController.Instance.OpenPortalScroll(special.id, () => special.Level = 1, null);
		Assert.True(s.Until(() => special.Level == 1));
		Dc.EventPoint = 1000;
		Tab(s, 0);
		Tab(s, 2);
		s.Do("call UiArtifactCell#" + Cell(special.id, false) + " OnClickUpgradeButton");
		Assert.Equal(2, special.Level);
		Assert.Equal(1000 - GameConfig.Instance.GetArtifactUpgradePrice(1, special.costCoX, special.costCoY), Dc.EventPoint);
		// Selling costs crystals (50 for each artifact owned) and gives back what it cost.
		fragments = Dc.Fragments;
		long back = GameConfig.Instance.GetArtifactReturnValue(2, 1, artifact.costCoX, artifact.costCoY);
		s.Do("call UiArtifactCell#" + Cell(artifact.id, true) + " OnClickInfoButton", "wait 0.5", "call ArtifactWindow OnClickSellButton");
		Assert.Equal(2, artifact.Level);
		Dc.Crystals = 60;
		s.Do("wait 0.5", "call UiArtifactCell#" + Cell(artifact.id, true) + " OnClickInfoButton", "wait 0.5", "call ArtifactWindow OnClickSellButton");
		Assert.Equal(0, artifact.Level);
		Assert.Equal(10, Dc.Crystals);
		Assert.Equal(fragments + back, Dc.Fragments);
		Assert.Equal(0, (int)artifacts.OwnedNormalArtifactCount);
		// The levels and balances stay on the next run, whose first sync sends them before it reads the server's.
		s.Quit();
		using var later = new Session(s);
		Assert.True(later.Until(() => Live<InterfaceController>()));
		later.Do("wait 3");
		Assert.Equal((0, 2, 10L, fragments + back, 1000 - GameConfig.Instance.GetArtifactUpgradePrice(1, special.costCoX, special.costCoY)),
			(artifact.Level, special.Level, Dc.Crystals, Dc.Fragments, (long)Dc.EventPoint));
		Assert.True(Dc.IsScrollsSync);
	}


}
