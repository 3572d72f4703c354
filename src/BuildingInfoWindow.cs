/*
 * Shows a building's details window. Show fills in the owner clan, name, icon, stars, effects and
 * two clan lists, taking them from the server response and the local building asset, and then
 * calls UpdateData. While the window is enabled, UpdateData also runs every second from
 * TimeManager, so the join text and button follow the current siege state and countdown. Clicks on
 * close and join play a sound and pass on to callbacks that the caller sets, and Hide clears those
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingInfoWindow : Window
{
    public System.Action onClickCloseButton;
    public System.Action onClickJoinButton;
    [SerializeField]
    private Image iconImage = null;
    [SerializeField]
    private GameObject[] starGOs = null;
    [SerializeField]
    private Text nameText = null;
    [SerializeField]
    private Text clanNameText = null;
    [SerializeField]
    private Text effectsText = null;
    [SerializeField]
    private Text joinText = null;
    [SerializeField]
    private Button joinButton = null;
    [SerializeField]
    private UiTabs rightUiTabs = null;

    /// <summary>
    /// Kept from Show so that the per-second UpdateData can look up the same building by its id.
    /// </summary>
    private Response.Building buildingResponse;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable ties the per-second refresh to the window
    /// being active.
    /// </summary>
    private void OnEnable()
    {
        TimeManager.onEverySecondUpdate += UpdateData;
    }

    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= UpdateData;
    }

    public void Show(Response.Building buildingResponse, Response.ClanShort[] joinClans, Response.ClanShort[] historyClans, bool animation = true)
    {
        base.Show(animation);

        this.buildingResponse = buildingResponse;
        var building = DataCenter.Instance.BuildingManager.GetBuilding(buildingResponse.id);

        // An empty or null owner clan name means the building has no owner, so a localized label
        // in white is shown instead of a clan color.
        if (string.IsNullOrEmpty(buildingResponse.owner_clan.name))
        {
            clanNameText.text = Localization.Instance.Get("building_owner_no");
            clanNameText.color = Color.white;
        }
        else
        {
            clanNameText.text = buildingResponse.owner_clan.name;
            clanNameText.color = GameConfig.Instance.clanColors[buildingResponse.owner_clan.color_id];
        }

        nameText.text = Localization.Instance.Get($"building_name_{building.id}");
        iconImage.sprite = BundleManager.Instance.GetAsset<Sprite>(GameConfig.Instance.bundleUi, $"BuildingIcon_{building.id}");
        iconImage.rectTransform.sizeDelta = iconImage.sprite.rect.size;

        // Turns on one star object per star: with 3 stars and 5 objects, indices 0 to 2 are shown
        // and 3 to 4 are hidden.
        for (var index = 0; index < starGOs.Length; ++index)
        {
            starGOs[index].SetActive(index < building.buildingInfo.stars);
        }

        // Cleared first because the loop below appends one line for each effect.
        effectsText.text = null;

        foreach (var effect in building.buildingInfo.effects)
        {
            // Each effect value is shown as a positive percentage, so 0.15 and -0.15 both format
            // as 15.
            effectsText.text += string.Format(Localization.Instance.Get($"building_effect_{effect.type}"), Mathf.Abs(effect.value * 100));
        }

        // The tabs are initialized only once, on the first Show, before their contents are filled.
        if (rightUiTabs.IsInit == false)
        {
            rightUiTabs.Init();
        }

        // Joining clans are numbered from 1 in list order and carry their alliance id; the history
        // list below leaves the alliance id out.
        UiTextCell.Data[] datas = new UiTextCell.Data[joinClans.Length];

        for (var i = 0; i < datas.Length; ++i)
        {
            datas[i].text = $"{i + 1}. {joinClans[i].name}";
            datas[i].level = joinClans[i].level;
            datas[i].color = GameConfig.Instance.clanColors[joinClans[i].color_id];
            datas[i].allianceId = joinClans[i].alliance_id;
        }

        (rightUiTabs.TabContents[0] as UiTextTableTabContnent).SetData(datas, true);

        datas = new UiTextCell.Data[historyClans.Length];

        for (var i = 0; i < datas.Length; ++i)
        {
            datas[i].text = $"{i + 1}. {historyClans[i].name}";
            datas[i].level = historyClans[i].level;
            datas[i].color = GameConfig.Instance.clanColors[historyClans[i].color_id];
        }

        (rightUiTabs.TabContents[1] as UiTextTableTabContnent).SetData(datas, false);

        // Runs once now so the join area is correct without waiting for the next one-second tick.
        UpdateData();
    }

    /// <summary>
    /// Shows exactly one of the join text or the join button. With no siege, a "none" message is
    /// shown, and once the siege is past the Wait status, a "started" message is shown. While the
    /// siege waits and has no building chosen, only an owner or co-owner whose member level is less
    /// than 3 above the building's stars sees the button. If the siege already has a building, this
    /// building shows a countdown and any other building shows a different message.
    /// </summary>
    private void UpdateData()
    {
        var siege = DataCenter.Instance.SiegeManager.Siege;

        if (siege == null)
        {
            joinText.gameObject.SetActive(true);
            joinText.text = Localization.Instance.Get($"building_siege_none");
            joinButton.gameObject.SetActive(false);
        }
        else if (siege.Status == E_SiegeStatus.Wait)
        {
            if (siege.Building == null)
            {
                if (ClanManager.Instance.IsClanMember)
                {
                    // Example: member level 5 on a 2-star building gives a gap of 3, which is too
                    // high; level 4 would pass.
                    if (ClanManager.Instance.ClanMember.level - DataCenter.Instance.BuildingManager.GetBuilding(buildingResponse.id).buildingInfo.stars >= 3)
                    {
                        joinText.gameObject.SetActive(true);
                        joinText.text = Localization.Instance.Get($"building_level_too_high");
                        joinButton.gameObject.SetActive(false);
                    }
                    else
                    {
                        if (ClanManager.Instance.IsOwner || ClanManager.Instance.IsCoowner)
                        {
                            joinText.gameObject.SetActive(false);
                            joinButton.gameObject.SetActive(true);
                        }
                        else
                        {
                            joinText.gameObject.SetActive(true);
                            joinText.text = Localization.Instance.Get($"building_member_join");
                            joinButton.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    joinText.gameObject.SetActive(true);
                    joinText.text = Localization.Instance.Get($"building_member_join");
                    joinButton.gameObject.SetActive(false);
                }
            }
            else
            {
                if (siege.Building.id == buildingResponse.id)
                {
                    joinText.gameObject.SetActive(true);
                    // Shows the seconds left until the siege starts, measured from network time,
                    // so the countdown shrinks with each per-second call.
                    joinText.text = string.Format(Localization.Instance.Get($"building_curr_join"), (siege.StartTime - TimeManager.Instance.NetworkDateTime).TotalSeconds.ToTimeFormat());
                    joinButton.gameObject.SetActive(false);
                }
                else
                {
                    joinText.gameObject.SetActive(true);
                    joinText.text = Localization.Instance.Get($"building_other_join");
                    joinButton.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            joinText.gameObject.SetActive(true);
            joinText.text = Localization.Instance.Get($"building_siege_start");
            joinButton.gameObject.SetActive(false);
        }
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        // Clearing the callbacks keeps a later click from reaching the handlers of an earlier
        // opening.
        onClickCloseButton = null;
        onClickJoinButton = null;
    }

    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Click");
        onClickCloseButton?.Invoke();
    }

    public void OnClickJoinButton()
    {
        AudioManager.Instance.PlaySound("Click");
        onClickJoinButton?.Invoke();
    }
}
