/*
 * Each test boots a game run through Session, drives it with player commands, and checks the
 * static game state (GameSettings, User, DataCenter) and, where stated, the server's copy. The
 * first test quits and builds a new Session from the old one, so the same data folder, port and
 * server carry the settings into a second run. The back-key test presses Escape through
 * Input.PressKey. The inventory test starts from RewardsStoreTests.Veteran and sets item and
 * letter counts directly before using the screens.
 */
using UnityEngine;
using Xunit;

// Settings, rating the app, external pages and the back key; the prefs crypto key kept across runs;
// the inventory and the collected words.
public class SettingsTests
{
	[Fact]
	public void SettingsTogglesAndPrivateMessagesOnTheServer()
	{
		// NewPlayer gives a fresh data folder, so each of the four clicks flips a default; the
		// assertion expects every default to be on, and each to be off after one click.
		using var s = Session.NewPlayer();
		s.Do("call InterfaceController OnClickSettingsButton", "wait 0.5");
		s.Do("call SettingsWindow OnClickMusicButton", "call SettingsWindow OnClickSoundButton", "call SettingsWindow OnClickVoiceButton", "call SettingsWindow OnClickNotificationButton");
		Assert.False(GameSettings.Music || GameSettings.Sound || GameSettings.Voice || GameSettings.Notification);
		// Tab 1 holds the power-mode buttons. It is switched by calling UiTabs directly, since no
		// player command is used for it.
		Session.Find<SettingsWindow>().GetComponentsInChildren<UiTabs>()[0].OnClickTabButton(1);
		s.Do("wait 0.5", "call UiPowerModeSettingsTabContent OnClickEnemiesAnimationButton", "call UiPowerModeSettingsTabContent OnClickGoldDropButton",
			"call UiPowerModeSettingsTabContent OnClickFlyingTextButton", "call UiPowerModeSettingsTabContent OnClickChangeLocationButton");
		Assert.False(GameSettings.EnemiesAnimation || GameSettings.DropCurrency || GameSettings.FlyingTextPopUp || GameSettings.ChangeLocation);
		var labels = Session.Find<UiPowerModeSettingsTabContent>().GetComponentsInChildren<UnityEngine.UI.Text>();
		// At least one label must end with ": " followed by the localized "off" text once the four
		// power-mode options are off.
		Assert.Contains(labels, t => t.text.EndsWith(": " + Localization.Instance.Get("settings_power_mode_off")));
		// The button is pressed twice, so both states of UnlockFrameRate are checked whatever the
		// start state: 60 when unlocked, 30 otherwise.
		s.Do("call UiPowerModeSettingsTabContent OnClickLockFramerateButton");
		Assert.Equal(GameSettings.UnlockFrameRate ? 60 : 30, Application.targetFrameRate);
		s.Do("call UiPowerModeSettingsTabContent OnClickLockFramerateButton");
		Assert.Equal(GameSettings.UnlockFrameRate ? 60 : 30, Application.targetFrameRate);
		Assert.False(GameSettings.LockPrivateMessages);
		// The method name is spelled as the game declares it. The lock is sent to the server, and
		// after the wait no loading window may still be showing.
		s.Do("call UiPowerModeSettingsTabContent OnClickPricateMessageButton", "wait 1");
		Assert.True(GameSettings.LockPrivateMessages);
		Assert.False(Session.Find<LoadingWindow>()?.IsShow() ?? false);
		Response.UserData user = null;
		// GetUser fetches the user from the server and the callback stores it. Until polls up to
		// 10 seconds; block_pm shows the server kept the lock, not only the local flag.
		NetworkController.Instance.GetUser(u => user = u, null);
		Assert.True(s.Until(() => user != null, 10));
		Assert.True(user.block_pm);
		// The settings and the obscured prefs under the install's own key (CryptoController) are kept for the next run.
		string key = CryptoController.PrefsCryptoKey;
		int id = User.Id;
		Assert.False(string.IsNullOrEmpty(key));
		// Quit stops the game only. new Session(s) reuses the data path, port and server, so the
		// restart reads the same prefs and finds the same user.
		s.Quit();
		using var later = new Session(s);
		Assert.True(later.Until(() => Session.Find<InterfaceController>() != null));
		Assert.False(GameSettings.Music || GameSettings.DropCurrency);
		Assert.Equal(key, CryptoController.PrefsCryptoKey);
		Assert.Equal(id, User.Id);
		// With a stored user, the later run must go straight to the interface without the login
		// window.
		Assert.Null(Session.Find<LoginWindow>());
	}

