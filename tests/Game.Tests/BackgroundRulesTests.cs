using System;
using System.Reflection;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using Xunit;

// What the game runs by itself: the sync loop and anti-cheat, notifications on pause, the tutorial.
public class BackgroundRulesTests
{
	static DataCenter Dc => DataCenter.Instance;
	static bool Live<T>() where T : UnityEngine.Object => Session.Find<T>() != null;
	static float SyncTime => (float)GameConfig.Instance.networkUpdateTime;

	// Hires the first supporter from its tab.
	static void HireSupporter(Session s)
	{
		s.Do("call UiMenuTabs OnClickTabButton 1", "wait 0.1");
		s.Buy<UiSupporterCell>();
	}

	// A new player past the basic tutorial, the limited-reward gifts of the first full sync taken.
	static Session PastTutorial()
	{
		var s = Session.NewPlayer();
		MainScreenTests.PlayBasicTutorial(s);
		Assert.True(TutorialController.IsCompleteBasicTutorial, "stopped at step " + TutorialController.Step);
		TakeGifts(s);
		return s;
	}

	static void TakeGifts(Session s)
	{
		for (int i = 0; i < 20; i++) { if (Live<GiftWindow>()) s.Do("call GiftWindow OnClickGetButton"); s.Do("wait 0.5"); }
	}

	static bool ServerSaysCheat()
	{
		bool? cheat = null;
		NetworkController.Instance.GetCheatUser(v => cheat = v, null);
		EngineLoop.RunUntil(() => cheat != null, 10);
		return cheat == true;
	}

	[Fact]
	public void TutorialStepsCompleteAsPlayedThenSyncGoesOn()
	{
		using var s = Session.NewPlayer();
		Assert.Equal(0, TutorialController.Step);
		Assert.False(TutorialController.IsCompleteBasicTutorial);
		s.Do("wait 10");
		// NetworkProcess stops after users/getCurrency: no event is asked for.
		Assert.Null(Dc.EventManager.CurrentEvent);

		MainScreenTests.PlayBasicTutorial(s);
		Assert.True(TutorialController.IsCompleteBasicTutorial, "stopped at step " + TutorialController.Step);
		Assert.Equal(3, Dc.QuestManager.CurrentQuests.FindAll(q => q.isTutorial).Count);
		// Played through a weak point, the robot and the first skill, whose turret fires until the skill ends.
		Assert.True(Statistics.WeakPointHit > 0 && Statistics.KilledBoss > 0 && Statistics.CollectedRobotBonus > 0);
		ActiveSkill turret = Dc.ActiveSkillManager.ActiveSkills[0];
		Assert.True(turret.Level > 0);
		Assert.Equal(1, Statistics.UsedSkills);
		Assert.Equal(E_ActiveSkillStatus.Executing, turret.Status);
		Assert.True(s.Until(() => SingletonMonoBehaviour<ObjectManager>.Instance.Turret.IsAttak, 2));
		Assert.True(s.Until(() => turret.Status != E_ActiveSkillStatus.Executing, 120));
		Assert.False(SingletonMonoBehaviour<ObjectManager>.Instance.Turret.IsAttak);
		Assert.Equal(E_ActiveSkillStatus.Rollback, turret.Status);
		s.Do("call UiActiveSkillView OnClickButton", "wait 0.5");
		Assert.Equal(1, Statistics.UsedSkills);
		MainScreenTests.ClosePopups(s);
		TakeGifts(s);
		Assert.NotNull(Dc.EventManager.CurrentEvent);

		// The tutorial quests: done as played, rewarded in the quests window.
		for (int i = 0; i < 2000 && Dc.QuestManager.CurrentQuests.Exists(q => q.QuestStatus == E_QuestStatus.Available); i++)
		{
			if (Live<GiftWindow>()) s.Do("call GiftWindow OnClickGetButton");
			if (Live<Enemy>()) s.Do("tap Enemy");
			if (Live<Drop>()) s.Do("tap Drop");
			if (Dc.Gold >= Dc.SupporterManager.SupporterData[0].GetPrice(1)) HireSupporter(s);
			s.Do("call UiActiveSkillView OnClickButton", "wait 0.1");
		}
		string[] reward = { "call InterfaceController OnClickQuestButton", "wait 1", "call UiQuestSelectButton OnClickQuest", "wait 1",
			"call GiftWindow OnClickGetButton", "wait 1", "call QuestsWindow OnClickCloseButton", "wait 1" };
		s.Do(reward);
		// A rewarded one does not come back when the game scene starts again.
		int left = Dc.QuestManager.CurrentQuests.FindAll(q => q.isTutorial).Count;
		s.Do("call InterfaceController OnClickDungeonButton", "wait 5", "call DungeonMenuController OnClickHomeButton", "wait 8");
		Assert.Equal(left, Dc.QuestManager.CurrentQuests.FindAll(q => q.isTutorial).Count);
		for (int i = 0; i < 5 && Dc.QuestManager.CurrentQuests.Exists(q => q.isTutorial); i++) s.Do(reward);
		Assert.True(TutorialController.IsCompleteTutorialQuests);
		// The restarted NetworkProcess goes on to the daily quests.
		Assert.True(s.Until(() => Dc.QuestManager.CurrentQuests.Count > 0 && !Dc.QuestManager.CurrentQuests.Exists(q => q.isTutorial), 20));
	}

