/*
 * Acts as the single UI hub for the main game screen. Awake publishes this component through the
 * static Instance and OnDisable clears it. While enabled, it listens to static events from
 * GameController, QuestManager and ChatController, which refresh the currency and DPS texts and
 * the highlights on the quest and premium chat buttons. Init has to run to reset which optional
 * buttons are visible and to bind each active skill view to its skill. Most remaining methods
 * follow one pattern: fetch a window from WindowManager, assign its callback delegates, then Show
 * it, so that button clicks end in GameController or manager calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InterfaceController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and set back to null in OnDisable, so it is null whenever this controller
    /// is disabled.
    /// </summary>
    public static InterfaceController Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// These read-only properties expose the serialized views and buttons so other code can drive
    /// them without reassigning them.
    /// </summary>
    public UiTabs MenuTabs
    {
        get {return menuTabs;}
    }
    public UiStageInfoView StageInfoView
    {
        get {return stageInfoView;}
    }
    public UiEnemyInfoView EnemyInfoView
    {
        get {return enemyInfoView;}
    }
    public UiLocationTransit LocationTransit
    {
        get {return locationTransit;}
    }
    public UiSiegeButton SiegeButton
    {
        get {return uiSiegeButton;}
    }
    public UiEventButton EventButton
    {
        get {return uiEventButton;}
    }
    public UiPremiumButton PremiumButton
    {
        get {return uiPremiumButton;}
    }

    public UiQuestButton QuestButton
    {
        get {return uiQuestButton;}
    }

    public UiPremiumChatButton PremiumChatButton
    {
        get {return uiPremiumChatButton;}
    }

    //===============================================================
    #region Private Fields

    [SerializeField] private UiTabs menuTabs;
    /// <summary>
    /// Parallel to DataCenter.Instance.ActiveSkillManager.ActiveSkills. The array index doubles as
    /// the active skill id in GetActiveSkillPosition, ShowActiveSkillTextFly and
    /// ShowActiveSkillAdsWindow.
    /// </summary>
    [SerializeField] private UiActiveSkillView[] activeSkillViews;
    [SerializeField] private UiStageInfoView stageInfoView;
    [SerializeField] private UiEnemyInfoView enemyInfoView;
    [SerializeField] private UiLocationTransit locationTransit;
    [SerializeField] private UiSiegeButton uiSiegeButton;
    [SerializeField] private UiEventButton uiEventButton;
    [SerializeField] private Button offlineBonusButton;
    [SerializeField] private UiCollectingWordsButton uiCollectingWordsButton;
    [SerializeField] private UiPremiumButton uiPremiumButton;
    [SerializeField] private UiQuestButton uiQuestButton;
    [SerializeField] private UiPremiumChatButton uiPremiumChatButton;
    [SerializeField] private Text goldText;
    [SerializeField] private Text fragmentsText;
    [SerializeField] private Text crystalsText;
    [SerializeField] private Text totalDPSText;
    /// <summary>
    /// Prefabs cloned through ObjectPool.Spawn for floating text. The digit one is used by
    /// ShowDigitFly and the text one by ShowActiveSkillTextFly.
    /// </summary>
    [SerializeField] private GameObject digitFlyPrefab;
    [SerializeField] private GameObject textFlyPrefab;

    #endregion
    //===============================================================
    #region Unity Event Functions

    private void OnEnable()
    {
        // Each subscription here is matched by a removal in OnDisable, so the static events stop
        // calling this component once it is disabled.
        GameController.onTotalDPSUpdated += OnTotalDPSUpdated;
        GameController.onGoldChanged += OnGoldChanged;
        GameController.onCrystalsChanged += OnCrystalsChanged;
        GameController.onFragmentsChanged += OnFragmentsChanged;
        QuestManager.onQuestComplete += OnQuestComplete;
        ChatController.onVipOnline += OnVipOnline;
        ChatController.onPremiumMessageReceived += OnPremiumMessagesReceived;
    }

    private void OnDisable()
    {
        // Clearing Instance here means callers reaching the UI through
        // InterfaceController.Instance must handle null while the object is disabled.
        Instance = null;
        GameController.onTotalDPSUpdated -= OnTotalDPSUpdated;
        GameController.onGoldChanged -= OnGoldChanged;
        GameController.onCrystalsChanged -= OnCrystalsChanged;
        GameController.onFragmentsChanged -= OnFragmentsChanged;
        QuestManager.onQuestComplete -= OnQuestComplete;
        ChatController.onVipOnline -= OnVipOnline;
        ChatController.onPremiumMessageReceived -= OnPremiumMessagesReceived;
    }

    //===============================================================

    void OnGoldChanged(double value)
    {
        // The event argument is ignored and the total is read from DataCenter. Because of this,
        // Init can call the handler with 0 just to refresh the text. The crystal and fragment
        // handlers below work the same way.
        goldText.text = SystemExtensions.ToDecimalDisplay(DataCenter.Instance.Gold);
    }

    void OnCrystalsChanged(long value)
    {
        crystalsText.text = SystemExtensions.ToDecimalDisplay(DataCenter.Instance.Crystals);
    }

    void OnFragmentsChanged(long value)
    {
        fragmentsText.text = SystemExtensions.ToDecimalDisplay(DataCenter.Instance.Fragments);
    }
    void OnTotalDPSUpdated(double value)
    {
        // Unlike the currency handlers, the DPS text shows the value passed by the event itself.
        totalDPSText.text = SystemExtensions.ToDecimalDisplay(value);
    }
    //===============================================================

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        // GetKeyUp is true only on the frame the key is released, so one press acts once.
        if (!Input.GetKeyUp(KeyCode.Escape)) {
            return;
        }

        // If any window is open, Escape closes the current one through its own close handler. Only
        // when none is open does it ask whether to quit.
        if (WindowManager.Instance.TurnCount () > 0) {
            WindowManager.Instance.CurrentWindow ().OnClickCloseButton ();
        } else {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow <MessageWindow>();
            // OK quits the application and Cancel just hides the prompt. The lambda captures
            // messageWindow so Cancel can hide that same instance.
            messageWindow.onClickOkButton = () => { Application.Quit(); };
            messageWindow.onClickCancelButton = () => { messageWindow.Hide(true);};
            messageWindow.Show(Localization.Instance.Get("msg_close_app"), true);
        }
    }

    #endregion
    //===============================================================
    #region Public Methods: 초기화

    public void Init()
    {
        // Every optional button is hidden first, and the checks below turn some of them back on.
        // This way Init gives the same result no matter what state the buttons were in.
        uiSiegeButton.gameObject.SetActive(false);
        uiEventButton.gameObject.SetActive(false);
        offlineBonusButton.gameObject.SetActive(false);
        uiPremiumButton.gameObject.SetActive(false);
        uiPremiumChatButton.gameObject.SetActive(false);
        uiQuestButton.gameObject.SetActive(false);
        // Both are set so the highlight is cleared as well as the object hidden.
        uiQuestButton.SetHighlighted(false);

        // The premium button is offered only to a user with a non-empty social token who has not
        // yet been shown the offer and is not premium.
        if (!string.IsNullOrEmpty(User.SocialToken) && !DataCenter.Instance.IsPremiumShowed && !DataCenter.Instance.IsPremium)
        {
            uiPremiumButton.Show();
        }
        else
        {
            uiPremiumButton.Hide();
        }

        // The quest button appears only in the window between finishing the basic tutorial and
        // finishing the tutorial quests.
        if (TutorialController.IsCompleteBasicTutorial && !TutorialController.IsCompleteTutorialQuests)
        {
            uiQuestButton.gameObject.SetActive(true);
        }

        // Bound by index, so ActiveSkills needs at least activeSkillViews.Length entries or the
        // indexer throws.
        for (int n = 0; n < activeSkillViews.Length; n++) {
            activeSkillViews [n].Init (DataCenter.Instance.ActiveSkillManager.ActiveSkills[n]);
        }

        menuTabs.Init ();
        enemyInfoView.Hide();
        // The zero arguments are ignored by the handlers. These calls only repaint the counters
        // from DataCenter.
        OnGoldChanged (0);
        OnCrystalsChanged (0);
        OnFragmentsChanged (0);
    }

    #endregion
    //===============================================================
    #region Public Methods: 기능
    
    public Vector3 GetCounterPosition(E_Currency currency)
    {
        // Returns the screen point a collected currency should fly to. EventPoint shares the gold
        // counter and TimeTravelPotion shares the fragments counter. Any value not listed falls
        // through to Vector3.zero.
        switch (currency)
        {
            case E_Currency.Gold: return goldText.transform.position;
            case E_Currency.Crystal: return crystalsText.transform.position;
            case E_Currency.Fragment: return fragmentsText.transform.position;
            case E_Currency.Like: return uiEventButton.transform.position;
            case E_Currency.EventPoint: return goldText.transform.position;
            case E_Currency.TimeTravelPotion: return fragmentsText.transform.position;
            case E_Currency.Letter: return uiCollectingWordsButton.transform.position;
            case E_Currency.QuestItem: return uiQuestButton.transform.position;
        }

        return Vector3.zero;
    }

    public Vector3 GetOfflineBonusButtonPosition ()
    {
        // Shifted 0.2 units left and down from the button's own position.
        return offlineBonusButton.transform.position - new Vector3 (0.2f, 0.2f, 0);
    }

    public Vector3 GetActiveSkillPosition (int id)
    {
        // id is used directly as the array index and must lie in 0 to activeSkillViews.Length - 1.
        return activeSkillViews [id].transform.position;
    }

    public void ActiveOfflineBonusButton (bool value)
    {
        offlineBonusButton.gameObject.SetActive (value);
    }

    public void UpdateStageInfo()
    {
        StageManager stageManager = DataCenter.Instance.StageManager;
        // Passes the current enemy number and the stage's enemy count to the stage info view.
        stageInfoView.SetEnemy(stageManager.CurrentEnemyNumber, stageManager.EnemyCountInStage);
    }

    public void SetButtonState(bool isTutorial)
    {
        // In tutorial mode this only hides buttons. Outside it, this only shows them, so a button
        // that is already hidden stays hidden unless its condition below holds. The quest and
        // event buttons are not touched either way.
        if (isTutorial)
        {
            uiSiegeButton.gameObject.SetActive(false);
            uiPremiumButton.gameObject.SetActive(false);
            uiPremiumChatButton.gameObject.SetActive(false);
        }
        else
        {
            // The siege button shows only while the player has joined and the siege status is
            // anything other than End. ApplyStatus then reflects that status on the button.
            if (DataCenter.Instance.SiegeManager.CheckIsJoin() && DataCenter.Instance.SiegeManager.Siege.Status != E_SiegeStatus.End)
            {
                uiSiegeButton.Show();
                uiSiegeButton.ApplyStatus(DataCenter.Instance.SiegeManager.Siege.Status);
            }

            
            // Unlike Init, this condition does not check for a social token.
            if (!DataCenter.Instance.IsPremiumShowed && !DataCenter.Instance.IsPremium)
            {
                uiPremiumButton.Show();
            }
        }
    }

    public void OnClickPremiumButton()
    {
        // The flag is set before anything else, so a later Init or SetButtonState will not bring
        // the button back even when no window opens.
        DataCenter.Instance.IsPremiumShowed = true;
        uiPremiumButton.Hide();
            
        if (!DataCenter.Instance.IsPremium)
        {
            PremiumWindow window = WindowManager.Instance.GetWindow<PremiumWindow>();
            window.onClickCloseButton = () => { window.Hide(true); };
            // The OK callback buys the chosen store item by id and leaves the window open.
            window.onClickOkButton = (StoreItem value) => { GameController.Instance.BuyStoreItem(value.id); };
            window.Show(true);
        }
    }

    public void ShowDigitFly (string text, Vector3 fromPosition, Color color, bool isScatter = false)
    {
        // A pooled instance is spawned, and TextFly plays the text from fromPosition. isScatter is
        // passed through unchanged.
        ObjectPool.Spawn (digitFlyPrefab).GetComponent<TextFly>().Play(text, fromPosition, color, isScatter);
    }

    public void ShowActiveSkillTextFly (int activeSkillId)
    {
        // The localization key is built from the skill id, and the text starts at that skill's
        // view.
        ObjectPool.Spawn (textFlyPrefab).GetComponent<TextFly>().Play(Localization.Instance.Get("askill_fail_" + activeSkillId), 
            activeSkillViews[activeSkillId].transform.position, Color.white, true);
    }

    public void ShowActiveSkillAdsWindow (int activeSkillId)
    {
        // With no ad ready, the method returns without showing anything.
        if (!AdsController.Instance.IsReady())
        {
            return;
        }

        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () => {
            messageWindow.Hide(true);
            // The skill's rollback is refreshed only when the ad callback reports true.
            Action<bool> onClose = (bool value) => {
                if (value)
                {
                    DataCenter.Instance.ActiveSkillManager.ActiveSkills[activeSkillId].RefreshRollback();
                }
            };
            
            AdsController.Instance.ShowVideo(onClose);
        };
        messageWindow.onClickCancelButton = () => {
            messageWindow.Hide(true);
        };
        messageWindow.Show(Localization.Instance.Get("msg_askill_watch_ads"), true);
    }

    public void ShowSupporterWindow (int supporterId)
    {
        SupporterWindow supporterWindow = WindowManager.Instance.GetWindow<SupporterWindow>();
        supporterWindow.onClickCloseButton = () => { supporterWindow.Hide(true); };
        supporterWindow.Show(supporterId, true);
    }

    public void ShowSupporterRecoverWindow (int supporterId)
    {
        SupporterRecoverWindow supporterWindow = WindowManager.Instance.GetWindow<SupporterRecoverWindow>();
        supporterWindow.onClickCloseButton = () => { supporterWindow.Hide(true); };
        supporterWindow.onClickOkButton = () => {
            supporterWindow.Hide(true);
            // Recovery is charged with the discount configured in GameConfig.
            GameController.Instance.RecoverSupporter(supporterId, SingletonScriptableObject<GameConfig>.Instance.recoverDiscount);
        };
        supporterWindow.Show(supporterId, true);
    }

    public void ShowTimeTravelWindow()
    {
        TimeTravelWindow timeTravelWindow = WindowManager.Instance.GetWindow<TimeTravelWindow>();
        timeTravelWindow.onClickCloseButton = () => { timeTravelWindow.Hide(true); };
        // The time travel flow is confirm, then captcha, then UseTimeTravel. The captcha's OK
        // callback does not hide the captcha window itself.
        timeTravelWindow.onClickOkButton = () => { timeTravelWindow.Hide(true); ShowCaptchaWindow(); };
        timeTravelWindow.Show(true);
    }

    public void ShowCaptchaWindow()
    {
        CaptchaWindow captchaWindow = WindowManager.Instance.GetWindow<CaptchaWindow>();
        captchaWindow.onClickCloseButton = () => { captchaWindow.Hide(true); };
        captchaWindow.onClickOkButton = () => { GameController.Instance.UseTimeTravel(); };
        captchaWindow.Show(true);
    }

    public void ShowArtifactWindow(int artifactId, bool isNormal)
    {
        ArtifactWindow artifactWindow = WindowManager.Instance.GetWindow<ArtifactWindow>();
        // The artifact is sold first, then the window is hidden.
        artifactWindow.onClickSellButton = () => { GameController.Instance.SellArtifact(artifactId); artifactWindow.Hide(true); };
        artifactWindow.onClickCloseButton = () => { artifactWindow.Hide(true); };
        artifactWindow.Show(artifactId, isNormal, true);
    }

    public void ShowGachaWindow()
    {
        GachaWindow gachaWindow = WindowManager.Instance.GetWindow<GachaWindow>();
        gachaWindow.onClickCloseButton = () => { gachaWindow.Hide(true); };
        // Both the get and close buttons only hide the window.
        gachaWindow.onClickGetButton = () => { gachaWindow.Hide(true); };
        gachaWindow.Show(true);
    }

    public void ShowRobotEffectAdsWindow(int robotEffectId)
    {
        RobotEffect robotEffect = DataCenter.Instance.RobotEffectManager.RobotEffects[robotEffectId];

        string message;

        // Id 6 formats its message with the current stage's total monster gold multiplied by the
        // effect value.
        if (robotEffectId == 6) //CRIT! 가 뜨는 연타는 골드 보상. 그래서 몬스터 보상 골드 준것 처럼 표시해줌
        {
            message = string.Format (Localization.Instance.Get ("robot_effect_desc_" + robotEffectId),
                                 SystemExtensions.ToDecimalDisplay(DataCenter.Instance.TotalStageMonsterGold(DataCenter.Instance.StageManager.CurrentStage) * (float)robotEffect.value));
        }
        else
        {
            // Other effects show the value as is when isVariableInteger is true. Otherwise the
            // value is scaled by 100, so 0.25 is shown as 25.
            message = string.Format (Localization.Instance.Get ("robot_effect_desc_" + robotEffectId),
                (float)robotEffect.value * (robotEffect.isVariableInteger ? 1 : 100));
        }

        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        // Declining also hides the robot.
        messageWindow.onClickCancelButton = () => {
            messageWindow.Hide(true);
            ObjectManager.Instance.Robot.Hide(true);
        };
        // Choosing to watch hides the robot and the message at once. The bonus is collected only
        // if the ad callback later reports true.
        messageWindow.onClickOkButton = () => {
            Action<bool> onClose = (bool value) =>
            {
                Debug.Log("!!!!!! Ads reward " + value.ToString());
                if (value)
                {
                    GameController.Instance.CollectRobotBonus(robotEffectId);
                }
            };

            AdsController.Instance.ShowVideo(onClose);
            ObjectManager.Instance.Robot.Hide(true);
            messageWindow.Hide(true);
        };
        messageWindow.Show(message, true);
    }

    public void ShowRateAppWindow()
    {
        // The flag is set as soon as the window opens, whatever the user picks.
        DataCenter.IsRateAppShowed = true;

        Debug.Log("ShowRateAppWindow");

        RateAppWindow rateAppWindow = WindowManager.Instance.GetWindow<RateAppWindow>();
        rateAppWindow.onClickCloseButton = () => { rateAppWindow.Hide (true); };
        rateAppWindow.onClickOkButton = (int stars) =>
        {
            Debug.Log (stars);

            rateAppWindow.Hide (true);

            // The star count is stored on User for every rating.
            User.RateApp = stars;

            // Only ratings of 3 or more turn off pause ads and open the store review page. Lower
            // ratings are just recorded.
            if (stars >= 3) {
                AdsController.Instance.IsAvailablePauseAds = false;
                Application.OpenURL ("market://details?id=com.example.idlegame#details-reviews");
            }
        };
        rateAppWindow.Show(true);
    }

    public void ShowLogoutUserWindow ()
    {
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        // The message is hidden before LogoutUser runs.
        messageWindow.onClickOkButton = () => { messageWindow.Hide (true); GameController.Instance.LogoutUser (); };
        messageWindow.onClickCancelButton = () => { messageWindow.Hide (true); };
        messageWindow.Show(Localization.Instance.Get("msg_logout_user"), true);
    }

    public void ShowInviteFriendsWindow()
    {
        InviteFriendsWindow inviteFriendsWindow = WindowManager.Instance.GetWindow<InviteFriendsWindow>();
        inviteFriendsWindow.onClickCloseButton = () => { inviteFriendsWindow.Hide(true); };
        inviteFriendsWindow.Show(true);
    }

    public void ShowJoinEventWindow()
    {
        // The TimeTravelWindow is reused in join-event mode and chains to a captcha whose OK calls
        // JoinEvent instead of UseTimeTravel.
        TimeTravelWindow timeTravelWindow = WindowManager.Instance.GetWindow<TimeTravelWindow>();
        timeTravelWindow.onClickCloseButton = () => { timeTravelWindow.Hide(true); };
        timeTravelWindow.onClickOkButton = () => { timeTravelWindow.Hide(true); ShowCaptchaWindowOnEvent(); };
        timeTravelWindow.ShowJoinEvent(true);
    }

    public void ShowCaptchaWindowOnEvent()
    {
        CaptchaWindow captchaWindow = WindowManager.Instance.GetWindow<CaptchaWindow>();
        captchaWindow.onClickCloseButton = () => { captchaWindow.Hide(true); };
        captchaWindow.onClickOkButton = () => { GameController.Instance.JoinEvent(); };
        captchaWindow.Show(true);
    }

    public void ShowGotGiftWindow(Gift gift)
    {
        // Wraps the single gift in a one-element array and reuses the array overload.
        ShowGotGiftWindow (new Gift[] {gift });
    }

    public void ShowGotGiftWindow(Gift[] gifts)
    {
        GotGiftWindow gotWindow = WindowManager.Instance.GetWindow<GotGiftWindow>();
        gotWindow.onClickCloseButton = () => { gotWindow.Hide(true); };
        gotWindow.Show(gifts, true);
    }

    public void ShowDailyWindow()
    {
        DailyWindow dailyRewardWindow = WindowManager.Instance.GetWindow<DailyWindow>();
        dailyRewardWindow.onClickCloseButton = () => { dailyRewardWindow.Hide(true); };
        dailyRewardWindow.Show(true);
    }

    public void HideDailyWindow ()
    {
        // Hides the DailyWindow instance that WindowManager returns, without attaching callbacks.
        DailyWindow dailyRewardWindow = WindowManager.Instance.GetWindow<DailyWindow>();
        dailyRewardWindow.Hide (true);
    }

    public void OnClickProfileButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        InventoryWindow profileWindow = WindowManager.Instance.GetWindow<InventoryWindow>();
        profileWindow.onClickCloseButton = () => { profileWindow.Hide(true); };
        profileWindow.Show(true);
    }

    public void OnClickStoreButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        StoreWindow storeWindow = WindowManager.Instance.GetWindow<StoreWindow>();
        storeWindow.onClickCloseButton = () => { storeWindow.Hide(true); };
        storeWindow.Show(true);
    }

    public void OnClickAchievementsButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        AchievementsWindow achievementsWindow = WindowManager.Instance.GetWindow<AchievementsWindow>();
        achievementsWindow.onClickCloseButton = () => { achievementsWindow.Hide(true); };
        achievementsWindow.Show(true);
    }

    public void OnClickDailyButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        ShowDailyWindow();
    }

    public void OnClickDungeonButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        // Preferences are saved before the scene changes.
        PlayerPrefs.Save();

        SceneController.Instance.LoadScene("Scenes/DungeonMenuScene", true, false, false);
    }

    public void OnClickClansButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        // Without a social token, a login prompt is shown. If there is a token but the tutorial is
        // incomplete, the user is not a clan member and HighestStage is below 1000, a message is
        // shown instead. For example, HighestStage 1000 goes on to the clan scene even with the
        // tutorial incomplete.
        if (string.IsNullOrEmpty(User.SocialToken))
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickCancelButton = () => { messageWindow.Hide(true); };
            messageWindow.onClickOkButton = () => { messageWindow.Hide(true); GameController.Instance.LoginService();};
            messageWindow.Show(Localization.Instance.Get("msg_clans_need_social"), true);
        }
        else if (!TutorialController.IsTutorialComplete && !ClanManager.Instance.IsClanMember && Statistics.HighestStage < 1000)
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
            messageWindow.Show(Localization.Instance.Get("msg_clans_complete_tutorial"), true);
        }
        else
        {
            PlayerPrefs.Save();

            SceneController.Instance.LoadScene("Scenes/ClanScene", true, false, false);
        }
    }

    public void OnClickSettingsButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        SettingsWindow settingsWindow = WindowManager.Instance.GetWindow<SettingsWindow>();
        settingsWindow.onClickCloseButton = () => { settingsWindow.Hide(true); };
        settingsWindow.Show(true);
    }

    public void OnClickOfflineBonusButton()
    {
        // With no offline gold (0 or less), the button is hidden and the method returns before the
        // click sound plays.
        if(DataCenter.OfflineBonusGold <= 0)
        {
            ActiveOfflineBonusButton(false);
            return;
        }

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        // When an ad is ready, the user chooses between the plain bonus and the ad bonus.
        // Otherwise the plain bonus is collected straight away, with false.
        if (AdsController.Instance.IsReady())
        {
            OfflineBonusWindow offlineBonusWindow = WindowManager.Instance.GetWindow<OfflineBonusWindow>();
            offlineBonusWindow.onClickOkButton = () => {
                offlineBonusWindow.Hide(true);
                GameController.Instance.CollectOfflineBonus(false);
            };
            offlineBonusWindow.onClickAdsButton = () => {
                offlineBonusWindow.Hide(true);

                Action<bool> onReward = (bool value) => {
                    if (value)
                    {
                        // true is passed only when the ad callback reports a reward.
                        GameController.Instance.CollectOfflineBonus(true);
                    }
                };
            
                AdsController.Instance.ShowVideo(onReward);
            };
            offlineBonusWindow.Show(DataCenter.OfflineBonusGold,true);
        }
        else
        {
            GameController.Instance.CollectOfflineBonus(false);
        }
    }

    public void OnClickEventButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        EventWindow eventWindow = WindowManager.Instance.GetWindow<EventWindow>();
        eventWindow.onClickButton = () =>
        {
            eventWindow.Hide(true);
            // Members get no follow-up after the event window hides. Non-members need a social
            // token before joining.
            if (!DataCenter.Instance.EventManager.CurrentEvent.IsMemeber)
            {
                if (string.IsNullOrEmpty(User.SocialToken))
                {
                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickCancelButton = () => { messageWindow.Hide(true); };
                    messageWindow.onClickOkButton = () => { messageWindow.Hide(true); GameController.Instance.LoginService();};
                    messageWindow.Show(Localization.Instance.Get("msg_event_need_social"), true);
                }
                else if (DataCenter.Instance.DontShowLeagueButton)
                {
                    ShowJoinEventWindow();
                }
                else
                {
                    LeagueWindow leagueWindow = WindowManager.Instance.GetWindow<LeagueWindow>();
                    leagueWindow.onClickCloseButton = () => { leagueWindow.Hide (true);};
                    leagueWindow.onClickOKButton = () => { leagueWindow.Hide (true); ShowJoinEventWindow();};
                    // The don't-show choice stores the flag, then continues to the join flow just
                    // as OK does.
                    leagueWindow.onClickDontShowButton = () => { DataCenter.Instance.DontShowLeagueButton = true; leagueWindow.Hide (true); ShowJoinEventWindow();};
                    leagueWindow.Show (true);
                }
            }
        };
        eventWindow.onClickCloseButton = () => { eventWindow.Hide(true); };
        eventWindow.Show(true);
    }

    public void OnClickSiegeButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        SiegeInfoWindow siegeInfoWindow = WindowManager.Instance.GetWindow<SiegeInfoWindow>();
        // Neither attack callback hides the window. Only the close button does.
        siegeInfoWindow.onClickAttackButton = () => { GameController.Instance.AttackSiege(); };
        siegeInfoWindow.onClickAllianceAttackButton = (int clanId) => { GameController.Instance.AllianceAttackSiege(clanId); };
        siegeInfoWindow.onClickCloseButton = () => { siegeInfoWindow.Hide(true); };
        siegeInfoWindow.Show(true);
    }

    public void OnClickWordCollectButton()
    {
        WordsCollectWindow wordsCollectWindow = WindowManager.Instance.GetWindow<WordsCollectWindow>();
        wordsCollectWindow.onClickCloseButton = () => { wordsCollectWindow.Hide(true); };
        wordsCollectWindow.Show(true);
    }

    public void OnClickTestGUI()
    {
    }

    public void OnClickQuestButton()
    {
        // Opening the quests window clears the highlight. Closing it removes the button once every
        // quest has been rewarded.
        uiQuestButton.SetHighlighted(false);
        QuestsWindow questsWindow = WindowManager.Instance.GetWindow<QuestsWindow>();
        questsWindow.onClickCloseButton = () => { questsWindow.Hide(true);
            if (DataCenter.Instance.QuestManager.AllQuestsRewarded)
                uiQuestButton.gameObject.SetActive(false);
        };
        questsWindow.Show(true);
    }

    private void OnQuestComplete(Quest quest)
    {
        // Any completed quest turns the highlight back on until the quests window is next opened.
        uiQuestButton.SetHighlighted(true);
    }

    public void OnClickPremiumChatButton()
    {
        PremiumChatWindow premiumChatWindow = WindowManager.Instance.GetWindow<PremiumChatWindow>();
        premiumChatWindow.onClickCloseButton = () => { premiumChatWindow.Hide(true); };
        // The chat highlight is cleared when the show animation ends, not when the button is
        // clicked.
        premiumChatWindow.onEndShowAnimation = () => { uiPremiumChatButton.SetHighlighted(false); };
        premiumChatWindow.Show(true);
    }

    public void OnVipOnline()
    {
        // A VIP coming online is what makes the premium chat button appear. Init and
        // SetButtonState only ever hide it.
        uiPremiumChatButton.Show();
    }

    public void OnPremiumMessagesReceived()
    {
        uiPremiumChatButton.SetHighlighted(true);
    }

    #endregion
    //===============================================================
}
