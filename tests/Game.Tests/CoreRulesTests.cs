/*
 * Each test drives the game's singletons (Localization, DataCenter, GameController, GameConfig)
 * directly and checks their results. Text lookup follows the chosen language, and one setting of
 * German leaves English in place. Dropped currency is held in a cached counter until it is picked
 * up or credited at the next start. Large numbers are shortened with suffixes, and seconds are
 * shown as clock text. The version check compares the parts of dotted versions as numbers.
 */
using System;
using UnityEngine;
using Xunit;

// The rules the core classes carry: texts, currencies and their cached copies, display formats and the version check.
public class CoreRulesTests
{
	[Fact]
	public void LocalizationReadsTheLanguageFileAndAnswersAMissingKeyWithTheKey()
	{
		using var s = new Session();
		SystemLanguage changed = SystemLanguage.Unknown;
		// The handler records the language passed by the static event; it is removed in finally so
		// later tests do not keep calling it.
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

	// A drop is counted in the cached copy until it is collected; what is left uncollected is credited at the next start.
	[Fact]
	public void DroppedCurrencyStaysCachedUntilCollectedOrTheNextStart()
	{
		Session first = Session.NewPlayer();
		var dc = DataCenter.Instance;
		var gc = GameController.Instance;
		long crystals = dc.Crystals;
		// The drop goes only to CachedCrystals, so the spendable balance stays the same until the
		// drop is collected.
		gc.DropCrystals(10);
		Assert.Equal(10, dc.CachedCrystals);
		Assert.Equal(crystals, dc.Crystals);
		// After eight seconds the drop has been collected on its own: the cache is empty and the
		// balance has risen by 10.
		first.Do("wait 8");
		Assert.Equal(0, dc.CachedCrystals);
		Assert.Equal(crystals + 10, dc.Crystals);
		// ChangeCrystals changes the balance directly and leaves the cache at zero.
		gc.ChangeCrystals(-4);
		Assert.Equal(crystals + 6, dc.Crystals);
		Assert.Equal(0, dc.CachedCrystals);

		// The flag is static, so it is set back to true below to keep other tests unaffected.
		GameSettings.DropCurrency = false;
		long fragments = dc.Fragments;
		gc.DropFragments(7);
		Assert.Equal(fragments + 7, dc.Fragments);
		Assert.Equal(0, dc.CachedFragments);
		GameSettings.DropCurrency = true;

		gc.DropGold(100, 5);
		double cached = dc.CachedGold, gold = dc.Gold;
		Assert.True(cached >= 100);
		// The player quits while gold is still cached; the new Session built from the first one
		// starts again as the same player.
		first.Quit();
		using var later = new Session(first);
		Assert.True(later.Until(() => Session.Find<GameController>() != null));
		later.Do("wait 0.5");
		Assert.Equal(0, DataCenter.Instance.CachedGold);
		// The check uses >= because gold can also come in after the restart.
		Assert.True(DataCenter.Instance.Gold >= gold + cached);
	}

	[Fact]
	public void ExtensionFormats()
	{
		// 999.9 shows as "999", so values are cut off, not rounded; trailing zeros are dropped, as
		// in "1T" and "1.5K".
		Assert.Equal("999", 999.9.ToDecimalDisplay());
		Assert.Equal("1.15K", 1150.0.ToDecimalDisplay());
		Assert.Equal("1.23M", 1234567.0.ToDecimalDisplay());
		Assert.Equal("-1.5K", (-1500.0).ToDecimalDisplay());
		Assert.Equal("1T", 1e12.ToDecimalDisplay());
		// Past T the suffixes are letter pairs: 1e15 is "1aa" and 1e18 starts "ab".
		Assert.Equal("1aa", 1e15.ToDecimalDisplay());
		Assert.Equal("2.5ab", 2.5e18.ToDecimalDisplay());
		// A negative time shows as "0:00", 59.2 rounds up to "1:00", and hours do not wrap at 24
		// (90000 s is "25:00:00").
		Assert.Equal("0:00", (-3.0).ToTimeFormat());
		Assert.Equal("1:00", 59.2.ToTimeFormat());
		Assert.Equal("1:02:05", 3725.0.ToTimeFormat());
		Assert.Equal("25:00:00", 90000.0.ToTimeFormat());
	}

	[Fact]
	public void CheckAppVersionComparesNumberByNumber()
	{
		var config = GameConfig.Instance;
		// Returns true when the app version is at least the server's version_android.
		bool Check(string server, string app) => config.CheckAppVersion(new Response.Version { version_android = server }, app);
		Assert.True(Check("1.0", "1.0"));
		// The parts are compared as numbers, so 10 is greater than 9 and app 1.10 passes a server
		// 1.9.
		Assert.True(Check("1.9", "1.10"));
		Assert.False(Check("1.10", "1.9"));
		// An app with fewer parts is lower than a server version that has an extra part.
		Assert.False(Check("1.0.1", "1.0"));
		Assert.True(Check("1.0", "1.0.1"));
		// An empty or null server version lets any app through.
		Assert.True(Check("", "1.0"));
		Assert.True(Check(null, "1.0"));
	}
}
