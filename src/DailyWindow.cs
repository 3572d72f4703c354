/*
 * Drives the daily rewards window: each Show rebuilds the tabs and refreshes the active tab's
 * content, and the close button plays a click and calls the handler the caller set, which Hide
 * clears so every opening must set it again.
 */
using System;
using UnityEngine;

/// <summary>
/// Daily rewards: tabs for the login reward and the activity bonus.
/// </summary>
public class DailyWindow : Window
{
    public Action onClickCloseButton;

    [SerializeField]
    private UiTabs uiTabs;

    public UiTabs UiTabs
    {
        get { return uiTabs; }
    }

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        uiTabs.Init();
        uiTabs.UpdateActiveTabContent();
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
