/*
 * Switches the alliance tab between three panels: a no-alliance panel, the alliance view and
 * incoming invites. Show picks the no-alliance panel when AllianceManager holds no alliance, and
 * the alliance view otherwise. The alliance view's send-invite action loads the sent invites, then
 * hides this tab and opens the clan tabs. Callbacks are assigned just before each panel's Show,
 * because the invites panel clears its callbacks on Hide. Accepting an invite reloads ClanScene. A
 * successful reject only logs. Failures show a localized error window.
 */
using UnityEngine;

public class UiAllianceTabContent : UiTabContent
{
    [SerializeField] private UiWithoutAllianceContent uiWithoutAllianceContent;
    [SerializeField] private UiAllianceContent uiAllianceContent;
    [SerializeField] private UiAllianceInvitesContent uiAllianceInvitesContent;
    [Space]
    [SerializeField] private UiTopClanTabContent clansUiTabs;

    public override void Show()
    {
        base.Show();

        uiWithoutAllianceContent.Hide();
        uiAllianceContent.Hide();

        if (AllianceManager.Instance.Alliance == null)
            ShowWithoutAllianceContent();
        else
            ShowAllianceContent();
    }

    private void HideAllContents()
    {
        uiWithoutAllianceContent.Hide();
        uiAllianceContent.Hide();
        uiAllianceInvitesContent.Hide();
    }

    private void ShowWithoutAllianceContent()
    {
        HideAllContents();

        // The no-alliance panel's invites button leads to the invites panel.
        uiWithoutAllianceContent.onClickShowInvitesButton = () =>
        {
            ShowAllianceInvites();
        };
        uiWithoutAllianceContent.Show();
    }

    private void ShowAllianceInvites()
    {
        HideAllContents();

        // No loading window is shown here; on success the whole clan scene is reloaded.
        uiAllianceInvitesContent.onClickAcceptInviteButton = (allianceId) =>
        {
            NetworkController.Instance.AllianceAcceptInvite(allianceId, () =>
            {
                SceneController.Instance.LoadScene("Scenes/ClanScene", true, false, false);

            }, (code, message) =>
            {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true, null); };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true, "");
            });
        };
        // By the time this runs the invites panel has already destroyed the row, so a failed
        // reject only shows the error.
        uiAllianceInvitesContent.onClickRejectInviteButton = (allianceId) =>
        {
            NetworkController.Instance.AllianceRejectInvite(allianceId, () =>
            {
                Debug.Log("Rejected alliance " + allianceId);

            }, (code, message) =>
            {
                MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                messageWindow.onClickOkButton = () => { messageWindow.Hide(true, null); };
                messageWindow.Show(Localization.Instance.Get("error_" + code), true, "");
            });
        };
        uiAllianceInvitesContent.onClickInfoButton = (clanId) =>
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
                messageWindow.Show(Localization.Instance.Get("error_" + code), true, "");
            });
        };
        // Close returns to the no-alliance panel.
        uiAllianceInvitesContent.onClickCloseButton = () =>
        {
            HideAllContents();
            ShowWithoutAllianceContent();
        };
        uiAllianceInvitesContent.Show();
    }

    /// <summary>
    /// Fetches the alliance's sent invites behind a loading window. Both a null and a non-null
    /// result are stored in AllianceManager first, and then this tab hides and the clan tabs open.
    /// </summary>
    private void OnClickSendInviteButton()
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false, null);
        NetworkController.Instance.AllianceGetSentInvites((value) =>
        {
            loadingWindow.Hide(false);
            if (value != null)
                AllianceManager.Instance.SetAllianceSentInvites(value);
            else
                AllianceManager.Instance.SetAllianceSentInvites(null);

            Hide();
            clansUiTabs.Show(true);

        }, (code, message) =>
        {
            loadingWindow.Hide(false);

            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () => { messageWindow.Hide(true, null); };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true, "");
        });
    }

    /// <summary>
    /// Unlike the other show paths this does not call HideAllContents, so the invites panel is not
    /// hidden here.
    /// </summary>
    private void ShowAllianceContent()
    {
        uiAllianceContent.onClickSendInvite = OnClickSendInviteButton;
        uiAllianceContent.Show();
    }
}
