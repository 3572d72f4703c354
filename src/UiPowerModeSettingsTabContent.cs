/*
 * Lists power-saving toggles stored in GameSettings and flips one per button click. Each handler
 * plays a click sound, inverts its flag and calls UpdateContent, which rebuilds every line as a
 * localized label with an on or off word. The frame-rate toggle also sets
 * Application.targetFrameRate. The private-message toggle sends the new state to the server while
 * a loading window shows.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPowerModeSettingsTabContent : UiTabContent
{
    [SerializeField] private Text closeButtonText;
    [SerializeField] private Text messageText;
    [SerializeField] private Text enemiesAnimtionText;
    [SerializeField] private Text dropCurrencyText;
    [SerializeField] private Text flyingTextText;
    [SerializeField] private Text lockFramerateText;
    [SerializeField] private Text changeLocationText;
    [SerializeField] private Text privateMessageText;

    public override void Show()
    {
        base.Show();

        UpdateContent();

        closeButtonText.text = Localization.Instance.Get("back_btn");
        messageText.text = Localization.Instance.Get("settings_msg");
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        // Each line fills the label's format slot with a shared on or off word read from the
        // current flag.
        enemiesAnimtionText.text = string.Format(Localization.Instance.Get("settings_enemies_animtion"), GameSettings.EnemiesAnimation ? Localization.Instance.Get("settings_power_mode_on") : Localization.Instance.Get("settings_power_mode_off"));
        dropCurrencyText.text = string.Format(Localization.Instance.Get("settings_drop_currency"), GameSettings.DropCurrency ? Localization.Instance.Get("settings_power_mode_on") : Localization.Instance.Get("settings_power_mode_off"));
        flyingTextText.text = string.Format(Localization.Instance.Get("settings_flying_text"), GameSettings.FlyingTextPopUp ? Localization.Instance.Get("settings_power_mode_on") : Localization.Instance.Get("settings_power_mode_off"));
        // This line is inverted: lock framerate reads as on when UnlockFrameRate is false.
        lockFramerateText.text = string.Format(Localization.Instance.Get("settings_lock_framerate"), !GameSettings.UnlockFrameRate ? Localization.Instance.Get("settings_power_mode_on") : Localization.Instance.Get("settings_power_mode_off"));
        changeLocationText.text = string.Format(Localization.Instance.Get("settings_change_location"), GameSettings.ChangeLocation ? Localization.Instance.Get("settings_power_mode_on") : Localization.Instance.Get("settings_power_mode_off"));
        // The private-message line uses its own pair of words, picked by whether messages are
        // locked.
        privateMessageText.text = string.Format(Localization.Instance.Get("settings_unlock_pm"), GameSettings.LockPrivateMessages ? Localization.Instance.Get("settings_unlock_pm_off") : Localization.Instance.Get("settings_unlock_pm_on"));
    }

    public void OnClickEnemiesAnimationButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        GameSettings.EnemiesAnimation = !GameSettings.EnemiesAnimation;

        UpdateContent();
    }

    public void OnClickGoldDropButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        GameSettings.DropCurrency = !GameSettings.DropCurrency;

        UpdateContent();
    }

    public void OnClickFlyingTextButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        GameSettings.FlyingTextPopUp = !GameSettings.FlyingTextPopUp;

        UpdateContent();
    }

    public void OnClickLockFramerateButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        GameSettings.UnlockFrameRate = !GameSettings.UnlockFrameRate;

        // A locked frame rate means 30 fps and an unlocked one means 60.
        if (!GameSettings.UnlockFrameRate)
        {
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 60;
        }

        UpdateContent();
    }

    public void OnClickChangeLocationButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        GameSettings.ChangeLocation = !GameSettings.ChangeLocation;

        UpdateContent();
    }

    public void OnClickPricateMessageButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();

        // Shown without animation while the request runs, and both callbacks hide it the same way.
        loadingWindow.Show(false);

        // The flag flips before the request is sent, and the error callback leaves it as it is.
        GameSettings.LockPrivateMessages = !GameSettings.LockPrivateMessages;

        SingletonMonoBehaviour<NetworkController>.Instance.SetPrivateMessagesStatus(GameSettings.LockPrivateMessages, () =>
        {
            loadingWindow.Hide(false);
        },
        (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();

            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide();
            };

            messageWindow.Show(Localization.Instance.Get("error_" + code));
        });

        // This runs right after the request starts, so the new state is shown before the server
        // replies.
        UpdateContent();
    }
}
