/*
 * Builds the alliance panel from the alliance held by AllianceManager. Init clones the member-cell
 * template once per member, keys each clone by member id, then destroys the template and shows the
 * alliance name and the sum of member levels. UpdateContent chooses which action buttons are
 * visible from the siege status and the user's role, and Show runs it again each time. Kick mode
 * shows a kick button on every other row until the back button restores the rows. Dismiss, leave
 * and kick each ask for confirmation in a MessageWindow, cover the request with a LoadingWindow,
 * and show a localized "error_" + code text if the request fails.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UiAllianceContent : UiContent
{
    /// <summary>
    /// Invoked by OnClickSendInvite after the click sound; UiAllianceTabContent sets it to load the
    /// sent invites.
    /// </summary>
    public Action onClickSendInvite;

    [SerializeField] private ScrollRect scrollRect;
    /// <summary>
    /// Template row; clones are parented beside it, and it is destroyed at the end of Init, so it
    /// cannot be cloned again afterwards.
    /// </summary>
    [SerializeField] private UiAllianceMemberCell uiAllianceMemberCellPrefab;
    [SerializeField] private Button kickButton;
    [SerializeField] private Button leaveButton;
    [SerializeField] private Button dismissButton;
    [SerializeField] private Button inviteButton;
    [SerializeField] private Button backButton;
    [Space]
    [SerializeField] private Text nameText;
    [SerializeField] private Text countText;

    /// <summary>
    /// True from OnClickKickButton until OnClickBackButton, so the back button knows whether the
    /// rows must be switched back.
    /// </summary>
    private bool isKickActive = false;
    /// <summary>
    /// Total of all members' levels, accumulated in Init and shown against GameConfig's
    /// allianceMembersCount.
    /// </summary>
    private int membersLevelCount = 0;
    /// <summary>
    /// Rows keyed by member id, so the kick callback can find the row to destroy; Dictionary.Add
    /// throws if two members share an id.
    /// </summary>
    private Dictionary<int, UiAllianceMemberCell> uiAllianceMemberCells = new Dictionary<int, UiAllianceMemberCell>();

    protected override void Init()
    {
        base.Init();

        if (AllianceManager.Instance.Alliance != null)
        {
            // Each clone shares the template's parent, so it lands in the same layout container as
            // the template.
            for (int i = 0; i < AllianceManager.Instance.Alliance.members.Length; i++)
            {
                UiAllianceMemberCell uiAllianceMemberCell = Instantiate(uiAllianceMemberCellPrefab, uiAllianceMemberCellPrefab.transform.parent);
                uiAllianceMemberCell.Set(AllianceManager.Instance.Alliance.members[i]);
                // The cell passes member ids to the info handler and the whole member record to
                // the kick handler.
                uiAllianceMemberCell.onClickInfoButton = OnClickInfoButton;
                uiAllianceMemberCell.onClickKickButton = OnClickKickClanButton;
                uiAllianceMemberCells.Add(AllianceManager.Instance.Alliance.members[i].id, uiAllianceMemberCell);
            }
        }

        // Runs whether or not an alliance exists, so the template row is never left visible.
        Destroy(uiAllianceMemberCellPrefab.gameObject);

        nameText.text = AllianceManager.Instance.Alliance.name;

        // Example: members at levels 3, 5 and 7 give membersLevelCount 15, which becomes the first
        // format argument and allianceMembersCount the second.
        for (int i = 0; i < AllianceManager.Instance.Alliance.members.Length; i++)
        {
            membersLevelCount += AllianceManager.Instance.Alliance.members[i].level;
        }

        countText.text = string.Format(Localization.Instance.Get("alliance_level"), membersLevelCount, GameConfig.Instance.allianceMembersCount);

        // Sets the first button state before the panel is shown.
        UpdateContent();
    }

    public override void Show()
    {
        base.Show();

        // Re-run on every Show because the siege status or the user's role may have changed while
        // the panel was hidden.
        UpdateContent();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        // While a siege has status Start, all four action buttons are hidden whatever the user's
        // role; backButton is not touched here.
        if (DataCenter.Instance.SiegeManager.Siege.Status == E_SiegeStatus.Start)
        {
            kickButton.gameObject.SetActive(false);
            inviteButton.gameObject.SetActive(false);
            dismissButton.gameObject.SetActive(false);
            leaveButton.gameObject.SetActive(false);
        }
        else
        {
            // The alliance owner, matched by owner_id equal to User.Id, may kick, invite and
            // dismiss, but may not leave.
            if (AllianceManager.Instance.Alliance.owner_id == User.Id)
            {
                kickButton.gameObject.SetActive(true);
                inviteButton.gameObject.SetActive(true);
                dismissButton.gameObject.SetActive(true);
                leaveButton.gameObject.SetActive(false);
            }
            else if (ClanManager.Instance.IsOwner)
            {
                // Reached when the user owns a clan but does not own the alliance; only leave is
                // offered.
                kickButton.gameObject.SetActive(false);
                inviteButton.gameObject.SetActive(false);
                dismissButton.gameObject.SetActive(false);
                leaveButton.gameObject.SetActive(true);
            }
            else
            {
                // Any other user gets no action buttons.
                kickButton.gameObject.SetActive(false);
                inviteButton.gameObject.SetActive(false);
                dismissButton.gameObject.SetActive(false);
                leaveButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The id comes from a member row. The loading window covers the fetch and is hidden on both
    /// the success path and the error path before the next window opens.
    /// </summary>
    private void OnClickInfoButton(int clanId)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false, null);

        NetworkController.Instance.ClansGet(clanId, (value) =>
        {
            loadingWindow.Hide(false);

            ClanInfoWindow clanInfoWindow = WindowManager.Instance.GetWindow<ClanInfoWindow>();
            clanInfoWindow.onClickCloseButton = () => { clanInfoWindow.Hide(true, null); };
            clanInfoWindow.Show(value, true);

        }, (code, message) =>
        {
            loadingWindow.Hide(false);

            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () => { messageWindow.Hide(true, null); };
            // The error text is looked up under the key "error_" plus the numeric code.
            messageWindow.Show(Localization.Instance.Get("error_" + code), true, "");
        });
    }

    /// <summary>
    /// Nothing is sent until the user confirms. On success the row is looked up by id. TryGetValue
    /// leaves null when no row is found, so removal and Destroy run only for a row that is still
    /// present.
    /// </summary>
    private void OnClickKickClanButton(Response.AllianceMember value)
    {
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(true, null);

            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false, null);
            NetworkController.Instance.AllianceKickClan(value.id, () =>
            {
                loadingWindow.Hide(false);
                UiAllianceMemberCell uiAllianceMemberCell;
                uiAllianceMemberCells.TryGetValue(value.id, out uiAllianceMemberCell);
                if (uiAllianceMemberCell != null)
                {
                    uiAllianceMemberCells.Remove(value.id);
                    Destroy(uiAllianceMemberCell.gameObject);
                }

            }, (code, message) =>
            {
                loadingWindow.Hide(false);

                // A separate variable holds the error window, so its OK handler closes that window
                // and not the confirmation.
                MessageWindow _messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                _messageWindow.onClickOkButton = () => { _messageWindow.Hide(true, null); };
                _messageWindow.Show(Localization.Instance.Get("error_" + code), true, "");
            });
        };
        messageWindow.onClickCancelButton = () => { messageWindow.Hide(true, null); };
        // The member's name is inserted into the localized confirmation text.
        messageWindow.Show(string.Format(Localization.Instance.Get("msg_alliance_kick_clan"), value.name), true, "");
    }

    /// <summary>
    /// Every row except the user's own clan, matched through ClanManager.ClanMember.id, switches to
    /// Kick. The own row is hidden, so it offers no kick button.
    /// </summary>
    public void OnClickKickButton()
    {
        foreach (KeyValuePair<int, UiAllianceMemberCell> pair in uiAllianceMemberCells)
        {
            if (ClanManager.Instance.ClanMember.id != pair.Value.allianceMember.id)
                pair.Value.SetCellType(UiAllianceMemberCell.E_CellType.Kick);
            else
                pair.Value.gameObject.SetActive(false);
        }

        // The flag and the back button together let OnClickBackButton undo this.
        isKickActive = true;
        backButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Confirm, then send the dismiss request. On success a second message is shown; its OK clears
    /// the stored alliance and then reloads ClanScene.
    /// </summary>
    public void OnClickDismissButton()
    {
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(false, null);

            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false, null);
            NetworkController.Instance.AllianceDismiss(() =>
            {
                MessageWindow _messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                _messageWindow.onClickOkButton = () =>
                {
                    _messageWindow.Hide(true, null);
                    AllianceManager.Instance.SetAlliance(null);
                    SceneController.Instance.LoadScene("Scenes/ClanScene", true, false, false);
                };
                // Nulled so that a cancel handler assigned earlier to this window object, such as
                // the confirmation's, does not stay attached.
                _messageWindow.onClickCancelButton = null;
                _messageWindow.Show(Localization.Instance.Get("msg_alliance_dismiss_success"), true, "");

                // The loading window is hidden only after the success message is set up.
                loadingWindow.Hide(false);

            }, (code, message) =>
            {
                loadingWindow.Hide(false);

                MessageWindow _messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                _messageWindow.onClickOkButton = () => { _messageWindow.Hide(true, null); };
                _messageWindow.onClickCancelButton = null;
                _messageWindow.Show(Localization.Instance.Get("error_" + code), true, "");
            });
        };
        messageWindow.onClickCancelButton = () => { messageWindow.Hide(true, null); };
        messageWindow.Show(Localization.Instance.Get("msg_alliance_dismiss"), true, "");
    }

    /// <summary>
    /// Confirm, then send the leave request. On success the clan scene is reloaded.
    /// </summary>
    public void OnClickLeaveButton()
    {
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(true, null);

            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false, null);
            NetworkController.Instance.AllianceLeave(() =>
            {
                loadingWindow.Hide(false);

                messageWindow.Hide(true, null);
                SceneController.Instance.LoadScene("Scenes/ClanScene", true, false, false);

            }, (code, message) =>
            {
                loadingWindow.Hide(false);

                // This reassigns the captured variable instead of a new local, so the OK handler
                // below closes the newly fetched window.
                messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true, null); };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true, "");
            });
        };
        messageWindow.onClickCancelButton = () => { messageWindow.Hide(true, null); };
        messageWindow.Show(Localization.Instance.Get("msg_alliance_leave"), true, "");
    }

    public void OnClickSendInvite()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickSendInvite != null)
            onClickSendInvite();
    }

    /// <summary>
    /// Undoes kick mode: other rows go back to Normal, which hides their kick buttons, and the
    /// user's own row is shown again. The back button is hidden whether or not kick mode was
    /// active.
    /// </summary>
    public void OnClickBackButton()
    {
        if (isKickActive)
        {
            foreach (KeyValuePair<int, UiAllianceMemberCell> pair in uiAllianceMemberCells)
            {
                if (ClanManager.Instance.ClanMember.id != pair.Value.allianceMember.id)
                    pair.Value.SetCellType(UiAllianceMemberCell.E_CellType.Normal);
                else
                    pair.Value.gameObject.SetActive(true);
            }

            isKickActive = false;
        }

        backButton.gameObject.SetActive(false);
    }
}
