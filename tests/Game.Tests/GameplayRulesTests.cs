using System.Linq;
using UnityEngine;
using Xunit;

// The rules the main screen's play rests on: a boss that outlasts its timer fails the fight
// and kills a supporter, the boss button, stages and locations, reviving, and the chest's weighted pick.
public class GameplayRulesTests
{
	static DataCenter Dc => DataCenter.Instance;

	// Kills normal enemies with a strong hero until the stage boss shows, from the supporters' page.
	internal static void MeetTheBoss(Session s)
	{
		Dc.Gold = 1e7;
		s.Buy<UiHeroCell>(true);
		MainScreenTests.Tab(s, 1);
		for (int i = 0; i < 40 && Dc.CurrentEnemy.EnemyType != E_EnemyType.Boss; i++) MainScreenTests.Kill(s);
		Assert.Equal(E_EnemyType.Boss, Dc.CurrentEnemy.EnemyType);
	}

	// The boss outlasts its timer while a supporter just hired attacks it: the fight is failed and a supporter dies.
	static void FailTheBossWithASupporter(Session s)
	{
		s.Do("wait " + (Dc.BossTime - 1.5f).ToString(System.Globalization.CultureInfo.InvariantCulture));
		Dc.Gold = Dc.SupporterManager.SupporterData[0].BaseUpgradePrice;
		s.Buy<UiSupporterCell>();
		Assert.True(Dc.SupporterManager.SupporterData[0].IsAlive);
		Assert.True(s.Until(() => Dc.IsFailBoss, 3));
		Assert.False(Dc.SupporterManager.SupporterData[0].IsAlive);
	}

	[Fact]
	public void BossButtonPausesAndResumesAndARunOutTimerFailsTheFight()
	{
		using var s = MainScreenTests.Veteran();
		MeetTheBoss(s);
		s.Do("call UiStageInfoView OnClickBossButton", "wait 1.5");
		Assert.True(Dc.IsPauseBoss);
		Assert.NotEqual(E_EnemyType.Boss, Dc.CurrentEnemy.EnemyType);
		s.Do("call UiStageInfoView OnClickBossButton", "wait 1.5");
		Assert.False(Dc.IsPauseBoss);
		Assert.Equal(E_EnemyType.Boss, Dc.CurrentEnemy.EnemyType);
		int killedBoss = Statistics.KilledBoss;
		FailTheBossWithASupporter(s);
		Assert.Equal(killedBoss, Statistics.KilledBoss);
		Assert.True(Dc.IsPauseBoss);
		s.Do("wait 0.5");
		Assert.NotEqual(E_EnemyType.Boss, Dc.CurrentEnemy.EnemyType);
		Assert.Equal(1, Dc.StageManager.CurrentStage);
		Assert.True(Session.Find<SupporterRecoverWindow>().IsShow());
		// Reviving costs crystals by the time left; without them nothing happens.
		SupporterData sup = Dc.SupporterManager.SupporterData[0];
		long price = GameConfig.Instance.GetRecoverPrice(sup.DeadTime, 0);
		Assert.True(price > 0);
		s.Do("call SupporterRecoverWindow OnClickOkButton", "wait 0.5");
		Assert.False(sup.IsAlive);
		Dc.Crystals = 1000;
		s.Buy<UiSupporterCell>();
		s.Do("wait 1");
		Assert.True(sup.IsAlive);
		Assert.True(Dc.Crystals < 1000 && Dc.Crystals >= 1000 - price);
	}

	[Fact]
	public void DeadSupporterRevivesFreeWhenItsTimerEnds()
	{
		using var s = MainScreenTests.Veteran();
		MeetTheBoss(s);
		FailTheBossWithASupporter(s);
		SupporterData sup = Dc.SupporterManager.SupporterData[0];
		Assert.True(sup.DeadTime > 500);
		s.Do("call SupporterRecoverWindow OnClickCloseButton");
		Assert.True(s.Until(() => sup.IsAlive, GameConfig.Instance.GetRecoverTime(0) + 5));
		Assert.Equal(0, Dc.Crystals);
		Assert.Equal(0, GameConfig.Instance.GetRecoverPrice(sup.DeadTime, 0));
	}

	[Fact]
	public void StagesAdvanceAndTheFifthBossLeadsToTheNextLocation()
	{
		using var s = MainScreenTests.Veteran();
		MeetTheBoss(s);
		int location = Dc.StageManager.CurrentLocationId;
		for (int i = 0; i < 100 && Dc.StageManager.CurrentStage < 6; i++) MainScreenTests.Kill(s);
		Assert.Equal(6, Dc.StageManager.CurrentStage);
		Assert.Equal(5, Statistics.KilledBoss);
		Assert.NotEqual(location, Dc.StageManager.CurrentLocationId);
		Assert.True(s.Until(() => Session.Find<Background>() != null, 5));
		Assert.StartsWith("Background_" + Dc.StageManager.CurrentLocation.backgroundIndex, Session.Find<Background>().name);
		Assert.True(s.Until(() => GameController.Instance.InputController.IsEnabled, 5));
	}

