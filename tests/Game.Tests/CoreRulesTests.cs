using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

// The rules the core classes carry: texts, settings, currencies and their cached copies, display formats,
// the version check and the saved progress.
public class CoreRulesTests
{
	[Fact]
	public void LocalizationReadsTheLanguageFileAndAnswersAMissingKeyWithTheKey()
	{
		using var s = new Session();
		SystemLanguage changed = SystemLanguage.Unknown;
		Action<SystemLanguage> onChange = l => changed = l;
		Localization.onChangeLanguage += onChange;
		try
		{
			Assert.Equal(SystemLanguage.Russian, Localization.Instance.Language);
			Assert.Equal("Загрузка...", Localization.Instance.Get("loading"));
			Assert.Equal("no_such_key", Localization.Instance.Get("no_such_key"));
			Localization.Instance.SetLanguage(SystemLanguage.English);
			Assert.Equal(SystemLanguage.English, changed);
			Assert.Equal("Loading...", Localization.Instance.Get("loading"));
			Assert.Equal("Version 2.0 is out. Please update the game.", string.Format(Localization.Instance.Get("error_app_version"), "2.0"));
			Localization.Instance.SetLanguage(SystemLanguage.German);
			Assert.Equal(SystemLanguage.English, Localization.Instance.Language);
			Assert.Equal("Loading...", Localization.Instance.Get("loading"));
		}
		finally
		{
			Localization.onChangeLanguage -= onChange;
		}
	}

	[Fact]
	public void GameSettingsTogglesAreKeptInPlayerPrefsAcrossRuns()
	{
		var first = new Session();
		Assert.True(GameSettings.Notification && GameSettings.DropCurrency && GameSettings.ChangeLocation && GameSettings.Sound);
		Assert.False(GameSettings.LockPrivateMessages);
		GameSettings.Notification = false;
		GameSettings.DropCurrency = false;
		GameSettings.LockPrivateMessages = true;
		GameSettings.Sound = false;
		first.Quit();
		using var later = new Session(first);
		Assert.False(GameSettings.Notification);
		Assert.False(GameSettings.DropCurrency);
		Assert.True(GameSettings.LockPrivateMessages);
		Assert.False(GameSettings.Sound);
		Assert.True(GameSettings.Music);
		GameSettings.Sound = true;
		Assert.Equal(0.5f, AudioManager.Instance.GetVolume(AudioManager.E_AudioChanel.Sound));
	}

	// A drop is counted in the cached copy until it is collected; what is left uncollected is credited at the next start.
	[Fact]
	public void DroppedCurrencyStaysCachedUntilCollectedOrTheNextStart()
	{
		Session first = Session.NewPlayer();
		var dc = DataCenter.Instance;
		var gc = GameController.Instance;
		long crystals = dc.Crystals;
		gc.DropCrystals(10);
		Assert.Equal(10, dc.CachedCrystals);
		Assert.Equal(crystals, dc.Crystals);
		first.Do("wait 8");
		Assert.Equal(0, dc.CachedCrystals);
		Assert.Equal(crystals + 10, dc.Crystals);
		gc.ChangeCrystals(-4);
		Assert.Equal(crystals + 6, dc.Crystals);
		Assert.Equal(0, dc.CachedCrystals);

		GameSettings.DropCurrency = false;
		long fragments = dc.Fragments;
		gc.DropFragments(7);
		Assert.Equal(fragments + 7, dc.Fragments);
		Assert.Equal(0, dc.CachedFragments);
		GameSettings.DropCurrency = true;

		gc.DropGold(100, 5);
		double cached = dc.CachedGold, gold = dc.Gold;
		Assert.True(cached >= 100);
		first.Quit();
		using var later = new Session(first);
		Assert.True(later.Until(() => Session.Find<GameController>() != null));
		later.Do("wait 0.5");
		Assert.Equal(0, DataCenter.Instance.CachedGold);
		Assert.True(DataCenter.Instance.Gold >= gold + cached);
	}

	[Fact]
	public void ExtensionFormats()
	{
		Assert.Equal("999", 999.9.ToDecimalDisplay());
		Assert.Equal("1.15K", 1150.ToDecimalDisplay());
		Assert.Equal("1.23M", 1234567L.ToDecimalDisplay());
		Assert.Equal("-1.5K", (-1500f).ToDecimalDisplay());
		Assert.Equal("1T", ((ObscuredDouble)1e12).ToDecimalDisplay());
		Assert.Equal("1aa", 1e15.ToDecimalDisplay());
		Assert.Equal("2.5ab", SystemExtensions.ToDecimalDisplay(2.5e18));
		Assert.Equal("0:00", (-3.0).ToTimeFormat());
		Assert.Equal("1:00", 59.2f.ToTimeFormat());
		Assert.Equal("1:02:05", 3725.0.ToTimeFormat());
		Assert.Equal("25:00:00", (90000.0).ToTimeFormat());
		Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), 86400.UnixTimeToDateTime());
		Assert.Equal(DateTimeKind.Utc, 0.UnixTimeToDateTime().Kind);
		Assert.Equal(3f, (3 * TimeSpan.TicksPerSecond).ToSeconds());
		Assert.Equal(new DateTime(2020, 5, 1), new DateTime(2020, 5, 1).Ticks.ToDateTime());
		Assert.Equal("500 B", 500L.ToSizeDisplay());
		Assert.Equal("12.3 MB", ((long)(12.3 * 1024 * 1024)).ToSizeDisplay());
		Assert.Equal("25%", ((ObscuredFloat)0.25f).ToPercent());
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc".HashMD5());
	}

	[Fact]
	public void CheckAppVersionComparesNumberByNumber()
	{
		var config = GameConfig.Instance;
		bool Check(string server, string app) => config.CheckAppVersion(new Response.Version { version_android = server }, app);
		Assert.True(Check("1.0", "1.0"));
		Assert.True(Check("1.9", "1.10"));
		Assert.False(Check("1.10", "1.9"));
		Assert.False(Check("1.0.1", "1.0"));
		Assert.True(Check("1.0", "1.0.1"));
		Assert.True(Check("", "1.0"));
		Assert.True(Check(null, "1.0"));
	}

	// What users/setProgress sends and users/getProgress brings back: DataCenter.GetProgress -> JSON -> SetProgress.
	[Fact]
	public void ProgressRoundTripRestoresTheRun()
	{
		using var s = Session.NewPlayer();
		var dc = DataCenter.Instance;
		var gc = GameController.Instance;
		gc.ChangeGold(1e9);
		Assert.True(gc.UpgradeHeroLevel(9));
		Assert.True(gc.UpgradeSupporterLevel(0, 3));
		dc.ArtifactManager.Artifacts[0].Level = 2;
		dc.SkinManager.Skins[dc.SkinManager.Skins.Length - 1].IsOpen = true;
		dc.StoreGoldPermanentModifier = 1.5f;
		string json = JsonUtility.ToJson(dc.GetProgress());

		dc.WipeAll(false);
		Assert.Equal(0, dc.Gold);
		Assert.Equal(1, dc.HeroData.Level);
		Assert.Equal(0, dc.SupporterManager.SupporterData[0].Level);

		Progress progress = JsonUtility.FromJson<Progress>(json);
		Assert.True(progress.CheckProgress());
		dc.SetProgress(progress, true);
		Assert.Equal(json, JsonUtility.ToJson(dc.GetProgress()));
		Assert.Equal(10, dc.HeroData.Level);
		Assert.True(dc.SupporterManager.SupporterData[0].IsAlive);
		Assert.False(JsonUtility.FromJson<Progress>("{}").CheckProgress());
	}
}
