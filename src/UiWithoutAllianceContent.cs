/*
 * Shows two buttons for a player without an alliance. One opens the create-alliance window and
 * sends the create request. The other forwards to a callback assigned by the owner. Hide clears
 * that callback, so it has to be reassigned each time the content is shown again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiWithoutAllianceContent : UiContent
{
    public System.Action onClickShowInvitesButton;

    protected override void Init()
    {
        base.Init();
    }

    public override void Hide()
    {
        base.Hide();
        onClickShowInvitesButton = null;
    }

    public void OnClickCreateAllianceButton()
    {
        AudioManager.Instance.PlaySound("Click");
        var createAllianceWindow = WindowManager.Instance.GetWindow<CreateAllianceWindow>();
        createAllianceWindow.onClickCreateButton = (value) =>
        {
            // The create window is hidden before the request starts, and a loading window covers
            // the network call.
            createAllianceWindow.Hide(false);
            var loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            // On success the clan scene loads only after the message is dismissed. On failure the
            // localized error for the returned code is shown and the player stays here.
            NetworkController.Instance.AllianceCreate(value,
                () =>
                {
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide();
                        SceneController.Instance.LoadScene(Config.SCENE_CLAN_PATH);
                    };
                    messageWindow.Show(Localization.Instance.Get("alliance_created"));
                    loadingWindow.Hide(false);
                }, 
                (code, message) =>
                {
                    loadingWindow.Hide(false);
                    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () => messageWindow.Hide();
                    messageWindow.Show(Localization.Instance.Get("error_" + code));
                });
        };
        createAllianceWindow.onClickCloseButton = () => createAllianceWindow.Hide();
        createAllianceWindow.Show();
    }

    public void OnClickShowInvitesButton()
    {
        AudioManager.Instance.PlaySound("Click");
        if (this.onClickShowInvitesButton != null)
            onClickShowInvitesButton();
    }
}
