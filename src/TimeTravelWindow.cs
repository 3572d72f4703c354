using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirms a time travel, or joining an event, which restarts the run the same way. Shows the fragments
/// bonus it brings.
/// </summary>
public class TimeTravelWindow : Window
{
    public Action onClickCloseButton;
    public Action onClickOkButton;

    [SerializeField]
    private Text messageText;
    [SerializeField]
    private Text rewardText;

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        messageText.text = Localization.Instance.Get("time_travel_desc");
        // The bonus is recomputed on each Show, so it reflects the moment the window opens.
        rewardText.text = DataCenter.Instance.GetTimeTravelBonus(false).ToDecimalDisplay();
    }

    public void ShowJoinEvent(bool animation)
    {
        // Show runs first so the reward is filled in. Then its message is replaced by the event
        // text.
        Show(animation);

        messageText.text = Localization.Instance.Get("msg_join_event");
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickCloseButton = null;
        onClickOkButton = null;
    }

    public void OnClickOkButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickOkButton != null)
        {
            onClickOkButton();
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
