/*
 * Shows one siege building's details, the attack button state and a three-tab leaderboard, and
 * refreshes the timer and button once per second from the shared Siege held by SiegeManager. Show
 * takes that Siege, fills the view for the clan's own building and starts the leaderboard request.
 * The reply fills the tabs and copies the clan's damage back into the Siege. Clicking an allied
 * clan in the third tab calls UpdateView with that clan's id, which switches the attack button
 * into alliance mode until a zero id comes back. Button presses are reported through the public
 * callbacks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using static Response;

public class SiegeInfoWindow : Window
{
    public System.Action onClickCloseButton;
    public System.Action onClickAttackButton;
    /// <summary>
    /// Receives AllianceAttackId, the clan id picked in the alliance tab, when the player attacks
    /// in alliance mode.
    /// </summary>
    public System.Action<int> onClickAllianceAttackButton;

    [SerializeField] private Image iconImage;
    [SerializeField] private GameObject[] starGOs;
    [SerializeField] private Text nameText;
    [SerializeField] private Text minDamageText;
    [SerializeField] private Text effectsText;
    [SerializeField] private Text timerText;
    [SerializeField] private Button attackButton;
    [SerializeField] private Text attackButtonText;
    [SerializeField] private UiTabs rightUiTabs;
    [SerializeField] private GameObject loadingGO;

    /// <summary>
    /// The same object as SiegeManager.Siege, so writes such as TotalClanDamage are seen by every
    /// reader of the manager.
    /// </summary>
    private Siege siege;
    /// <summary>
    /// Kept so Hide can abort a request that has not finished.
    /// </summary>
    private UnityWebRequest getLeaderboardRequest;
    private LeaderboardData siegeLeaderboardData;
    /// <summary>
    /// Zero means the player's own building is shown. A positive value is the allied clan id, and
    /// it changes both the button text and which callback an attack fires.
    /// </summary>
    private int AllianceAttackId;

    private void OnEnable()
    {
        // Paired with OnDisable so a hidden window stops ticking. The third tab must be a
        // UiAllianceAttackTabContent, or the cast yields null and the subscription throws.
        TimeManager.onEverySecondUpdate += UpdateData;
        (rightUiTabs.TabContents[2] as UiAllianceAttackTabContent).onClanClick += OnClickClan;
    }

    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= UpdateData;
        (rightUiTabs.TabContents[2] as UiAllianceAttackTabContent).onClanClick -= OnClickClan;
    }

    private void OnClickClan(Response.Building building, int clanId)
    {
        UpdateView(building, clanId);
    }

    public override void Show(bool animation = true)
    {
        base.Show(animation);
        // Siege must be set before UpdateView, because UpdateView ends in UpdateData, which reads
        // siege.Status.
        siege = DataCenter.Instance.SiegeManager.Siege;
        UpdateView(siege.Building);
        UpdateData();

        StartCoroutine(ReceivingLeaderboard());
    }

    /// <summary>
    /// Static info comes from BuildingManager by the id in data, while hp comes from data itself.
    /// helpingAlliance defaults to 0, so a call without it resets the window to own-clan mode.
    /// </summary>
    public void UpdateView(Response.Building data, int helpingAlliance = 0)
    {
        AllianceAttackId = helpingAlliance;

        var building = DataCenter.Instance.BuildingManager.GetBuilding(data.id);
        nameText.text = Localization.Instance.Get($"building_name_{building.id}");
        iconImage.sprite = BundleManager.Instance.GetAsset<Sprite>(GameConfig.Instance.bundleUi, $"BuildingIcon_{building.id}");
        // Sizes the icon to the sprite's own rect so each building icon keeps its native size.
        iconImage.rectTransform.sizeDelta = iconImage.sprite.rect.size;

        for (var i = 0; i < starGOs.Length; ++i)
        {
            // Shows as many stars as the building has: with 3 stars and 5 star objects, indexes 0
            // to 2 are on and 3 and 4 are off.
            starGOs[i].SetActive(i < building.buildingInfo.stars);
        }

        minDamageText.text = string.Format(Localization.Instance.Get("building_min_damage"), data.hp.ToDecimalDisplay());

        // Cleared first because the loop appends one formatted entry per effect; without this, the
        // previous building's effects would remain.
        effectsText.text = null;
        foreach (var effect in building.buildingInfo.effects)
        {
            // Effect values are fractions shown as positive percents: a value of -0.15 becomes 15.
            effectsText.text += string.Format(Localization.Instance.Get($"building_effect_{effect.type}"), Mathf.Abs(effect.value * 100));
        }

        // Refreshes the button at once rather than at the next tick, since the mode may have just
        // changed.
        UpdateData();
    }

    /// <summary>
    /// Called every second and after each view change. In Wait and End the button is always
    /// disabled; only Start can enable it.
    /// </summary>
    private void UpdateData()
    {
        switch (siege.Status)
        {
            case E_SiegeStatus.Wait:
                timerText.text = string.Format(Localization.Instance.Get("siege_timer_to_start"), siege.StartTime.Subtract(TimeManager.Instance.NetworkDateTime).TotalSeconds.ToTimeFormat());
                attackButton.interactable = false;
                // The counter shows attacks used out of the limit: a limit of 3 with 1 remaining
                // gives 2 and 3.
                attackButtonText.text = string.Format(Localization.Instance.Get("siege_attack"),(GameConfig.Instance.siegeAttakLimit - siege.RemainsAttack), GameConfig.Instance.siegeAttakLimit);
                break;
            case E_SiegeStatus.Start:
                // Alliance mode, entered when a clan was picked in the alliance tab.
                if (AllianceAttackId > 0)
                {
                    timerText.text = string.Format(Localization.Instance.Get("siege_timer_to_end"), siege.EndTime.Subtract(TimeManager.Instance.NetworkDateTime).TotalSeconds.ToTimeFormat());
                    // Both pools are spent, so the button stays off but still shows the alliance
                    // counter.
                    if (siege.RemainsAttack <= 0 && siege.AllianceRemainsAttack <= 0)
                    {
                        attackButton.interactable = false;
                        // The alliance attack total is the clan skill modifier plus one, as a
                        // float: with modifier 2 and 1 remaining, the text gets 2 and 3.
                        attackButtonText.text = string.Format(Localization.Instance.Get("siege_alliance_attack"), DataCenter.Instance.ClanSkillManager.AllianceAttackModifier * 1.0f + 1 - DataCenter.Instance.SiegeManager.Siege.AllianceRemainsAttack, DataCenter.Instance.ClanSkillManager.AllianceAttackModifier * 1.0f + 1);
                    }
                    else if(siege.AllianceRemainsAttack <= 0 && !siege.IsHelpingAvailable)
                    {
                        // No alliance attacks are left and helping is not available, so no attack
                        // can go to the ally.
                        attackButton.interactable = false;
                        attackButtonText.text = Localization.Instance.Get("siege_alliance_helping_unavailable");
                    }
                    else
                    {   if (TimeManager.Instance.NetworkDateTime > siege.AttackCooldown)
                        {
                            // Once past the cooldown, the alliance counter is shown while alliance
                            // attacks remain. After they run out, the normal counter is shown,
                            // because OnClickAttackButton then asks for confirmation before
                            // attacking the ally.
                            if (siege.AllianceRemainsAttack > 0)
                            {
                                attackButton.interactable = true;
                                attackButtonText.text = string.Format(Localization.Instance.Get("siege_alliance_attack"), DataCenter.Instance.ClanSkillManager.AllianceAttackModifier * 1.0f + 1 - DataCenter.Instance.SiegeManager.Siege.AllianceRemainsAttack,DataCenter.Instance.ClanSkillManager.AllianceAttackModifier*1.0f + 1);
                            }
                            else
                            {
                                attackButton.interactable = true;
                                attackButtonText.text = string.Format(Localization.Instance.Get("siege_attack"), (GameConfig.Instance.siegeAttakLimit - siege.RemainsAttack), GameConfig.Instance.siegeAttakLimit);
                            }
                        }
                        else
                        {
                            attackButton.interactable = false;
                            // During the cooldown, the button text is replaced by the time left
                            // until the next attack.
                            attackButtonText.text = siege.AttackCooldown.Subtract(TimeManager.Instance.NetworkDateTime).TotalSeconds.ToTimeFormat();
                        }
                    }
                }
                else
                {
                    // Own-building mode, where only the player's regular attack count matters.
                    timerText.text = string.Format(Localization.Instance.Get("siege_timer_to_end"),siege.EndTime.Subtract(TimeManager.Instance.NetworkDateTime).TotalSeconds.ToTimeFormat());
                    if (siege.RemainsAttack <= 0)
                    {
                        attackButton.interactable = false;
                        attackButtonText.text = string.Format(Localization.Instance.Get("siege_attack"), (GameConfig.Instance.siegeAttakLimit - siege.RemainsAttack), GameConfig.Instance.siegeAttakLimit);
                    }
                    else
                    {
                        if (TimeManager.Instance.NetworkDateTime > siege.AttackCooldown)
                        {
                            attackButton.interactable = true;
                            attackButtonText.text = string.Format(Localization.Instance.Get("siege_attack"), (GameConfig.Instance.siegeAttakLimit - siege.RemainsAttack), GameConfig.Instance.siegeAttakLimit);
                        }
                        else
                        {
                            attackButton.interactable = false;
                            attackButtonText.text = siege.AttackCooldown.Subtract(TimeManager.Instance.NetworkDateTime).TotalSeconds.ToTimeFormat();
                        }
                    }
                }
                break;
            case E_SiegeStatus.End:
                timerText.text = Localization.Instance.Get("siege_end");
                attackButton.interactable = false;
                attackButtonText.text = string.Format(Localization.Instance.Get("siege_attack"), (GameConfig.Instance.siegeAttakLimit - siege.RemainsAttack), GameConfig.Instance.siegeAttakLimit);
                break;
        }
    }

    private void UpdateLeaderboard()
    {
        // The loader stays on until leaderboard data arrives.
        if (siegeLeaderboardData == null)
        {
            loadingGO.SetActive(true);
            rightUiTabs.gameObject.SetActive(false);
        }
        else
        {
            loadingGO.SetActive(false);
            rightUiTabs.gameObject.SetActive(true);

            for (var i = 0; i < siegeLeaderboardData.clans.Length; i++)
            {
                // Copies the damage of the row whose id matches the player's clan into the shared
                // Siege. If no row matches, the previous total stays.
                if (siegeLeaderboardData.clans[i].id == ClanManager.Instance.ClanMember.id)
                {
                    siege.TotalClanDamage = siegeLeaderboardData.clans[i].damage;
                }
            }

            // Tabs are initialised only once; later replies just refresh their data.
            if (!rightUiTabs.IsInit)
            {
                rightUiTabs.Init();
            }


            (rightUiTabs.TabContents[0] as UiSiegeTableTabContent).SetData(siegeLeaderboardData, E_SiegeTableType.Clans);
            (rightUiTabs.TabContents[1] as UiSiegeTableTabContent).SetData(siegeLeaderboardData, E_SiegeTableType.Members);
            (rightUiTabs.TabContents[2] as UiAllianceAttackTabContent).SetData(siegeLeaderboardData);

        }
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        // Aborting stops a late reply from filling a hidden window.
        if (getLeaderboardRequest != null && !getLeaderboardRequest.isDone)
        {
            getLeaderboardRequest.Abort();
        }

        // The close and attack callbacks must be assigned again before each showing.
        onClickCloseButton = null;
        onClickAttackButton = null;
    }

    /// <summary>
    /// Starts the request in the first step and ends at once with yield break. Results arrive later
    /// through the callbacks, so the coroutine itself does no waiting.
    /// </summary>
    private IEnumerator ReceivingLeaderboard()
    {
        getLeaderboardRequest = NetworkController.Instance.ClansMembersSiegeGetLeaderboard(siege.Id,siege.Building.id, (LeaderboardData value) =>
         {
             siegeLeaderboardData = value;
             UpdateLeaderboard();
         },
        (code, message) =>
        {
            // On error, shows a message keyed error_{code} whose OK only closes it, and the loader
            // stays on.
            var window = WindowManager.Instance.GetWindow<MessageWindow>();
            window.onClickOkButton = () => window.Hide();
            window.Show(Localization.Instance.Get($"error_{code}"));
        });

        yield break;
    }

    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Click");
        onClickCloseButton?.Invoke();
    }

    public void OnClickAttackButton()
    {
        AudioManager.Instance.PlaySound("Click");
        // In alliance mode, the clan id is sent at once while alliance attacks remain. With none
        // left, the same callback fires only after the player confirms; Cancel just closes the
        // message.
        if (AllianceAttackId > 0)
        {

            if (DataCenter.Instance.SiegeManager.Siege.AllianceRemainsAttack > 0)
            {
                onClickAllianceAttackButton?.Invoke(AllianceAttackId);
            }
            else
            {
                var window = WindowManager.Instance.GetWindow<MessageWindow>();
                window.onClickOkButton = () =>
                {
                    window.Hide();
                    onClickAllianceAttackButton?.Invoke(AllianceAttackId);
                };
                window.onClickCancelButton = () => window.Hide();
                window.Show(Localization.Instance.Get("alliance_attack_for_normal"));
            }
        }
        else
        {
            // Own-building mode reports a plain attack with no id.
            onClickAttackButton?.Invoke();
        }
    }
}
