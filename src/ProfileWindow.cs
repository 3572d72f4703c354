using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Another player's profile, loaded from the server, with a button to message them.
/// </summary>
public class ProfileWindow : Window
{
    public Action onClickCloseButton;
    public Action<int> onClickMessageButton;

    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text clanText;
    [SerializeField]
    private Text stageText;
    [SerializeField]
    private Button messageButton;

    private int userId;

    /// <summary>
    /// A separate overload that takes the user id, not an override of Show(bool).
    /// </summary>
    public void Show(int userId, bool animation = true)
    {
        base.Show(animation);

        this.userId = userId;
        // Fields are blanked and the button disabled first, so the previous profile never shows
        // while this one loads.
        nameText.text = "";
        clanText.text = "";
        stageText.text = "";
        messageButton.interactable = false;

        NetworkController.Instance.GetUserInfo(userId, (info) =>
        {
            nameText.text = info.name;
            clanText.text = info.clan_name;
            stageText.text = info.highest_stage.ToString();
            // No messages to oneself or to a player who blocks private messages.
            messageButton.interactable = userId != User.Id && !info.block_pm;
        }, (code, message) =>
        {
            // A failed load leaves the fields empty and the message button disabled.
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickCloseButton = null;
        onClickMessageButton = null;
    }

    public void OnClickMessageButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickMessageButton != null)
        {
            // Passes the id from the last Show call, which is the profile on screen.
            onClickMessageButton(userId);
        }
    }

    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }
}
