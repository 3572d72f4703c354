/*
 * Clan dungeon page: while enabled it re-derives the attack button every second from the shared
 * ClanDungeon's start time, remaining attacks and next attack time, premium status and ad
 * readiness. It records in isAttack whether a click starts the clan dungeon or asks
 * DungeonMenuController for an ad-based cooldown cut. Init shows one randomly picked enemy and
 * requests the clan leaderboard; the leaderboard tabs are filled by whichever comes last, the
 * response or a Show.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UiClanDungeonTabContent : UiTabContent
{
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text desriptionText;
    [SerializeField]
    private Text rewardText_0;
    [SerializeField]
    private Text rewardText_1;

    [Space]
    [SerializeField]
    private Button attackButton;
    [SerializeField]
    private GameObject normalButtonState;
    [SerializeField]
    private Text attackButtonText;
    [SerializeField]
    private GameObject rollbackButtonState;
    [SerializeField]
    private Text cooldownText;

    [Space]
    [SerializeField]
    private UiTabs leaderboardTabs;
    [SerializeField]
    private GameObject loadingGO;

    [SerializeField]
    private GameObject[] enemies;

    /// <summary>
    /// True only in the enabled attack state; SetDisabled and the rollback state clear it, so a
    /// click in the rollback state goes to ReduceCooldown.
    /// </summary>
    private bool isAttack;
    private DateTime startTime;

    private TimeSpan second;

    private Response.LeaderboardData leaderboardData;
    private UnityWebRequest leaderboardRequest;

    private void OnEnable()
    {
        TimeManager.onEverySecondUpdate += UpdateEverySecond;
    }
    
    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= UpdateEverySecond;
    }

    /// <summary>
    /// Branch order sets precedence: a dungeon not yet started, then no attacks left, both disable
    /// the button with a countdown, and premium skips only the cooldown. With a limit of 60 and an
    /// ad ready, a next attack 90 seconds away shows the rollback state with that cooldown, while
    /// 30 seconds away shows a disabled countdown.
    /// </summary>
    private void UpdateEverySecond()
    {
        if (DataCenter.Instance.ClanDungeonManager.ClanDungeon.StartTime > TimeManager.Instance.NetworkDateTime)
        {
            SetDisabled(DataCenter.Instance.ClanDungeonManager.ClanDungeon.StartTime.Subtract(TimeManager.Instance.NetworkDateTime));
        }
        else if ((int)DataCenter.Instance.ClanDungeonManager.ClanDungeon.RemainsAttack <= 0)
        {
            SetDisabled(DataCenter.Instance.ClanDungeonManager.ClanDungeon.NextAttackTime.Subtract(TimeManager.Instance.NetworkDateTime));
        }
        else if (DataCenter.Instance.ClanDungeonManager.ClanDungeon.NextAttackTime < TimeManager.Instance.NetworkDateTime || 
            DataCenter.Instance.IsPremium)
        {
            this.rollbackButtonState.gameObject.SetActive(false);
            this.normalButtonState.gameObject.SetActive(true);

            this.attackButton.interactable = true;            
            this.attackButtonText.text = Localization.Instance.Get("attack");
            this.isAttack = true;
        }
        else if (AdsController.Instance.IsReady())
        {
            // clanDungeonAttackTimeLimit is compared in seconds; the ad offer appears only while
            // at least that much cooldown is left.
            if (DataCenter.Instance.ClanDungeonManager.ClanDungeon.NextAttackTime.Subtract(TimeManager.Instance.NetworkDateTime).TotalSeconds >= (int)SingletonScriptableObject<GameConfig>.Instance.clanDungeonAttackTimeLimit)
            {
                this.normalButtonState.gameObject.SetActive(false);
                this.rollbackButtonState.gameObject.SetActive(true);

                this.attackButton.interactable = true;
                this.cooldownText.text = DataCenter.Instance.ClanDungeonManager.ClanDungeon.NextAttackTime.Subtract(TimeManager.Instance.NetworkDateTime).ToString();
                this.isAttack = false;
            }
            else
            {
                SetDisabled(DataCenter.Instance.ClanDungeonManager.ClanDungeon.NextAttackTime.Subtract(TimeManager.Instance.NetworkDateTime));                
            }
        }
        else
        {
            SetDisabled(DataCenter.Instance.ClanDungeonManager.ClanDungeon.NextAttackTime.Subtract(TimeManager.Instance.NetworkDateTime));
        }
    }

    protected override void Init()
    {
        base.Init();

        this.second = TimeSpan.FromSeconds(1.0f);
        this.titleText.text = Localization.Instance.Get("clan_dungeon_title");
        this.desriptionText.text = string.Format(Localization.Instance.Get("clan_dungeon_description"));
        this.rewardText_0.text = string.Format(Localization.Instance.Get("clan_dungeon_reward_0"), SingletonScriptableObject<GameConfig>.Instance.clanDungeonDamageReward);
        this.rewardText_1.text = Localization.Instance.Get("clan_dungeon_reward_1");

        for (int i = 0; i < this.enemies.Length; i++)
        {
            this.enemies[i].SetActive(false);
        }

        // Random.Range with int bounds excludes the maximum, so any enemy index from 0 to Length -
        // 1 can be chosen.
        this.enemies[UnityEngine.Random.Range(0, this.enemies.Length)].SetActive(true);

        this.leaderboardTabs.Init();
        StartCoroutine(UpdateLeaderboardRequest());
    }

    public override void Show()
    {
        base.Show();

        // Refreshing at once keeps the button from showing stale state until the next tick.
        UpdateEverySecond();
        UpdateLeaderboard();
    }

    /// <summary>
    /// Called from both Show and the leaderboard response; with no data yet it only shows the
    /// loading object.
    /// </summary>
    private void UpdateLeaderboard()
    {        
        if (this.leaderboardData == null)
        {
            this.loadingGO.SetActive(true);
            return;
        }

        this.loadingGO.SetActive(false);

        foreach (UiLeaderboardTabContent tab in this.leaderboardTabs.TabContents)
        {            
            tab.UpdateCells(this.leaderboardData);
        }
    }

    /// <summary>
    /// Shows the normal state with the remaining time as the label and a non-interactive button.
    /// </summary>
    private void SetDisabled(TimeSpan time)
    {
        this.rollbackButtonState.gameObject.SetActive(false);
        this.normalButtonState.gameObject.SetActive(true);

        this.attackButtonText.text = time.TotalSeconds.ToTimeFormat();        
        this.attackButton.interactable = false;
        this.isAttack = false;
    }

    /// <summary>
    /// Clears old data first so UpdateLeaderboard shows loading until the new response arrives; the
    /// coroutine ends at once and the response is handled entirely in the callback.
    /// </summary>
    private IEnumerator UpdateLeaderboardRequest()
    {
        this.leaderboardData = null;

        this.leaderboardRequest = NetworkController.Instance.GetDungeonClanLeaderboard(DataCenter.Instance.ClanDungeonManager.ClanDungeon.Id, 
            (Response.LeaderboardData value) =>
            {
                this.leaderboardData = value;
                UpdateLeaderboard();
            },
            (int code, string message) =>
            {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () =>
                {
                    messageWindow.Hide(true);
                };

                messageWindow.Show(Localization.Instance.Get("error_" + code), true);
            });

        yield break;
    }

    public void OnClickAttackButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (this.isAttack)
        {
            DungeonMenuController.Instance.StartClanDungeon();
        }
        else
        {            
            DungeonMenuController.Instance.ReduceCooldown();
        }
    }
}
