using UnityEngine;
using Xunit;

// Settings, rating the app, external pages and the back key (jobs G1, G3).
public class SettingsTests
{
	[Fact]
	public void G1_SettingsTogglesAndPrivateMessagesOnTheServer()
	{
		using var s = Session.NewPlayer();
		s.Do("call InterfaceController OnClickSettingsButton", "wait 0.5");
		s.Do("call SettingsWindow OnClickMusicButton", "call SettingsWindow OnClickSoundButton", "call SettingsWindow OnClickVoiceButton", "call SettingsWindow OnClickNotificationButton");
		Assert.False(GameSettings.Music || GameSettings.Sound || GameSettings.Voice || GameSettings.Notification);
		Session.Find<SettingsWindow>().GetComponentsInChildren<UiTabs>()[0].OnClickTabButton(1);
		s.Do("wait 0.5", "call UiPowerModeSettingsTabContent OnClickEnemiesAnimationButton", "call UiPowerModeSettingsTabContent OnClickGoldDropButton",
			"call UiPowerModeSettingsTabContent OnClickFlyingTextButton", "call UiPowerModeSettingsTabContent OnClickChangeLocationButton");
		Assert.False(GameSettings.EnemiesAnimation || GameSettings.DropCurrency || GameSettings.FlyingTextPopUp || GameSettings.ChangeLocation);
		s.Do("call UiPowerModeSettingsTabContent OnClickLockFramerateButton");
		Assert.Equal(GameSettings.UnlockFrameRate ? 60 : 30, Application.targetFrameRate);
		s.Do("call UiPowerModeSettingsTabContent OnClickLockFramerateButton");
		Assert.Equal(GameSettings.UnlockFrameRate ? 60 : 30, Application.targetFrameRate);
		Assert.False(GameSettings.LockPrivateMessages);
		s.Do("call UiPowerModeSettingsTabContent OnClickPricateMessageButton", "wait 1");
		Assert.True(GameSettings.LockPrivateMessages);
		Assert.False(Session.Find<LoadingWindow>()?.IsShow() ?? false);
		Response.UserData user = null;
		NetworkController.Instance.GetUser(u => user = u, null);
		Assert.True(s.Until(() => user != null, 10));
		Assert.True(user.block_pm);
		// The settings are kept for the next run.
		s.Quit();
		using var later = new Session(s);
		Assert.True(later.Until(() => Session.Find<InterfaceController>() != null));
		Assert.False(GameSettings.Music || GameSettings.DropCurrency);
	}

	[Fact]
	public void G3_RateAppExternalPagesAndBackKey()
	{
		using var s = Session.NewPlayer();
		// Under three stars the store page is not opened; the rating is kept.
		s.Do("call InterfaceController ShowRateAppWindow", "wait 0.5", "call RateAppWindow OnClickStarButton 2", "call RateAppWindow OnClickOkButton", "wait 0.5");
		Assert.Equal(2, User.RateApp);
		Assert.Null(Session.Find<RateAppWindow>());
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
		Assert.NotNull(Session.Find<MessageWindow>());
		s.Do("call MessageWindow OnClickCancelButton", "wait 0.5");
		Assert.False(Application.quitRequested);
		Input.PressKey(KeyCode.Escape);
		s.Do("wait 0.5", "call MessageWindow OnClickOkButton");
		Assert.True(Application.quitRequested);
	}
}