	[Fact]
	public void TutorialStepDoneEarlyEndsWhenReached()
	{
		using var s = Session.NewPlayer();
		for (int i = 0; i < 1000 && Dc.Gold < Dc.SupporterManager.SupporterData[0].GetPrice(1) + Dc.HeroData.GetPrice(1); i++)
		{
			if (Live<Enemy>()) s.Do("tap Enemy");
			if (Live<Drop>()) s.Do("tap Drop");
			s.Do("wait 0.1");
		}
		Assert.Equal(2, TutorialController.Step);
		// Step 3's deed (hire a supporter) before step 2's (upgrade the hero): the step waits for its own deed.
		HireSupporter(s);
		s.Do("wait 0.5");
		Assert.True(Statistics.LevelUpSupporters > 0);
		Assert.Equal(2, TutorialController.Step);
		s.Do("call UiMenuTabs OnClickTabButton 0");
		s.Buy<UiHeroCell>();
		s.Do("wait 0.5");
		Assert.True(TutorialController.Step >= 4);
	}

	[Fact]
	public void SyncLoopSendsHighStageAndCheatAfterDetection()
	{
		using var s = PastTutorial();
		Assert.True(s.Until(() => Statistics.IsSyncHighestStage, SyncTime + 10));
		Assert.False(ServerSaysCheat());

		// The detector's report reaches GameController.OnCheatDetection: the event is dropped.
		Assert.NotNull(Dc.EventManager.CurrentEvent);
		typeof(CheatController).GetMethod("OnObscuredDetected", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Session.Find<CheatController>(), null);
		Assert.True(CheatController.IsCheat);
		Assert.False(CheatController.IsSync);
		Assert.Equal(1, CheatController.ObscuredCheatCount);
		Assert.Null(Dc.EventManager.CurrentEvent);
		// The next round of the loop sends users/setCheat.
		Assert.True(s.Until(() => CheatController.IsSync, SyncTime + 5));
		Assert.True(ServerSaysCheat());
		// The clock check pauses the game until the chat's poll brings the server time.
		s.Do("call CheatController CheckTime");
		Assert.True(TimeManager.Instance.IsPauseTime);
		Assert.True(s.Until(() => !TimeManager.Instance.IsPauseTime && Time.timeScale == 1f, 10));
	}

