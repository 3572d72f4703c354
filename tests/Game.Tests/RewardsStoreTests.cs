/*
 * Plays the game through Session to check rewards, quests, the store and ads, comparing each
 * balance on the device with the one the server holds. Most tests start from Veteran, which quits
 * a new player's first run with the tutorial flags set and opens a second run with its gifts
 * taken. Server balances are read by Ask, which sends the game's own request and waits for its
 * callback. Private fields of UI cells are read by reflection through Field, so store, skin,
 * achievement and quest cells are found by the item they show. Tests that check the next run quit
 * a session and open a new one from it, so saved data carries over.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Rewards, quests, store and ads, with the game's rules on an unpaid purchase
// and the hourly ad limit.
public class RewardsStoreTests
{
	static DataCenter Dc => DataCenter.Instance;
	static T Find<T>() where T : Object => Session.Find<T>();

	// A player past the tutorial on a later run (the network process loads the rewards); limited rewards collected.
	internal static Session Veteran(Session first = null)
	{
		// With no session given, a new player is made; the flags are set before that run quits, so
		// the second run opens with them already set.
		first ??= Session.NewPlayer();
		TutorialController.IsCompleteBasicTutorial = TutorialController.IsCompleteTutorialQuests = true;
		first.Quit();
		var s = new Session(first);
		Assert.True(s.Until(() => Find<InterfaceController>() != null));
		s.Do("wait 5");
		while (Find<GiftWindow>() != null) s.Do("call GiftWindow OnClickGetButton", "wait 2");
		return s;
	}

	// A first run on this device, signed in by the given button.
	static Session FirstRun(Session s, string login)
	{
		// A message window may come before the login window on a first run; it is dismissed only
		// when shown.
		Assert.True(s.Until(() => Find<MessageWindow>() != null || Find<LoginWindow>() != null));
		if (Find<MessageWindow>() != null) s.Do("call MessageWindow OnClickOkButton");
		Assert.True(s.Until(() => Find<LoginWindow>() != null));
		s.Do("call LoginWindow " + login, "wait 0.5", "call InputField set_text Sam", "call InputWindow OnClickOkButton");
		Assert.True(s.Until(() => Find<InterfaceController>() != null));
		return s;
	}

	/// <summary>
	/// GetField returns null for a missing name, so a wrong field name throws here rather than
	/// returning a default; the cast throws if the field holds another type.
	/// </summary>
	internal static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

	internal static bool Enabled(object cell, string button) => Field<Button>(cell, button).interactable;

	/// <summary>
	/// Array.Find gives null when no cell shows this id, so a later call on the result fails if the
	/// store page is not open.
	/// </summary>
	static UiStoreCell StoreCell(int id) => Array.Find(Object.FindObjectsOfType<UiStoreCell>(), c => Field<StoreItem>(c, "storeItem").id == id);

	static UiSkinCell SkinCell(int id) => Array.Find(Object.FindObjectsOfType<UiSkinCell>(), c => Field<Skin>(c, "skin").skinId == id);

	static void StoreTab(Session s, int tab)
	{
		s.Do("call InterfaceController OnClickStoreButton", "wait 0.5");
		// The store window's first UiTabs picks the store page; the skins test uses the second one
		// for its inner tabs.
		Find<StoreWindow>().GetComponentsInChildren<UiTabs>()[0].OnClickTabButton(tab);
		s.Do("wait 0.5");
	}

	// What the server holds, asked through the game's own request.
	static T Ask<T>(Session s, Func<Action<T>, UnityWebRequest> request) where T : class
	{
		// The answer starts null and only the callback sets it, which is why T must be a class;
		// the UnityWebRequest returned is ignored.
		T answer = null;
		request(a => answer = a);
		// Waits up to ten seconds; no answer in that time throws rather than returning null.
		return s.Until(() => answer != null, 10) ? answer : throw new TimeoutException();
	}

	static long ServerCrystals(Session s) => Ask<Response.UserCurrencies>(s, ok => NetworkController.Instance.GetUserCurrencies(ok, null)).crystals;

	// The reward window the server pushes on this run pays its crystals on the device and the server; collected, it is not pushed again on the next run.
	static void CollectedOnce<T>(Session s, long server, int crystals) where T : Object
	{
		// The caller passes the server balance read before the window is collected, so the server
		// check expects exactly that plus the reward.
		Assert.True(s.Until(() => Find<T>() != null, 20));
		long held = Dc.Crystals;
		s.Do("call " + typeof(T).Name + " OnClickGetButton", "wait 2");
		Assert.Equal(held + crystals, Dc.Crystals);
		Assert.Equal(server + crystals, ServerCrystals(s));
		// The current run is quit and a new one opened from it; the window must not come back
		// within ten seconds.
		s.Quit();
		using var again = new Session(s);
		Assert.False(again.Until(() => Find<T>() != null, 10));
	}

	/// <summary>
	/// Counts both the balance and the cache, so a check holds whichever of the two a reward is
	/// added to.
	/// </summary>
	static long AllCrystals => Dc.Crystals + Dc.CachedCrystals;

	[Fact]
	public void OfflineGoldIsDoubledByAnAd()
	{
		using var s = Veteran();
		Dc.Gold = 1000;
		MainScreenTests.Tab(s, 1);
		s.Buy<UiSupporterCell>(); // a supporter farms gold while the game runs
		double gold = Dc.Gold;
		s.Do("pause", "wait 7200"); // two hours away: the game runs no frames
		Assert.Equal(gold, Dc.Gold);
		s.Do("resume", "wait 2");
		double bonus = DataCenter.OfflineBonusGold;
		Assert.True(bonus > 0);
		s.Do("call InterfaceController OnClickOfflineBonusButton", "wait 0.5", "call OfflineBonusWindow OnClickAdsButton");
		// The bonus read before the ad is the amount doubled: gold must reach at least twice it
		// within twenty seconds.
		Assert.True(s.Until(() => Dc.Gold >= 2 * bonus, 20));
		Assert.Equal(0, DataCenter.OfflineBonusGold);
		Assert.Equal(1, AdsController.AdsLimitCount);
	}

	[Fact]
	public void DailyLoginAndActivityRewardsOncePerStep()
	{
		using var s = Veteran();
		long crystals = Dc.Crystals, server = ServerCrystals(s);
		// The daily reward adds 10 crystals; the activity bonus then brings the total to 15, so it
		// adds 5, and the server must gain the same 15.
		s.Do("call InterfaceController OnClickDailyButton", "wait 0.5", "call UiDailyRewardTabContent OnClickDailyRewardButton", "wait 2");
		Assert.Equal(1, Dc.CollectDailyRewardCount);
		Assert.Equal(crystals + 10, Dc.Crystals);
		Assert.False(Dc.DailyRewardManager.CheckDailyReward()); // claimed today
		s.Do("call GotGiftWindow OnClickCloseButton");
		Find<DailyWindow>().UiTabs.OnClickTabButton(1);
		Assert.False(Dc.ActivityBonusManager.CheckActivityBonus()); // five minutes not played yet
		// 300 seconds is the five minutes the previous check found missing.
		Dc.InGameTodayTime = 300;
		s.Do("call UiActivityBonusTabContent OnClickGetButton", "wait 2");
		Assert.Equal(1, Dc.ActivityBonusManager.CollectActiveBonusCount);
		Assert.Equal(crystals + 15, Dc.Crystals);
		Assert.Equal(server + 15, ServerCrystals(s));
	}

	[Fact]
	public void AchievementRewardIsClaimedOnce()
	{
		using var s = Veteran();
		// A hundred taps fill the taps achievement, entry 8, so its reward is ready.
		for (int i = 0; i < 100; i++) s.Do("tap Enemy");
		var taps = Dc.AchievementManager.Achievements[8];
		Assert.True(taps.IsReward());
		long crystals = AllCrystals;
		s.Do("call InterfaceController OnClickAchievementsButton", "wait 0.5");
		var cell = Array.Find(Object.FindObjectsOfType<UiAchievementCell>(), c => Field<Achievement>(c, "achievement") == taps);
		cell.OnClickButton();
		s.Do("wait 2");
		// The claim adds 5 crystals; the second click must leave that total and the reward level
		// at 1.
		Assert.Equal(crystals + 5, AllCrystals);
		cell.OnClickButton(); // already claimed: nothing more
		s.Do("wait 2");
		Assert.Equal(crystals + 5, AllCrystals);
		Assert.Equal(1, taps.RewardLevel);
	}

	[Fact]
	public void DailyQuestProgressClaimAndSwap()
	{
		using var s = Veteran();
		var quests = Dc.QuestManager.CurrentQuests;
		Assert.Equal(3, quests.Count);
		Dc.Gold = 1e9;
		Find<UiMenuTabs>().OnClickTabButton(1);
		s.Do("wait 0.5");
		var upgrade = Find<UiSupporterCell>().GetComponentsInChildren<UiMultiButton>()[0];
		// Ten clicks on the first supporter's upgrade button complete the supporters quest; a
		// billion gold covers every price.
		for (int i = 0; i < 10; i++) upgrade.OnClickFirstButton();
		var supporters = quests.Find(q => q.questType == E_QuestType.UpgradeSupporters);
		Assert.Equal(E_QuestStatus.Complete, supporters.QuestStatus);
		long crystals = Dc.Crystals, server = ServerCrystals(s);
		s.Do("call InterfaceController OnClickQuestButton");
		// The quest button shows a gift window for the completed quest.
		Assert.True(s.Until(() => Find<GiftWindow>() != null, 10));
		s.Do("call GiftWindow OnClickGetButton", "wait 2");
		Assert.Equal(E_QuestStatus.Rewarded, supporters.QuestStatus);
		Assert.Equal(crystals + 10, Dc.Crystals);
		Assert.Equal(server + 10, ServerCrystals(s));
		// A quest not complete gives nothing when opened.
		var levels = quests.Find(q => q.questType == E_QuestType.CompleteLevels);
		// The cell is matched by its private quest index against the quest's place in the list.
		var cell = Array.Find(Object.FindObjectsOfType<UiQuestSelectButton>(), c => Field<int>(c, "questIndex") == quests.IndexOf(levels));
		cell.OnClickQuest();
		s.Do("wait 2");
		Assert.Equal(E_QuestStatus.Available, levels.QuestStatus);
		Assert.Equal(crystals + 10, Dc.Crystals);
		// One swap a day.
		cell.OnClickChangeQuest();
		// The message window confirms the swap; the swapped-in quest here is the one for weak
		// points.
		s.Do("wait 0.5", "call MessageWindow OnClickOkButton", "wait 2");
		Assert.False(Dc.QuestManager.IsChangeQuestAvailable);
		Assert.DoesNotContain(quests, q => q.questType == E_QuestType.CompleteLevels);
		Assert.Contains(quests, q => q.questType == E_QuestType.UseWeakPoints);
	}

	[Fact]
	public void InviteGiftPushedByServerIsCollectedOnce()
	{
		var ann = Veteran();
		// The first player's id and server balance are kept, then its data folder is set aside so
		// the next session starts as a new device.
		int annId = User.Id;
		long server = ServerCrystals(ann);
		ann.Quit();
		Directory.Move(ann.DataPath, ann.DataPath + ".ann");
		// Bob's first run opens Ann's invite link.
		var bob = new Session(ann);
		// The invite link, carrying the first player's id, is raised before the second player's
		// first run so that run sees it.
		Firebase.DynamicLinks.DynamicLinks.RaiseReceived("https://invite.example/?invite_code=user_" + annId);
		FirstRun(bob, "OnClickGuestButton").Quit();
		// The second device's folder is deleted and the first restored, so the next session runs
		// as the first player, whose invite gift pays 50 crystals once.
		Directory.Delete(bob.DataPath, true);
		Directory.Move(ann.DataPath + ".ann", ann.DataPath);
		using var back = new Session(bob);
		CollectedOnce<GiftWindow>(back, server, 50);
	}

	[Fact]
	public void EventRewardAfterTheEventEnds()
	{
		// The social id is read at sign-in; it is cleared in finally so later tests do not sign in
		// with it.
		Environment.SetEnvironmentVariable("GAME_SOCIAL_ID", "g-eve");
		try
		{
			var s = Veteran(FirstRun(new Session(), "OnClickServiceButton"));
			// Joins the event, whose entry goes through the time travel window and its captcha.
			s.Do("call InterfaceController OnClickEventButton", "call EventWindow OnClickButton", "call LeagueWindow OnClickButton",
				"call TimeTravelWindow OnClickOkButton");
			s.SolveCaptcha();
			Assert.True(s.Until(() => Dc.EventManager.CurrentEvent?.IsMemeber == true));
			long server = ServerCrystals(s);
			// The test server's event end is set a second in the past, so the next run finds the
			// event over and pushes its reward of 100 crystals.
			s.Server.EventEnd = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1;
			s.Quit();
			CollectedOnce<EventRewardWindow>(new Session(s), server, 100);
		}
		finally { Environment.SetEnvironmentVariable("GAME_SOCIAL_ID", null); }
	}

	[Fact]
	public void StoreItemForCrystalsOnlyWhenEnough()
	{
		using var s = Veteran();
		// On a device whose numbers are written the Swedish way (a minus sign of its own), the spend reaches the server.
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		// The culture is restored in finally even when an assertion fails.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("sv-SE");
		try { BuyForCrystals(s); }
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
	}

	static void BuyForCrystals(Session s)
	{
		long server = ServerCrystals(s);
		StoreTab(s, 1);
		// The veteran starts with 100 crystals; buying gold for 50 leaves 50 on the device and on
		// the server.
		Assert.Equal(100, Dc.Crystals);
		StoreCell(3).OnClickBuyButton(); // gold for 50 crystals
		s.Do("wait 2");
		Assert.Equal(50, Dc.Crystals);
		Assert.Equal(server - 50, ServerCrystals(s));
		// Not enough crystals: nothing is bought.
		var damage = StoreCell(26); // 500 crystals
		Assert.False(Enabled(damage, "buyButton"));
		// The click is called directly on the disabled button, so the crystal check inside the
		// purchase is what keeps the damage modifier at 0.
		damage.OnClickBuyButton();
		s.Do("wait 2");
		Assert.Equal(50, Dc.Crystals);
		Assert.Equal(0, Dc.StoreDamageModifier);
	}

	[Fact]
	public void RealMoneyGoodsOnlyWhenPaid()
	{
		var s = Veteran();
		Find<UiMenuTabs>().OnClickTabButton(4); // the store page of the main screen, real money first
		s.Do("wait 0.5");
		Assert.False(Field<Button>(Find<UiStoreRealTabContent>(), "restoreButton").gameObject.activeSelf); // none on Android
		s.Do("call GameController ReceivengCurrencies", "wait 2"); // the balances as the server holds them
		long crystals = Dc.Crystals;
		StoreCell(14).OnClickBuyButton(); // billing answers unpaid
		s.Do("wait 2");
		// An unpaid purchase must leave the balance, the purchase flag, the loading window and the
		// ads as they were.
		Assert.Equal(crystals, Dc.Crystals);
		Assert.False(PurchaseHandler.Instance.IsPurchaseProcess);
		Assert.False(Find<LoadingWindow>()?.IsShow() ?? false);
		Assert.True(AdsController.IsShowAds);
		// Marks the product paid, so the same click now adds 100 crystals and turns the ads off.
		StandardPurchasingModule.MarkPaid("crystals100");
		StoreCell(14).OnClickBuyButton();
		s.Do("wait 2");
		Assert.Equal(crystals + 100, Dc.Crystals);
		Assert.False(AdsController.IsShowAds);
		// The server credits the paid pack, so the next sync of the balances keeps it.
		s.Do("call GameController ReceivengCurrencies", "wait 2");
		Assert.Equal(crystals + 100, Dc.Crystals);
		s.Do("call MessageWindow OnClickOkButton");
		// Premium: unpaid, then paid.
		StoreCell(23).OnClickBuyButton();
		s.Do("wait 0.5", "call PremiumWindow OnClickOkButton", "wait 2");
		Assert.False(Dc.IsPremium);
		StandardPurchasingModule.MarkPaid("premiumAccount");
		s.Do("call PremiumWindow OnClickOkButton", "wait 2");
		Assert.True(Dc.IsPremium);
		// Premium must end more than 29 days ahead both on the device and on the server.
		Assert.True(Dc.PremiumEndingTime > DateTime.UtcNow.AddDays(29));
		Assert.True(Ask<Response.UserData>(s, ok => NetworkController.Instance.GetUser(ok, null)).last_premium_account_time.UnixTimeToDateTime() > DateTime.UtcNow.AddDays(29));
		// Its gain points are handed to the supporters on the next run.
		s.Quit();
		using var later = new Session(s);
		Assert.True(later.Until(() => Find<GainPointWindow>() != null, 20));
		// Twenty gain points are shared among the supporters; closing the window empties the
		// cache.
		Assert.Equal(20, Array.ConvertAll(Dc.SupporterManager.SupporterData, d => d.GainPoint).Sum());
		later.Do("call GainPointWindow OnClickCloseButton");
		Assert.Equal(0, Dc.CachedGainPoint);
	}

	[Fact]
	public void BuyAndDressHeroSkins()
	{
		using var s = Veteran();
		long server = ServerCrystals(s);
		StoreTab(s, 2);
		Assert.Equal(0, Dc.HeroData.HeadSkinId);
		SkinCell(3).OnClickButton(); // 100 crystals
		s.Do("wait 2");
		Assert.True(Dc.SkinManager.Skins[3].IsOpen);
		Assert.Equal(3, Dc.HeroData.HeadSkinId);
		// The skin for 100 crystals takes the veteran's whole balance, and the server loses the
		// same.
		Assert.Equal(0, Dc.Crystals);
		Assert.Equal(server - 100, ServerCrystals(s));
		// Clicking the default skin puts it back with no wait, since it is already owned.
		SkinCell(0).OnClickButton();
		Assert.Equal(0, Dc.HeroData.HeadSkinId);
		// A skin for event points the player lacks stays locked.
		Find<StoreWindow>().GetComponentsInChildren<UiTabs>()[1].OnClickTabButton(1);
		s.Do("wait 0.5");
		SkinCell(4).OnClickButton();
		s.Do("wait 2");
		Assert.False(Dc.SkinManager.Skins[4].IsOpen);
		Assert.Equal(1, Dc.HeroData.BodySkinId);
	}

	[Fact]
	public void AdResetsSkillCooldownWithinTheHourlyLimit()
	{
		using var s = Veteran();
		var skill = MainScreenTests.SkillInCooldown(s);
		// In cooldown, the skill's button offers an ad; accepting it makes the skill ready and
		// counts one ad.
		s.Do("call UiActiveSkillView OnClickButton", "wait 0.5", "call MessageWindow OnClickOkButton", "wait 0.5");
		Assert.Equal(E_ActiveSkillStatus.Available, skill.Status);
		// Config.ADS_LIMIT_MAX ads an hour: the store's ad item is then refused until an hour has passed.
		StoreTab(s, 1);
		// The loop starts at 1 because the skill's ad already counted as the first, so
		// ADS_LIMIT_MAX minus one store ads reach the limit.
		for (int i = 1; i < Config.ADS_LIMIT_MAX; i++) { StoreCell(0).OnClickBuyButton(); s.Do("wait 0.1"); }
		Assert.Equal(Config.ADS_LIMIT_MAX, AdsController.AdsLimitCount);
		double gold = Dc.Gold + Dc.CachedGold;
		StoreCell(0).OnClickBuyButton();
		s.Do("wait 1");
		Assert.False(Enabled(StoreCell(0), "buyButton"));
		Assert.Equal(gold, Dc.Gold + Dc.CachedGold);
		// Moving the last limit time back by one interval lets the next ad through, and the count
		// starts again at 1.
		AdsController.LastAdsLimit -= TimeSpan.FromSeconds(Config.ADS_LIMIT_INTERVAL).Ticks;
		StoreCell(0).OnClickBuyButton();
		s.Do("wait 1");
		Assert.True(Dc.Gold + Dc.CachedGold > gold);
		Assert.Equal(1, AdsController.AdsLimitCount);
	}
}
