/*
 * Runs one timed siege attack: the player taps or drags on generated enemies, damage is compressed
 * and summed, and when time runs out or the player aborts, the total is sent to the server. Input
 * stays disabled from Awake until the preloader's out animation ends and StartTimer begins the
 * countdown. Each timer tick adds supporter damage and fills unused taps through CompensateAttack,
 * refreshes the texts and resets the per-tick counters. EndAttak reports the total through
 * QueryAllianceAttack or QuerySetBuildingAttack, depending on the siege's isAllianceAttack flag,
 * and both return to the game scene after the result dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Контроллер осады
/// </summary>
public class SiegeController : SingletonMonoBehaviour<SiegeController>
{
    [SerializeField]
    InputTrail inputTrail;

    [SerializeField]
    InputController inputController;

    [Space, SerializeField]
    UiChatTabs uiChatTabs;

    [SerializeField]
    UiEnemyInfoView uiEnemyInfoView;

    [SerializeField]
    Text totalDPSText;

    [SerializeField]
    Text totalDamageText;

    [SerializeField]
    Text timerText;

    [SerializeField]
    Text attackText;

    [Space, SerializeField]
    GameObject digitFlyPrefab;

    Timer timer;

    /// <summary>
    /// Seconds since the last supporter attack sound; SupporterAttack plays a new sound only after
    /// this passes 0.2.
    /// </summary>
    float supporterFactor;

    float supporterSoundFactor;

    /// <summary>
    /// Seconds since the last drag-attack slot opened; Update resets it each time a slot opens.
    /// </summary>
    float attackFactor;

    /// <summary>
    /// Damage counted since the last timer tick; UpdateEverySecond shows it and then sets it back
    /// to zero.
    /// </summary>
    double totalDPS;

    /// <summary>
    /// Damage summed over the whole attack; this is the value reported to the server.
    /// </summary>
    double totalDamage;

    /// <summary>
    /// Hero hits landed in the current tick; TapAttack stops hitting once this passes tapAttackMax,
    /// and every tick resets it.
    /// </summary>
    int taps;

    public static event Action onAllianceHelp;

    public static event Action<double> onSiegeDamageDeal;

    public static event Action onSiegeAttackComplete;

    private void OnEnable()
    {
        // The countdown starts only after the preloader finishes its out animation, so the loading
        // screen does not use up attack time.
        SceneController.Instance.Preloader.onEndOutAnimation += StartTimer;
    }

    private void OnDisable()
    {
        // Stopping and dropping the timer keeps its callbacks from firing after this object is
        // disabled.
        if (timer != null)
        {
            timer.Stop();
            timer = null;
        }

        SceneController.Instance.Preloader.onEndOutAnimation -= StartTimer;
    }

    private void UpdateEverySecond()
    {
        // Supporter damage and unused taps are added before the totals are shown, so the displayed
        // numbers include them.
        CompensateAttack();
        totalDamageText.text = totalDamage.ToDecimalDisplay();
        totalDPSText.text = totalDPS.ToDecimalDisplay();
        // Resetting after display makes the DPS text show only the last tick's damage and opens a
        // new batch of taps.
        totalDPS = 0;
        taps = 0;
        // Before the timer exists the full duration is shown; after that, the remaining seconds
        // rounded up, so 12.3 shows as 13.
        timerText.text = string.Format(Localization.Instance.Get("siege_timer"), timer == null ? (GameConfig.Instance.siegeAttakTime + DataCenter.Instance.ClanSkillManager.SiegeAttackTime) : Math.Ceiling(timer.RemainedTime));
    }

    private void StartTimer()
    {
        // The duration is the configured attack time plus the clan skill bonus; EndAttak and
        // UpdateEverySecond are passed to the timer as its callbacks.
        timer = new Timer(GameConfig.Instance.siegeAttakTime + DataCenter.Instance.ClanSkillManager.SiegeAttackTime, EndAttak, null, UpdateEverySecond, false);
        inputController.IsEnabled = true;
    }

    protected override void Awake()
    {
        base.Awake();

        // Если старт из этой сцены обеспечиваем защищенное хранилище данных
        if (SceneController.Instance == null)
        {
            // When this scene is launched directly, without the scene controller, the prefs crypto
            // key is applied here before any stored data is read.
            CryptoController.ApplyPrefsCryptoKey();
        }

        // Input stays off until StartTimer, so no damage can be dealt before the countdown runs.
        inputController.IsEnabled = false;
    }

    private void Start()
    {
        // Game data and objects are switched to siege mode before the stage is read for the input
        // trail and the first enemy.
        DataCenter.Instance.UpdateData(E_GameMode.Siege);
        ObjectManager.Instance.Init(E_GameMode.Siege);
        QuestController.Instance.SubscribeQuestSiege();
        inputTrail.SetStage(DataCenter.Instance.StageManager.CurrentStage);

        // Чат
        uiChatTabs.Init();
        ChatController.Instance.Init();

        // Отображение урона и дпс
        totalDamageText.text = totalDamage.ToDecimalDisplay();
        totalDPSText.text = totalDPS.ToDecimalDisplay();

        // Установка надписей по параметрам
        attackText.text = string.Format(Localization.Instance.Get("siege_attack"), GameConfig.Instance.siegeAttakLimit - DataCenter.Instance.SiegeManager.Siege.RemainsAttack, GameConfig.Instance.siegeAttakLimit);
        // The attack label shows used attacks as the limit minus the remaining ones, so a limit of
        // 5 with 3 remaining reads 2 of 5. The timer label shows the full duration because the
        // timer does not exist yet.
        timerText.text = string.Format(Localization.Instance.Get("siege_timer"), timer == null ? (GameConfig.Instance.siegeAttakTime + DataCenter.Instance.ClanSkillManager.SiegeAttackTime) : Math.Ceiling(timer.RemainedTime));

        // Создаем первого врага
        GenerateEnemy();

        // Запускаем музыку
        AudioManager.Instance.PlayMusic("Main");
    }

    private void Update()
    {
        // Accumulates time for the supporter sound throttle in SupporterAttack.
        supporterSoundFactor += Time.deltaTime;

        // Нажатие
        if (inputController.IsPress)
        {
            // A cast with a zero direction returns every 2D collider under the press point, so
            // overlapping drops are all collected at once.
            RaycastHit2D[] raycasts = Physics2D.RaycastAll(inputController.WorldPosition, Vector2.zero);

            foreach (RaycastHit2D raycast in raycasts)
            {
                if (raycast.collider.CompareTag("Drop"))
                {
                    Drop drop = raycast.collider.GetComponent<Drop>();

                    // Flying digits appear only when Collect succeeds, so a drop that was already
                    // collected shows nothing.
                    if (drop.Collect())
                    {
                        ShowDigitFly(drop.Value.ToDecimalDisplay(), drop.transform.position, GameConfig.Instance.GetDropColor(drop.Currency));
                    }
                }
            }

            // Атака тапом
            if (inputController.IsTap)
            {
                TapAttack();
            }
        }

        // Атака свайпом
        attackFactor += Time.deltaTime;
        // Drag hits are paced by time: with slashAttackMax 10, a slot opens every 0.1 s. The slot
        // is spent even when not dragging, so a held drag gets at most one hit per slot.
        if (attackFactor > (1.0f / GameConfig.Instance.slashAttackMax))
        {
            attackFactor = 0;
            if (inputController.IsDrag)
            {
                TapAttack();
            }
        }
    }

    // Завершение атаки
    private void EndAttak()
    {
        // Input is cut first so that no hits land while the result is being sent.
        inputController.IsEnabled = false;
        timer.Stop();
        timer = null;

        // The final compensation runs while CurrentEnemy is still set, because CompensateAttack
        // does nothing without an enemy.
        CompensateAttack();

        // Скрываем все окна
        WindowManager.Instance.HideAllWindows();

        // Запускаем тайлы
        foreach (SupporterData supporter in DataCenter.Instance.SupporterManager.SupporterData)
        {
            if (supporter.IsAvaliable)
            {
                ObjectManager.Instance.Supporters[supporter.id].Idle();
            }
        }

        // Clearing the enemy stops any further hits from TapAttack and CompensateAttack.
        DataCenter.Instance.CurrentEnemy = null;

        // Проверка на атаку альянсом
        if (DataCenter.Instance.SiegeManager.Siege.isAllianceAttack)
        {
            // The flag set by Siege.UseAllianceAttack sends the total to the allied clan instead
            // of the player's own clan siege.
            QueryAllianceAttack(totalDamage);
        }
        else
        {
            // Устанавливаем урон здания
            QuerySetBuildingAttack(totalDamage);
        }
    }

    // Попытка выяснения нанесенного урона
    void QuerySetBuildingAttack(double value)
    {
        // The loading window stays up until the server answers; every callback hides it first.
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show();

        // Ответ сервера после попытки выяснения урона сервера
        void OnSetBuildingAttackComplete()
        {
            loadingWindow.Hide();

            // Listeners receive the reported damage before the result dialog opens.
            if (onSiegeDamageDeal != null)
            {
                onSiegeDamageDeal(value);
            }

            if (onSiegeAttackComplete != null)
            {
                onSiegeAttackComplete();
            }

            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            // Ок
            void OnClickOkButton()
            {
                messageWindow.Hide(true);
                SceneController.Instance.LoadScene("Scenes/GameScene", true, false, false);
            }

            messageWindow.onClickOkButton = OnClickOkButton;
            // The dialog shows used attacks, this attack's damage and the clan total plus this
            // damage, so TotalClanDamage 500 with a value of 40 shows 540.
            messageWindow.Show(string.Format(Localization.Instance.Get("msg_siege_end_attack_rework"), GameConfig.Instance.siegeAttakLimit - DataCenter.Instance.SiegeManager.Siege.RemainsAttack, value.ToDecimalDisplay(), (DataCenter.Instance.SiegeManager.Siege.TotalClanDamage + value).ToDecimalDisplay()));
        }

        // Ошибка выяснения урона
        void OnError(int code, string message)
        {
            loadingWindow.Hide();

            // Ошибка окном
            if (code == 470)
            {
                // Code 470 offers a choice: OK sends the same value again, and Cancel returns to
                // the game scene without reporting.
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                // Повторить
                void OnClickOkButton()
                {
                    messageWindow.Hide();
                    QuerySetBuildingAttack(value);
                }

                // Выйти
                void OnClickCancelButton()
                {
                    messageWindow.Hide();
                    SceneController.Instance.LoadScene("Scenes/GameScene", true, false, false);
                }

                messageWindow.onClickOkButton = OnClickOkButton;
                messageWindow.onClickCancelButton = OnClickCancelButton;
                messageWindow.Show(Localization.Instance.Get("error_" + code));
            }
            // Остальные ошибки
            else
            {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                // Повторить
                void OnClickOkButton()
                {
                    // For other codes the single OK button returns to the game scene on the
                    // invalid attack time or wrong attack value codes, and resends the same value
                    // for any other code.
                    messageWindow.Hide();

                    // Выйти
                    if (code == Constants.errorCodeInvalidAttackTime || code == Constants.errorCodeWrongAttackValue)
                    {
                        SceneController.Instance.LoadScene("Scenes/GameScene", true, false, false);
                    }
                    // Повторить
                    else
                    {
                        QuerySetBuildingAttack(value);
                    }
                }

                messageWindow.onClickOkButton = OnClickOkButton;
                messageWindow.Show(Localization.Instance.Get("error_" + code));
            }
        }

        // Отправка события
        NetworkController.Instance.ClansMembersSiegeAttack(DataCenter.Instance.SiegeManager.Siege.Id, value, OnSetBuildingAttackComplete, OnError);
    }

    // Попытка находки подтверждения попаданий альянсом
    void QueryAllianceAttack(double value)
    {
        // Follows the same flow as QuerySetBuildingAttack, but reports to the alliance siege at
        // AllianceClanIndex, sends the damage as a float and raises onAllianceHelp instead of the
        // damage events.
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show();

        // Ответ сервера после попытки выяснения урона сервера
        void OnAllianceAttackComplete()
        {
            loadingWindow.Hide();

            if (onAllianceHelp != null)
            {
                onAllianceHelp();
            }

            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            // Ок
            void OnClickOkButton()
            {
                messageWindow.Hide(true);
                SceneController.Instance.LoadScene("Scenes/GameScene", true, false, false);
            }

            messageWindow.onClickOkButton = OnClickOkButton;
            // The dialog names the helped clan, taken from the same AllianceClanIndex used for the
            // request.
            messageWindow.Show(string.Format(Localization.Instance.Get("msg_siege_end_attack_alliance_rework"), DataCenter.Instance.SiegeManager.Siege.AllianceSiege[DataCenter.Instance.SiegeManager.Siege.AllianceClanIndex].clan_name, value.ToDecimalDisplay()));
        }

        // Ошибка выяснения урона
        void OnError(int code, string message)
        {
            loadingWindow.Hide();

            // Ошибка окном
            if (code == 470)
            {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                // Повторить
                void OnClickOkButton()
                {
                    messageWindow.Hide();
                    QueryAllianceAttack(value);
                }

                // Выйти
                void OnClickCancelButton()
                {
                    messageWindow.Hide();
                    SceneController.Instance.LoadScene("Scenes/GameScene", true, false, false);
                }

                messageWindow.onClickOkButton = OnClickOkButton;
                messageWindow.onClickCancelButton = OnClickCancelButton;
                messageWindow.Show(Localization.Instance.Get("error_" + code));
            }
            // Остальные ошибки
            else
            {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                // Повторить
                void OnClickOkButton()
                {
                    messageWindow.Hide();

                    // Выйти
                    if (code == Constants.errorCodeInvalidAttackTime || code == Constants.errorCodeWrongAttackValue)
                    {
                        SceneController.Instance.LoadScene("Scenes/GameScene", true, false, false);
                    }
                    // Повторить
                    else
                    {
                        QueryAllianceAttack(value);
                    }
                }

                messageWindow.onClickOkButton = OnClickOkButton;
                messageWindow.Show(Localization.Instance.Get("error_" + code));
            }
        }

        // Отправка события
        NetworkController.Instance.AllianceAttack(DataCenter.Instance.SiegeManager.Siege.Id, DataCenter.Instance.SiegeManager.Siege.AllianceSiege[DataCenter.Instance.SiegeManager.Siege.AllianceClanIndex].clan_id, (float)value, OnAllianceAttackComplete, OnError);
    }

    // Атака саппортера
    public void SupporterAttack(int supporterId, double damage)
    {
        // Supporter attack sounds are limited to one per 0.2 seconds.
        if (supporterSoundFactor > 0.2f)
        {
            AudioManager.Instance.PlaySound("SupporterAttack_" + supporterId);
            supporterSoundFactor = 0;
        }
    }

    // Обработка тывка
    private void TapAttack()
    {
        // Определяем тип атаки
        E_AttackType attackType = E_AttackType.Normal;
        // The random modifier both scales hero damage and picks the attack type: a value above 1
        // counts as a critical hit, and 1 or less stays normal.
        float num = DataCenter.Instance.CriticalDamageModifierRandom;

        if (num > 1.0f)
        {
            attackType = E_AttackType.Critical;
        }

        // Текущий враг
        if (DataCenter.Instance.CurrentEnemy != null && taps <= GameConfig.Instance.tapAttackMax)
        {
            // Damage is the compressed hero damage times the stage factor. Because the check is
            // taps <= tapAttackMax, up to tapAttackMax + 1 hits land per tick, for example taps 0
            // through 10 for a max of 10.
            DataCenter.Instance.CurrentEnemy.Attacked(CalculateAttack(DataCenter.Instance.CurrentHeroDamage * num) * StageModificator(DataCenter.Instance.StageManager.CurrentStage), attackType);
            taps += 1;
        }

        // The hero animation plays even when the cap or a missing enemy skipped the hit.
        ObjectManager.Instance.Hero.PlayAttack();
    }

    #region КОНТРОЛЬ ГЕНЕРАЦИИ УРОВНЕЙ
    // Создаем здоровье врага
    private void GenerateEnemy()
    {
        // Each enemy gets all four callbacks, and OnEnemyHide calls back into this method, so a
        // new enemy replaces each one that leaves until the attack ends.
        Enemy enemy = DataCenter.Instance.GenerateEnemy(DataCenter.Instance.StageManager.CurrentStage);
        enemy.onShow = OnEnemyShow;
        enemy.onAttacked = OnEnemyAttacked;
        enemy.onDead = OnEnemyDead;
        enemy.onHide = OnEnemyHide;
        enemy.Show();

        uiEnemyInfoView.SetName(enemy.Name);
        uiEnemyInfoView.SetHp(enemy.Hp, enemy.TotalHp);
        uiEnemyInfoView.HideTimer();
    }

    // Событие пoявление врага
    void OnEnemyShow()
    {
        uiEnemyInfoView.Show();
    }

    // Повороты на атаку врага
    void OnEnemyAttacked(double damage, E_AttackType attackType)
    {
        // Цифры атаки
        switch (attackType)
        {
            case E_AttackType.Normal:
                if (GameSettings.FlyingTextPopUp)
                {
                    ShowDigitFly(damage.ToDecimalDisplay(), GameConfig.Instance.digitHeroPosition, GameConfig.Instance.digitDamageColor, true);
                }
                break;

            case E_AttackType.Critical:
                if (GameSettings.FlyingTextPopUp)
                {
                    ShowDigitFly(damage.ToDecimalDisplay(), GameConfig.Instance.digitHeroPosition, GameConfig.Instance.digitCriticalColor, true);
                }
                break;
        }

        // Нанесенный урон
        if (attackType != E_AttackType.Supporters)
        {
            // Supporter hits are left out here because CompensateAttack adds them to both totals
            // itself before calling Attacked.
            totalDamage += damage;
            totalDPS += damage;
        }

        // Отображение здоровья
        uiEnemyInfoView.SetHp(DataCenter.Instance.CurrentEnemy.Hp, DataCenter.Instance.CurrentEnemy.TotalHp);
    }

    // Событие смерти врга
    void OnEnemyDead()
    {
        uiEnemyInfoView.Hide();
    }

    // Событие сокрытие врага
    void OnEnemyHide()
    {
        GenerateEnemy();
    }

    // Восстановление сателиита
    public void RecoverSupporter(int id, float discount = 0)
    {
        // The price depends on how long the supporter has been dead and on the discount; with
        // fewer crystals than the price, nothing happens.
        long requered = GameConfig.Instance.GetRecoverPrice(DataCenter.Instance.SupporterManager.SupporterData[id].DeadTime, discount);

        if (DataCenter.Instance.Crystals >= requered)
        {
            ObjectManager.Instance.Supporters[id].Recover();
            DataCenter.Instance.UpdateSupporterRelatedData(id);

            Statistics.RecoveredSupporters++;
        }
    }

    // Показ цифр атаки
    public void ShowDigitFly(string text, Vector3 fromPosition, Color color, bool isScatter = false)
    {
        // Text objects come from the object pool instead of being created each time.
        ObjectPool.Spawn(digitFlyPrefab).GetComponent<TextFly>().Play(text, fromPosition, color, isScatter);
    }
    #endregion

    public void OnClickAbortButton()
    {
        AudioManager.Instance.PlaySound("Click");

        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        // Окно сообщения
        void OnClickOkButton()
        {
            messageWindow.Hide(false);
            // Confirming ends the attack early through the same EndAttak path, so the damage dealt
            // so far is compensated and reported.
            EndAttak();
        }

        // Окно сообщения
        void OnClickCancelButton()
        {
            messageWindow.Hide(true);
        }

        messageWindow.onClickOkButton = OnClickOkButton;
        messageWindow.onClickCancelButton = OnClickCancelButton;
        messageWindow.Show(Localization.Instance.Get("msg_siege_abort"));
    }

    // Вычисление урона
    private double CalculateAttack(double number)
    {
        if (number > 0)
        {
            // Compresses large damage into a small score: the integer part is the decimal order
            // and the tenths are the rounded leading digit. For 37,000, log10 is about 4.57, so
            // order is 4; 37,000 / 10^4 = 3.7 rounds to 4, giving 4.4. An input of 1 gives 0.1,
            // and zero or negative input gives 0.
            int order = (int)Math.Log10(number);
            int div = Mathf.RoundToInt((float)(number / Math.Pow(10, order)));
            return order + (div / 10f);
        }
        else
        {
            return 0;
        }
    }

    // Модификатор стадии для расчета урона
    private float StageModificator(int currentStage)
    {
        // Stages up to 3000 use a factor of 1; beyond that the factor grows quadratically. Stage
        // 4000 gives t = 1000, and (1000 / 100)^2 * 2 / 100 + 1 = 3.
        int time = currentStage - 3000;
        if (time > 0)
        {
            return ((Mathf.Pow(((float)time / 100), 2) * 2) / 100) + 1f;
        }
        else
        {
            return 1;
        }
    }

    // Компенсация атаки при самостоятельном закрытии + атака, оставшаяся от начала жизни врага до завершения атаки
    private void CompensateAttack()
    {
        if (DataCenter.Instance.CurrentEnemy != null)
        {
            // Each call adds four times the compressed supporter damage to both totals and to the
            // enemy. Attacked receives the Supporters type so that OnEnemyAttacked does not count
            // it a second time.
            totalDamage += CalculateAttack(DataCenter.Instance.CurrentSupportsDamage) * 4;
            totalDPS += CalculateAttack(DataCenter.Instance.CurrentSupportsDamage) * 4;
            DataCenter.Instance.CurrentEnemy.Attacked(CalculateAttack(DataCenter.Instance.CurrentSupportsDamage) * 4, E_AttackType.Supporters);

            // Only when the player tapped during this tick are the remaining hits up to the cap
            // dealt automatically; a tick with no taps adds none.
            if (taps != 0)
            {
                while (taps <= GameConfig.Instance.tapAttackMax)
                {
                    TapAttack();
                }
            }
        }
    }
}
