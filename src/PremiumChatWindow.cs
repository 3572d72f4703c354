using System;
using UnityEngine;

/// <summary>
/// The premium players' chat.
/// </summary>
public class PremiumChatWindow : Window
{
    public Action onClickCloseButton;

    [SerializeField]
    private UiChatTabContent uiChatTabContent;

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        // The chat content is refreshed on every opening, after the window itself is shown.
        uiChatTabContent.Show();
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickCloseButton = null;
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
