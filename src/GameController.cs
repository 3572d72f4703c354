/*
 * Runs the main game scene. Taps and drags from the input controller become attacks on the current
 * enemy, and enemy callbacks drive drops, stage changes and boss handling. Currencies are credited
 * through DataCenter, and listeners are told through static events: positive gains are collected
 * and sent every 30 frames, while spending is announced at once. Start applies currencies cached
 * from earlier drops, resumes skills that were still running, spawns the first enemy and starts
 * NetworkProcess. NetworkProcess is a chain of server coroutines that syncs state, offers rewards,
 * then loops to sync cheat flags, event score and highest stage. Purchases that touch the server
 * change local state only in the success callback, and failures show a MessageWindow with the
 * localized "error_" plus code text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Raised once a second by UpdateEverySecond. The value is the supporters' current damage plus
    /// all hero, turret and skill damage counted into totalDPS during that second.
    /// </summary>
    public static event Action<double> onTotalDPSUpdated;
    /// <summary>
    /// For positive changes, the value is the sum collected over up to 30 frames and is sent from
    /// LateUpdate. Spending is sent at once with a negative value. ReceivengCurrencies sends 0
    /// after overwriting balances from the server.
    /// </summary>
    public static event Action<double> onGoldChanged;
    /// <summary>
    /// Works like onGoldChanged. Positive crystal gains are batched in LateUpdate, negative values
    /// are raised directly by ChangeCrystals, and 0 is raised after a server refresh.
    /// </summary>
    public static event Action<long> onCrystalsChanged;
    /// <summary>
    /// Works like onGoldChanged for fragments. Gains are batched, spending is raised at once, and 0
    /// follows ReceivengCurrencies.
    /// </summary>
    public static event Action<long> onFragmentsChanged;
    /// <summary>
    /// Works like onGoldChanged for event points. Gains are batched in LateUpdate, spending is
    /// raised directly, and 0 is raised after the server overwrites the balance.
    /// </summary>
    public static event Action<int> onEventPointChanged;
    /// <summary>
    /// Carries the index into InventoryManager.Letters whose count was just increased by
    /// CollectLetter.
    /// </summary>
    public static event Action<int> onLetterCollected;
    /// <summary>
    /// Raised at the end of every CollectReward, whatever the reward type.
    /// </summary>
    public static event Action onLettersCountChanged;
    /// <summary>
    /// Carries the new current stage. It is raised at the end of NextStage, after the highest
    /// stage, event score and achievement have been updated.
    /// </summary>
    public static event Action<int> onStageChanged;
    /// <summary>
    /// Carries the id of a supporter that KillSupporter has just put into its dead state.
    /// </summary>
    public static event Action<int> onSupporterDead;
    /// <summary>
    /// Carries the id of a supporter that RecoverSupporter has just brought back after paying
    /// crystals.
    /// </summary>
    public static event Action<int> onSupporterRecover;
    /// <summary>
    /// Raised only for a direct player use of a skill. Robot-triggered and resumed uses do not
    /// raise it.
    /// </summary>
    public static event Action<int> onUseActiveSkill;
    public static event Action<Skin> onSkinBought;
    public static event Action<int> onBuyArtifact;
    /// <summary>
    /// Arguments are the artifact id, the fragments returned to the player and the crystal price
    /// that was paid.
    /// </summary>
    public static event Action<int, double, double> onSellArtifact;
    public static event Action onUpgradeArtifact;
    /// <summary>
    /// Carries the achievement id after its reward level has been raised and the achievement
    /// updated.
    /// </summary>
    public static event Action<int> onCollectAchievementReward;
    /// <summary>
    /// Raised at the end of CollectStoreItem for every store item id. This includes items whose
    /// server request is still in flight.
    /// </summary>
    public static event Action<int> onCollectStoreItem;
    public static event Action onNicknameChanged;
    /// <summary>
    /// Raised by FailToKillBoss. This covers a boss timer running out and an event boss whose point
    /// sequence failed.
    /// </summary>
    public static event Action onFailToKillBoss;
    /// <summary>
    /// Carries a quest item id. CollectQuestItem only raises this event, so any quest bookkeeping
    /// happens in its subscribers.
    /// </summary>
    public static event Action<int> onQuestItemCollecting;
    public static event Action onTimeTravelProcess;
    public static event Action onEventCompleted;
    /// <summary>
    /// Carries the number of levels just bought, not the supporter id.
    /// </summary>
    public static event Action<int> onSupporterUpgrade;
    public static event Action onClickWeakPoint;
    /// <summary>
    /// Raised from CollectStoreItem for store item 1 with a crystal amount and for store item 4
    /// with a fragment amount.
    /// </summary>
    public static event Action<double> onBuyingFragments;
    /// <summary>
    /// Raised whenever an artifact buy, sell or upgrade has recomputed the artifact total damage
    /// modifier.
    /// </summary>
    public static event Action onArtifactDamageModifierChanged;
    /// <summary>
    /// Carries the rank of an event result once its reward has been claimed successfully on the
    /// server.
    /// </summary>
    public static event Action<int> onEventRankReceived;
    public static event Action onDailyActivityCollect;
    public static event Action onDailyLoginRewardCollect;
    /// <summary>
    /// Assigned in Awake and cleared in OnDisable, so other scripts see null while this controller
    /// is disabled or after the scene unloads.
    /// </summary>
    public static GameController Instance { get; private set; }
    /// <summary>
    /// Read-only accessors for the serialized scene references, for use by other scripts.
    /// </summary>
    public WeakPointGenerator WeakPointGenerator { get => weakPointGenerator; }
    public InputController InputController { get => inputController; }
    public InputTrail InputTrail { get => inputTrail; }

    [SerializeField]
    private InputTrail inputTrail;
    [SerializeField]
    private InputController inputController;
    [SerializeField]
    private WeakPointGenerator weakPointGenerator;
    /// <summary>
    /// Generates the tappable points for SpecialBoss enemies. Weak points for regular bosses come
    /// from weakPointGenerator.
    /// </summary>
    [SerializeField]
    private EventBossPointGenerator eventBossPointGenerator;
    /// <summary>
    /// Spawned from the pool when a robot effect triggers an active skill. It flies from the robot
    /// to that skill's button.
    /// </summary>
    [SerializeField]
    private GameObject bulletPrefab;
    /// <summary>
    /// The next three prefabs are spawned at GameConfig.inscriptionPosition for boss arrival, boss
    /// victory and boss failure.
    /// </summary>
    [SerializeField]
    private GameObject bossInscriptionPrefab;
    [SerializeField]
    private GameObject victoryInscriptionPrefab;
    [SerializeField]
    private GameObject fallInscriptionPrefab;

    /// <summary>
    /// Handle of the running NetworkProcess chain. Every restart stops the old handle first, so
    /// only one chain and its endless sync loop run at a time.
    /// </summary>
    Coroutine networkProcessCoroutine;
    private float supporterFactor;
    /// <summary>
    /// Seconds since the last supporter attack sound. SupporterAttack plays a sound only after more
    /// than 0.2 s and then resets this to 0.
    /// </summary>
    private float supporterSoundFactor;
    /// <summary>
    /// Accumulates frame time. When it passes 1 / slashAttackMax, one drag attack and one turret
    /// attack are allowed, and it resets to 0.
    /// </summary>
    private float attackFactor;
    /// <summary>
    /// Positive amounts gained but not yet sent to listeners. LateUpdate sends each non-zero total
    /// every 30th frame and clears it.
    /// </summary>
    private double goldChangedValue;
    private long crystalsChangedValue;
    private long fragmentsChangedValue;
    private int eventPointsChangedValue;
    /// <summary>
    /// Counts app resumes on which no interstitial was shown. Its parity decides whether the next
    /// resume may show one.
    /// </summary>
    private int onApplicationPauseCount;
    /// <summary>
    /// Hero, turret and skill damage dealt since the last UpdateEverySecond tick. It is added to
    /// the supporters' damage there and then reset.
    /// </summary>
    private double totalDPS;
    /// <summary>
    /// Latest result of GetSwapLocationId for the stage just entered. A negative value means the
    /// location does not change.
    /// </summary>
    private int locationID;
    /// <summary>
    /// Both login flags are written by Authenticate. LoginServiceProcess polls isLoginFinished and
    /// then reads isLoginSuccess.
    /// </summary>
    private bool isLoginFinished;
    private bool isLoginSuccess;

    void OnEnable()
    {
        // Subscriptions here are removed one for one in OnDisable, so handlers never run on a
        // disabled controller.
        TimeManager.onEverySecondUpdate += UpdateEverySecond;
        PurchaseHandler.onPurchaseFailed += OnPurchaseFailed;
        PurchaseHandler.onPurchaseComplete += OnPurchaseComplete;
        PurchaseHandler.onTransactionsRestored += OnTransactionsRestored;
        PurchaseHandler.onInitialized += OnPurchaseInitialized;
        EventManager.onEventStatusChanged += OnEventStatusChanged;
        SiegeManager.onSiegeStatusChanged += OnSiegeStatusChanged;
        CheatController.onCheatDetection += OnCheatDetection;
        TutorialController.onTutorialComplete += OnTutorialStepComplete;
        // Points every skill's duration timer at EndActiveSkill, so the skill's modifier is
        // cleared when its duration ends.
        ActiveSkillsSubscribe();
    }

    void OnDisable()
    {
        // Cleared first, so anything reacting to the unsubscriptions below already sees no live
        // controller.
        Instance = null;
        TimeManager.onEverySecondUpdate -= UpdateEverySecond;
        PurchaseHandler.onPurchaseFailed -= OnPurchaseFailed;
        PurchaseHandler.onPurchaseComplete -= OnPurchaseComplete;
        PurchaseHandler.onTransactionsRestored -= OnTransactionsRestored;
        PurchaseHandler.onInitialized -= OnPurchaseInitialized;
        EventManager.onEventStatusChanged -= OnEventStatusChanged;
        SiegeManager.onSiegeStatusChanged -= OnSiegeStatusChanged;
        CheatController.onCheatDetection -= OnCheatDetection;
        TutorialController.onTutorialComplete -= OnTutorialStepComplete;
        // Also ends every skill still executing. Without this, modifiers such as GoldDropModifier
        // would stay set after the scene goes away.
        ActiveSkillsUnsubscribe();
    }

    /// <summary>
    /// Restarts the whole network chain after a tutorial step. NetworkProcess stops early while the
    /// basic tutorial is unfinished, and only a restart reaches the later steps.
    /// </summary>
    void OnTutorialStepComplete()
    {
        // Stopping the old chain first keeps two endless sync loops from running side by side.
        if (networkProcessCoroutine != null)
        {
            StopCoroutine(networkProcessCoroutine);
        }
        networkProcessCoroutine = StartCoroutine(NetworkProcess());
    }

    /// <summary>
    /// Purchasing has just become ready, so premium status can be checked against the store
    /// subscription.
    /// </summary>
    private void OnPurchaseInitialized()
    {
        StartCoroutine(UpdatingPremium());
    }

    /// <summary>
    /// Waits five seconds, then waits for QueryGetUser to set IsPremiumRequested. The server's
    /// premium end time is therefore known before it is compared with the store expiry.
    /// </summary>
    private IEnumerator UpdatingPremium()
    {
        yield return new WaitForSeconds(5f);
        while (!SingletonResources<DataCenter>.Instance.IsPremiumRequested)
        {
            yield return null;
        }
        Debug.Log("Updating Premium");
        // Runs the update only with an active store subscription and a linked social account.
        // Otherwise the server premium state from QueryGetUser stays as it is.
        if (SingletonMonoBehaviour<PurchaseHandler>.Instance.IsPremiumActive() && !String.IsNullOrEmpty(User.SocialToken))
        {
            UpdatePremium();
        }
    }

    /// <summary>
    /// Registers the current subscription transaction with the server. On success it compares the
    /// known end time with the store expiry to choose between the purchase bonus and a plain
    /// refresh.
    /// </summary>
    private void UpdatePremium()
    {
        if (SingletonMonoBehaviour<PurchaseHandler>.Instance.IsPremiumActive())
        {
            SingletonMonoBehaviour<NetworkController>.Instance.SetTransaction(Config.STORE_TYPE, SingletonMonoBehaviour<PurchaseHandler>.Instance.GetSubsriptionTransactionId(), "premiumAccount", 5, SingletonMonoBehaviour<PurchaseHandler>.Instance.GetSubscriptionReceipt(), () =>
            {
                WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
                // A known end time more than one hour before the store expiry counts as a renewal
                // and goes through store item 23, which grants the bonus. For example, an end of
                // 10:00 with expiry 12:00 gives 10:00 < 11:00, so the bonus is granted. An end of
                // 11:30 only refreshes premium.
                if (SingletonResources<DataCenter>.Instance.PremiumEndingTime < SingletonMonoBehaviour<PurchaseHandler>.Instance.GetExpireTime().AddHours(-1))
                {
                    CollectStoreItem(23);
                }
                else
                {
                    SetPremium(true);
                }
            }, (code, message) =>
            {
            // Code 462 suppresses the message but still falls through to the expiry check below.
            if (code != 462)
            {
                WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            }
            // Premium is switched off only when the server's end time is already earlier than the
            // network clock. A failed call on a still-valid period keeps premium on.
            if (SingletonResources<DataCenter>.Instance.PremiumEndingTime < SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime)
            {
                SetPremium(false);
            }
            });
        }
    }

    /// <summary>
    /// Sets the premium flag and refreshes AllDamage values. Only activation copies the store
    /// expiry into DataCenter and sends it to the server. Deactivation leaves PremiumEndingTime
    /// unchanged.
    /// </summary>
    private void SetPremium(bool isPremiumActive)
    {
        if (isPremiumActive)
        {
            SingletonResources<DataCenter>.Instance.IsPremium = true;
            SingletonResources<DataCenter>.Instance.PremiumEndingTime = SingletonMonoBehaviour<PurchaseHandler>.Instance.GetExpireTime();
            SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.AllDamage);
            SingletonMonoBehaviour<NetworkController>.Instance.UserSetPremiumTime(SingletonMonoBehaviour<PurchaseHandler>.Instance.GetExpireTime(), null, null);
        }
        else
        {
            SingletonResources<DataCenter>.Instance.IsPremium = false;
            SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.AllDamage);
        }
    }

    /// <summary>
    /// Only closes the loading window that BuyStoreItem opened for a real-money purchase.
    /// </summary>
    void OnPurchaseFailed(Product product, PurchaseFailureReason purchaseFailureReason)
    {
        WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
    }

    /// <summary>
    /// Called after the store reports a completed purchase. The item is granted only after the
    /// server accepts the transaction, and it is found by matching the store product id to a
    /// StoreItem.
    /// </summary>
    void OnPurchaseComplete(PurchaseEventArgs args)
    {
        StoreItem storeItem = SingletonResources<DataCenter>.Instance.StoreItemManager.GetByPoductId(args.purchasedProduct.definition.id);
        SingletonMonoBehaviour<NetworkController>.Instance.SetTransaction(Config.STORE_TYPE, args.purchasedProduct.transactionID, storeItem.productId, (int)storeItem.price, args.purchasedProduct.receipt, () =>
        {
            Debug.Log("Purchasing OK!!! " + storeItem.productId);
            WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
            CollectStoreItem(storeItem.id);

        }, (code, message) =>
        {
        if (code != 462)
        {
            if (code == 476)
            {
                // On 476 the whole handler runs again with the same purchase arguments. This
                // repeats as long as the server keeps answering 476.
                OnPurchaseComplete(args);
                return;
            }
            Debug.Log("Error: " + message + " code: " + code);
            WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        }
        });

    }

    /// <summary>
    /// Closes the loading window opened by RestoreTransactions. Restored purchases themselves come
    /// back through OnPurchaseComplete.
    /// </summary>
    void OnTransactionsRestored(bool value)
    {
        WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
    }

    /// <summary>
    /// When an event ends, EndEventProcess polls the server until it stops reporting that event,
    /// then reruns NetworkProcess to collect results. The button updates for every status.
    /// </summary>
    private void OnEventStatusChanged(E_EventStatus eventStatus)
    {
        if (eventStatus == E_EventStatus.End)
        {
            StartCoroutine(EndEventProcess());
        }
        InterfaceController.Instance.EventButton.ApplyStatus(eventStatus);
    }

    /// <summary>
    /// Same pattern as OnEventStatusChanged, for sieges and the siege button.
    /// </summary>
    private void OnSiegeStatusChanged(E_SiegeStatus siegeStatus)
    {
        Debug.Log("OnSiegeStatusChanged " + siegeStatus);
        if (siegeStatus == E_SiegeStatus.End)
        {
            StartCoroutine(EndSiegeProcess());
        }
        InterfaceController.Instance.SiegeButton.ApplyStatus(siegeStatus);
    }

    /// <summary>
    /// Drops the current event locally, closes every window and hides the event button, so event
    /// screens become unreachable.
    /// </summary>
    private void OnCheatDetection()
    {
        SingletonResources<DataCenter>.Instance.EventManager.SetEvent(null);
        WindowManager.Instance.HideAllWindows();
        InterfaceController.Instance.EventButton.Hide();
    }

    /// <summary>
    /// Unity calls this with true when the app is paused and false when it resumes. On pause,
    /// PlayerPrefs are flushed. On resume, the offline bonus check and interstitial gating run.
    /// </summary>
    private void OnApplicationPause(bool isPause)
    {
        if (!isPause)
        {
            // With no offline gold pending, clearing the flag lets the next UpdateEverySecond call
            // CheckOfflineBonus recompute the time away.
            if (DataCenter.OfflineBonusGold == 0)
            {
                DataCenter.IsCheckOfflineBonus = false;
            }
            // An interstitial needs ads enabled, an even resume counter and pause ads allowed.
            // Login flows clear IsAvailablePauseAds before leaving the app. The first resume after
            // that only advances the counter and allows ads again, and the following odd resume
            // shows nothing either.
            if (AdsController.IsShowAds && onApplicationPauseCount % 2 == 0 && SingletonMonoBehaviour<AdsController>.Instance.IsAvailablePauseAds)
            {
                SingletonMonoBehaviour<AdsController>.Instance.ShowInterstitial();
            }
            else
            {
                // The counter advances only when no ad is shown. Example: 0 shows an ad and stays
                // 0. With ads blocked it goes 0 to 1, then 1 to 2 with no ad, and the resume after
                // that may show one.
                onApplicationPauseCount++;
                SingletonMonoBehaviour<AdsController>.Instance.IsAvailablePauseAds = true;
            }
        }
        else
        {
            // Flushes PlayerPrefs before the OS may suspend or kill the app.
            PlayerPrefs.Save();
        }
    }

    void Awake()
    {
        // Set in Awake so other scripts' Start methods can already reach the controller.
        Instance = this;
        // When no SceneController exists, the prefs crypto key is applied here, before any
        // encrypted prefs are read in Start.
        if (SceneController.Instance == null)
        {
            CryptoController.ApplyPrefsCryptoKey();
        }
    }

    void Start()
    {
        // DataCenter is prepared for normal mode before ObjectManager is initialised for the same
        // mode and before the trail reads the current stage.
        SingletonResources<DataCenter>.Instance.UpdateData(E_GameMode.Normal);
        SingletonMonoBehaviour<ObjectManager>.Instance.Init(E_GameMode.Normal);

        inputTrail.SetStage(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);

        SingletonMonoBehaviour<ChatController>.Instance.Init();
        SingletonMonoBehaviour<QuestController>.Instance.SubscribeQuestsGame();
        // Cached amounts are drops added to a cache in the Drop methods but not yet collected by
        // ChangeX. They are credited directly here, so coins left on screen by the previous scene
        // are not lost.
        if (SingletonResources<DataCenter>.Instance.CachedGold > 0)
        {
            ChangeGold(SingletonResources<DataCenter>.Instance.CachedGold);
        }
        if (SingletonResources<DataCenter>.Instance.CachedCrystals > 0)
        {
            ChangeCrystals(SingletonResources<DataCenter>.Instance.CachedCrystals);
        }
        if (SingletonResources<DataCenter>.Instance.CachedFragments > 0)
        {
            ChangeFragments(SingletonResources<DataCenter>.Instance.CachedFragments);
        }
        if (SingletonResources<DataCenter>.Instance.CachedLikes > 0)
        {
            ChangeLike(SingletonResources<DataCenter>.Instance.CachedLikes);
        }
        if (SingletonResources<DataCenter>.Instance.CachedEventPoint > 0)
        {
            ChangeEventPoint(SingletonResources<DataCenter>.Instance.CachedEventPoint);
        }
        // After a time travel, gold is reset to 0. If GoldTimeTravelModifier rounds up to at least
        // 1, gold worth that many stages of monsters is dropped. For example, 2.3 rounds to 3 and
        // drops TotalStageMonsterGold(3) as 8 to 13 coins, since the integer Random.Range excludes
        // 14.
        if (SingletonResources<DataCenter>.Instance.IsTimeTravelling)
        {
            SingletonResources<DataCenter>.Instance.Gold = 0;
            SingletonResources<DataCenter>.Instance.IsTimeTravelling = false;
            int keepGoldStageModifier = Mathf.CeilToInt(SingletonResources<DataCenter>.Instance.ArtifactManager.GoldTimeTravelModifier);
            if (keepGoldStageModifier >= 1)
                DropGold(
                    SingletonResources<DataCenter>.Instance.TotalStageMonsterGold(keepGoldStageModifier),
                    UnityEngine.Random.Range(8, 14), new Vector3());
            // Counts the time travel and feeds achievement 9, then saves, so the count survives
            // even if the scene is left right away.
            Statistics.TimeTravelCount++;
            SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(9, Statistics.TimeTravelCount);
            PlayerPrefs.Save();
            onTimeTravelProcess?.Invoke();
        }
        SingletonMonoBehaviour<AdsController>.Instance.Init("ca-app-pub-0000000000000000~0000000000");
        // Initialises purchasing only once. When it finishes, OnPurchaseInitialized starts
        // UpdatingPremium.
        if (!SingletonMonoBehaviour<PurchaseHandler>.Instance.IsInitialized())
        {
            SingletonMonoBehaviour<PurchaseHandler>.Instance.InitializePurchasing();
        }

        NoticeController.Instance.Init();

        InterfaceController.Instance.Init();
        // Skills saved as Executing are started again with resume true. They reuse their stored
        // CurrentPower and skip the statistics, last-used id and hero animation.
        foreach (ActiveSkill activeSkill in SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills)
        {
            if (activeSkill.Status == E_ActiveSkillStatus.Executing)
            {
                UseActiveSkill(activeSkill.id, activeSkill.IsUseRobot, true);
            }
        }
        // The first enemy is generated after InterfaceController.Init, because GenerateEnemy
        // writes to StageInfoView and EnemyInfoView.
        GenerateEnemy();

        InterfaceController.Instance.StageInfoView.SetStage(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);

        SingletonMonoBehaviour<AudioManager>.Instance.PlayMusic("Main");
        if (networkProcessCoroutine != null)
        {
            StopCoroutine(networkProcessCoroutine);
        }
        networkProcessCoroutine = StartCoroutine(NetworkProcess());
        // Runs one tick at once, so the DPS display and offline bonus button do not wait for the
        // first second to pass.
        UpdateEverySecond();
    }

    void Update()
    {
        // Accumulates even without input, so the first supporter hit after a quiet spell always
        // plays its sound.
        supporterSoundFactor += Time.deltaTime;

        if (inputController.IsPress)
        {
            // A raycast with a zero direction returns every 2D collider overlapping the touch
            // point, so stacked objects are all found.
            RaycastHit2D[] hit2DArr = Physics2D.RaycastAll(inputController.WorldPosition, Vector2.zero);
            for (int i = 0; i < hit2DArr.Length; i++)
            {
                // Drops are collected on every pressed frame, not only on taps, so sliding a
                // finger over coins picks them up.
                if (hit2DArr[i].collider.CompareTag("Drop"))
                {
                    Drop drop = hit2DArr[i].collider.GetComponent<Drop>();
                    // The flying number appears only when Collect reports success and the drop
                    // wants its value shown.
                    if (drop.Collect() && drop.IsDigitShow)
                    {
                        InterfaceController.Instance.ShowDigitFly(drop.Value.ToDecimalDisplay(), drop.transform.position, SingletonScriptableObject<GameConfig>.Instance.GetDropColor(drop.Currency), false);
                    }
                }
            }

            // A tap reacts only to the first collider hit, by tag: weak point, robot, event point,
            // otherwise a normal tap attack.
            if (inputController.IsTap)
            {
                if (hit2DArr.Length != 0)
                {
                    if (hit2DArr[0].collider.CompareTag("WeakPoint"))
                    {
                        WeakPointAttack();
                    }
                    else if (hit2DArr[0].collider.CompareTag("Robot")
                        && WindowManager.Instance.CurrentWindow() == null)
                    {
                        // The robot can be clicked only when no window is open. With a window
                        // open, the tap falls through to TapAttack below.
                        ClickRobot();
                    }
                    else if (hit2DArr[0].collider.CompareTag("EventPoint"))
                    {
                        EventPointTap(hit2DArr[0].transform.GetComponent<EventPoint>().Index);
                    }
                    else
                    {
                        TapAttack();
                    }
                }
                else
                {
                    TapAttack();
                }
            }
        }
        // Drag and turret attacks fire at most slashAttackMax times a second. For example,
        // slashAttackMax 10 gives a 0.1 s threshold, so at 60 fps they fire roughly every seventh
        // frame. Resetting to 0 discards the overshoot.
        attackFactor += Time.deltaTime;
        if (attackFactor > 1f / SingletonScriptableObject<GameConfig>.Instance.slashAttackMax)
        {
            attackFactor = 0;
            if (inputController.IsDrag)
            {
                TapAttack();
            }
            if (SingletonMonoBehaviour<ObjectManager>.Instance.Turret.IsAttak)
            {
                TurretAttack();
            }
        }
    }

    /// <summary>
    /// Every 30th frame, each non-zero batched total is sent once and cleared. Only positive values
    /// are batched, so the sound plays on each send. With no subscriber the total keeps growing
    /// until one appears.
    /// </summary>
    void LateUpdate()
    {
        if (Time.frameCount % 30 == 0)
        {
            if (goldChangedValue != 0 && onGoldChanged != null)
            {
                if (goldChangedValue > 0)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("GoldCollect");
                }
                onGoldChanged.Invoke(goldChangedValue);
                goldChangedValue = 0;
            }

            if (crystalsChangedValue != 0 && onCrystalsChanged != null)
            {
                if (crystalsChangedValue > 0)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("CrystalsCollect");
                }
                onCrystalsChanged.Invoke(crystalsChangedValue);
                crystalsChangedValue = 0;
            }

            if (fragmentsChangedValue != 0 && onFragmentsChanged != null)
            {
                if (fragmentsChangedValue > 0)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("FragmentsCollect");
                }
                onFragmentsChanged.Invoke(fragmentsChangedValue);
                fragmentsChangedValue = 0;
            }

            if (eventPointsChangedValue != 0 && onEventPointChanged != null)
            {
                onEventPointChanged.Invoke(eventPointsChangedValue);
                eventPointsChangedValue = 0;
            }
        }
    }

    /// <summary>
    /// The main server chain. It loads currencies, then stops while the basic tutorial is
    /// unfinished. After that it checks the app version, loads the user, saves progress and offers
    /// rewards, then loops forever on periodic syncs.
    /// </summary>
    IEnumerator NetworkProcess()
    {
        // Currencies are loaded even during the tutorial, and TutorialController is initialised
        // only after that.
        yield return StartCoroutine(ReceivengCurrencies());

        SingletonMonoBehaviour<TutorialController>.Instance.Init();
        // OnTutorialStepComplete reruns this chain from the start, which is how the later steps
        // run once the tutorial is done.
        if (!TutorialController.IsCompleteBasicTutorial)
        {
            yield break;
        }

        // If the version check fails, it switches to the LoadingScene and the chain goes no
        // further in this scene.
        yield return StartCoroutine(QueryGetAppVersion());

        yield return StartCoroutine(QueryGetUser());

        // A crystal balance above GameConfig.crystalsAmount marks the account in CheatController
        // and reports it to the server.
        if (SingletonResources<DataCenter>.Instance.Crystals > SingletonScriptableObject<GameConfig>.Instance.crystalsAmount && !CheatController.IsCheat)
        {
            CheatController.IsCheat = true;
            CheatController.ObscuredCheatCount = 1;
            CheatController.ObscuredCheatCount = 1000000;
            yield return StartCoroutine(QuerySetCheatUser());
        }

        // Progress is uploaded after scroll sync and before any reward flow, so the server
        // snapshot predates rewards granted below.
        yield return StartCoroutine(RequestSaveProgress());


        // Accounts flagged by CheatController skip every reward, quest, clan and event step and go
        // straight to the sync loop.
        if (!CheatController.IsCheat)
        {
            yield return StartCoroutine(ReceivingLimitedRewards());

            // Daily activity is fetched again when the list is empty, when the last bonus time
            // falls on another date than the network clock, or when every bonus has been
            // collected. For example, a bonus collected yesterday triggers a fetch today.
            if (SingletonResources<DataCenter>.Instance.ActivityBonusManager.ActivityRewards.Count == 0 || SystemExtensions.ToDateTime(SingletonResources<DataCenter>.Instance.LastActivityBonusTime).Date != SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Date || SingletonResources<DataCenter>.Instance.ActivityBonusManager.CollectActiveBonusCount == SingletonResources<DataCenter>.Instance.ActivityBonusManager.ActivityRewards.Count)
            {
                yield return StartCoroutine(ReceivingDailyActivity());
            }

            // Daily login rewards are fetched again when none are loaded or when the last reward
            // time is not today by the network clock.
            if (SingletonResources<DataCenter>.Instance.DailyRewardManager.DailyRewards.Count == 0 || SystemExtensions.ToDateTime(SingletonResources<DataCenter>.Instance.LastDailyRewardTime).Date != SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Date)
            {
                yield return StartCoroutine(ReceivingDailyRewards());
            }

            yield return StartCoroutine(ReceivingDungeonTime());

            // With quests already loaded, only the changed quests are uploaded. Otherwise a fresh
            // daily set is requested.
            if (TutorialController.IsCompleteTutorialQuests)
            {
                if (SingletonResources<DataCenter>.Instance.QuestManager.IsQuestsLoaded)
                {
                    yield return StartCoroutine(SyncDailyQuests());
                }
                else
                {
                    yield return StartCoroutine(RequestDailyQuests());
                }
            }

            // Clan, siege, invite and event reward steps need a linked social account. The siege
            // state must be loaded before ReceivingCurrentEvent, which reads it.
            if (!String.IsNullOrEmpty(User.SocialToken))
            {
                yield return StartCoroutine(ReceivingClanMember());
                yield return StartCoroutine(ReceivingCurrentSiege());

                if (!String.IsNullOrEmpty(SingletonResources<DataCenter>.Instance.InviteCode))
                {
                    yield return StartCoroutine(QuerySendInviteCode());
                }

                // Alliance, clan gift, siege reward and current clan dungeon need clan membership,
                // as set by ReceivingClanMember just above.
                if (SingletonMonoBehaviour<ClanManager>.Instance.ClanMember != null)
                {
                    yield return StartCoroutine(ReceivingAlliance());
                    yield return StartCoroutine(ReceivingClanGift());
                    yield return StartCoroutine(ReceivingSiegeReward());
                    yield return StartCoroutine(ReceivengCurrentClanDungeon());
                }
                yield return StartCoroutine(ReceivengClanDungeonReward());
                yield return StartCoroutine(ReceivingEventRewards());
            }

            yield return StartCoroutine(ReceivingCurrentEvent());
            yield return StartCoroutine(ReceivingNetworkGifts());

            // Gift flows may have added gain points through CollectGift. Any left undistributed
            // are handed out here.
            if (SingletonResources<DataCenter>.Instance.CachedGainPoint > 0)
            {
                yield return StartCoroutine(DistributeGainPoint());
            }
        }

        // Each pass does at most one sync, in priority order: unsent cheat report, then event
        // score, then highest stage. It then waits networkUpdateTime seconds. A pending event
        // score therefore delays the stage sync by one period.
        while (true)
        {
            if (CheatController.IsCheat && !CheatController.IsSync)
            {
                yield return StartCoroutine(QuerySetCheatUser());
            }
            else
            if (SingletonResources<DataCenter>.Instance.EventManager.CheckSyncScore())
            {
                yield return StartCoroutine(QuerySetEventScore(SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Id, SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Score));
            }
            else if (!Statistics.IsSyncHighestStage)
            {
                yield return StartCoroutine(QuerySetHighStage(Statistics.HighestStage));
            }
            yield return new WaitForSeconds((float)SingletonScriptableObject<GameConfig>.Instance.networkUpdateTime);
        }
    }

    /// <summary>
    /// Sends a currency change to the server and waits for that one request. Local balances are not
    /// touched here, because callers change them separately. Callers in this file pass type 0 with
    /// crystal amounts, 1 with fragment amounts and 4 with event points.
    /// </summary>
    public IEnumerator ChangeCurrency(int type, double value)
    {
        UnityWebRequest request = SingletonMonoBehaviour<NetworkController>.Instance.ChangeCurrency(type, value, null, (code, message) =>
        {
        // On 476 the same change is sent again at once in a separate coroutine. The caller only
        // waits for the first request.
        if (code == 476)
        {
            StartCoroutine(ChangeCurrency(type, value));
        }
        else
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                // After the message, 482 reloads server balances instead of resending. Other codes
                // resend the same change when OK is pressed.
                if (code == 482)
                {
                    StartCoroutine(ReceivengCurrencies());
                }
                else
                {
                    StartCoroutine(ChangeCurrency(type, value));
                }
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        }
        });

        while (!request.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Artifact levels are synced first, then the full progress snapshot is uploaded. An error only
    /// shows a message, and the caller carries on regardless.
    /// </summary>
    private IEnumerator RequestSaveProgress()
    {
        yield return StartCoroutine(QuerySyncScrolls());
        var request = SingletonMonoBehaviour<NetworkController>.Instance.SetProgress(SingletonResources<DataCenter>.Instance.GetProgress(), null, (code, message) =>
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
        while (!request.isDone)
        {
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Stores the daily quest list and whether changing a quest is allowed, then shows the quest
    /// button. A failure leaves the button as it was.
    /// </summary>
    private IEnumerator RequestDailyQuests()
    {
        var request = SingletonMonoBehaviour<NetworkController>.Instance.UserGetDailyQuests((value) =>
        {
            SingletonResources<DataCenter>.Instance.QuestManager.SetDailyQuests(value.daily_quests);
            SingletonResources<DataCenter>.Instance.QuestManager.IsChangeQuestAvailable = value.change_quest_available;
            InterfaceController.Instance.QuestButton.gameObject.SetActive(true);
        }, (code, message) =>
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
        while (!request.isDone)
        {
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Uploads only quests marked IsSyncNeed, one request at a time. The mark is cleared only on
    /// success, so failed quests are sent again on the next run.
    /// </summary>
    private IEnumerator SyncDailyQuests()
    {
        for (int i = 0; i < SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests.Count; i++)
        {
            Quest quest = SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests[i];
            if (quest.IsSyncNeed)
            {
                var request = SingletonMonoBehaviour<NetworkController>.Instance.UserUpdateDailyQuest(quest.id, quest.CurrentValue, () =>
                {
                    quest.IsSyncNeed = false;
                }, (code, message) =>
                {
                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                });

                while (!request.isDone)
                {
                    yield return null;
                }
                yield return null;
            }
        }
        // The quest button is shown after the loop even when some uploads failed.
        InterfaceController.Instance.QuestButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Overwrites local crystals, fragments, potions, event points and artifacts with the server
    /// values. Scroll sync runs first, so local artifact upgrades reach the server before they
    /// would be overwritten.
    /// </summary>
    public IEnumerator ReceivengCurrencies()
    {
        yield return StartCoroutine(QuerySyncScrolls());
        var request = SingletonMonoBehaviour<NetworkController>.Instance.GetUserCurrencies((data) =>
        {
            SingletonResources<DataCenter>.Instance.Crystals = data.crystals;
            SingletonResources<DataCenter>.Instance.Fragments = data.fragments;
            SingletonResources<DataCenter>.Instance.TimeTravelPotion = data.potions;
            SingletonResources<DataCenter>.Instance.EventPoint = data.medals;
            // The zero-valued events ask listeners to redraw from the new totals, without counting
            // as gains.
            onCrystalsChanged?.Invoke(0);
            onFragmentsChanged?.Invoke(0);
            onEventPointChanged?.Invoke(0);
            SingletonResources<DataCenter>.Instance.SetArtifacts(data.scrolls);
            onUpgradeArtifact?.Invoke();
        }, (code, message) =>
        {
        // On 476 the request repeats silently. Other errors repeat it once the player presses OK.
        // In both cases the original caller has already stopped waiting.
        if (code == 476)
        {
            StartCoroutine(ReceivengCurrencies());
        }
        else
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
                StartCoroutine(ReceivengCurrencies());
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        }
        });

        while (!request.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Polls the server's current siege after a siege ends. While the server still returns the same
    /// siege id it waits 30 s and asks again. A different siege, none, or a failed request ends the
    /// loop and restarts NetworkProcess to fetch the results.
    /// </summary>
    IEnumerator EndSiegeProcess()
    {
        while (true)
        {
            // Reset on every pass, so a failed request or an empty answer counts as "no siege" and
            // ends the loop.
            Response.Siege responseSiege = null;
            var request = SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersSiegeGetCurrent((value) =>
            {
                if (value != null && value.id > 0)
                {
                    responseSiege = value;
                }
            }, null);

            while (!request.isDone)
            {
                yield return null;
            }
            yield return null;

            if (responseSiege == null || responseSiege.id != SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Id)
            {
                break;
            }

            yield return new WaitForSeconds(30);
        }

        if (networkProcessCoroutine != null)
        {
            StopCoroutine(networkProcessCoroutine);
        }
        networkProcessCoroutine = StartCoroutine(NetworkProcess());
    }
    /// <summary>
    /// Same polling as EndSiegeProcess, for events. Before each poll it waits a random whole number
    /// of seconds from min up to but not including max of the reward timing config.
    /// </summary>
    IEnumerator EndEventProcess()
    {
        while (true)
        {
            Response.Event responseEvent = null;
            int waitTime = UnityEngine.Random.Range(SingletonScriptableObject<GameConfig>.Instance.minEventGettingRewardTime, SingletonScriptableObject<GameConfig>.Instance.maxEventGettingRewardTime);
            yield return new WaitForSeconds(waitTime);
            var request = SingletonMonoBehaviour<NetworkController>.Instance.GetCurrentEvent((value) =>
            {
                if (value != null && value.event_id > 0)
                {
                    responseEvent = value;
                }
            }, null);

            while (!request.isDone)
            {
                yield return null;
            }
            yield return null;

            if (responseEvent == null || responseEvent.event_id != SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Id)
            {
                break;
            }
            yield return new WaitForSeconds(30);
        }
        if (networkProcessCoroutine != null)
        {
            StopCoroutine(networkProcessCoroutine);
        }
        networkProcessCoroutine = StartCoroutine(NetworkProcess());
    }

    /// <summary>
    /// Applies the player's clan membership. A clan id above 0 stores the role flags, the clan and
    /// its co-owner. A building id above 0 loads that building and refreshes each effect it grants.
    /// Otherwise building parameters are cleared and TotalDPS refreshed.
    /// </summary>
    IEnumerator ReceivingClanMember()
    {
        var request = SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersGetClan((value) =>
        {
            if (value.clan.id > 0)
            {
                SingletonMonoBehaviour<ClanManager>.Instance.IsOwner = value.is_owner;
                SingletonMonoBehaviour<ClanManager>.Instance.IsCoowner = value.is_co_owner;
                SingletonMonoBehaviour<ClanManager>.Instance.SetClanMember(value.clan);
                SingletonMonoBehaviour<ClanManager>.Instance.CoOwner = value.clan.co_owner;
                if (value.clan.building_id > 0)
                {
                    SingletonResources<DataCenter>.Instance.BuildingManager.UpdateParams(value.clan.building_id);
                    foreach (Effect effect in SingletonResources<DataCenter>.Instance.BuildingManager.OwnedBuilding.buildingInfo.effects)
                    {
                        SingletonResources<DataCenter>.Instance.RefreshData(effect.type);
                    }
                }
                else
                {
                    SingletonResources<DataCenter>.Instance.BuildingManager.UpdateParams(null);
                    SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.TotalDPS);
                }

                // Clan skills are recomputed and tap damage refreshed after membership changes,
                // since either may depend on the clan.
                SingletonResources<DataCenter>.Instance.ClanSkillManager.UpdateSkills();
                SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.TapDamage);
            }
            else
            {
                // Without a clan, roles, clan, building and skills are cleared and TotalDPS
                // refreshed, so no clan bonus stays applied.
                SingletonMonoBehaviour<ClanManager>.Instance.IsOwner = false;
                SingletonMonoBehaviour<ClanManager>.Instance.IsCoowner = false;
                SingletonMonoBehaviour<ClanManager>.Instance.SetClanMember(null);
                SingletonResources<DataCenter>.Instance.BuildingManager.CleanParams();
                SingletonResources<DataCenter>.Instance.ClanSkillManager.UpdateSkills();
                SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.TotalDPS);
            }
        }, null);

        while (!request.isDone)
        {
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Loads the clan's alliance. Codes 446 and 429 are treated as having no alliance and show no
    /// message, while other codes report the error.
    /// </summary>
    IEnumerator ReceivingAlliance()
    {
        var request = SingletonMonoBehaviour<NetworkController>.Instance.AllianceGet((value) =>
        {
            SingletonMonoBehaviour<AllianceManager>.Instance.SetAlliance(value);
        }, (code, message) => {
            if (code == 446 || code == 429)
            {
                SingletonMonoBehaviour<AllianceManager>.Instance.SetAlliance(null);
            }
            else
            {
                MessageWindow errorMessageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                errorMessageWindow.onClickOkButton = () =>
                {
                    errorMessageWindow.Hide(true);
                };
                errorMessageWindow.Show(Localization.Instance.Get("error_" + code), true);
            }
        });

        while (!request.isDone)
        {
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Stores the current siege or null. The siege button is shown with its status only when the
    /// player has joined and the siege has not ended, and hidden otherwise.
    /// </summary>
    IEnumerator ReceivingCurrentSiege()
    {
        var request = SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersSiegeGetCurrent((value) =>
        {
            if (value != null && value.id > 0)
            {
                SingletonResources<DataCenter>.Instance.SiegeManager.SetSiege(new Siege(value));
            }
            else
            {
                SingletonResources<DataCenter>.Instance.SiegeManager.SetSiege(null);
            }
        }, null);
        while (!request.isDone)
        {
            yield return null;
        }
        yield return null;

        if (SingletonResources<DataCenter>.Instance.SiegeManager.CheckIsJoin() && SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Status != E_SiegeStatus.End)
        {
            InterfaceController.Instance.SiegeButton.Show();
            InterfaceController.Instance.SiegeButton.ApplyStatus(SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Status);
        }
        else
        {
            InterfaceController.Instance.SiegeButton.Hide();
        }

        yield return null;
    }

    /// <summary>
    /// Stores the current clan dungeon. An error closes any loading window and shows the error
    /// message.
    /// </summary>
    IEnumerator ReceivengCurrentClanDungeon()
    {
        var request = SingletonMonoBehaviour<NetworkController>.Instance.GetCurrentClanDungeon((value) =>
        {
            SingletonResources<DataCenter>.Instance.ClanDungeonManager.SetClanDungeon(new ClanDungeon(value));
        }, (code, message) =>
        {
            WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });

        while (!request.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Public so that other screens can reload the daily activity bonuses. A failure is ignored
    /// because no error callback is given.
    /// </summary>
    public IEnumerator ReceivingDailyActivity()
    {
        var request = SingletonMonoBehaviour<NetworkController>.Instance.GetDailyActivity((data) =>
        {
            SingletonResources<DataCenter>.Instance.ActivityBonusManager.SetActivityBonuses(data);
        }, null);

        while (!request.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Fetches the result of the last siege. A missing result or siege id 0 means there is nothing
    /// to claim. The numeric reward type indexes SiegeManager.SiegeRewards to pick the gift.
    /// </summary>
    IEnumerator ReceivingSiegeReward()
    {
        Response.SiegeResultData siegeResultData = null;
        var query = SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersSiegeGetResult((value) =>
        {
            siegeResultData = value;
        }, null);
        while (!query.isDone)
        {
            yield return null;
        }
        yield return null;

        if (siegeResultData == null || siegeResultData.siege_id == 0)
        {
            yield break;
        }

        Building building = SingletonResources<DataCenter>.Instance.BuildingManager.GetBuilding(siegeResultData.building_id);
        Gift gift = SingletonResources<DataCenter>.Instance.SiegeManager.SiegeRewards[(int)siegeResultData.reward_type];

        // Winners first see the victory window for the building, and the coroutine waits until it
        // closes before offering the gift.
        if (siegeResultData.reward_type == E_SiegeRewardType.Winner)
        {
            SiegeVictoryWindow victoryWindow = WindowManager.Instance.GetWindow<SiegeVictoryWindow>();
            victoryWindow.onClickOkButton = () =>
            {
                victoryWindow.Hide(true);
            };
            victoryWindow.Show(building, true);
            while (victoryWindow.IsShow())
            {
                yield return null;
            }
        }

        GiftChestWindow giftWindow = WindowManager.Instance.GetWindow<GiftChestWindow>();
        // The gift is credited only after the server confirms the claim. Closing the window
        // without pressing the button never tells the server.
        giftWindow.onClickGetButton = () =>
        {
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersSiegeGotReward(siegeResultData.siege_id, () =>
            {
                CollectGift(gift);
                loadingWindow.Hide(false);
                giftWindow.Hide(true);
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
        };
        giftWindow.Show(gift, Localization.Instance.Get("msg_siege_gift_" + siegeResultData.reward_type), true);
        while (giftWindow.IsShow())
        {
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Stores the current event or null. The event button is shown only for an event that has not
    /// ended while no siege is in Start status. During a running siege the button is left
    /// untouched.
    /// </summary>
    IEnumerator ReceivingCurrentEvent()
    {
        var getCurrentEvent = SingletonMonoBehaviour<NetworkController>.Instance.GetCurrentEvent((value) =>
        {
            if (value != null && value.event_id > 0)
            {
                SingletonResources<DataCenter>.Instance.EventManager.SetEvent(new MyEvent(value));
            }
            else
            {
                SingletonResources<DataCenter>.Instance.EventManager.SetEvent(null);
            }
        }, null);
        while (!getCurrentEvent.isDone)
        {
            yield return null;
        }
        yield return null;

        MyEvent myEvent = SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent;
        if (myEvent != null && myEvent.EventStatus != E_EventStatus.End)
        {
            if (SingletonResources<DataCenter>.Instance.SiegeManager.Siege == null || SingletonResources<DataCenter>.Instance.SiegeManager.Siege.Status != E_SiegeStatus.Start)
            {
                InterfaceController.Instance.EventButton.Show();
                InterfaceController.Instance.EventButton.ApplyStatus(myEvent.EventStatus);
            }
        }
        else
        {
            InterfaceController.Instance.EventButton.Hide();
        }
    }

    /// <summary>
    /// Shows one reward window per finished event, waiting for each to close. Reward type numbers
    /// are cast to E_GiftCurrency to build the gifts.
    /// </summary>
    IEnumerator ReceivingEventRewards()
    {
        List<Response.Reward> responseRewards = null;
        var getEventRewards = SingletonMonoBehaviour<NetworkController>.Instance.GetEventResults((value) =>
        {
            responseRewards = new List<Response.Reward>(value);
        }, null);
        while (!getEventRewards.isDone)
        {
            yield return null;
        }
        yield return null;

        if (responseRewards == null)
        {
            yield break;
        }
        foreach (Response.Reward responseReward in responseRewards)
        {
            Gift[] eventRewards = new Gift[responseReward.rewards.Length];
            for (int i = 0; i < eventRewards.Length; i++)
            {
                eventRewards[i] = new Gift((E_GiftCurrency)responseReward.rewards[i].reward_type, responseReward.rewards[i].value);
            }
            EventRewardWindow giftWindow = WindowManager.Instance.GetWindow<EventRewardWindow>();
            giftWindow.onClickGetButton = () =>
            {
                LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                loadingWindow.Show(false);
                // Gifts are credited and the rank is raised only after the server confirms the
                // claim for that event id.
                SingletonMonoBehaviour<NetworkController>.Instance.GotEventReward(responseReward.event_id, () =>
                {
                    CollectGift(eventRewards);
                    loadingWindow.Hide(false);
                    giftWindow.Hide(true);
                    onEventRankReceived?.Invoke(responseReward.rank);
                }, (code, message) =>
                        {
                            loadingWindow.Hide(false);
                            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                            messageWindow.onClickOkButton = () =>
                            {
                                messageWindow.Hide(true);
                            };
                            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                        });
            };
            giftWindow.Show(responseReward.rank, eventRewards, true);
            while (giftWindow.IsShow())
            {
                yield return null;
            }

            // Raised after each result window closes, whether or not the reward was claimed.
            onEventCompleted?.Invoke();
        }
    }




    /// <summary>
    /// Fetches pending server gifts, logs them, and shows them one at a time. Each is credited only
    /// after UseGift succeeds for its id. Gain points added by the gifts are distributed at the
    /// end.
    /// </summary>
    IEnumerator ReceivingNetworkGifts()
    {
        List<Response.Gift> responseGifts = null;
        var queryGetGifts = SingletonMonoBehaviour<NetworkController>.Instance.GetGifts((value) =>
        {
            foreach (Response.Gift responseGift in value)
            {
                Debug.LogFormat("{0} {1} {2} {3}", responseGift.id, responseGift.gift_type, responseGift.currency, responseGift.value);
            }
            responseGifts = new List<Response.Gift>(value);
        }, (code, message) =>
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(false);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), false);
        });
        while (!queryGetGifts.isDone)
        {
            yield return null;
        }
        yield return null;

        if (responseGifts == null)
        {
            yield break;
        }

        foreach (Response.Gift responseGift in responseGifts)
        {
            Gift gift = new Gift(responseGift.currency, responseGift.value);
            GiftWindow giftWindow = WindowManager.Instance.GetWindow<GiftWindow>();
            giftWindow.onClickGetButton = () =>
            {
                LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                loadingWindow.Show(false);
                SingletonMonoBehaviour<NetworkController>.Instance.UseGift(responseGift.id, () =>
                {
                    CollectGift(gift);
                    loadingWindow.Hide(false);
                    giftWindow.Hide(true);
                }, (code, message) =>
                        {
                            loadingWindow.Hide(false);
                            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                            messageWindow.onClickOkButton = () =>
                            {
                                messageWindow.Hide(true);
                            };
                            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                        });
            };
            giftWindow.Show(gift, Localization.Instance.Get("response_gift_type_" + ((int)responseGift.gift_type).ToString()), true);
            while (giftWindow.IsShow())
            {
                yield return null;
            }
        }

        if (SingletonResources<DataCenter>.Instance.CachedGainPoint > 0)
        {
            yield return StartCoroutine(DistributeGainPoint());
        }
    }

    /// <summary>
    /// Offers locally defined limited rewards that are not yet collected and whose window contains
    /// the network time. Both ends are exclusive: a reward starting exactly now is not offered.
    /// </summary>
    IEnumerator ReceivingLimitedRewards()
    {
        LimitedReward[] limitedRewards = SingletonResources<DataCenter>.Instance.LimitedRewardManager.LimitedRewards;
        List<LimitedReward> bufferLimitedRewards = new List<LimitedReward>();
        for (int i = 0; i < limitedRewards.Length; i++)
        {
            if (limitedRewards[i].IsCollected == false)
            {
                if (SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks > limitedRewards[i].startTicks)
                {
                    if (SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks < limitedRewards[i].endTicks)
                    {
                        bufferLimitedRewards.Add(limitedRewards[i]);
                    }
                }
            }
        }

        while (bufferLimitedRewards.Count > 0)
        {
            LimitedReward bufferLimitedReward = bufferLimitedRewards[0];

            GiftWindow giftWindow = WindowManager.Instance.GetWindow<GiftWindow>();
            // No server call here. The reward is credited, marked collected and saved. Closing the
            // window another way leaves it to be offered on the next run.
            giftWindow.onClickGetButton = () =>
            {
                giftWindow.Hide(true);
                CollectGift(bufferLimitedReward.gifts);
                bufferLimitedReward.IsCollected = true;
                PlayerPrefs.Save();
            };
            giftWindow.Show(bufferLimitedReward.gifts, Localization.Instance.Get("limited_reward_desc_" + bufferLimitedReward.id), true);
            while (giftWindow.IsShow())
            {
                yield return null;
            }
            bufferLimitedRewards.RemoveAt(0);
        }
    }

    /// <summary>
    /// Fetches today's clan gift and shows each gift in it. Each claim calls
    /// ClansMembersGotClanGift, which takes no id, before crediting that gift.
    /// </summary>
    IEnumerator ReceivingClanGift()
    {
        ClanGift clanGift = null;
        var queryGetClanGift = SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersGetClanGift((value) =>
        {
            clanGift = SingletonResources<DataCenter>.Instance.ClanGiftManager.GetClanGift(value);
        }, null);
        while (!queryGetClanGift.isDone)
        {
            yield return null;
        }

        yield return null;

        if (clanGift == null)
            yield break;

        foreach (Gift gift in clanGift.gifts)
        {
            GiftWindow giftWindow = WindowManager.Instance.GetWindow<GiftWindow>();
            giftWindow.onClickGetButton = () =>
            {
                LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                loadingWindow.Show(false);
                SingletonMonoBehaviour<NetworkController>.Instance.ClansMembersGotClanGift(() =>
                {
                    CollectGift(gift);
                    loadingWindow.Hide(false);
                    giftWindow.Hide(true);
                }, (code, message) =>
                        {
                            loadingWindow.Hide(false);
                            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                            messageWindow.onClickOkButton = () =>
                            {
                                messageWindow.Hide(true);
                            };
                            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                        });
            };
            giftWindow.Show(gift, Localization.Instance.Get("msg_clan_gift"), true);
            while (giftWindow.IsShow())
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Turns the last clan dungeon result into a gift via ClanDungeonManager.GetGift, based on the
    /// damage dealt. With no gift nothing is shown. The claim sends the dungeon id from the
    /// response.
    /// </summary>
    IEnumerator ReceivengClanDungeonReward()
    {
        Gift gift = null;
        int dungeon_id = -1;
        var queryGetRewards = SingletonMonoBehaviour<NetworkController>.Instance.GetDungeonClanResult((value) =>
        {
            if (value != null)
            {
                dungeon_id = value.clan_dungeon_id;
                gift = SingletonResources<DataCenter>.Instance.ClanDungeonManager.GetGift(value.damage);
            }
        }, (code, message) =>
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(false);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), false);
        });
        while (!queryGetRewards.isDone)
        {
            yield return null;
        }
        yield return null;

        if (gift == null)
        {
            yield break;
        }

        GiftWindow giftWindow = WindowManager.Instance.GetWindow<GiftWindow>();
        giftWindow.onClickGetButton = () =>
        {
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ClanDungeonGotReward(dungeon_id, () =>
            {
                CollectGift(gift);
                loadingWindow.Hide(false);
                giftWindow.Hide(true);
            }, (code, message) =>
            {
                loadingWindow.Hide(false);
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
        };
        giftWindow.Show(gift, Localization.Instance.Get("clan_dungeon_reward_window"), true);
        while (giftWindow.IsShow())
        {
            yield return null;
        }
    }

    /// <summary>
    /// Public entry point that starts distribution only when cached gain points exist.
    /// </summary>
    public void StartDistributeGainPoint()
    {
        if (SingletonResources<DataCenter>.Instance.CachedGainPoint > 0)
        {
            StartCoroutine(DistributeGainPoint());
        }
    }

    /// <summary>
    /// Gives each cached gain point to a random supporter id from 0 up to supporterCount. ids lists
    /// each supporter hit once in order of first hit, previousValues holds its GainPoint before
    /// this run, and currentValues counts points per id. For example, three points landing on 4, 1,
    /// 4 give ids [4,1] and currentValues [2,1].
    /// </summary>
    private IEnumerator DistributeGainPoint()
    {
        List<int> ids = new List<int>();
        List<int> previousValues = new List<int>();
        List<int> currentValues = new List<int>();
        for (int i = 0; i < SingletonResources<DataCenter>.Instance.CachedGainPoint; i++)
        {
            int id = UnityEngine.Random.Range(0, SingletonScriptableObject<GameConfig>.Instance.supporterCount);
            if (!ids.Contains(id))
            {
                ids.Add(id);
                currentValues.Add(0);
                previousValues.Add(SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].GainPoint);
            }
            currentValues[ids.IndexOf(id)]++;
            SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].GainPoint++;
        }

        // The cache is cleared and saved before the window opens, so leaving the game while it is
        // shown cannot hand the points out twice.
        SingletonResources<DataCenter>.Instance.CachedGainPoint = 0;
        PlayerPrefs.Save();
        SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.SupportersDamage);
        GainPointWindow gainPointWindow = WindowManager.Instance.GetWindow<GainPointWindow>();
        gainPointWindow.onClickCloseButton = () =>
        {
            gainPointWindow.Hide(true);
        };
        gainPointWindow.Show(ids.ToArray(), previousValues.ToArray(), currentValues.ToArray(), true);
        while (gainPointWindow.IsShow())
        {
            yield return null;
        }
    }

    /// <summary>
    /// Uploads the event score. IsSyncScore is set only on success, so the sync loop in
    /// NetworkProcess keeps retrying until it succeeds.
    /// </summary>
    IEnumerator QuerySetEventScore(int eventId, int score)
    {
        var setScoreEvent = SingletonMonoBehaviour<NetworkController>.Instance.SetScoreEvent(score, eventId, () =>
        {
            SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.IsSyncScore = true;
        }, null);
        while (!setScoreEvent.isDone)
        {
            yield return null;
        }
        yield return null;
    }

    // Artifact levels changed on the device, with the balances they changed, go to the server before it is read again.
    IEnumerator QuerySyncScrolls()
    {
        // Each artifact is sent as its id and Level, normal ones and special ones in separate
        // lists, together with the current balances as JSON. UpgradeArtifact and
        // UpgradeSpecialArtifact clear IsScrollsSync, and only a successful upload sets it again.
        DataCenter dataCenter = SingletonResources<DataCenter>.Instance;
        if (dataCenter.IsScrollsSync)
        {
            yield break;
        }
        Response.UserScrolls scrolls = new Response.UserScrolls
        {
            normal = Array.ConvertAll(dataCenter.ArtifactManager.Artifacts, a => new Response.Scroll { scroll_type = a.id, scroll_level = a.Level }),
            portal = Array.ConvertAll(dataCenter.ArtifactManager.SpecialArtifacts, a => new Response.Scroll { scroll_type = a.id, scroll_level = a.Level })
        };
        string currencies = JsonUtility.ToJson(new Response.UserCurrencies { crystals = dataCenter.Crystals, fragments = dataCenter.Fragments, potions = dataCenter.TimeTravelPotion, medals = dataCenter.EventPoint });
        var syncScrolls = SingletonMonoBehaviour<NetworkController>.Instance.SyncScrolls(currencies, JsonUtility.ToJson(scrolls), () =>
        {
            dataCenter.IsScrollsSync = true;
        }, null);
        while (!syncScrolls.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Uploads the highest stage. Statistics.IsSyncHighestStage becomes true only on success, so
    /// NextStage raising it again makes the loop resend.
    /// </summary>
    IEnumerator QuerySetHighStage(int stage)
    {
        var setHighStage = SingletonMonoBehaviour<NetworkController>.Instance.SetHighStage(stage, () =>
        {
            Statistics.IsSyncHighestStage = true;
        }, null);
        while (!setHighStage.isDone)
        {
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Loads profile fields, premium end time and cheat flags from the server. IsPremiumRequested
    /// is set at the end, which releases the wait in UpdatingPremium.
    /// </summary>
    IEnumerator QueryGetUser()
    {
        var getUserRequest = SingletonMonoBehaviour<NetworkController>.Instance.GetUser((value) =>
        {
            User.Nickname = value.name;
            User.SocialName = value.social_name;
            User.IsChatBanned = value.block_chat;
            SingletonResources<DataCenter>.Instance.PremiumEndingTime = value.last_premium_account_time.UnixTimeToDateTime();
            // A local premium flag whose server end time has passed triggers purchasing
            // initialisation. That leads through OnPurchaseInitialized to a fresh subscription
            // check.
            if (SingletonResources<DataCenter>.Instance.IsPremium && SingletonResources<DataCenter>.Instance.PremiumEndingTime < SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime)
            {
                SingletonMonoBehaviour<PurchaseHandler>.Instance.InitializePurchasing();
            }
            // Premium is on only while the server's end time is later than the network clock. The
            // premium offer button is then hidden.
            if (SingletonResources<DataCenter>.Instance.PremiumEndingTime > SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime)
            {
                SingletonResources<DataCenter>.Instance.IsPremium = true;
                SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.AllDamage);
                InterfaceController.Instance.PremiumButton.gameObject.SetActive(false);
            }
            else
            {
                SingletonResources<DataCenter>.Instance.IsPremium = false;
            }
            SingletonResources<DataCenter>.Instance.IsPremiumRequested = true;
            // Server cheat state replaces the local one. IsSync true keeps the loop from sending a
            // report for it.
            CheatController.IsCheat = value.is_cheat;
            CheatController.IsSync = true;
            GameSettings.LockPrivateMessages = value.block_pm;
        }, null);
        while (!getUserRequest.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Reads the cheat flag from the server, marks it synced and saves prefs.
    /// </summary>
    IEnumerator QueryGetCheatUser()
    {
        var getCheatUser = SingletonMonoBehaviour<NetworkController>.Instance.GetCheatUser((value) =>
        {
            CheatController.IsCheat = value;
            CheatController.IsSync = true;
            PlayerPrefs.Save();
        }, null);
        while (!getCheatUser.isDone)
        {
            yield return null;
        }
        yield return null;
    }


    /// <summary>
    /// Reports the three CheatController counters. IsSync is set only on success, so the sync loop
    /// retries while it stays false.
    /// </summary>
    IEnumerator QuerySetCheatUser()
    {
        var setCheatUser = SingletonMonoBehaviour<NetworkController>.Instance.SetCheatUser(CheatController.ObscuredCheatCount, CheatController.InjectionCount, CheatController.SpeedHackCount, () =>
        {
            CheatController.IsSync = true;
            PlayerPrefs.Save();
        }, null);
        while (!setCheatUser.isDone)
        {
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// When CheckAppVersion rejects the running Application.version, it switches to the
    /// LoadingScene. On error, OK starts a fresh check in its own coroutine, while the waiting
    /// caller has already moved on.
    /// </summary>
    IEnumerator QueryGetAppVersion()
    {
        var checkAppVersion = SingletonMonoBehaviour<NetworkController>.Instance.GetAppVersion((value) =>
        {
            if (!SingletonScriptableObject<GameConfig>.Instance.CheckAppVersion(value, Application.version))
            {
                SceneController.Instance.LoadScene("Scenes/LoadingScene");
            }
        }, (code, message) =>
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(false);
                StartCoroutine(QueryGetAppVersion());
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), false);
        });
        while (!checkAppVersion.isDone)
        {
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Stores the dungeon opening time from the server in the static
    /// DungeonManager.TimeToOpenDungeon.
    /// </summary>
    IEnumerator ReceivingDungeonTime()
    {
        var request = SingletonMonoBehaviour<NetworkController>.Instance.GetDungeonTime((value) =>
        {
            DungeonManager.TimeToOpenDungeon = value.time;
        }, (code, message) =>
        {
            WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
        while (!request.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Sends the stored invite code and clears it only on success, so a failed send is repeated
    /// next run. Then, with a social account, pending gifts are fetched, or otherwise a message
    /// asks for one.
    /// </summary>
    public IEnumerator QuerySendInviteCode()
    {
        var request = SingletonMonoBehaviour<NetworkController>.Instance.SetInviteCode(SingletonResources<DataCenter>.Instance.InviteCode, () =>
        {
            SingletonResources<DataCenter>.Instance.InviteCode = null;
        }, null);
        while (!request.isDone)
        {
            yield return null;
        }

        if (!String.IsNullOrEmpty(User.SocialToken))
        {
            yield return StartCoroutine(ReceivingNetworkGifts());
        }
        else
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("msg_get_link_wo_social"), true);
        }
    }

    /// <summary>
    /// Once a second: reports DPS, resets the hero damage accumulator and counts one second of play
    /// today. Then, once the basic tutorial is complete or past step 9, it checks the offline
    /// bonus.
    /// </summary>
    private void UpdateEverySecond()
    {
        onTotalDPSUpdated?.Invoke(SingletonResources<DataCenter>.Instance.CurrentSupportsDamage + totalDPS);
        totalDPS = 0;
        SingletonResources<DataCenter>.Instance.InGameTodayTime += 1;
        if (TutorialController.IsCompleteBasicTutorial == false &&
            TutorialController.Step < 10)
        {
            return;
        }
        if (CheckOfflineBonus())
        {
            InterfaceController.Instance.ActiveOfflineBonusButton(true);
        }
    }

    /// <summary>
    /// Advances the stage and swaps the location when the new stage starts one and location changes
    /// are enabled. Highest stage, event score and achievement follow, and listeners are told last.
    /// </summary>
    void NextStage()
    {
        SingletonResources<DataCenter>.Instance.StageManager.NextStage();
        locationID = SingletonResources<DataCenter>.Instance.StageManager.GetSwapLocationId(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);
        if (locationID >= 0 && GameSettings.ChangeLocation)
        {
            SingletonMonoBehaviour<ObjectManager>.Instance.SwapLocation(locationID);
        }

        InterfaceController.Instance.StageInfoView.SetStage(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);

        // A new record marks the highest stage unsynced, so the NetworkProcess loop uploads it.
        if (Statistics.HighestStage < SingletonResources<DataCenter>.Instance.StageManager.CurrentStage)
        {
            Statistics.HighestStage = SingletonResources<DataCenter>.Instance.StageManager.CurrentStage;
            Statistics.IsSyncHighestStage = false;
        }

        // For a stage-type event the score becomes the stage, only if that is higher, and is
        // marked for upload.
        if (SingletonResources<DataCenter>.Instance.EventManager.CheckSetScore(E_EventType.Stage) && SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Score < SingletonResources<DataCenter>.Instance.StageManager.CurrentStage)
        {
            SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Score = SingletonResources<DataCenter>.Instance.StageManager.CurrentStage;
            SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.IsSyncScore = false;
        }

        SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(2, Statistics.HighestStage);

        onStageChanged?.Invoke(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);
    }

    /// <summary>
    /// Throttles supporter attack sounds to one every 0.2 s, then applies the damage as a supporter
    /// attack. OnEnemyAttacked does not add this type to totalDPS.
    /// </summary>
    public void SupporterAttack(int supporterId, double damage)
    {
        if (supporterSoundFactor > 0.2f)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("SupporterAttack_" + supporterId);
            supporterSoundFactor = 0;
        }
        SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked(damage, E_AttackType.Supporters);
    }

    /// <summary>
    /// Turret damage is the current hero damage scaled by the turret's DamageModifier.
    /// </summary>
    void TurretAttack()
    {
        SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked(SingletonResources<DataCenter>.Instance.CurrentHeroDamage * SingletonMonoBehaviour<ObjectManager>.Instance.Turret.DamageModifier, E_AttackType.Turret);
    }

    /// <summary>
    /// Each tap first drops enemy gold scaled by GoldTapModifier when skill 6 is running, in 2 or 3
    /// coins. It then hits for hero damage times a random critical multiplier.
    /// </summary>
    void TapAttack()
    {
        if (SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldTapModifier > 0)
        {
            DropGold(SingletonResources<DataCenter>.Instance.CurrentEnemy.Gold * SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldTapModifier, UnityEngine.Random.Range(2, 4));
        }

        E_AttackType attackType = E_AttackType.Normal;
        // A multiplier above 1 counts as a critical hit and feeds achievement 13. Exactly 1 is a
        // normal hit.
        float damageValue = SingletonResources<DataCenter>.Instance.CriticalDamageModifierRandom;
        if (damageValue > 1)
        {
            attackType = E_AttackType.Critical;
            Statistics.CriticalHit++;
            SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(13, Statistics.CriticalHit);
        }
        SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked(SingletonResources<DataCenter>.Instance.CurrentHeroDamage * damageValue, attackType);
        Statistics.TapAllTimes++;
        SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(8, Statistics.TapAllTimes);
        SingletonMonoBehaviour<ObjectManager>.Instance.Hero.PlayAttack();
    }

    /// <summary>
    /// Hides the weak point and hits for WeakPointDamage times a random critical multiplier. A
    /// SpecialBoss always takes exactly 1 damage, whatever the hero's stats.
    /// </summary>
    public void WeakPointAttack()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("WeakPointAttack");
        weakPointGenerator.HideWeakPoint();
        if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType != E_EnemyType.SpecialBoss)
        {
            float damageValue = SingletonResources<DataCenter>.Instance.CriticalDamageModifierRandom;
            SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked(SingletonResources<DataCenter>.Instance.HeroData.WeakPointDamage * damageValue, E_AttackType.WeakPoint);
        }
        else
        {
            SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked(1, E_AttackType.WeakPoint);
        }
        Statistics.WeakPointHit++;
        SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(15, Statistics.WeakPointHit);
        onClickWeakPoint?.Invoke();
    }

    /// <summary>
    /// Records which event boss point was tapped. A completed sequence kills the boss at once, and
    /// a failed one stops point generation and fails the boss.
    /// </summary>
    public void EventPointTap(int index)
    {
        eventBossPointGenerator.HideWeakPoint(index);
        SingletonResources<DataCenter>.Instance.EventBossManager.SetPointIndex(index);
        if (SingletonResources<DataCenter>.Instance.EventBossManager.IsComplete)
        {
            SingletonResources<DataCenter>.Instance.CurrentEnemy.InstantlyKill();
        }
        else if (SingletonResources<DataCenter>.Instance.EventBossManager.IsFail)
        {
            eventBossPointGenerator.StopGenerate();
            FailToKillBoss();
        }
    }

    /// <summary>
    /// Does nothing unless the robot is interactable. An ads-gated effect opens its ads window and
    /// returns the robot to idle. Otherwise a skill effect first fires a bullet toward that skill's
    /// button, then the bonus is applied and the robot hides.
    /// </summary>
    void ClickRobot()
    {
        if (SingletonMonoBehaviour<ObjectManager>.Instance.Robot.Interactable)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("ClickRobot");
            RobotEffect robotEffect = SingletonResources<DataCenter>.Instance.GetRandomRobotEffect();
            if (robotEffect.isPerAds)
            {
                InterfaceController.Instance.ShowRobotEffectAdsWindow(robotEffect.id);
                SingletonMonoBehaviour<ObjectManager>.Instance.Robot.Idle();
            }
            else
            {
                if (robotEffect.activeSkillId >= 0)
                {
                    ObjectPool.Spawn(bulletPrefab).GetComponent<Bullet>().Init(SingletonMonoBehaviour<ObjectManager>.Instance.Robot.GetPosition(), InterfaceController.Instance.GetActiveSkillPosition(robotEffect.activeSkillId), 2.0f);
                }
                Instance.CollectRobotBonus(robotEffect.id);
                SingletonMonoBehaviour<ObjectManager>.Instance.Robot.Hide(true);
            }
        }
    }

    /// <summary>
    /// Gold is multiplied by 1 + GoldDropModifier and rounded up, then added to CachedGold until
    /// the coins are collected. A zero position means the enemy position, so gold can never be
    /// dropped at the origin.
    /// </summary>
    public void DropGold(double value, int count, Vector3 position = new Vector3())
    {
        if (position == new Vector3())
        {
            position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
        }
        value = Math.Ceiling(value * (1 + SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldDropModifier));
        SingletonResources<DataCenter>.Instance.CachedGold += value;
        if (GameSettings.DropCurrency)
        {
            // The value is split into count equal coins, with the remainder passed along
            // separately. For example, 103 in 10 coins is 10 each plus 3. A value of 5 asked for 8
            // coins becomes 5 coins of 1.
            if (count > value)
            {
                count = (int)value;
            }
            double remain = (value % count);
            double currencyValue = (value - remain) / count;
            DropController.Instance.Drop(E_Currency.Gold, currencyValue, count, position, remain);
        }
        else
        {
            // With drops turned off in settings, the gold is credited at once, and ChangeGold also
            // takes it back out of the cache.
            ChangeGold(value);
        }
    }

    /// <summary>
    /// Same split as DropGold but with no multiplier. It defaults to 10 pieces and caches crystals
    /// until collected.
    /// </summary>
    public void DropCrystals(long value, int count = 10, Vector3 position = new Vector3())
    {
        if (position == new Vector3())
        {
            position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
        }
        SingletonResources<DataCenter>.Instance.CachedCrystals += value;
        if (GameSettings.DropCurrency)
        {
            if (count > value)
            {
                count = (int)value;
            }
            long remain = (value % count);
            long currencyValue = (value - remain) / count;
            DropController.Instance.Drop(E_Currency.Crystal, currencyValue, count, position, remain);
        }
        else
        {
            ChangeCrystals(value);
        }
    }

    /// <summary>
    /// The quest item id travels in the drop's value field, with no remainder. With drops off, the
    /// item is collected at once.
    /// </summary>
    public void DropQuestItem(int id, int count, Vector3 position = new Vector3())
    {
        if (position == new Vector3())
        {
            position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
        }
        if (GameSettings.DropCurrency)
        {
            DropController.Instance.Drop(E_Currency.QuestItem, id, count, position, 0, false);
        }
        else
        {
            CollectQuestItem(id);
        }
    }

    /// <summary>
    /// Same split as DropCrystals, for fragments. Achievement progress is handled by
    /// ChangeFragments once collected.
    /// </summary>
    public void DropFragments(long value, int count = 10, Vector3 position = new Vector3())
    {
        if (position == new Vector3())
        {
            position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
        }
        SingletonResources<DataCenter>.Instance.CachedFragments += value;
        if (GameSettings.DropCurrency)
        {
            if (count > value)
            {
                count = (int)value;
            }
            long remain = (value % count);
            long currencyValue = (value - remain) / count;
            DropController.Instance.Drop(E_Currency.Fragment, currencyValue, count, position, remain);
        }
        else
        {
            ChangeFragments(value);
        }
    }

    /// <summary>
    /// Likes are dropped whatever the DropCurrency setting, since no direct branch exists. Example:
    /// value 1 with count 1 gives one drop of 1.
    /// </summary>
    public void DropLike(int value, int count = 1, Vector3 position = new Vector3())
    {
        if (position == new Vector3())
        {
            position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
        }
        SingletonResources<DataCenter>.Instance.CachedLikes += value;
        if (count > value)
        {
            count = value;
        }
        int remain = (value % count);
        int currencyValue = (value - remain) / count;
        DropController.Instance.Drop(E_Currency.Like, currencyValue, count, position, remain);
    }

    /// <summary>
    /// Same split as the other drops, for event points, with one piece by default.
    /// </summary>
    public void DropEventPoints(int value, int count = 1, Vector3 position = new Vector3())
    {
        if (position == new Vector3())
        {
            position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
        }
        SingletonResources<DataCenter>.Instance.CachedEventPoint += value;
        if (GameSettings.DropCurrency)
        {
            if (count > value)
            {
                count = value;
            }
            int remain = (value % count);
            int currencyValue = (value - remain) / count;
            DropController.Instance.Drop(E_Currency.EventPoint, currencyValue, count, position, remain);
        }
        else
        {
            ChangeEventPoint(value);
        }
    }

    /// <summary>
    /// Same split as the other drops, for time travel potions. Collecting them later goes through
    /// ChangeTimeTravelPotion.
    /// </summary>
    public void DropTimeTravelPotion(int value, int count = 1, Vector3 position = new Vector3())
    {
        if (position == new Vector3())
        {
            position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
        }
        SingletonResources<DataCenter>.Instance.CachedTimeTravelPotion += value;
        if (GameSettings.DropCurrency)
        {
            if (count > value)
            {
                count = value;
            }
            int remain = (value % count);
            int currencyValue = (value - remain) / count;
            DropController.Instance.Drop(E_Currency.TimeTravelPotion, currencyValue, count, position, remain);
        }
        else
        {
            ChangeTimeTravelPotion(value);
        }
    }

    /// <summary>
    /// Picks a random letter index from 0 up to the number of letters, and drops it or collects it
    /// at once.
    /// </summary>
    public void DropLetter(Vector3 position = new Vector3())
    {
        if (position == new Vector3())
        {
            position = SingletonScriptableObject<GameConfig>.Instance.enemyPosition;
        }
        int id = UnityEngine.Random.Range(0, SingletonResources<DataCenter>.Instance.InventoryManager.Letters.Length);
        if (GameSettings.DropCurrency)
        {
            DropController.Instance.Drop(E_Currency.Letter, id, 1, position, 0, false);
        }
        else
        {
            CollectLetter(id);
        }
    }

    /// <summary>
    /// Applies a gold change. A gain also counts toward statistics, leaves the cache, and is
    /// batched for the next LateUpdate send. Spending is sent to listeners at once. Achievement 1
    /// is updated either way.
    /// </summary>
    public void ChangeGold(double value)
    {
        SingletonResources<DataCenter>.Instance.Gold += value;
        if (value > 0)
        {
            Statistics.CollectedGold += value;
            // The cache cannot go below 0. For example, a cache of 100 collecting 40 leaves 60,
            // while an uncached gift of 50 on a cache of 20 leaves 0.
            SingletonResources<DataCenter>.Instance.CachedGold -= value;
            goldChangedValue += value;
            if (SingletonResources<DataCenter>.Instance.CachedGold < 0)
            {
                SingletonResources<DataCenter>.Instance.CachedGold = 0;
            }
        }
        else
        {
            onGoldChanged?.Invoke(value);
        }
        SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(1, Statistics.CollectedGold);
    }

    /// <summary>
    /// Same pattern as ChangeGold for crystals, but without an achievement update.
    /// </summary>
    public void ChangeCrystals(long value)
    {
        SingletonResources<DataCenter>.Instance.Crystals += value;
        if (value > 0)
        {
            Statistics.CollectedCrystals += value;
            SingletonResources<DataCenter>.Instance.CachedCrystals -= value;
            crystalsChangedValue += value;
            if (SingletonResources<DataCenter>.Instance.CachedCrystals < 0)
            {
                SingletonResources<DataCenter>.Instance.CachedCrystals = 0;
            }
        }
        else
        {
            onCrystalsChanged?.Invoke(value);
        }
    }

    /// <summary>
    /// Same pattern as ChangeGold, feeding achievement 3 with collected fragments.
    /// </summary>
    public void ChangeFragments(long value)
    {
        SingletonResources<DataCenter>.Instance.Fragments += value;
        if (value > 0)
        {
            Statistics.CollectedFragments += value;
            SingletonResources<DataCenter>.Instance.CachedFragments -= value;
            fragmentsChangedValue += value;
            if (SingletonResources<DataCenter>.Instance.CachedFragments < 0)
            {
                SingletonResources<DataCenter>.Instance.CachedFragments = 0;
            }
        }
        else
        {
            onFragmentsChanged?.Invoke(value);
        }
        SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(3, Statistics.CollectedFragments);
    }

    /// <summary>
    /// Same pattern for event points, without statistics.
    /// </summary>
    public void ChangeEventPoint(int value)
    {
        SingletonResources<DataCenter>.Instance.EventPoint += value;
        if (value > 0)
        {
            SingletonResources<DataCenter>.Instance.CachedEventPoint -= value;
            eventPointsChangedValue += value;
            if (SingletonResources<DataCenter>.Instance.CachedEventPoint < 0)
            {
                SingletonResources<DataCenter>.Instance.CachedEventPoint = 0;
            }
        }
        else
        {
            onEventPointChanged?.Invoke(value);
        }
    }

    /// <summary>
    /// Statistics count the value whatever its sign, and no event is raised. Only gains reduce the
    /// cache, clamped at 0.
    /// </summary>
    public void ChangeTimeTravelPotion(int value)
    {
        SingletonResources<DataCenter>.Instance.TimeTravelPotion += value;
        Statistics.CollectedTimeTravelPotions += value;
        Statistics.TimeTravelPotionsFromDrop += value;
        if (value > 0)
        {
            SingletonResources<DataCenter>.Instance.CachedTimeTravelPotion -= value;
            if (SingletonResources<DataCenter>.Instance.CachedTimeTravelPotion < 0)
            {
                SingletonResources<DataCenter>.Instance.CachedTimeTravelPotion = 0;
            }
        }
    }

    /// <summary>
    /// The index must be valid for InventoryManager.Letters. The count rises by one per collected
    /// letter.
    /// </summary>
    public void CollectLetter(int value)
    {
        SingletonResources<DataCenter>.Instance.InventoryManager.Letters[value].Count++;
        onLetterCollected?.Invoke(value);
    }

    public void CollectQuestItem(int value)
    {
        onQuestItemCollecting?.Invoke(value);
    }

    /// <summary>
    /// Likes have no balance. A collected like only reduces the cache and, during a likes event,
    /// adds to the score and marks it for upload.
    /// </summary>
    public void ChangeLike(int value)
    {
        if (value > 0)
        {
            SingletonResources<DataCenter>.Instance.CachedLikes -= value;
            if (SingletonResources<DataCenter>.Instance.EventManager.CheckSetScore(E_EventType.Likes))
            {
                SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Score += value;
                SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.IsSyncScore = false;
            }
        }
    }

    /// <summary>
    /// Builds the enemy for the current stage and wires its callbacks before Show, so onShow is
    /// already in place when it fires. SpecialBoss hits are routed to OnEventEnemyAttacked.
    /// </summary>
    private void GenerateEnemy()
    {
        Enemy enemy = SingletonResources<DataCenter>.Instance.GenerateEnemy(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);
        enemy.onShow = OnEnemyShow;
        enemy.onAttacked = enemy.EnemyType == E_EnemyType.SpecialBoss ? OnEventEnemyAttacked : OnEnemyAttacked;
        enemy.onBossTimerUpdate = OnBossTimerUpdate;
        enemy.onBossTimerComplete = OnBossTimerComplete;
        enemy.onDead = OnEnemyDead;
        enemy.onHide = OnEnemyHide;
        enemy.Show();
        // Bosses get the pause button and an inscription. Regular enemies show the resume button
        // while a boss is paused, and otherwise hide it.
        if (enemy.EnemyType == E_EnemyType.Boss || enemy.EnemyType == E_EnemyType.SpecialBoss)
        {
            ObjectPool.Spawn(bossInscriptionPrefab, SingletonScriptableObject<GameConfig>.Instance.inscriptionPosition);
            InterfaceController.Instance.StageInfoView.ShowPauseBossButton();
        }
        else
        {
            if (SingletonResources<DataCenter>.Instance.IsPauseBoss)
            {
                InterfaceController.Instance.StageInfoView.ShowResumeBossButton();
            }
            else
            {
                InterfaceController.Instance.StageInfoView.HideBossButton();
            }
        }
        InterfaceController.Instance.StageInfoView.SetEnemy(SingletonResources<DataCenter>.Instance.StageManager.CurrentEnemyNumber, SingletonResources<DataCenter>.Instance.StageManager.EnemyCountInStage);
        InterfaceController.Instance.EnemyInfoView.SetName(enemy.Name);
        InterfaceController.Instance.EnemyInfoView.SetHp(enemy.Hp, enemy.TotalHp);
        // The timer starts hidden here. OnEnemyShow turns it on only for bosses.
        InterfaceController.Instance.EnemyInfoView.HideTimer();
    }

    /// <summary>
    /// Bosses start weak points and special bosses start event points. Both show the timer, and the
    /// info panel is shown for every enemy.
    /// </summary>
    private void OnEnemyShow()
    {
        if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType == E_EnemyType.Boss)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("BossShow");
            weakPointGenerator.StartGenerate();
            InterfaceController.Instance.EnemyInfoView.ShowTimer();
        }
        else if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType == E_EnemyType.SpecialBoss)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("BossShow");
            eventBossPointGenerator.StartGenerate();
            InterfaceController.Instance.EnemyInfoView.ShowTimer();
        }
        InterfaceController.Instance.EnemyInfoView.Show();
    }

    /// <summary>
    /// Normal, critical, weak point, skill and turret hits add to totalDPS, while supporter hits do
    /// not. Turret damage is shown split across DamageEffectCount popups. For example, 900 damage
    /// with 3 effects shows three popups of 300.
    /// </summary>
    private void OnEnemyAttacked(double damage, E_AttackType attackType)
    {
        if (attackType == E_AttackType.Normal)
        {
            totalDPS += damage;
            if (GameSettings.FlyingTextPopUp)
            {
                InterfaceController.Instance.ShowDigitFly(damage.ToDecimalDisplay(), SingletonScriptableObject<GameConfig>.Instance.digitHeroPosition, SingletonScriptableObject<GameConfig>.Instance.digitDamageColor);
            }
        }
        else
        if (attackType == E_AttackType.Critical || attackType == E_AttackType.WeakPoint || attackType == E_AttackType.ActiveSkill)
        {
            totalDPS += damage;
            if (GameSettings.FlyingTextPopUp)
            {
                InterfaceController.Instance.ShowDigitFly(damage.ToDecimalDisplay(), SingletonScriptableObject<GameConfig>.Instance.digitHeroPosition, SingletonScriptableObject<GameConfig>.Instance.digitCriticalColor);
            }
        }
        else
        if (attackType == E_AttackType.Turret)
        {
            totalDPS += damage;
            damage /= SingletonMonoBehaviour<ObjectManager>.Instance.Turret.DamageEffectCount;
            for (int i = 0; i < SingletonMonoBehaviour<ObjectManager>.Instance.Turret.DamageEffectCount; i++)
            {
                if (GameSettings.FlyingTextPopUp)
                {
                    InterfaceController.Instance.ShowDigitFly(damage.ToDecimalDisplay(), SingletonScriptableObject<GameConfig>.Instance.digitTurretPosition, SingletonScriptableObject<GameConfig>.Instance.digitTurretColor);
                }
            }
        }
        InterfaceController.Instance.EnemyInfoView.SetHp(SingletonResources<DataCenter>.Instance.CurrentEnemy.Hp, SingletonResources<DataCenter>.Instance.CurrentEnemy.TotalHp);
    }

    /// <summary>
    /// For special bosses only weak point hits count toward DPS and show a number. Every hit still
    /// updates the health bar.
    /// </summary>
    private void OnEventEnemyAttacked(double damage, E_AttackType attackType)
    {
        if (attackType == E_AttackType.WeakPoint)
        {
            totalDPS += damage;
            if (GameSettings.FlyingTextPopUp)
            {
                InterfaceController.Instance.ShowDigitFly(damage.ToDecimalDisplay(), SingletonScriptableObject<GameConfig>.Instance.digitHeroPosition, SingletonScriptableObject<GameConfig>.Instance.digitCriticalColor);
            }
        }
        InterfaceController.Instance.EnemyInfoView.SetHp(SingletonResources<DataCenter>.Instance.CurrentEnemy.Hp, SingletonResources<DataCenter>.Instance.CurrentEnemy.TotalHp);
    }

    private void OnBossTimerUpdate(float time, float duration)
    {
        InterfaceController.Instance.EnemyInfoView.SetTime(time, duration);
        InterfaceController.Instance.StageInfoView.SetBossTime(time);
    }

    private void OnBossTimerComplete()
    {
        FailToKillBoss();
    }

    /// <summary>
    /// Stops both point generators and the event boss sequence, then grants drops, likes and quest
    /// items and updates kill statistics.
    /// </summary>
    private void OnEnemyDead()
    {
        weakPointGenerator.StopGenerate();
        eventBossPointGenerator.StopGenerate();
        SingletonResources<DataCenter>.Instance.EventBossManager.StopEvent();
        Enemy enemy = SingletonResources<DataCenter>.Instance.CurrentEnemy;
        InterfaceController.Instance.EnemyInfoView.Hide();
        bool isFragmentsDropped = false;
        if (enemy.EnemyType == E_EnemyType.Boss || enemy.EnemyType == E_EnemyType.SpecialBoss)
        {
            // A boss drops fragments instead of gold when the stage is at least
            // dropFragmentsAfterStage, a multiple of dropFragmentsEvery_X_Stage past it, and not
            // maxStage. For example, with after 10 and every 5, stages 10, 15 and 20 qualify.
            if (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage >= SingletonScriptableObject<GameConfig>.Instance.dropFragmentsAfterStage && (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage - SingletonScriptableObject<GameConfig>.Instance.dropFragmentsAfterStage) % SingletonScriptableObject<GameConfig>.Instance.dropFragmentsEvery_X_Stage == 0
                && SingletonResources<DataCenter>.Instance.StageManager.CurrentStage != SingletonScriptableObject<GameConfig>.Instance.maxStage)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("BossDead");

                long fragmentsDrop;
                if (SingletonResources<DataCenter>.Instance.StageManager.CurrentStage <= 500)
                {
                    // Up to stage 500 a fixed count drops. Beyond that it is the completion bonus
                    // for the stage rounded up to the next hundred, divided by 100. Stage 537
                    // gives 637 / 100 * 100 = 600 in integer maths, and stage 600 gives 700.
                    fragmentsDrop = SingletonScriptableObject<GameConfig>.Instance.dropFragmentsCount;
                }
                else
                {
                    fragmentsDrop = SingletonScriptableObject<GameConfig>.Instance.GetTimeTravelStageCompletionBonus(((SingletonResources<DataCenter>.Instance.StageManager.CurrentStage + 100) / 100) * 100) / 100;
                }
                // The amount times FragmentModifier is dropped locally and sent to the server with
                // type 1. The victory inscription is not spawned on this path.
                DropFragments((long)(fragmentsDrop * SingletonResources<DataCenter>.Instance.FragmentModifier));
                StartCoroutine(ChangeCurrency(1, (long)(fragmentsDrop * SingletonResources<DataCenter>.Instance.FragmentModifier)));
                isFragmentsDropped = true;
            }
        }

        int currentCurrencCount = 1;   //кол-во драгоценной штуки
        if (!isFragmentsDropped)
        {
            // Coin counts by enemy type: normal 2 to 4, boss and special boss 5 to 7, chest 8 to
            // 13. Each is capped at the enemy's gold, so 3 gold never makes more than 3 coins.
            switch (enemy.EnemyType)
            {
                case E_EnemyType.Normal:
                    currentCurrencCount = UnityEngine.Random.Range(2, 5);
                    if (enemy.Gold < currentCurrencCount)
                    {
                        currentCurrencCount = (int)enemy.Gold;
                    }
                    DropGold(enemy.Gold, currentCurrencCount);    //collectable currency dropped
                    break;
                case E_EnemyType.Boss:
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("BossDead");
                    ObjectPool.Spawn(victoryInscriptionPrefab, SingletonScriptableObject<GameConfig>.Instance.inscriptionPosition);
                    currentCurrencCount = UnityEngine.Random.Range(5, 8);
                    if (enemy.Gold < currentCurrencCount)
                    {
                        currentCurrencCount = (int)enemy.Gold;
                    }
                    DropGold(enemy.Gold, currentCurrencCount);    //collectable currency dropped
                    break;
                case E_EnemyType.Chest:
                    currentCurrencCount = UnityEngine.Random.Range(8, 14);
                    if (enemy.Gold < currentCurrencCount)
                    {
                        currentCurrencCount = (int)enemy.Gold;
                    }
                    DropGold(enemy.Gold, currentCurrencCount);    //collectable currency dropped
                    break;
                case E_EnemyType.SpecialBoss:
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("BossDead");
                    ObjectPool.Spawn(victoryInscriptionPrefab, SingletonScriptableObject<GameConfig>.Instance.inscriptionPosition);
                    currentCurrencCount = UnityEngine.Random.Range(5, 8);
                    if (enemy.Gold < currentCurrencCount)
                    {
                        currentCurrencCount = (int)enemy.Gold;
                    }
                    DropGold(enemy.Gold, currentCurrencCount);    //collectable currency dropped
                    break;
            }
        }

        // Likes and quest items drop only while no boss is paused, and each drop restarts its own
        // timer.
        if (!SingletonResources<DataCenter>.Instance.IsPauseBoss)
        {
            if (SingletonResources<DataCenter>.Instance.EventManager.CheckDropLike())
            {
                SingletonResources<DataCenter>.Instance.EventManager.StartLikeTimer();
                DropLike(1);
            }
        }

        if (!SingletonResources<DataCenter>.Instance.IsPauseBoss)
        {
            if (SingletonResources<DataCenter>.Instance.QuestManager.IsQuestItemDrop)
            {
                List<int> questItemIds = SingletonResources<DataCenter>.Instance.QuestManager.GetAvailableItemsToDrop(enemy);
                if (questItemIds.Count > 0)
                {
                    DropQuestItem(questItemIds[UnityEngine.Random.Range(0, questItemIds.Count)], 1);
                    SingletonResources<DataCenter>.Instance.QuestManager.StartDropItemTimer();
                }
            }
        }

        if (enemy.EnemyType == E_EnemyType.Boss)
        {
            Statistics.KilledBoss++;
            SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(7, Statistics.KilledBoss);
        }
        else if (enemy.EnemyType == E_EnemyType.Chest)
        {
            Statistics.KilledChest++;
            SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(11, Statistics.KilledChest);
        }
        Statistics.KilledEnemy++;
        SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(0, Statistics.KilledEnemy);
        // From 151 kills on, the rate window opens if the player has not rated, it was not shown
        // this session, no window is open and input is enabled.
        if (Statistics.KilledEnemy >= 151)
        {
            if (User.RateApp == 0)
            {
                if (!DataCenter.IsRateAppShowed)
                {
                    if (WindowManager.Instance.TurnCount() == 0)
                    {
                        if (InputController.IsEnabled)
                        {
                            InterfaceController.Instance.ShowRateAppWindow();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stops both generators, then picks the next enemy. A dead boss advances the stage, directly
    /// or through the location transit. A dead regular enemy advances the enemy number. An enemy
    /// that was only hidden is replaced at the same position.
    /// </summary>
    private void OnEnemyHide()
    {
        weakPointGenerator.StopGenerate();
        eventBossPointGenerator.StopGenerate();
        SingletonResources<DataCenter>.Instance.EventBossManager.StopEvent();
        if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyStatus == E_EnemyStatus.Dead)
        {
            if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType == E_EnemyType.Boss || SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType == E_EnemyType.SpecialBoss)
            {
                // The check uses the next stage, because NextStage only runs later inside
                // TransitLocation.
                if (SingletonResources<DataCenter>.Instance.StageManager.GetSwapLocationId(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage + 1) >= 0 && GameSettings.ChangeLocation)
                {
                    StartCoroutine(TransitLocation());
                }
                else
                {
                    NextStage();
                    GenerateEnemy();
                }
            }
            else
            {
                SingletonResources<DataCenter>.Instance.StageManager.CurrentEnemyNumber++;
                GenerateEnemy();
            }
        }
        else
        {
            GenerateEnemy();
        }
    }

    /// <summary>
    /// Sets the paused, skipped and failed boss flags and loads FailEnemyCount from config. It then
    /// hides the enemy, so OnEnemyHide sees a live enemy and generates a replacement.
    /// </summary>
    void FailToKillBoss()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("BossFail");
        ObjectPool.Spawn(fallInscriptionPrefab, SingletonScriptableObject<GameConfig>.Instance.inscriptionPosition);
        SingletonResources<DataCenter>.Instance.IsPauseBoss = true;
        SingletonResources<DataCenter>.Instance.IsSkipBoss = true;
        SingletonResources<DataCenter>.Instance.IsFailBoss = true;
        SingletonResources<DataCenter>.Instance.FailEnemyCount = SingletonScriptableObject<GameConfig>.Instance.failEnemyCount;
        SingletonResources<DataCenter>.Instance.CurrentEnemy.Hide();
        InterfaceController.Instance.EnemyInfoView.Hide();
        onFailToKillBoss?.Invoke();
    }

    /// <summary>
    /// A regular boss can be paused in any state. A special boss only while Live.
    /// </summary>
    public void PauseBoss()
    {
        if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType == E_EnemyType.Boss || (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType == E_EnemyType.SpecialBoss && SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyStatus == E_EnemyStatus.Live))
        {
            SingletonResources<DataCenter>.Instance.IsSkipBoss = true;
            SingletonResources<DataCenter>.Instance.IsPauseBoss = true;
            SingletonResources<DataCenter>.Instance.CurrentEnemy.Hide();
            InterfaceController.Instance.EnemyInfoView.Hide();
        }
    }

    /// <summary>
    /// Clears the pause flag and hides the current enemy, so OnEnemyHide generates the next one.
    /// </summary>
    public void ResumeBoss()
    {
        SingletonResources<DataCenter>.Instance.IsPauseBoss = false;
        SingletonResources<DataCenter>.Instance.CurrentEnemy.Hide();
        InterfaceController.Instance.EnemyInfoView.Hide();
    }

    /// <summary>
    /// Blocks input for the whole transit. Inside the fade, old location enemies are unloaded, the
    /// stage advances, assets are freed, and the new location's enemies are loaded before fading
    /// out and spawning.
    /// </summary>
    IEnumerator TransitLocation()
    {
        InputController.IsEnabled = false;
        InterfaceController.Instance.LocationTransit.InAnimation();
        while (InterfaceController.Instance.LocationTransit.IsAnimation())
        {
            yield return null;
        }
        SingletonMonoBehaviour<ObjectManager>.Instance.UnloadEnemis(SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.enemyIds);
        SingletonMonoBehaviour<ObjectManager>.Instance.UnloadEnemis(SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.bossEnemyIds);
        NextStage();
        InterfaceController.Instance.LocationTransit.SetLocationName(Localization.Instance.Get("stage_name_" + SingletonResources<DataCenter>.Instance.StageManager.CurrentLocationId));
        if (!Resources.UnloadUnusedAssets().isDone)
        {
            yield return null;
        }
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        yield return new WaitForSeconds(0.1f);
        SingletonMonoBehaviour<ObjectManager>.Instance.LoadEnemis(SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.enemyIds);
        SingletonMonoBehaviour<ObjectManager>.Instance.LoadEnemis(SingletonResources<DataCenter>.Instance.StageManager.CurrentLocation.bossEnemyIds);
        yield return new WaitForSeconds(0.2f);
        InterfaceController.Instance.LocationTransit.OutAnimation();
        while (InterfaceController.Instance.LocationTransit.IsAnimation())
        {
            yield return null;
        }
        InputController.IsEnabled = true;
        GenerateEnemy();
    }

    /// <summary>
    /// Prices the given number of levels, checks local gold, raises the level, refreshes tap damage
    /// and spends at once. It returns false without any change when gold is short.
    /// </summary>
    public bool UpgradeHeroLevel(int amount)
    {
        double price = SingletonResources<DataCenter>.Instance.HeroData.GetPrice(amount);
        if (SingletonResources<DataCenter>.Instance.Gold >= price)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Upgrade");
            SingletonResources<DataCenter>.Instance.HeroData.Level += amount;
            SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.TapDamage);
            ChangeGold(-price);
            return true;
        }
        return false;
    }

    /// <summary>
    /// A level 0 skill is activated instead of levelled, then its values refresh and gold is spent.
    /// </summary>
    public bool UpgradeActiveSkill(int id)
    {
        double price = SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills[id].Price;
        if (SingletonResources<DataCenter>.Instance.Gold >= price)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Upgrade");
            ActiveSkill activeSkill = SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills[id];
            if (activeSkill.Level > 0)
            {
                activeSkill.Level++;
            }
            else
            {
                activeSkill.Activate();
            }

            SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.ActiveSkill, id);
            ChangeGold(-price);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies a skill and returns false when it cannot apply right now, before any cost or timer.
    /// Power comes from the stored value on resume. Otherwise it is Power, plus the field power for
    /// robot uses, times 1 + NextActiveSkillModifier. For example, Power 2, power 0.5 and modifier
    /// 1 give 5.
    /// </summary>
    public bool UseActiveSkill(int id, bool isUseRobot = false, bool resume = false)
    {
        ActiveSkill activeSkill = SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills[id];
        float currentPower = 0;
        if (resume)
        {
            currentPower = activeSkill.CurrentPower;
        }
        else
        {
            currentPower = ((isUseRobot ? activeSkill.Power + activeSkill.power : activeSkill.Power) * (1 + SingletonResources<DataCenter>.Instance.ActiveSkillManager.NextActiveSkillModifier));
        }

        switch (activeSkill.id)
        {
            case 0:
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("ActiveSkill_0_" + UnityEngine.Random.Range(0, 3));
                SingletonMonoBehaviour<ObjectManager>.Instance.Turret.Show(currentPower);
                break;
            case 1:
                // Skill 1 hits only a live enemy for hero damage times its power.
                if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyStatus == E_EnemyStatus.Live)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("ActiveSkill_1_" + UnityEngine.Random.Range(0, 2));
                    SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked(SingletonResources<DataCenter>.Instance.CurrentHeroDamage * currentPower, E_AttackType.ActiveSkill);
                }
                else
                {
                    InterfaceController.Instance.ShowActiveSkillTextFly(activeSkill.id);
                    return false;
                }
                break;
            case 2:
                // Skill 2 works only on a regular Boss. A SpecialBoss is refused.
                if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType == E_EnemyType.Boss)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("ActiveSkill_2_" + UnityEngine.Random.Range(0, 3));
                    SingletonResources<DataCenter>.Instance.ActiveSkillManager.WeakPointDamageModifier = currentPower;
                }
                else
                {
                    InterfaceController.Instance.ShowActiveSkillTextFly(activeSkill.id);
                    return false;
                }
                break;
            case 3:
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("ActiveSkill_3_" + UnityEngine.Random.Range(0, 3));
                SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldDropModifier = currentPower;
                break;
            case 4:
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("ActiveSkill_4_" + UnityEngine.Random.Range(0, 2));
                SingletonResources<DataCenter>.Instance.ActiveSkillManager.TapDamageModifier = currentPower;
                break;
            case 5:
                // Skill 5 shortens the cooldown of the last skill the player used, and needs that
                // skill to still have cooldown left.
                if (SingletonResources<DataCenter>.Instance.ActiveSkillManager.LastUseActiveSkillId >= 0)
                {
                    ActiveSkill rollbackActiveSkill = SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills[SingletonResources<DataCenter>.Instance.ActiveSkillManager.LastUseActiveSkillId];
                    if (rollbackActiveSkill.GetRollbackTime() > 0)
                    {
                        SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("ActiveSkill_5_" + UnityEngine.Random.Range(0, 3));
                        rollbackActiveSkill.ReduceRollback(currentPower);
                    }
                    else
                    {
                        InterfaceController.Instance.ShowActiveSkillTextFly(activeSkill.id);
                        return false;
                    }
                }
                else
                {
                    InterfaceController.Instance.ShowActiveSkillTextFly(activeSkill.id);
                    return false;
                }
                break;
            case 6:
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("ActiveSkill_6_" + UnityEngine.Random.Range(0, 2));
                SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldTapModifier = currentPower;
                break;
            case 7:
                // Skill 7 stores a modifier for the next skill, capped at 1e10. It is refused
                // while one is already stored.
                if (SingletonResources<DataCenter>.Instance.ActiveSkillManager.NextActiveSkillModifier <= 0)
                {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("ActiveSkill_7_" + UnityEngine.Random.Range(0, 2));
                    SingletonResources<DataCenter>.Instance.ActiveSkillManager.NextActiveSkillModifier = Mathf.Min(currentPower, 10000000000f);
                }
                else
                {
                    InterfaceController.Instance.ShowActiveSkillTextFly(activeSkill.id);
                    return false;
                }
                break;
        }

        // Every skill except 7 uses up the stored modifier, including resumed and robot uses.
        if (activeSkill.id != 7)
        {
            SingletonResources<DataCenter>.Instance.ActiveSkillManager.NextActiveSkillModifier = 0;
        }
        SingletonResources<DataCenter>.Instance.RefreshData(activeSkill.effectType);

        if (resume)
        {
            activeSkill.Resume();
        }
        else
        {
            activeSkill.Use(isUseRobot, currentPower);
        }

        // Only direct player uses record the last used skill, count statistics, play the hero
        // animation and raise the event.
        if (!isUseRobot && !resume)
        {
            SingletonResources<DataCenter>.Instance.ActiveSkillManager.LastUseActiveSkillId = activeSkill.id;
            Statistics.UsedSkills++;
            SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(14, Statistics.UsedSkills);
            SingletonMonoBehaviour<ObjectManager>.Instance.Hero.PlaySkill();
            onUseActiveSkill?.Invoke(activeSkill.id);
        }

        return true;
    }

    /// <summary>
    /// Resets the modifier the skill set and refreshes its effect. Skills 1 and 5 act only once,
    /// and 7 leaves its stored modifier until another skill consumes it.
    /// </summary>
    void EndActiveSkill(int id)
    {
        ActiveSkill activeSkill = SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills[id];
        switch (id)
        {
            case 0:
                SingletonMonoBehaviour<ObjectManager>.Instance.Turret.Hide();
                break;
            case 2:
                SingletonResources<DataCenter>.Instance.ActiveSkillManager.WeakPointDamageModifier = 0;
                break;
            case 3:
                SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldDropModifier = 0;
                break;
            case 4:
                SingletonResources<DataCenter>.Instance.ActiveSkillManager.TapDamageModifier = 0;
                break;
            case 6:
                SingletonResources<DataCenter>.Instance.ActiveSkillManager.GoldTapModifier = 0;
                break;
            case 7:
                break;
        }
        SingletonResources<DataCenter>.Instance.RefreshData(activeSkill.effectType);
    }

    void ActiveSkillsSubscribe()
    {
        for (int i = 0; i < SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills.Length; i++)
        {
            SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills[i].onDurationTimerComplete = EndActiveSkill;
        }
    }

    /// <summary>
    /// Ends every executing skill before dropping its callback, so no modifier outlives this
    /// controller.
    /// </summary>
    void ActiveSkillsUnsubscribe()
    {
        for (int i = 0; i < SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills.Length; i++)
        {
            ActiveSkill activeSkill = SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills[i];
            if (activeSkill.Status == E_ActiveSkillStatus.Executing)
                EndActiveSkill(i);
            activeSkill.onDurationTimerComplete = null;
        }
    }

    /// <summary>
    /// A supporter at level 0 is unlocked with a voice line and made visible. For a levels event
    /// the score becomes the sum of all supporter levels, only if higher.
    /// </summary>
    public bool UpgradeSupporterLevel(int id, int amount)
    {
        double price = SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].GetPrice(amount);
        if (SingletonResources<DataCenter>.Instance.Gold >= price)
        {
            if (SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].Level == 0)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("UnlockSupporter_" + id);
                SingletonMonoBehaviour<ObjectManager>.Instance.Supporters[id].Show();
            }
            else
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Upgrade");
            }

            SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].Level += amount;
            SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.SupporterDamage, id);
            ChangeGold(-price);
            Statistics.LevelUpSupporters += amount;
            SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(10, Statistics.LevelUpSupporters);
            onSupporterUpgrade?.Invoke(amount);
            if (SingletonResources<DataCenter>.Instance.EventManager.CheckSetScore(E_EventType.LevelSupporters))
            {
                int sumValue = SingletonResources<DataCenter>.Instance.SupporterManager.GetSumSupporterLevel();
                if (SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Score < sumValue)
                {
                    SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Score = sumValue;
                    SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.IsSyncScore = false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The next passive is the one at index OpenPassiveSkillCount. Its id and value come from the
    /// parallel arrays at that index and are registered for this supporter.
    /// </summary>
    public bool UnlockSupporterPassiveSkill(int id)
    {
        double price = SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].GetPassiveSkillPrice();
        if (SingletonResources<DataCenter>.Instance.Gold >= price)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("UnlockSupporterPassiveSkill");
            int val = SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].OpenPassiveSkillCount;
            SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].SetOpenPassiveSkill(val, true);
            SingletonResources<DataCenter>.Instance.PassiveSkillManager.AddPassiveEffect(
                SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].passiveSkillIds[val],
                SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].passiveSkillValues[val], id);
            SingletonResources<DataCenter>.Instance.RefreshData(SingletonResources<DataCenter>.Instance.PassiveSkillManager.PassiveSkills[SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].passiveSkillIds[val]].effectType, id);
            ChangeGold(-price);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks local gold, evolves the supporter, refreshes its damage and spends the gold.
    /// </summary>
    public bool EvolveSupporter(int id)
    {
        double price = SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].EvolvePrice;
        if (SingletonResources<DataCenter>.Instance.Gold >= price)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Evolution");
            SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].Evolve();
            SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.SupporterDamage, id);
            ChangeGold(-price);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The guardian shield blocks the kill. Otherwise a random living supporter is picked, and
    /// KillSupporter ignores -1.
    /// </summary>
    public void KillRandomSupporter(float modifier)
    {
        if (SingletonResources<DataCenter>.Instance.IsGuardianShield)
        {
            return;
        }
        KillSupporter(SingletonResources<DataCenter>.Instance.SupporterManager.GetRandomAliveSupporterId(), modifier);
    }
    public void KillSupporter(int id, float modifier)
    {
        if (SingletonResources<DataCenter>.Instance.IsGuardianShield)
        {
            return;
        }
        Debug.Log("KillRandomSupporter id: " + id);
        if (id != -1)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("KillSupporter_" + UnityEngine.Random.Range(0, 3));
            // Death time is the recover time times (1 - modifier) times (1 +
            // SupporterDeathTimeModifier). For example, 60 s with modifier 0.25 and 0.1 gives 60 ×
            // 0.75 × 1.1 = 49.5 s.
            SingletonMonoBehaviour<ObjectManager>.Instance.Supporters[id].Die(SingletonScriptableObject<GameConfig>.Instance.GetRecoverTime(id) * (float)(1 - modifier) * (float)(1 + SingletonResources<DataCenter>.Instance.ArtifactManager.SupporterDeathTimeModifier));
            // Damage, gold and critical values are sampled before and after the update, and the
            // differences are stored as what the death cost.
            double beforeDamage = SingletonResources<DataCenter>.Instance.HeroData.Damage;
            float beforeGold = SingletonResources<DataCenter>.Instance.GoldModifier;
            float beforeCritical = SingletonResources<DataCenter>.Instance.CriticalDamageModifier;
            SingletonResources<DataCenter>.Instance.UpdateSupporterRelatedData(id);
            SingletonResources<DataCenter>.Instance.SupporterDeadData = new DeadData(beforeDamage - SingletonResources<DataCenter>.Instance.HeroData.Damage,
                beforeGold - SingletonResources<DataCenter>.Instance.GoldModifier,
                beforeCritical - SingletonResources<DataCenter>.Instance.CriticalDamageModifier);

            InterfaceController.Instance.ShowSupporterRecoverWindow(id);
            onSupporterDead?.Invoke(id);
        }
    }

    /// <summary>
    /// Price depends on how long the supporter has been dead and the discount. Crystals are spent
    /// locally first. The server is told only when the price is not zero.
    /// </summary>
    public void RecoverSupporter(int id, float discount = 0)
    {
        long price = SingletonScriptableObject<GameConfig>.Instance.GetRecoverPrice(SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].DeadTime, discount);
        if (SingletonResources<DataCenter>.Instance.Crystals >= price)
        {
            SingletonMonoBehaviour<ObjectManager>.Instance.Supporters[id].Recover();
            SingletonResources<DataCenter>.Instance.UpdateSupporterRelatedData(id);
            ChangeCrystals(-price);
            Statistics.RecoveredSupporters++;
            SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(16, Statistics.RecoveredSupporters);
            onSupporterRecover?.Invoke(id);
            if (price != 0)
            {
                StartCoroutine(ChangeCurrency(0, -price));
            }
        }
    }

    /// <summary>
    /// Prices the next artifact from the owned count, picks an available one at random by weight,
    /// sets it to level 1 and refreshes every affected value. It returns the id, or -1 when it
    /// cannot buy.
    /// </summary>
    public int BuyArtifact()
    {
        long price = SingletonScriptableObject<GameConfig>.Instance.GetNextArtifactPrice((int)SingletonResources<DataCenter>.Instance.ArtifactManager.OwnedNormalArtifactCount);
        if (SingletonResources<DataCenter>.Instance.Fragments >= price && SingletonResources<DataCenter>.Instance.ArtifactManager.AvailableArtifactCount > 0)
        {
            Dictionary<int, float> probabilities = SingletonResources<DataCenter>.Instance.ArtifactManager.GetAvailableArtifactsProbabilities();
            if (probabilities.Count > 0)
            {
                int id = Calculation.GetRandomIdInSet(probabilities);
                Artifact artifact = SingletonResources<DataCenter>.Instance.ArtifactManager.Artifacts[id];
                artifact.Level = 1;
                SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateParams(artifact);
                SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateTotalDamageModifier();
                onArtifactDamageModifierChanged?.Invoke();
                SingletonResources<DataCenter>.Instance.RefreshData(artifact.effectType, artifact.activeSkillId);
                SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.AllDamage);
                ChangeFragments(-price);
                if (Statistics.OwnedArtifacts < SingletonResources<DataCenter>.Instance.ArtifactManager.OwnedNormalArtifactCount)
                {
                    Statistics.OwnedArtifacts = (int)SingletonResources<DataCenter>.Instance.ArtifactManager.OwnedNormalArtifactCount;
                }
                SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(4, Statistics.OwnedArtifacts);
                onBuyArtifact?.Invoke(artifact.id);
                return artifact.id;
            }
        }
        return -1;
    }

    /// <summary>
    /// Selling costs crystals and returns fragments. GetArtifactReturnValue computes the refund
    /// from the level, the owned count and the artifact's cost factors.
    /// </summary>
    public bool SellArtifact(int id)
    {
        int ownedArtifactCount = (int)SingletonResources<DataCenter>.Instance.ArtifactManager.OwnedNormalArtifactCount;
        long price = SingletonScriptableObject<GameConfig>.Instance.GetArtifactSellPrice(ownedArtifactCount);
        if (SingletonResources<DataCenter>.Instance.Crystals >= price)
        {
            Artifact artifact = SingletonResources<DataCenter>.Instance.ArtifactManager.Artifacts[id];
            long returnFragments = SingletonScriptableObject<GameConfig>.Instance.GetArtifactReturnValue(artifact.Level, ownedArtifactCount, artifact.costCoX, artifact.costCoY);
            artifact.Level = 0;
            SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateParams(artifact);
            SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateTotalDamageModifier();
            onArtifactDamageModifierChanged?.Invoke();
            SingletonResources<DataCenter>.Instance.RefreshData(artifact.effectType, artifact.activeSkillId);
            SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.AllDamage);
            ChangeCrystals(-price);
            // The cache is raised first because ChangeFragments takes the same amount back out.
            // For example, a cache of 50 with a 200 refund goes to 250, then back to 50.
            SingletonResources<DataCenter>.Instance.CachedFragments += returnFragments;
            ChangeFragments(returnFragments);
            Statistics.SelledArtifacts++;
            SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(5, Statistics.SelledArtifacts);
            onSellArtifact?.Invoke(artifact.id, returnFragments, price);
            return true;
        }
        return false;
    }

    /// <summary>
    /// A levelMax of -1 means no cap. It pays in fragments and marks scrolls unsynced, so the next
    /// QuerySyncScrolls uploads the new level.
    /// </summary>
    public bool UpgradeArtifact(int id, int amount)
    {
        Artifact artifact = SingletonResources<DataCenter>.Instance.ArtifactManager.Artifacts[id];
        if (artifact.levelMax == -1 || artifact.Level + amount <= artifact.levelMax)
        {
            double price = artifact.GetUpgradeXLevelPrice(amount);
            if (SingletonResources<DataCenter>.Instance.Fragments >= price)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Upgrade");
                SingletonResources<DataCenter>.Instance.IsScrollsSync = false;
                ChangeFragments((long)(-price));
                artifact.Level += amount;
                onUpgradeArtifact?.Invoke();
                SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateParams(artifact);
                SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateTotalDamageModifier();
                onArtifactDamageModifierChanged?.Invoke();
                SingletonResources<DataCenter>.Instance.RefreshData(artifact.effectType, artifact.activeSkillId);
                SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.AllDamage);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Special artifacts rise one level at a time and cost event points, with the price truncated
    /// to int.
    /// </summary>
    public bool UpgradeSpecialArtifact(int id)
    {
        Artifact artifact = SingletonResources<DataCenter>.Instance.ArtifactManager.SpecialArtifacts[id];
        if (artifact.levelMax == -1 || artifact.Level < artifact.levelMax)
        {
            int price = (int)SingletonScriptableObject<GameConfig>.Instance.GetArtifactUpgradePrice(artifact.Level, artifact.costCoX, artifact.costCoY);
            if (SingletonResources<DataCenter>.Instance.EventPoint >= price)
            {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Upgrade");
                SingletonResources<DataCenter>.Instance.IsScrollsSync = false;
                artifact.Level += 1;
                ChangeEventPoint(-price);
                onUpgradeArtifact?.Invoke();
                SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateSpecialParams(artifact);
                SingletonResources<DataCenter>.Instance.ArtifactManager.UpdateTotalDamageModifier();
                SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.AllDamage);
                onArtifactDamageModifierChanged?.Invoke();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The voice line plays only for bonuses that neither trigger a skill nor need an ad. Effects 0
    /// and 6 drop stage gold, 1 and 4 drop crystals and tell the server, 2 and 3 run a robot skill
    /// use, and 5 raises robot damage.
    /// </summary>
    public void CollectRobotBonus(int id)
    {
        RobotEffect robotEffect = SingletonResources<DataCenter>.Instance.RobotEffectManager.RobotEffects[id];
        if (robotEffect.activeSkillId < 0 && !robotEffect.isPerAds)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("CollectRobotBonus_" + UnityEngine.Random.Range(0, 3));
        }
        switch (robotEffect.id)
        {
            case 0:
            case 6:
                Gift gift = new Gift(E_GiftCurrency.Golds, SingletonResources<DataCenter>.Instance.TotalStageMonsterGold(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage) * robotEffect.value);
                DropGold(gift.value, UnityEngine.Random.Range(8, 14), SingletonMonoBehaviour<ObjectManager>.Instance.Robot.GetPosition());
                break;
            case 1:
                DropCrystals((long)robotEffect.value, UnityEngine.Random.Range(8, 14), SingletonMonoBehaviour<ObjectManager>.Instance.Robot.GetPosition());
                StartCoroutine(ChangeCurrency(0, (long)robotEffect.value));
                break;
            case 2:
            case 3:
                Instance.UseActiveSkill(robotEffect.activeSkillId, true, false);
                break;
            case 4:
                DropCrystals((long)robotEffect.value, UnityEngine.Random.Range(8, 14), SingletonMonoBehaviour<ObjectManager>.Instance.Robot.GetPosition());
                StartCoroutine(ChangeCurrency(0, (long)robotEffect.value));
                break;
            case 5:
                SingletonResources<DataCenter>.Instance.RobotDamageModifier += (float)robotEffect.value;
                break;
        }

        SingletonResources<DataCenter>.Instance.RefreshData(robotEffect.effectType);
        Statistics.CollectedRobotBonus++;
        SingletonResources<DataCenter>.Instance.AchievementManager.SetProgress(12, Statistics.CollectedRobotBonus);
    }

    /// <summary>
    /// Applies each gift in order through the single-gift overload.
    /// </summary>
    public void CollectGift(Gift[] gifts)
    {
        for (int i = 0; i < gifts.Length; i++)
        {
            CollectGift(gifts[i]);
        }
    }

    /// <summary>
    /// Crystals, fragments and event points go through the Change methods, so they also leave the
    /// cache. Gold is dropped as 8 to 13 coins, and gain points wait for DistributeGainPoint. Prefs
    /// are saved after each gift.
    /// </summary>
    public void CollectGift(Gift gift)
    {
        switch (gift.currency)
        {
            case E_GiftCurrency.Crystals:
                ChangeCrystals((long)gift.value);
                break;
            case E_GiftCurrency.Fragments:
                ChangeFragments((long)gift.value);
                break;
            case E_GiftCurrency.TimeTravelPotion:
                SingletonResources<DataCenter>.Instance.TimeTravelPotion += (int)gift.value;
                Statistics.CollectedTimeTravelPotions += (int)gift.value;
                Statistics.TimeTravelPotionsFromGifts += (int)gift.value;
                break;
            case E_GiftCurrency.GainPoint:
                SingletonResources<DataCenter>.Instance.CachedGainPoint += (int)gift.value;
                break;
            case E_GiftCurrency.EventPoint:
                ChangeEventPoint((int)gift.value);
                break;
            case E_GiftCurrency.Golds:
                DropGold(gift.value, UnityEngine.Random.Range(8, 14));
                break;
            case E_GiftCurrency.RemoveEnemy:
                SingletonResources<DataCenter>.Instance.StoreEnemyCountModifier += (int)gift.value;
                SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.StageMonster);
                break;
            case E_GiftCurrency.TotalDPS:
                SingletonResources<DataCenter>.Instance.RobotDamageModifier += (float)gift.value;
                SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.AllDamage);
                break;
            case E_GiftCurrency.GoldMultipier:
                SingletonResources<DataCenter>.Instance.DailyRewardGoldModifier += (float)gift.value;
                break;
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Crystals and fragments are dropped as pieces. A skin reward opens the skin whose index is
    /// the reward value.
    /// </summary>
    public void CollectReward(RewardItem reward)
    {
        switch (reward.rewardType)
        {
            case E_GiftCurrency.Crystals:
                DropCrystals(reward.value);
                break;
            case E_GiftCurrency.EventPoint:
                ChangeEventPoint(reward.value);
                break;
            case E_GiftCurrency.Fragments:
                DropFragments(reward.value);
                break;
            case E_GiftCurrency.TimeTravelPotion:
                SingletonResources<DataCenter>.Instance.TimeTravelPotion += reward.value;
                Statistics.CollectedTimeTravelPotions += reward.value;
                Statistics.TimeTravelPotionsFromRewards += reward.value;
                break;
            case E_GiftCurrency.GainPoint:
                SingletonResources<DataCenter>.Instance.CachedGainPoint += reward.value;
                break;
            case E_GiftCurrency.SkinHead:
            case E_GiftCurrency.SkinBody:
            case E_GiftCurrency.SkinWeapon:
                SingletonResources<DataCenter>.Instance.SkinManager.Skins[reward.value].IsOpen = true;
                break;
        }
        onLettersCountChanged?.Invoke();
        PlayerPrefs.Save();
    }

    public void UseTimeTravel()
    {
        StartCoroutine(UseTimeTravelProcess());
    }

    /// <summary>
    /// Saves progress while a loading window is shown. The preloader handler is attached before the
    /// animation starts. When the animation finishes, the server checks the time travel, and only
    /// on success is the game wiped and the scene reloaded.
    /// </summary>
    private IEnumerator UseTimeTravelProcess()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice("UseTimeTravel_" + UnityEngine.Random.Range(0, 2));

        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        yield return StartCoroutine(RequestSaveProgress());
        loadingWindow.Hide(false);
        SceneController.Instance.Preloader.onEndInAnimation += () =>
        {
            long gold = SingletonResources<DataCenter>.Instance.GetTimeTravelBonus(true);
            SingletonMonoBehaviour<NetworkController>.Instance.CheckTimeTravel(SingletonResources<DataCenter>.Instance.FragmentModifier, SingletonResources<DataCenter>.Instance.TimeTravelPotionUseAmount, gold, () =>
            {
                SingletonResources<DataCenter>.Instance.WipeTimeTravel(true);
                SceneController.Instance.LoadScene("Scenes/GameScene", true, false, true);
            }, (code, message) =>
            {
            SceneController.Instance.Preloader.OutAnimation();
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
        };
        SceneController.Instance.Preloader.InAnimation();
    }

    /// <summary>
    /// Only an achievement with a reward ready is paid. The server is told first, then crystals for
    /// the current RewardLevel drop and the level rises. On 476 the whole claim repeats.
    /// </summary>
    public void CollectAchievementReward(int id)
    {
        Achievement achievement = SingletonResources<DataCenter>.Instance.AchievementManager.Achievements[id];
        if (achievement.IsReward())
        {
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            SingletonMonoBehaviour<NetworkController>.Instance.ChangeCurrency(0, (int)SingletonScriptableObject<GameConfig>.Instance.achievementRewards[achievement.RewardLevel], () =>
            {
                loadingWindow.Hide(false);
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("AchievementOk");
                Gift gift = new Gift(E_GiftCurrency.Crystals, (int)SingletonScriptableObject<GameConfig>.Instance.achievementRewards[achievement.RewardLevel]);
                DropCrystals((int)SingletonScriptableObject<GameConfig>.Instance.achievementRewards[achievement.RewardLevel], UnityEngine.Random.Range(8, 14));
                InterfaceController.Instance.ShowGotGiftWindow(gift);
                achievement.RewardLevel++;
                SingletonResources<DataCenter>.Instance.AchievementManager.UpdateAchievement(id);
                onCollectAchievementReward?.Invoke(achievement.id);
            }, (code, message) =>
            {
            loadingWindow.Hide(false);
            if (code == 476)
            {
                CollectAchievementReward(id);
            }
            else
            {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            }
            });
        }
    }

    /// <summary>
    /// The bonus counts as collected and its gift is credited only after the server accepts the
    /// claim.
    /// </summary>
    public void CollectActivityBonus(int id)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        ActivityBonus activityBonus = SingletonResources<DataCenter>.Instance.ActivityBonusManager.ActivityRewards[id];
        SingletonMonoBehaviour<NetworkController>.Instance.GotDailyActivityReward(activityBonus.id, () =>
        {
            loadingWindow.Hide(false);
            SingletonResources<DataCenter>.Instance.ActivityBonusManager.CollectActiveBonusCount++;
            CollectGift(activityBonus.gift);
            onDailyActivityCollect?.Invoke();
            InterfaceController.Instance.ShowGotGiftWindow(activityBonus.gift);
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }

    #region Daily Rewards

    /// <summary>
    /// Replaces the login reward list, the collected count and the last reward time with the
    /// server's values.
    /// </summary>
    public IEnumerator ReceivingDailyRewards()
    {
        var request = SingletonMonoBehaviour<NetworkController>.Instance.GetLoginReward((data) =>
        {
            SingletonResources<DataCenter>.Instance.DailyRewardManager.SetDailyLoginRewards(data.daily_login_rewards);
            SingletonResources<DataCenter>.Instance.CollectDailyRewardCount = data.received_rewards_count;
            SingletonResources<DataCenter>.Instance.LastDailyRewardTime = data.last_reward_time.UnixTimeToDateTime().Ticks;
        }, (code, message) =>
                {
                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                });

        while (!request.isDone)
        {
            yield return null;
        }
    }

    public void CollectDailyReward()
    {
        StartCoroutine(CollectDailyRewardProcess());
    }

    /// <summary>
    /// The reward to claim is the one after the collected count. With none, the "error_478" text is
    /// shown. After the request, the list is reloaded and the window refreshed whether or not the
    /// claim succeeded.
    /// </summary>
    private IEnumerator CollectDailyRewardProcess()
    {
        DailyReward dailyReward = SingletonResources<DataCenter>.Instance.DailyRewardManager.GetDailyReward(SingletonResources<DataCenter>.Instance.CollectDailyRewardCount + 1);
        if (dailyReward == null)
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
            messageWindow.Show(Localization.Instance.Get("error_" + 478), true);
            yield break;
        }
        UnityWebRequest request = SingletonMonoBehaviour<NetworkController>.Instance.GotLoginReward(dailyReward.id, () =>
        {
            CollectGift(dailyReward.gifts);
            WindowManager.Instance.GetWindow<DailyWindow>().UiTabs.ActiveTabContent.UpdateContent();
            InterfaceController.Instance.ShowGotGiftWindow(dailyReward.gifts);
            SingletonResources<DataCenter>.Instance.CollectDailyRewardCount++;
            SingletonResources<DataCenter>.Instance.LastDailyRewardTime = SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks;
        }, (code, message) =>
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });

        while (!request.isDone)
        {
            yield return null;
        }
        yield return ReceivingDailyRewards();
        onDailyLoginRewardCollect?.Invoke();
        WindowManager.Instance.GetWindow<DailyWindow>().UiTabs.ActiveTabContent.UpdateContent();
    }

    #endregion

    /// <summary>
    /// Returns true while offline gold is pending. Otherwise it checks at most once until the flag
    /// is cleared on resume. A first run with no recorded time stores the current time and grants
    /// nothing.
    /// </summary>
    private bool CheckOfflineBonus()
    {
        if (DataCenter.OfflineBonusGold > 0)
        {
            return true;
        }
        if (DataCenter.IsCheckOfflineBonus)
        {
            return false;
        }
        DataCenter.IsCheckOfflineBonus = true;

        if (SystemExtensions.ToDateTime(SingletonResources<DataCenter>.Instance.OfflineTime) == DateTime.MinValue)
        {
            SingletonResources<DataCenter>.Instance.OfflineTime = SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks;
            return false;
        }

        int offlineTimeInSeconds = SingletonResources<DataCenter>.Instance.GetOfflineTimeSeconds();
        Debug.Log("offlineTimeInSeconds: " + offlineTimeInSeconds);
        int notifyTime = 0;
        // The threshold used is the last one in array order that the time away reaches. It only
        // decides whether there is a bonus, since the amount uses the full seconds. For example,
        // thresholds 3600 and 7200 with 5000 s away give a bonus computed for 5000 s.
        for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.notificationOfflineBonusTimes.Length; i++)
        {
            if (offlineTimeInSeconds >= SingletonScriptableObject<GameConfig>.Instance.notificationOfflineBonusTimes[i])
            {
                notifyTime = SingletonScriptableObject<GameConfig>.Instance.notificationOfflineBonusTimes[i];
            }
        }
        if (notifyTime > 0)
        {
            DataCenter.OfflineBonusGold = SingletonResources<DataCenter>.Instance.CalculateOfflineBonus(offlineTimeInSeconds);
            Debug.Log("CheckOfflineBonus gold: " + DataCenter.OfflineBonusGold.ToDecimalDisplay() + " time: " + offlineTimeInSeconds);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Drops the bonus, doubled on request, from the button's position, then clears it and restarts
    /// the offline clock at the current network time.
    /// </summary>
    public void CollectOfflineBonus(bool isDouble = false)
    {
        Gift gift = new Gift(E_GiftCurrency.Golds, DataCenter.OfflineBonusGold * (isDouble ? 2 : 1));
        DropGold(gift.value, UnityEngine.Random.Range(8, 14), InterfaceController.Instance.GetOfflineBonusButtonPosition());
        InterfaceController.Instance.ActiveOfflineBonusButton(false);
        InterfaceController.Instance.ShowGotGiftWindow(gift);
        DataCenter.OfflineBonusGold = 0;
        SingletonResources<DataCenter>.Instance.OfflineTime = SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks;
    }

    #region StoreItem

    /// <summary>
    /// Ad items are granted after a rewarded video reports success. Real-money items go to the
    /// store and finish in OnPurchaseComplete. Crystal items check the price and availability, ask
    /// the server, and then grant the item and spend crystals. Free items are granted at once.
    /// </summary>
    public void BuyStoreItem(int id)
    {
        StoreItem storeItem = SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems[id];
        switch (storeItem.currency)
        {
            case E_Currency.Ads:
                if (SingletonMonoBehaviour<AdsController>.Instance.IsReady())
                {
                    Action<bool> callback = (value) =>
                    {
                        if (value)
                        {
                            CollectStoreItem(storeItem.id);
                        }
                    };
                    SingletonMonoBehaviour<AdsController>.Instance.ShowVideo(callback);
                }
                break;
            case E_Currency.Real:
                WindowManager.Instance.GetWindow<LoadingWindow>().Show(false);
                SingletonMonoBehaviour<PurchaseHandler>.Instance.InitiatePurchase(storeItem.productId);
                break;
            case E_Currency.Crystal:
                LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                loadingWindow.Show(false);
                int price = SingletonResources<DataCenter>.Instance.GetStoreItemPrice(storeItem.id);
                if (SingletonResources<DataCenter>.Instance.Crystals >= price)
                {
                    if (IsStoreItemAvailable(storeItem.id))
                    {
                        SingletonMonoBehaviour<NetworkController>.Instance.ChangeCurrency(0, -price, () =>
                        {
                            loadingWindow.Hide(false);
                            CollectStoreItem(storeItem.id);
                            ChangeCrystals(-price);
                        }, (code, message) =>
                        {
                            loadingWindow.Hide(false);
                            // On 476 the whole purchase is attempted again. On 482, pressing OK
                            // reloads server balances.
                            if (code == 476)
                            {
                                BuyStoreItem(id);
                            }
                            else
                            {
                                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                                messageWindow.onClickOkButton = () =>
                                {
                                    messageWindow.Hide(true);
                                    if (code == 482)
                                    {
                                        StartCoroutine(ReceivengCurrencies());
                                    }
                                };
                                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                            }
                        });
                    }
                    else
                    {
                        loadingWindow.Hide(false);
                    }
                }
                else
                {
                    loadingWindow.Hide(false);
                }
                break;
            case E_Currency.Free:
                CollectStoreItem(storeItem.id);
                break;
        }
    }

    public void RestoreTransactions()
    {
        WindowManager.Instance.GetWindow<LoadingWindow>().Show(false);
        SingletonMonoBehaviour<PurchaseHandler>.Instance.RestoreTransactions();
    }

    /// <summary>
    /// Item 5 needs a living enemy, item 6 more enemies in the stage than the configured minimum,
    /// and item 7 no active shield. Every other item is always available.
    /// </summary>
    public bool IsStoreItemAvailable(int id)
    {
        switch (SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems[id].id)
        {
            case 5:
                if (SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyStatus != E_EnemyStatus.Live)
                {
                    return false;
                }
                break;
            case 6:
                if (SingletonResources<DataCenter>.Instance.StageManager.EnemyCountInStage <= (int)SingletonScriptableObject<GameConfig>.Instance.minEnemyCountInStage)
                {
                    return false;
                }
                break;
            case 7:
                if (SingletonResources<DataCenter>.Instance.IsGuardianShield)
                {
                    return false;
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Grants a store item by its id. Items needing the server apply local changes in the success
    /// callback, while the rest apply at once. Any real-money item then shows a purchase message
    /// and turns ads off.
    /// </summary>
    public void CollectStoreItem(int id)
    {
        StoreItem storeItem = SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems[id];
        switch (storeItem.id)
        {
            case 0:
            case 3:
                // Items 0 and 3 drop the current stage's total monster gold times the item value.
                Gift gift = new Gift(E_GiftCurrency.Golds, SingletonResources<DataCenter>.Instance.TotalStageMonsterGold(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage) * storeItem.value);
                DropGold(gift.value, UnityEngine.Random.Range(8, 14));
                InterfaceController.Instance.ShowGotGiftWindow(gift);
                break;
            case 1:
                SingletonMonoBehaviour<NetworkController>.Instance.ChangeCurrency(0, storeItem.value, () =>
                {
                    Gift crystalsGift = new Gift(E_GiftCurrency.Crystals, storeItem.value);
                    ChangeCrystals((long)(float)storeItem.value);
                    InterfaceController.Instance.ShowGotGiftWindow(crystalsGift);
                    onBuyingFragments?.Invoke(crystalsGift.value);
                }, (code, message) =>
                {
                if (code == 476)
                {
                    CollectStoreItem(id);
                }
                else
                {
                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                        if (code == 482)
                        {
                            StartCoroutine(ReceivengCurrencies());
                        }
                    };
                    messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                }
                });
                break;
            // Items 14 to 19 credit crystals locally, without a server call here.
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
                ChangeCrystals((long)(float)storeItem.value);
                break;
            case 2:
            case 9:
            case 25:
            case 26:
                // These items add their value to the store damage modifier, so repeated purchases
                // stack.
                Gift damageGift = new Gift(E_GiftCurrency.TotalDPS, storeItem.value);
                SingletonResources<DataCenter>.Instance.StoreDamageModifier += storeItem.value;
                SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.AllDamage);
                InterfaceController.Instance.ShowGotGiftWindow(damageGift);
                break;
            case 4:
                SingletonMonoBehaviour<NetworkController>.Instance.ChangeCurrency(1, SingletonResources<DataCenter>.Instance.GetTimeTravelBonus(), () =>
                {
                    Gift fragmentsGift = new Gift(E_GiftCurrency.Fragments, SingletonResources<DataCenter>.Instance.GetTimeTravelBonus());
                    ChangeFragments((long)fragmentsGift.value);
                    onBuyingFragments?.Invoke(fragmentsGift.value);
                    InterfaceController.Instance.ShowGotGiftWindow(fragmentsGift);
                }, (code, message) =>
                {
                if (code == 476)
                {
                    CollectStoreItem(id);
                }
                else
                {
                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                        if (code == 482)
                        {
                            StartCoroutine(ReceivengCurrencies());
                        }
                    };
                    messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                }
                });
                break;
            case 6:
                Gift removeEnemyGift = new Gift(E_GiftCurrency.RemoveEnemy, storeItem.value);
                SingletonResources<DataCenter>.Instance.StoreEnemyCountModifier += (int)storeItem.value;
                SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.StageMonster);
                InterfaceController.Instance.ShowGotGiftWindow(removeEnemyGift);
                break;
            case 7:
                SingletonResources<DataCenter>.Instance.IsGuardianShield = true;
                break;
            case 8:
                // Item 8 restarts the cooldown of every skill that is cooling down or running.
                ActiveSkill[] activeSkills = SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills;
                for (int i = 0; i < activeSkills.Length; i++)
                {
                    ActiveSkill activeSkill = activeSkills[i];
                    if (activeSkill.Status == E_ActiveSkillStatus.Rollback || activeSkill.Status == E_ActiveSkillStatus.Executing)
                    {
                        activeSkill.RefreshRollback();
                    }
                }
                break;
            case 5:
                Debug.Log("KillEnemy");
                SingletonResources<DataCenter>.Instance.CurrentEnemy.InstantlyKill();
                SingletonResources<DataCenter>.Instance.InstaKillMobCount++;
                break;
            // Item 10 grants 300 crystals, 1500 fragments, +0.3 store damage and 5 gain points.
            // Only the gain point gift is shown.
            case 10:
                ChangeCrystals(300);
                ChangeFragments(1500);
                SingletonResources<DataCenter>.Instance.StoreDamageModifier += 0.3f;
                Gift gainPointGift = new Gift(E_GiftCurrency.GainPoint, 5);
                SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.AllDamage);
                SingletonResources<DataCenter>.Instance.CachedGainPoint += 5;
                InterfaceController.Instance.ShowGotGiftWindow(gainPointGift);
                User.IsCollectStarterPack = true;
                break;
            case 11:
                // Items 11 to 13 set their permanent modifier to the value rather than adding to
                // it.
                SingletonResources<DataCenter>.Instance.StoreGoldPermanentModifier = storeItem.value;
                SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.GoldAmount);
                break;
            case 12:
                SingletonResources<DataCenter>.Instance.StoreFragmentsPermanentModifier = storeItem.value;
                break;
            case 13:
                SingletonResources<DataCenter>.Instance.StoreDamagePermanentModifier = storeItem.value;
                SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.AllDamage);
                break;
            case 20:
                SingletonMonoBehaviour<NetworkController>.Instance.UserUnblockChat(() =>
                {
                    User.IsChatBanned = false;
                }, (code, message) =>
                {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(false);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), false);
                });
                break;
            case 23:
                LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                loadingWindow.Show(false);
                SingletonResources<DataCenter>.Instance.IsPremiumAccountPurchased = true;
                SingletonMonoBehaviour<NetworkController>.Instance.UserSetPremiumTime(SingletonMonoBehaviour<PurchaseHandler>.Instance.GetExpireTime(), () =>
                {
                    WindowManager.Instance.GetWindow<PremiumWindow>().Hide(true);
                    loadingWindow.Hide(false);
                    SingletonResources<DataCenter>.Instance.IsPremiumAccountPurchased = false;
                    // The bonus bundle is granted only when the previous end time is more than an
                    // hour before the new expiry, the same rule as in UpdatePremium.
                    if (SingletonResources<DataCenter>.Instance.PremiumEndingTime < SingletonMonoBehaviour<PurchaseHandler>.Instance.GetExpireTime().AddHours(-1))
                    {
                        ChangeCrystals(1000);
                        ChangeTimeTravelPotion(3);
                        SingletonResources<DataCenter>.Instance.CachedGainPoint += 20;
                        Gift[] giftBonus = new Gift[]{
                            new Gift(E_GiftCurrency.Crystals, 1000),
                            new Gift(E_GiftCurrency.GainPoint, 20),
                            new Gift(E_GiftCurrency.TimeTravelPotion, 3),
                        };
                        InterfaceController.Instance.ShowGotGiftWindow(giftBonus);
                    }
                    SingletonResources<DataCenter>.Instance.IsPremium = true;
                    SingletonResources<DataCenter>.Instance.PremiumEndingTime = SingletonMonoBehaviour<PurchaseHandler>.Instance.GetExpireTime();
                    SingletonResources<DataCenter>.Instance.RefreshData(E_EffectType.AllDamage);
                }, (code, message) =>
                {
                loadingWindow.Hide(false);
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(false);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), false);
                });
                break;
            case 21:
            case 22:
                {
                    SingletonResources<DataCenter>.Instance.IsChangeNicknamePurchased = true;
                    InputWindow inputWindow = WindowManager.Instance.GetWindow<InputWindow>();
                    inputWindow.onClickCloseButton += () =>
                    {
                        inputWindow.Hide(true);
                    };
                    inputWindow.onClickOkButton += (value) =>
                    {
                        // Names of one character or fewer are rejected with a message and the
                        // input window stays open.
                        if (value.Length <= 1)
                        {
                            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                            messageWindow.onClickOkButton = () =>
                            {
                                messageWindow.Hide(false);
                            };
                            messageWindow.Show(Localization.Instance.Get("msg_nickname_characters_limit"), false);
                            return;
                        }
                        // A paid rename first asks for confirmation showing the price of item 22.
                        // Confirming sets the flags before the request, and a failed request puts
                        // them back.
                        if (!SingletonResources<DataCenter>.Instance.IsNicknameChangedFree)
                        {
                            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                            messageWindow.onClickOkButton = () =>
                            {
                                messageWindow.Hide(true);
                                loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                                loadingWindow.Show(false);
                                SingletonResources<DataCenter>.Instance.IsNicknameChangedFree = true;
                                SingletonResources<DataCenter>.Instance.IsChangeNicknamePurchased = false;
                                SingletonMonoBehaviour<NetworkController>.Instance.SetName(value, () =>
                                       {
                                           User.Nickname = value;
                                           loadingWindow.Hide(false);
                                           inputWindow.Hide(true);
                                           onNicknameChanged?.Invoke();
                                       }, (code2, message2) =>
                                               {
                                                   loadingWindow.Hide(false);
                                                   SingletonResources<DataCenter>.Instance.IsNicknameChangedFree = false;
                                                   SingletonResources<DataCenter>.Instance.IsChangeNicknamePurchased = true;
                                                   messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                                                   messageWindow.onClickOkButton = () =>
                                                           {
                                                               messageWindow.Hide(false);
                                                           };
                                                   messageWindow.Show(Localization.Instance.Get("error_" + code2), false);
                                               });
                            };
                            messageWindow.onClickCancelButton = () =>
                            {
                                messageWindow.Hide(true);
                            };
                            messageWindow.Show(string.Format(Localization.Instance.Get("msg_nickname_decription"), SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems[22].DisplayPrice, value), true);
                        }
                        else
                        {
                            loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
                            loadingWindow.Show(false);
                            // When the rename is free, the flags change only after the server
                            // accepts the name.
                            SingletonMonoBehaviour<NetworkController>.Instance.SetName(value, () =>
                                    {
                                        SingletonResources<DataCenter>.Instance.IsNicknameChangedFree = true;
                                        SingletonResources<DataCenter>.Instance.IsChangeNicknamePurchased = false;
                                        User.Nickname = value;
                                        loadingWindow.Hide(false);
                                        inputWindow.Hide(true);
                                        onNicknameChanged?.Invoke();
                                    }, (code, message) =>
                                            {
                                                loadingWindow.Hide(false);
                                                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                                                messageWindow.onClickOkButton = () =>
                                                        {
                                                            messageWindow.Hide(false);
                                                        };
                                                messageWindow.Show(Localization.Instance.Get("error_" + code), false);
                                            });
                        }
                    };
                    inputWindow.Show(string.IsNullOrEmpty(User.Nickname) ? User.SocialName : User.Nickname, (int)SingletonScriptableObject<GameConfig>.Instance.nicknameCharactersLimit, true);
                    break;
                }
        }

        // Every real-money item ends with ads turned off and a confirmation built from the item's
        // description and value. For items 1 and 4 this appears before the server reply.
        if (storeItem.currency == E_Currency.Real)
        {
            AdsController.IsShowAds = false;
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton += () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(string.Format(Localization.Instance.Get("msg_store_buy_item"), string.Format(Localization.Instance.Get("store_item_desc_" + storeItem.id), storeItem.value)), true);
        }

        PlayerPrefs.Save();
        onCollectStoreItem?.Invoke(id);
    }

    /// <summary>
    /// Skins cost crystals, sent with server type 0, or event points, sent with type 4. The skin
    /// opens and the balance drops only after the server accepts. On 476 the purchase repeats.
    /// </summary>
    public void BuySkin(int id)
    {
        Skin skin = SingletonResources<DataCenter>.Instance.SkinManager.Skins[id];
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        switch (skin.currency)
        {
            case E_Currency.Crystal:
                if (SingletonResources<DataCenter>.Instance.Crystals >= skin.price)
                {
                    SingletonMonoBehaviour<NetworkController>.Instance.ChangeCurrency(0, -(int)skin.price, () =>
                    {
                        loadingWindow.Hide(false);
                        ChangeCrystals(-(int)skin.price);
                        skin.IsOpen = true;
                        PlayerPrefs.Save();
                        onSkinBought?.Invoke(skin);
                    }, (code, message) =>
                    {
                    loadingWindow.Hide(false);
                    if (code == 476)
                    {
                        BuySkin(id);
                    }
                    else
                    {
                        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                        messageWindow.onClickOkButton = () =>
                        {
                            messageWindow.Hide(true);
                            if (code == 482)
                            {
                                StartCoroutine(ReceivengCurrencies());
                            }
                        };
                        messageWindow.Show(Localization.Instance.Get("error_" + code), false);
                    }
                    });
                }
                break;
            case E_Currency.EventPoint:
                if (SingletonResources<DataCenter>.Instance.EventPoint >= skin.price)
                {
                    SingletonMonoBehaviour<NetworkController>.Instance.ChangeCurrency(4, -(int)skin.price, () =>
                    {
                        loadingWindow.Hide(false);
                        ChangeEventPoint(-(int)skin.price);
                        skin.IsOpen = true;
                        PlayerPrefs.Save();
                        onSkinBought?.Invoke(skin);
                    }, (code, message) =>
                    {
                    loadingWindow.Hide(false);
                    if (code == 476)
                    {
                        BuySkin(id);
                    }
                    else
                    {
                        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                        messageWindow.onClickOkButton = () =>
                        {
                            messageWindow.Hide(true);
                            if (code == 482)
                            {
                                StartCoroutine(ReceivengCurrencies());
                            }
                        };
                        messageWindow.Show(Localization.Instance.Get("error_" + code), false);
                    }
                    });
                }
                break;
        }
    }

    public void DressSkin(int id)
    {
        Skin skin = SingletonResources<DataCenter>.Instance.SkinManager.Skins[id];
        DressSkin(skin);
    }

    /// <summary>
    /// Puts the skin on the hero and refreshes the data that depends on skins.
    /// </summary>
    public void DressSkin(Skin skin)
    {
        SingletonResources<DataCenter>.Instance.HeroData.SetSkin(skin);
        SingletonResources<DataCenter>.Instance.UpdateSkinsRelatedData();
    }

    #endregion

    /// <summary>
    /// Starts a progress save, then joins the event during the preloader animation. The join then
    /// goes through the same time travel check, wipe and reload as UseTimeTravel.
    /// </summary>
    public void JoinEvent()
    {
        StartCoroutine(RequestSaveProgress());

        SceneController.Instance.Preloader.onEndInAnimation += () =>
        {
            SingletonMonoBehaviour<NetworkController>.Instance.JoinEvent(SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent.Id, () =>
            {
                long gold = SingletonResources<DataCenter>.Instance.GetTimeTravelBonus(true);
                SingletonMonoBehaviour<NetworkController>.Instance.CheckTimeTravel(SingletonResources<DataCenter>.Instance.FragmentModifier, SingletonResources<DataCenter>.Instance.TimeTravelPotionUseAmount, gold, () =>
                {
                    SingletonResources<DataCenter>.Instance.WipeTimeTravel(true);
                    SceneController.Instance.LoadScene("Scenes/GameScene", true, false, true);
                }, (code, message) =>
                {
                SceneController.Instance.Preloader.OutAnimation();
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
                });
            }, (code, message) =>
            {
            SceneController.Instance.Preloader.OutAnimation();
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });
        };
        SceneController.Instance.Preloader.InAnimation();
    }

    /// <summary>
    /// Needs a siege with attacks left. It uses one attack and opens the siege scene.
    /// </summary>
    public void AttackSiege()
    {
        if (SingletonResources<DataCenter>.Instance.SiegeManager.Siege != null && SingletonResources<DataCenter>.Instance.SiegeManager.Siege.RemainsAttack > 0)
        {
            SingletonResources<DataCenter>.Instance.SiegeManager.Siege.UseAttack();
            SceneController.Instance.LoadScene("Scenes/SiegeScene");
        }
    }

    /// <summary>
    /// Allowed when either the player's own attacks or the alliance attacks remain.
    /// </summary>
    public void AllianceAttackSiege(int clanId)
    {
        if (SingletonResources<DataCenter>.Instance.SiegeManager.Siege != null && (SingletonResources<DataCenter>.Instance.SiegeManager.Siege.RemainsAttack > 0 || SingletonResources<DataCenter>.Instance.SiegeManager.Siege.AllianceRemainsAttack > 0))
        {
            SingletonResources<DataCenter>.Instance.SiegeManager.Siege.UseAllianceAttack(clanId);
            SceneController.Instance.LoadScene("Scenes/SiegeScene");
        }
    }

    public void LoginVk()
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        // Pause ads are turned off before leaving the app to log in, and OnApplicationPause turns
        // them back on without showing an ad.
        SingletonMonoBehaviour<AdsController>.Instance.IsAvailablePauseAds = false;
        SingletonMonoBehaviour<NetworkController>.Instance.LoginVk((value) =>
        {
            loadingWindow.Hide(false);
            AddSocial(E_SocialType.vk, value);
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            // Code -1 closes quietly, with no message.
            if (code != -1)
            {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            }
        });
    }

    public void LoginService()
    {
        StartCoroutine(LoginServiceProcess());
    }

    /// <summary>
    /// Waits for the Authenticate callback, then links the account on success or names the
    /// platform's service on failure. The handler is removed once the login has finished.
    /// </summary>
    IEnumerator LoginServiceProcess()
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        SingletonMonoBehaviour<AdsController>.Instance.IsAvailablePauseAds = false;
        isLoginFinished = false;
        Singleton<SocialHandler>.Instance.onAuthenticated += Authenticate;
        Singleton<SocialHandler>.Instance.Authenticate();
        while (!isLoginFinished)
        {
            yield return null;
        }
        if (isLoginSuccess)
        {
            AddSocial(Singleton<SocialHandler>.Instance.AuthUser.SocialType, Singleton<SocialHandler>.Instance.AuthUser.Id);
        }
        else
        {
            loadingWindow.Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(true);
            };
            messageWindow.Show(string.Format(Localization.Instance.Get("msg_login_error"), Application.platform == RuntimePlatform.IPhonePlayer ? Localization.Instance.Get("login_game_center") : Localization.Instance.Get("login_google_play_games")), true);
        }
        Singleton<SocialHandler>.Instance.onAuthenticated -= Authenticate;
    }

    void Authenticate(bool result)
    {
        isLoginFinished = true;
        isLoginSuccess = result;
    }

    /// <summary>
    /// Links a social account to the current user and on success uploads progress. On 411 the
    /// player may instead switch to the account already tied to that token.
    /// </summary>
    public void AddSocial(E_SocialType socialType, string socialToken)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        SingletonMonoBehaviour<NetworkController>.Instance.AddSocial(socialType, socialToken, () =>
        {
            loadingWindow.Hide(false);
            User.SocialType = socialType.ToString();
            User.SocialToken = socialToken;
            PlayerPrefs.Save();
            SaveProgress();
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            if (code == 476)
            {
                AddSocial(socialType, socialToken);
            }
            else
        if (code == 471)
            {
                // Takes the second comma-separated field, keeps the part after its colon and
                // removes the quotes. For example, error,"login":"abc" gives abc, which is placed
                // into the localized text.
                string tempMessage = message.Split(',')[1].Split(':')[1].Replace("\"", "");
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(string.Format(Localization.Instance.Get("error_" + code), tempMessage), true);
            }
            else if (code == 411)
            {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickCancelButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                    StartCoroutine(QueryGetBySocial(socialType, socialToken));
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            }
            else
            {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            }
        }, null, null);
    }

    /// <summary>
    /// Loads the account tied to a social token, fetches and installs its network secret, and reads
    /// its progress. The tutorial is marked complete even if no progress arrives. With progress,
    /// everything is wiped and replaced when the scene loads.
    /// </summary>
    IEnumerator QueryGetBySocial(E_SocialType socialType, string socialToken)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        Response.User responseUser = null;
        var getBySocial = SingletonMonoBehaviour<NetworkController>.Instance.GetBySocial(socialType, socialToken, (value) =>
        {
            responseUser = value;
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
        while (!getBySocial.isDone)
        {
            yield return null;
        }
        yield return null;
        if (responseUser == null)
        {
            yield break;
        }

        bool isCodeUpdated = false;
        var getSecret = SingletonMonoBehaviour<NetworkController>.Instance.GetCode(responseUser.session_key, (data) =>
        {
            SingletonMonoBehaviour<NetworkController>.Instance.SetNetworkCode(data.secret);
            isCodeUpdated = true;
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
        while (!getSecret.isDone)
        {
            yield return null;
        }
        yield return null;

        // Without a new secret, the progress request and account switch do not happen.
        if (!isCodeUpdated) yield break;

        Progress progress = null;
        var getProgress = SingletonMonoBehaviour<NetworkController>.Instance.GetProgress(responseUser.session_key, (value) =>
        {
            loadingWindow.Hide(false);
            progress = value;
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
        while (!getProgress.isDone)
        {
            yield return null;
        }
        yield return null;

        TutorialController.IsCompleteBasicTutorial = true;
        TutorialController.IsCompleteTutorialQuests = true;
        SingletonMonoBehaviour<TutorialController>.Instance.DestroyTutorial();

        if (progress == null)
        {
            yield break;
        }


        SceneController.Instance.Preloader.onEndInAnimation += () =>
        {
            SingletonResources<DataCenter>.Instance.WipeAll(true);
            User.Id = responseUser.user_id;
            User.SessionKey = responseUser.session_key;
            User.Nickname = responseUser.user_name;
            User.SocialName = responseUser.user_social_name;
            User.SocialType = socialType.ToString();
            User.SocialToken = socialToken;
            PlayerPrefs.Save();
            if (progress.CheckProgress())
            {
                SingletonResources<DataCenter>.Instance.SetProgress(progress, true);
            }
        };
        SceneController.Instance.LoadScene("Scenes/GameScene");
    }

    public void RepeateLoginVk()
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        SingletonMonoBehaviour<NetworkController>.Instance.LoginVk((value) =>
        {
            loadingWindow.Hide(false);
            SetSocialToken(E_SocialType.vk, value);
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }

    /// <summary>
    /// Replaces the stored social token after the server accepts it, without uploading progress.
    /// </summary>
    public void SetSocialToken(E_SocialType socialType, string socialToken)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        SingletonMonoBehaviour<NetworkController>.Instance.SetSocialToken(socialType, socialToken, () =>
        {
            loadingWindow.Hide(false);
            User.SocialType = socialType.ToString();
            User.SocialToken = socialToken;
            PlayerPrefs.Save();
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }

    /// <summary>
    /// Starts a save. During the preloader it removes the tutorial, stops the network chain and
    /// wipes all data before the LoadingScene loads.
    /// </summary>
    public void LogoutUser()
    {
        StartCoroutine(RequestSaveProgress());
        SceneController.Instance.Preloader.onEndInAnimation += () =>
        {
            SingletonMonoBehaviour<TutorialController>.Instance.DestroyTutorial();
            if (networkProcessCoroutine != null)
            {
                StopCoroutine(networkProcessCoroutine);
            }
            SingletonResources<DataCenter>.Instance.WipeAll(true, true);
        };
        SceneController.Instance.LoadScene("Scenes/LoadingScene");
    }

    /// <summary>
    /// Fetches server progress. Valid progress replaces local data during the preloader before the
    /// game scene reloads, and invalid progress only shows a message.
    /// </summary>
    public void LoadProgress()
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        SingletonMonoBehaviour<NetworkController>.Instance.GetProgress((value) =>
        {
            loadingWindow.Hide(false);
            if (value.CheckProgress())
            {
                SceneController.Instance.Preloader.onEndInAnimation += () =>
                {
                    SingletonResources<DataCenter>.Instance.WipeAll(false);
                    SingletonResources<DataCenter>.Instance.SetProgress(value, true);
                };
                SceneController.Instance.LoadScene("Scenes/GameScene");
            }
            else
            {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                messageWindow.Show(Localization.Instance.Get("error_load_progress"), true);
            }
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }

    public void SaveProgress()
    {
        Debug.Log("Saving progress");
        StartCoroutine(QuerySaveProgress());
    }


    /// <summary>
    /// Uploads progress with a loading window and tells the player whether it worked.
    /// </summary>
    IEnumerator QuerySaveProgress()
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);
        var setProgress = SingletonMonoBehaviour<NetworkController>.Instance.SetProgress(SingletonResources<DataCenter>.Instance.GetProgress(), () =>
        {
            loadingWindow.Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
            messageWindow.Show(Localization.Instance.Get("msg_save_progress"), true);
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
        while (!setProgress.isDone)
        {
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// The new language is applied while the preloader covers the screen, and the game scene then
    /// reloads.
    /// </summary>
    public void ChangeLanguege(SystemLanguage systemLanguage)
    {
        SceneController.Instance.Preloader.onEndInAnimation += () =>
        {
            Localization.Instance.SetLanguage(systemLanguage);
        };
        SceneController.Instance.LoadScene("Scenes/GameScene");
    }
}