	[Fact]
	public void SyncLoopRestartsWhenTheEventAndTheSiegeEnd()
	{
		using var p = new Players(true);
		var s = p.Play("Nia");
		Steps.Found(s, "Owls");
		// Back home the loop takes an event ending soon and a running siege ending later.
		long now = GameServer.Server.Clock().ToUnixTimeSeconds();
		s.Server.EventEnd = now + 20;
		s.Server.SiegeStart = now - 1;
		s.Server.SiegeEnd = now + 80;
		Steps.Home(s);
		var ev = Dc.EventManager.CurrentEvent;
		int siege = Dc.SiegeManager.Siege.Id;
		Assert.Equal(E_EventStatus.Start, ev.EventStatus);
		Assert.Equal(E_SiegeStatus.Start, Dc.SiegeManager.Siege.Status);
		// The event ends: the restarted loop takes the next event, waiting to start.
		Assert.True(s.Until(() => Dc.EventManager.CurrentEvent.Id != ev.Id, 50));
		Assert.Equal(E_EventStatus.Wait, Dc.EventManager.CurrentEvent.EventStatus);
		Assert.Equal(siege, Dc.SiegeManager.Siege.Id);
		// The siege ends: the restarted loop takes the next siege.
		Assert.True(s.Until(() => Dc.SiegeManager.Siege.Id != siege, 90));
		Assert.Equal(E_SiegeStatus.Wait, Dc.SiegeManager.Siege.Status);
	}

	[Fact]
	public void CrystalsAboveLimitMarkCheaterOnNextStart()
	{
		var first = PastTutorial();
		long limit = GameConfig.Instance.crystalsAmount;
		// Up to the limit exactly (the robot may have given some already).
		first.Do("call GameController ReceivengCurrencies", "wait 1");
		GameController.Instance.StartCoroutine(GameController.Instance.ChangeCurrency(0, limit - Dc.Crystals));
		first.Do("wait 2");
		first.Quit();
		var second = new Session(first);
		Assert.True(second.Until(() => Session.Find<GameController>() != null));
		second.Do("wait 10");
		Assert.Equal(limit, Dc.Crystals);
		Assert.False(CheatController.IsCheat);

		GameController.Instance.StartCoroutine(GameController.Instance.ChangeCurrency(0, 1));
		second.Do("wait 2");
		second.Quit();
		using var third = new Session(first);
		Assert.True(third.Until(() => CheatController.IsCheat && CheatController.IsSync, 30));
		Assert.True(ServerSaysCheat());
	}

	[Fact]
	public void PauseSchedulesNotificationsAndResumeClearsThem()
	{
		using var s = Session.NewPlayer();
		// An event that starts in an hour: the player is told when it starts.
		s.Server.EventStart = GameServer.Server.Clock().ToUnixTimeSeconds() + 3600;
		s.Server.EventEnd = s.Server.EventStart + 3600;
		MainScreenTests.PlayBasicTutorial(s);
		TakeGifts(s);
		Assert.Equal(E_EventStatus.Wait, Dc.EventManager.CurrentEvent.EventStatus);
		s.Do("pause");
		var config = GameConfig.Instance;
		var scheduled = NotificationManager.Scheduled;
		Assert.Equal(config.notificationOfflineBonusTimes.Length + config.notificationComeBackTimes.Length + 1, scheduled.Count);
		Assert.Contains(scheduled, n => n.Delay == TimeSpan.FromSeconds(config.notificationComeBackTimes[0]));
		Assert.DoesNotContain(scheduled, n => n.Message.StartsWith("notification_"));
		long untilStart = s.Server.EventStart - GameServer.Server.Clock().ToUnixTimeSeconds();
		Assert.Contains(scheduled, n => Math.Abs(n.Delay.TotalSeconds - untilStart) < 5);
		s.Do("resume");
		Assert.Empty(scheduled);
	}

	[Fact]
	public void NotificationsOffInSettingsScheduleNothing()
	{
		using var s = Session.NewPlayer();
		s.Do("call InterfaceController OnClickSettingsButton", "wait 1", "call SettingsWindow OnClickNotificationButton");
		Assert.False(GameSettings.Notification);
		s.Do("wait 2", "pause");
		Assert.Empty(NotificationManager.Scheduled);
		// The offline time is still saved.
		Assert.Equal(TimeManager.Instance.NetworkDateTime.Ticks, Dc.OfflineTime);
		s.Do("resume", "call SettingsWindow OnClickNotificationButton", "pause");
		Assert.NotEmpty(NotificationManager.Scheduled);
		s.Do("resume");
	}
}