	[Fact]
	public void RateAppExternalPagesAndBackKey()
	{
		using var s = Session.NewPlayer();
		// Under three stars the store page is not opened; the rating is kept.
		s.Do("call InterfaceController ShowRateAppWindow", "wait 0.5", "call RateAppWindow OnClickStarButton 2", "call RateAppWindow OnClickOkButton", "wait 0.5");
		// A two-star rating is stored as 2 and the window closes.
		Assert.Equal(2, User.RateApp);
		Assert.Null(Session.Find<RateAppWindow>());
		// A second rating overwrites the first with 5.
		s.Do("call InterfaceController ShowRateAppWindow", "wait 0.5", "call RateAppWindow OnClickStarButton 5", "call RateAppWindow OnClickOkButton", "wait 0.5");
		Assert.Equal(5, User.RateApp);
		Assert.False(AdsController.Instance.IsAvailablePauseAds);
		// The back key closes the top window, then asks before quitting.
		s.Do("call InterfaceController OnClickSettingsButton", "wait 0.5", "call SettingsWindow OnClickPrivacyPolicyButton", "call SettingsWindow OnClickYoutubeButton");
		Input.PressKey(KeyCode.Escape);
		s.Do("wait 0.5");
		Assert.Null(Session.Find<SettingsWindow>());
		Assert.False(Application.quitRequested);
		Input.PressKey(KeyCode.Escape);
		s.Do("wait 0.5");
		// With no window left, the second Escape shows a confirm message. Cancel keeps the game
		// running; the third Escape confirmed with Ok requests the quit.
		Assert.NotNull(Session.Find<MessageWindow>());
		s.Do("call MessageWindow OnClickCancelButton", "wait 0.5");
		Assert.False(Application.quitRequested);
		Input.PressKey(KeyCode.Escape);
		s.Do("wait 0.5", "call MessageWindow OnClickOkButton");
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void InventoryAndLettersSwappedForAWordReward()
	{
		using var s = RewardsStoreTests.Veteran();
		var dc = DataCenter.Instance;
		dc.InventoryManager.QuestItems[0].Count = 2; // collected during a quest
		// Clicking the inventory cell makes the quest item, whose count was set to 2, active.
		s.Do("call InterfaceController OnClickProfileButton", "wait 0.5", "call UiInventoryCell OnClickCell", "wait 0.5");
		Assert.True(dc.InventoryManager.QuestItems[0].IsActive);
		s.Do("call UiInventoryTabContent OnClickPanelButton", "call InventoryWindow OnClickCloseButton");
		foreach (var letter in dc.InventoryManager.Letters) letter.Count = 1; // letters picked up before
		// Cached amounts are added so the reward counts whether or not it has been moved into the
		// main balance yet.
		long crystals = dc.Crystals + dc.CachedCrystals, fragments = dc.Fragments + dc.CachedFragments;
		s.Do("call InterfaceController OnClickWordCollectButton", "wait 0.5");
		// views[0] and views[1] rely on the order FindObjectsOfType returns; the inline comments
		// give which word each is.
		var views = UnityEngine.Object.FindObjectsOfType<UiWordView>();
		Assert.False(RewardsStoreTests.Enabled(views[1], "exchangeButton")); // TREAT needs two T
		views[0].OnClickExchangeButton(); // TAP
		s.Do("wait 1");
		Assert.NotNull(Session.Find<RewardWindow>());
		// With every letter count set to 1, the exchange spends Letters[0] down to 0.
		Assert.Equal(0, dc.InventoryManager.Letters[0].Count);
		// The word reward is either 50 crystals or 100 fragments, and either one passes.
		Assert.True(dc.Crystals + dc.CachedCrystals == crystals + 50 || dc.Fragments + dc.CachedFragments == fragments + 100);
		// With a letter now at 0, the same word can no longer be exchanged.
		Assert.False(RewardsStoreTests.Enabled(views[0], "exchangeButton"));
	}
}
