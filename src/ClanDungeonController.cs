/*
 * Runs one timed clan dungeon attack: the hero hits a single boss by tapping or dragging,
 * supporter damage and automatic taps are added on each timer tick, and hits are summed into a
 * session total. The attack timer starts only when the preloader's out animation ends, and input
 * stays off until then. When the timer calls EndAttak, or the player aborts, the total goes to the
 * server and the reply decides which scene loads next. Damage is compressed by CalculateAttack
 * before it reaches the enemy, and a killed boss is replaced by one whose HP comes from
 * ClanDungeonManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ClanDungeonController : SingletonMonoBehaviour<ClanDungeonController>
{
    /// <summary>
    /// Raised after the server accepts the attack, once the player confirms the result.
    /// </summary>
    public static event Action onClanDungeonComplete;

    [SerializeField] private InputTrail inputTrail;
    [SerializeField] private InputController inputController;
    [SerializeField] private UiLocationTransit locationTransit;

    [Space]
    [SerializeField] private UiChatTabs uiChatTabs;
    [SerializeField] private UiEnemyInfoView uiEnemyInfoView;
    [SerializeField] private Text totalDPSText;
    [SerializeField] private Text totalDamageText;
    [SerializeField] private Text timerText;
    [SerializeField] private Text attackText;

    [Space]
    [SerializeField] private GameObject digitFlyPrefab;

    /// <summary>
    /// Null until the preloader animation ends and again after the attack ends; the timer text
    /// falls back to the configured duration while it is null.
    /// </summary>
    private Timer timer;
    private float supporterFactor;
    /// <summary>
    /// Frame time since the last supporter sound; SupporterAttack plays a sound only once this
    /// exceeds 0.2.
    /// </summary>
    private float supporterSoundFactor;
    /// <summary>
    /// Frame time built up toward the next drag attack; reset once it passes 1 / slashAttackMax.
    /// </summary>
    private float attackFactor;

    /// <summary>
    /// Damage counted since the last timer tick; it is shown as DPS and then zeroed in
    /// UpdateEverySecond.
    /// </summary>
    private float totalDPS;
    /// <summary>
    /// Session damage from hero and supporters; it sets the HP of new bosses and is sent to the
    /// server at the end.
    /// </summary>
    private double totalDamage;

    /// <summary>
    /// Hero hits landed since the last tick; TapAttack stops dealing damage once this exceeds
    /// tapAttackMax, and each tick resets it.
    /// </summary>
    private int taps;

    private void OnEnable()
    {
        // Subscribing here makes the attack clock start only after the scene's loading animation
        // has finished.
        SceneController.Instance.Preloader.onEndOutAnimation += StartTimer;
    }

    private void OnDisable()
    {
        // Stopping and dropping the timer keeps its callbacks from running on a disabled
        // controller.
        if (timer != null)
        {
            timer.Stop();
            timer = null;
        }

        SceneController.Instance.Preloader.onEndOutAnimation -= StartTimer;
    }

    /// <summary>
    /// Supporter damage and automatic taps are added first, so the shown DPS and total include
    /// them, and only then are the per-tick counters reset.
    /// </summary>
    private void UpdateEverySecond()
    {
        CompensateAttack();

        totalDPSText.text = totalDPS.ToDecimalDisplay();
        totalDamageText.text = totalDamage.ToDecimalDisplay();

        taps = 0;
        totalDPS = 0;

        // Before the timer exists this shows the full attack time, which is the configured time
        // plus the clan skill modifier. After that it shows the remaining seconds rounded up, so
        // 4.2 s shows as 5.
        timerText.text = string.Format(Localization.Instance.Get("siege_timer"),
            timer == null
            ? SingletonScriptableObject<GameConfig>.Instance.clanDungeonAttackTime +
              SingletonResources<DataCenter>.Instance.ClanSkillManager.DungeonAttackTimeModifier
            : Math.Ceiling(timer.RemainedTime));
    }

    protected override void Awake()
    {
        base.Awake();
        if (SceneController.Instance == null)
        {
            CryptoController.ApplyPrefsCryptoKey();
        }

        // Input stays off until StartTimer runs, so no damage lands before the clock starts.
        inputController.IsEnabled = false;

    }

    private void StartTimer()
    {
        // The duration is the configured attack time plus the clan skill modifier, and EndAttak
        // and UpdateEverySecond are passed to the Timer as callbacks.
        timer = new Timer(SingletonScriptableObject<GameConfig>.Instance.clanDungeonAttackTime +
                                 SingletonResources<DataCenter>.Instance.ClanSkillManager.DungeonAttackTimeModifier,
            EndAttak, null, UpdateEverySecond, false);

        inputController.IsEnabled = true;
    }

    private void Start()
    {
        // Game data and scene objects are set up for the clan dungeon mode before the stage, chat,
        // quests and first enemy are built on them.
        SingletonResources<DataCenter>.Instance.UpdateData(E_GameMode.ClanDungeon);
        SingletonMonoBehaviour<ObjectManager>.Instance.Init(E_GameMode.ClanDungeon);

        inputTrail.SetStage(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);

        uiChatTabs.Init();
        SingletonMonoBehaviour<ChatController>.Instance.Init();

        SingletonMonoBehaviour<QuestController>.Instance.SubscribeQuestClanDungeon();

        // The first enemy is generated with damage applied, so it starts with the HP the clan has
        // left on the current boss.
        GenerateEnemy();

        SingletonMonoBehaviour<AudioManager>.Instance.PlayMusic("Main");

        totalDPSText.text = totalDPS.ToDecimalDisplay();
        totalDamageText.text = totalDamage.ToDecimalDisplay();

        // Fills the timer text before the first tick; if a timer is already running, the remaining
        // seconds are truncated here.
        timerText.text = string.Format(Localization.Instance.Get("siege_timer"),
            timer == null
                ? SingletonScriptableObject<GameConfig>.Instance.clanDungeonAttackTime +
                  SingletonResources<DataCenter>.Instance.ClanSkillManager.DungeonAttackTimeModifier
                : (int)timer.RemainedTime);
    }

    private void Update()
    {
        // This grows every frame, so supporter sounds are limited by real time rather than by how
        // often SupporterAttack is called.
        supporterSoundFactor += Time.deltaTime;

        if (inputController.IsPress)
        {
            // A cast with zero direction returns every 2D collider under the pointer, so all
            // overlapping drops are checked.
            RaycastHit2D[] hits = Physics2D.RaycastAll(inputController.WorldPosition, Vector2.zero);

            for (int i = 0; i < hits.Length; ++i)
            {
                if (hits[i].collider.CompareTag("Drop"))
                {
                    Drop drop = hits[i].collider.GetComponent<Drop>();

                    // The floating value appears only when Collect reports success, so a drop that
                    // was already taken shows no second number.
                    if (drop.Collect() == true)
                        ShowDigitFly(drop.Value.ToDecimalDisplay(), drop.transform.position,
                            SingletonScriptableObject<GameConfig>.Instance.GetDropColor(drop.Currency));
                }
            }

            if (inputController.IsTap)
                TapAttack();

        }

        attackFactor += Time.deltaTime;

        // Limits drag attacks to about slashAttackMax per second: with a value of 10, an attack
        // fires each time more than 0.1 s has built up. The counter resets whether or not a drag
        // is active.
        if (attackFactor > 1 / (float) SingletonScriptableObject<GameConfig>.Instance.slashAttackMax)
        {
            attackFactor = 0.0f;

            if (inputController.IsDrag)
            {
                TapAttack();
            }
        }
    }

    /// <summary>
    /// The order matters. The timer stops first so it cannot call back again, and CompensateAttack
    /// runs before CurrentEnemy is cleared because it applies supporter damage only while an enemy
    /// exists.
    /// </summary>
    private void EndAttak()
    {
        inputController.IsEnabled = false;
        timer.Stop();
        timer = null;
        CompensateAttack();
        WindowManager.Instance.HideAllWindows();

        // Only available supporters are set to idle; each one is looked up by its data id.
        foreach (var supporterData in SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData)
        {
            if (supporterData.IsAvaliable)
                SingletonMonoBehaviour<ObjectManager>.Instance.Supporters[supporterData.id].Idle();
        }

        SingletonResources<DataCenter>.Instance.CurrentEnemy = null;

        QueryClanDungeonAttack(totalDamage);
    }

    /// <summary>
    /// Sends the session damage as a float and shows a loading window until the server answers. On
    /// success a result message shows the total damage and the clan dungeon level, then the game
    /// returns to the dungeon menu. On failure the error text is shown; pressing OK resends the
    /// same value, unless the code is an invalid attack time or a wrong attack value, which loads
    /// the game scene instead.
    /// </summary>
    private void QueryClanDungeonAttack(double value)
    {
        var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);

        int itemId = 0;

        SingletonMonoBehaviour<NetworkController>.Instance.ClanDungeonAttack((float) value, itemId, () =>
        {
            loadingWindow.Hide(false);
            
            // With a positive item id the skin reward window comes first; taking the skin opens
            // it, raises onClanDungeonComplete and then shows the same result message.
            if (itemId > 0)
            {
                ClanDungeonRewardWindow rewardWindow = WindowManager.Instance.GetWindow<ClanDungeonRewardWindow>();

                rewardWindow.onClickGetButton = () =>
                {
                    rewardWindow.Hide();
                    SingletonResources<DataCenter>.Instance.SkinManager.Skins[itemId].IsOpen = true;
                    onClanDungeonComplete?.Invoke();
                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () => { messageWindow.Hide(); SceneController.Instance.LoadScene("Scenes/DungeonMenuScene", true, false, false); };
                    messageWindow.Show(
                        string.Format(Localization.Instance.Get("msg_clan_dungeon_end_attack"), totalDamage.ToDecimalDisplay(),
                            SingletonResources<DataCenter>.Instance.ClanDungeonManager.CurrentLevel), true);
                };

                rewardWindow.Show(SingletonResources<DataCenter>.Instance.SkinManager.Skins[itemId], Localization.Instance.Get("clan_dungeon_skin_reward_window"));
            }
            else
            {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();

                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide();
                    onClanDungeonComplete?.Invoke();
                    SceneController.Instance.LoadScene("Scenes/DungeonMenuScene", true, false, false);
                };

                messageWindow.Show(
                    string.Format(Localization.Instance.Get("msg_clan_dungeon_end_attack"), totalDamage.ToDecimalDisplay(),
                        SingletonResources<DataCenter>.Instance.ClanDungeonManager.CurrentLevel), true);
            }
        }, (code, message) =>
        {
            loadingWindow.Hide(false);
            var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();

            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(false);
                if (code == Constants.errorCodeInvalidAttackTime || code == Constants.errorCodeWrongAttackValue)
                {
                    SceneController.Instance.LoadScene(Constants.sceneNameGameScene, true, false, false);
                }
                else
                {
                    // A retry calls this method again, so each failure opens a new error window
                    // until the request succeeds or a scene-changing code arrives.
                    QueryClanDungeonAttack(value);
                }
            };

            // The text key is built from the code, so code 5 looks up "error_5".
            messageWindow.Show(Localization.Instance.Get($"error_{code}"), true);
        });
    }

    /// <summary>
    /// Plays the supporter's attack sound at most once per 0.2 s, counted across all supporters;
    /// supporter damage itself is applied in CompensateAttack.
    /// </summary>
    public void SupporterAttack(int supporterId, double damage)
    {
        if (supporterSoundFactor > 0.2f)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySound($"SupporterAttack_{supporterId}");
            supporterSoundFactor = 0.0f;
        }
    }

    /// <summary>
    /// Damage is the compressed value of hero damage times the random critical modifier, then
    /// scaled by the stage factor. For example, 34000 compresses to 4.3, and at stage 3500 the
    /// factor of 1.5 gives 6.45. A modifier above 1 marks the hit as critical. Once taps passes
    /// tapAttackMax no damage is dealt, but the hero's attack animation still plays.
    /// </summary>
    private void TapAttack(bool isAutoTap = false)
    {
        E_AttackType attackType = E_AttackType.Normal;
        float criticalModifier = SingletonResources<DataCenter>.Instance.CriticalDamageModifierRandom;

        if (criticalModifier > 1.0f)
        {
            attackType = E_AttackType.Critical;
        }

        if (SingletonResources<DataCenter>.Instance.CurrentEnemy != null && taps <=
            SingletonScriptableObject<GameConfig>.Instance.tapAttackMax)
        {
            SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked(
                CalculateAttack(SingletonResources<DataCenter>.Instance.CurrentHeroDamage *
                                criticalModifier) *
                StageModificator(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage), attackType);

            taps++;
        }

        SingletonMonoBehaviour<ObjectManager>.Instance.Hero.PlayAttack();
    }

    /// <summary>
    /// CalculateBossHp also sets ClanDungeonManager.CurrentLevel from the clan's damage plus this
    /// session's totalDamage, so the level text below and the next location both use the new level.
    /// With isNeedDamage the enemy starts with the HP left on that boss; without it, at full HP.
    /// </summary>
    private void GenerateEnemy(bool isNeedDamage = true)
    {
        double hp = SingletonResources<DataCenter>.Instance.ClanDungeonManager.CalculateBossHp(out var hpLeft, (float) totalDamage);
        Enemy enemy = SingletonResources<DataCenter>.Instance.GenerateEnemy(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage);
        if (isNeedDamage)
        {
            enemy.Set(hp, hpLeft);
        }
        else
        {
            enemy.Set(hp);
        }

        enemy.onShow = OnEnemyShow;
        enemy.onAttacked = OnEnemyAttacked;
        enemy.onDead = OnEnemyDead;
        enemy.onHide = OnEnemyHide;
        enemy.Show();

        uiEnemyInfoView.SetName(enemy.Name);
        uiEnemyInfoView.SetHp(enemy.Hp, enemy.TotalHp);
        uiEnemyInfoView.HideTimer();

        attackText.text = String.Format(Localization.Instance.Get("clan_dungeon_stage"), SingletonResources<DataCenter>.Instance.ClanDungeonManager.CurrentLevel);
    }

    private void OnEnemyShow()
    {
        uiEnemyInfoView.Show();
    }

    /// <summary>
    /// Floating numbers appear only for normal and critical hero hits, and only when the setting is
    /// on.
    /// </summary>
    private void OnEnemyAttacked(double damage, E_AttackType attackType)
    {
        if (attackType == E_AttackType.Normal)
        {
            if (GameSettings.FlyingTextPopUp)
            {
                ShowDigitFly(damage.ToDecimalDisplay(), SingletonScriptableObject<GameConfig>.Instance.digitHeroPosition, SingletonScriptableObject<GameConfig>.Instance.digitDamageColor, true);
            }
        }
        else if (attackType == E_AttackType.Critical)
        {
            if (GameSettings.FlyingTextPopUp)
            {
                ShowDigitFly(damage.ToDecimalDisplay(), SingletonScriptableObject<GameConfig>.Instance.digitHeroPosition, SingletonScriptableObject<GameConfig>.Instance.digitCriticalColor, true);
            }
        }

        // Supporter hits are left out because CompensateAttack has already added them to both
        // totals before applying them.
        if (attackType != E_AttackType.Supporters)
        {
            totalDamage += damage;
            totalDPS += (float) damage;
        }
        

        uiEnemyInfoView.SetHp(SingletonResources<DataCenter>.Instance.CurrentEnemy.Hp,
            SingletonResources<DataCenter>.Instance.CurrentEnemy.TotalHp);

    }

    private void OnEnemyDead()
    {
        uiEnemyInfoView.Hide();
    }

    private void OnEnemyHide()
    {
        // After a boss disappears, either a location change runs first or a new full-HP enemy
        // appears at once.
        if (GameSettings.ChangeLocation)
        {
            StartCoroutine(TransitLocation());
        }
        else
        {
            GenerateEnemy(false);
        }
    }

    /// <summary>
    /// Input stays off for the whole change. The current location's enemies are unloaded, the
    /// location is swapped and unused assets are freed, then the new location's enemies are loaded
    /// between two 0.2 s pauses.
    /// </summary>
    private IEnumerator TransitLocation()
    {
        inputController.IsEnabled = false;

        locationTransit.InAnimation();

        while (locationTransit.IsAnimation())
        {
            yield return null;
        }

        SingletonMonoBehaviour<ObjectManager>.Instance.UnloadEnemis(SingletonResources<DataCenter>
            .Instance
            .StageManager.CurrentLocation.enemyIds);

        // GetLocationId(true) picks the configured location for CurrentLevel + 1.
        SingletonMonoBehaviour<ObjectManager>.Instance.SwapLocation(SingletonResources<DataCenter>
            .Instance.ClanDungeonManager.GetLocationId(true));

        locationTransit.SetLocationName(
            Localization.Instance.Get(
            "stage_name_" + SingletonResources<DataCenter>.Instance.StageManager.CurrentLocationId));

        // If unloading has not finished, this waits one frame before collecting.
        if (!Resources.UnloadUnusedAssets().isDone)
        {
            yield return null;
        }

        GC.Collect();
        Resources.UnloadUnusedAssets();

        yield return new WaitForSeconds(0.2f);

        SingletonMonoBehaviour<ObjectManager>.Instance.LoadEnemis(SingletonResources<DataCenter>.Instance
            .StageManager.CurrentLocation.enemyIds);

        yield return new WaitForSeconds(0.2f);

        locationTransit.OutAnimation();
        while (locationTransit.IsAnimation())
        {
            yield return null;
        }

        inputController.IsEnabled = true;

        GenerateEnemy(false);
    }

    public void RecoverSupporter(int id, float discount = 0.0f)
    {
        // The price depends on how long the supporter has been dead and on the discount; with too
        // few crystals nothing happens.
        long recoverPrice =
            SingletonScriptableObject<GameConfig>.Instance.GetRecoverPrice(
                SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[id].DeadTime, discount);

        if (SingletonResources<DataCenter>.Instance.Crystals >=
            recoverPrice)
        {
            SingletonMonoBehaviour<ObjectManager>.Instance.Supporters[id].Recover();
            SingletonResources<DataCenter>.Instance.UpdateSupporterRelatedData(id);
            Statistics.RecoveredSupporters++;
        }
    }

    public void ShowDigitFly(string text, Vector3 fromPosition, Color color, bool isScatter = false)
    {
        // Instances come from the object pool instead of being created each time.
        GameObject go = ObjectPool.Spawn(digitFlyPrefab);
        go.GetComponent<TextFly>().Play(text, fromPosition, color, isScatter);
    }

    /// <summary>
    /// Asks for confirmation first: OK ends the attack at once through EndAttak, and Cancel only
    /// closes the window.
    /// </summary>
    public void OnClickAbortButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();

        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(false);
            EndAttak();
        };
        messageWindow.onClickCancelButton = () => { messageWindow.Hide(true); };
        messageWindow.Show(Localization.Instance.Get("msg_clan_dungeon_abort"), true);
    }


    /// <summary>
    /// Compresses a value to its decimal exponent plus its rounded leading digit in tenths. 34000
    /// has exponent 4 and 3.4 rounds to 3, giving 4.3; 999 has exponent 2 and 9.99 rounds to 10,
    /// giving 3.0. Zero or negative input gives 0.
    /// </summary>
    private float CalculateAttack(double number)
    {
        if (number <= 0) return 0;
        int exp = (int) Math.Log10(number);
        int num = Mathf.RoundToInt((float) (number / Math.Pow(10, exp)));

        return exp + num / 10f;
    }

    /// <summary>
    /// Stages up to 3000 give 1. Above that, the factor grows with the square of the hundreds past
    /// 3000: stage 3500 gives 1 + (5² × 2) / 100 = 1.5.
    /// </summary>
    private float StageModificator(int currentStage)
    {
        int decreasedStage = currentStage - 3000;
        if (decreasedStage <= 0) return 1;

        return (Mathf.Pow(decreasedStage / 100f, 2) * 2) / 100f + 1;
    }

    private void CompensateAttack()
    {
        if (SingletonResources<DataCenter>.Instance.CurrentEnemy != null)
        {
            // Supporter damage is compressed and multiplied by 4, so 34000 becomes 17.2. It is
            // added to both totals and then dealt as a Supporters hit.
            totalDamage += CalculateAttack(SingletonResources<DataCenter>.Instance.CurrentSupportsDamage) * 4;
            totalDPS += CalculateAttack(SingletonResources<DataCenter>.Instance.CurrentSupportsDamage) * 4;
            SingletonResources<DataCenter>.Instance.CurrentEnemy.Attacked(
                CalculateAttack(SingletonResources<DataCenter>.Instance.CurrentSupportsDamage) * 4, E_AttackType.Supporters);
            
            // If the player landed any hit this tick, automatic hits fill the rest of the quota:
            // with tapAttackMax 10 and 3 taps, eight more hits bring taps to 11.
            if (taps != 0)
            {
                while (taps <= SingletonScriptableObject<GameConfig>.Instance.tapAttackMax)
                {
                    TapAttack(true);
                }
            }
        }
    }
}