	// The chest picks among the artifacts not owned yet, by their weights: each comes once, then none is left.
	[Fact]
	public void ChestsGiveEachArtifactOnceThenNothing()
	{
		using var s = MainScreenTests.Veteran();
		Dc.Fragments = 1000;
		var ids = new System.Collections.Generic.HashSet<int>();
		long spent = 0;
		for (int i = 0; i < GameConfig.Instance.artifactCount; i++)
		{
			spent += GameConfig.Instance.GetNextArtifactPrice(i);
			int id = GameController.Instance.BuyArtifact();
			Assert.True(ids.Add(id));
			Assert.Equal(1, Dc.ArtifactManager.Artifacts[id].Level);
		}
		Assert.Equal(1000 - spent, Dc.Fragments);
		Assert.Empty(Dc.ArtifactManager.GetAvailableArtifactsProbabilities());
		Assert.Equal(-1, GameController.Instance.BuyArtifact());
		Assert.Equal(1000 - spent, Dc.Fragments);
		// Not enough fragments: nothing is bought.
		Dc.ArtifactManager.Artifacts[0].Level = 0;
		Dc.Fragments = GameConfig.Instance.GetNextArtifactPrice(5) - 1;
		Assert.Equal(-1, GameController.Instance.BuyArtifact());
		Assert.Equal(0, Dc.ArtifactManager.Artifacts[0].Level);
	}

	// Taps the chosen point once nothing else (a drop, the robot, a lower point) lies over it, as a player waits for.
	static void TapPoint(Session s, System.Func<EventPoint[], EventPoint> choose)
	{
		for (int i = 0; i < 100; i++, s.Do("wait 0.1"))
		{
			EventPoint point = choose(Object.FindObjectsOfType<EventPoint>());
			var hits = Physics2D.RaycastAll(point.transform.position, Vector2.zero);
			if (hits.Length > 0 && hits[0].collider.gameObject == point.gameObject)
			{
				s.Do("tap EventPoint#" + (System.Array.IndexOf(Object.FindObjectsOfType<EventPoint>(), point) + 1));
				return;
			}
		}
		Assert.Fail("the point stays covered");
	}

	// While an event runs, every tenth stage's boss is beaten by tapping its numbered points in order.
	[Fact]
	public void EventBossFallsToItsPointsTappedInOrder()
	{
		using var s = MainScreenTests.Veteran();
		// The server's event runs from its start; the game asks for it once the player has taken the gifts shown.
		for (int i = 0; i < 20 && Dc.EventManager.CurrentEvent?.EventStatus != E_EventStatus.Start; i++) { MainScreenTests.ClosePopups(s); s.Do("wait 1"); }
		Assert.Equal(E_EventStatus.Start, Dc.EventManager.CurrentEvent.EventStatus);
		MeetTheBoss(s);
		for (int i = 0; i < 200 && Dc.CurrentEnemy.EnemyType != E_EnemyType.SpecialBoss; i++) MainScreenTests.Kill(s);
		Assert.Equal(10, Dc.StageManager.CurrentStage);
		Assert.Equal(E_EnemyType.SpecialBoss, Dc.CurrentEnemy.EnemyType);
		Assert.Equal(5, Object.FindObjectsOfType<EventPoint>().Length);
		// Out of order: the fight is failed and the points go; the boss button brings the boss back.
		TapPoint(s, points => points.FirstOrDefault(p => p.Index > 0));
		Assert.True(Dc.IsFailBoss && Dc.IsPauseBoss);
		Assert.Empty(Object.FindObjectsOfType<EventPoint>());
		s.Do("wait 1.5", "call UiStageInfoView OnClickBossButton", "wait 1.5");
		Assert.Equal(E_EnemyType.SpecialBoss, Dc.CurrentEnemy.EnemyType);
		int killed = Statistics.KilledEnemy;
		// A tapped point hides, so the first one shown is always the next.
		for (int k = 1; k <= 5; k++) TapPoint(s, points => points[0]);
		Assert.Equal(killed + 1, Statistics.KilledEnemy);
		Assert.Equal(E_EnemyStatus.Dead, Dc.CurrentEnemy.EnemyStatus);
		Assert.True(s.Until(() => Dc.StageManager.CurrentStage == 11, 5));
	}
}
