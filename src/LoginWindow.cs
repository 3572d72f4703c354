using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// First-run sign-in choice: the platform's game service, VK, or playing as a guest.
/// </summary>
public class LoginWindow : Window
{
    public Action onClickServiceButton;
    public Action onClickVkButton;
    public Action onClickGuestButton;

    [SerializeField]
    private Text serviceButtonText;

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        // Game Center label on iOS. Every other platform gets the Google Play Games label.
        serviceButtonText.text = Application.platform == RuntimePlatform.IPhonePlayer ? Localization.Instance.Get("login_game_center") : Localization.Instance.Get("login_google_play_games");
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        // Handlers are cleared on hide, so each caller must set its own before the next Show.
        onClickServiceButton = null;
        onClickVkButton = null;
        onClickGuestButton = null;
    }

    public void OnClickServiceButton()
    {
        AudioManager.Instance.PlaySound("Click");

        // The click sound plays even when no handler is set.
        if (onClickServiceButton != null)
        {
            onClickServiceButton();
        }
    }

    public void OnClickVkButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickVkButton != null)
        {
            onClickVkButton();
        }
    }

    public void OnClickGuestButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickGuestButton != null)
        {
            onClickGuestButton();
        }
    }
}
