/*
 * Drives the settings panel. Each Show initialises the tab strip, sets the music, sound, voice and
 * notification toggle buttons from the stored flags, and fills the localized labels. Each toggle
 * handler flips one GameSettings flag and then runs UpdateContent again, so the buttons follow the
 * new value. The social login, invite and save buttons are enabled or disabled by whether
 * User.SocialToken is set and by its social type. Several handlers hide this window before passing
 * control to GameController or another window.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class SettingsWindow : Window
{
    /// <summary>
    /// Optional callback run by OnClickCloseButton. Hide sets it back to null, so a caller has to
    /// assign it again after every Show.
    /// </summary>
    public System.Action onClickCloseButton;

    [SerializeField]
    private UiTabs uiTabs;
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private UiTabButton musicTabButton;
    [SerializeField]
    private UiTabButton soundTabButton;
    [SerializeField]
    private UiTabButton voiceTabButton;
    [SerializeField]
    private UiTabButton notificationTabButton;
    [SerializeField]
    private Button languageButton;
    [SerializeField]
    private Text languageButtonText;
    [SerializeField]
    private Button socialLoginButton;
    [SerializeField]
    private Text socialLoginButtonText;
    [SerializeField]
    private Button inviteFriendsButton;
    [SerializeField]
    private Text inviteFriendsButtonText;
    [SerializeField]
    private Button loadProgressButton;
    [SerializeField]
    private Text loadProgressButtonText;
    [SerializeField]
    private Button saveProgressButton;
    [SerializeField]
    private Text saveProgressButtonText;
    [SerializeField]
    private Text privacyPolicyButtonText;
    [SerializeField]
    private Text versionText;
    [SerializeField]
    private Text powerModeText;
    
    /// <summary>
    /// Gives other code access to the serialized tab strip, for example to switch the active tab
    /// from outside.
    /// </summary>
    public UiTabs UiTabs
    {
        get { return uiTabs; }
    }
    
    public override void Show(bool animation = true)
    {
        base.Show(animation);
        
        // The tab strip is initialised on every Show, before the toggle states and the texts are
        // refreshed.
        UiTabs.Init();
        UpdateContent();
        UpdateTexts();
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);
        
        // Clearing the callback stops a handler set for one opening from running when the window
        // is later opened by another caller.
        onClickCloseButton = null;
    }

    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
        
        // The tab strip is reset after the callback runs, so the window does not keep the tab the
        // player left it on.
        UiTabs.SetActiveTabIndex(UiTabs.DefaultActiveTabIndex);
    }

    private void UpdateTexts()
    {
        messageText.text = Localization.Instance.Get("settings_msg");
        languageButtonText.text = Localization.Instance.Get("settings_languge");
        inviteFriendsButtonText.text = Localization.Instance.Get("settings_invite_friends");
        loadProgressButtonText.text = Localization.Instance.Get("settings_load_progress");
        saveProgressButtonText.text = Localization.Instance.Get("settings_save_progress");
        privacyPolicyButtonText.text = Localization.Instance.Get("settings_privacy_policy");
        // The localized version format gets the application version as its first argument and the
        // user id as its second.
        versionText.text = string.Format(Localization.Instance.Get("settings_version"), Application.version, User.Id);
        powerModeText.text = Localization.Instance.Get("settings_power_mode");
    }

    private void UpdateContent()
    {
        // Each toggle button's active state mirrors one stored flag. The four toggle handlers
        // below call this method again right after flipping their flag, so the two never drift
        // apart.
        musicTabButton.SetActive(GameSettings.Music);
        soundTabButton.SetActive(GameSettings.Sound);
        voiceTabButton.SetActive(GameSettings.Voice);
        notificationTabButton.SetActive(GameSettings.Notification);

        languageButton.interactable = false;
        
        // A non-empty social token means a linked account: the label offers logout, and invite and
        // save are enabled. The service name put into the label depends on the platform: the
        // login_game_center key on iPhone, the login_google_play_games key everywhere else.
        if (!string.IsNullOrEmpty(User.SocialToken))
        {
            socialLoginButtonText.text = string.Format(Localization.Instance.Get("settings_social_logout"), Application.platform == RuntimePlatform.IPhonePlayer ? Localization.Instance.Get("login_game_center") : Localization.Instance.Get("login_google_play_games"));
            inviteFriendsButton.interactable = true;
            saveProgressButton.interactable = true;

            // For a vk social type, the label switches back to login and the login button is
            // enabled. This matches OnClickSocialLoginButton, which starts the login service for
            // this type as well.
            if (User.SocialType == E_SocialType.vk.ToString())
            {
                socialLoginButtonText.text = string.Format(Localization.Instance.Get("settings_social_login"), Application.platform == RuntimePlatform.IPhonePlayer ? Localization.Instance.Get("login_game_center") : Localization.Instance.Get("login_google_play_games"));
                socialLoginButton.interactable = true;
            }
        }
        else
        {
            // Without a token, invite and save are disabled and the login button is enabled with
            // the login label.
            socialLoginButtonText.text = string.Format(Localization.Instance.Get("settings_social_login"), Application.platform == RuntimePlatform.IPhonePlayer ? Localization.Instance.Get("login_game_center") : Localization.Instance.Get("login_google_play_games"));
            inviteFriendsButton.interactable = false;
            saveProgressButton.interactable = false;
            socialLoginButton.interactable = true;
        }
    }
    
    /// <summary>
    /// Event on click music button.
    /// </summary>
    public void OnClickMusicButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        // Flip the stored flag first, then refresh, so the button reflects the value just written.
        GameSettings.Music = !GameSettings.Music;

        UpdateContent();
    }

    /// <summary>
    /// Event on click sound button.
    /// </summary>
    public void OnClickSoundButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        // Same toggle-then-refresh order as the music handler.
        GameSettings.Sound = !GameSettings.Sound;

        UpdateContent();
    }
    
    /// <summary>
    /// Event on click voice button.
    /// </summary>
    public void OnClickVoiceButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        // Same toggle-then-refresh order as the music handler.
        GameSettings.Voice = !GameSettings.Voice;

        UpdateContent();
    }

    /// <summary>
    /// Event on click notification button.
    /// </summary>
    public void OnClickNotificationButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        // Same toggle-then-refresh order as the music handler.
        GameSettings.Notification = !GameSettings.Notification;

        UpdateContent();
    }

    /// <summary>
    /// Event on click language button.
    /// </summary>
    public void OnClickLanguageButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        // The requested language is always Russian, whatever language is currently active.
        GameController.Instance.ChangeLanguege(SystemLanguage.Russian);
    }

    /// <summary>
    /// Event on click social login button.
    /// </summary>
    public void OnClickSocialLoginButton()
    {
        AudioManager.Instance.PlaySound("Click");

        // Login starts both when there is no token and when the token belongs to the vk type. Only
        // other linked accounts lead to the logout window. Both branches hide this window first.
        if (string.IsNullOrEmpty(User.SocialToken) || User.SocialType == E_SocialType.vk.ToString())
        {
            Hide();
            
            GameController.Instance.LoginService();
        }
        else
        {
            Hide();
            
            InterfaceController.Instance.ShowLogoutUserWindow();
        }
        
    }

    /// <summary>
    /// Event on click invite friends button.
    /// </summary>
    public void OnClickInviteFriendsButton()
    {
        AudioManager.Instance.PlaySound("Click");

        // A coroutine is used because the short link is produced asynchronously by
        // DynamicLinkManager.
        StartCoroutine(SendInviteLink());
    }

    /// <summary>
    /// Generate invite friends link.
    /// </summary>
    private IEnumerator SendInviteLink()
    {
        // The loading window is shown without animation while the link request is pending, and
        // each of the two callbacks below hides it again.
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        
        // The user id is the input for the short link. On success, the link is passed to the
        // native share sheet with a localized title. On failure, an error message is shown whose
        // OK button only closes it.
        StartCoroutine(DynamicLinkManager.Instance.GetShortLink(User.Id.ToString(), (shortLink) =>
        {
            new NativeShare()
                .SetText(shortLink)
                .SetTitle(Localization.Instance.Get("msg_send_link"))
                .Share();
            loadingWindow.Hide(false);
            
        }, () =>
        {
            loadingWindow.Hide(false);
            
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide();
            };
            messageWindow.Show(Localization.Instance.Get("msg_create_link_error"), true);
        }));

        // The link request runs as its own coroutine, so this coroutine finishes after one frame
        // without waiting for the result.
        yield return null;
    }

    /// <summary>
    /// Event on click load progress button.
    /// </summary>
    public void OnClickLoadProgressButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        // Settings are hidden before the confirmation appears. LoadProgress runs only when the
        // player presses OK; cancel just closes the message.
        Hide();

        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide();
            GameController.Instance.LoadProgress();
        };
        messageWindow.onClickCancelButton = () =>
        {
            messageWindow.Hide();
        };
        messageWindow.Show(Localization.Instance.Get("msg_load_progress"), true);
    }

    /// <summary>
    /// Event on click save progress button.
    /// </summary>
    public void OnClickSaveProgressButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        // Unlike loading, saving asks for no confirmation and starts right after the window hides.
        Hide();
        
        GameController.Instance.SaveProgress();
    }

    /// <summary>
    /// Event on click privacy policy button.
    /// </summary>
    public void OnClickPrivacyPolicyButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        // The pause-ads flag is set to false before an external page opens. Each of the link
        // handlers below does the same before calling OpenURL.
        AdsController.Instance.IsAvailablePauseAds = false;
        Application.OpenURL("https://studio.example/en/privacy_policy");
    }

    /// <summary>
    /// Event on click youtube button.
    /// </summary>
    public void OnClickYoutubeButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        AdsController.Instance.IsAvailablePauseAds = false;
        Application.OpenURL("https://www.youtube.com/user/examplechannel");
    }

    /// <summary>
    /// Event on click more games button.
    /// </summary>
    public void OnClickMoreGamesButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        AdsController.Instance.IsAvailablePauseAds = false;
        Application.OpenURL("http://studio.example");
    }

    /// <summary>
    /// Event on click social group button.
    /// </summary>
    public void OnClickSocialGroupButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        AdsController.Instance.IsAvailablePauseAds = false;
        Application.OpenURL("vk://vk.com/examplegroup");
    }

    /// <summary>
    /// Event on click social games button.
    /// </summary>
    public void OnClickSocialGamesButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        AdsController.Instance.IsAvailablePauseAds = false;
        Application.OpenURL("vk://vk.com/apps");
    }
}
