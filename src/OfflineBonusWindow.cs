/*
 * Presents an offline reward. Show(reward) fills in the amount and the localized labels, each
 * button plays a click and runs its caller-assigned callback if one is set, and Hide clears both
 * callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OfflineBonusWindow : Window
{
    public Action onClickOkButton;
    public Action onClickAdsButton;

    [SerializeField] private Text rewardText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text okButtonText;
    [SerializeField] private Text adsButtonText;

    /// <summary>
    /// This is a new overload, not an override, so the reward must be passed here for the text to
    /// update.
    /// </summary>
    public void Show(double reward, bool animation = true)
    {
        base.Show(animation);

        rewardText.text = reward.ToDecimalDisplay();
        descriptionText.text = Localization.Instance.Get("msg_offline_bonus_desc");
        okButtonText.text = Localization.Instance.Get("collect_gold");
        adsButtonText.text = Localization.Instance.Get("collect_double_gold");
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        // Callbacks are dropped on hide, so each showing needs fresh handlers.
        onClickAdsButton = null;
        onClickOkButton = null;
    }

    public void OnClickOkButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if (onClickOkButton != null)
        {
            onClickOkButton();
        }
    }

    public void OnClickAdsButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if (onClickAdsButton != null)
        {
            onClickAdsButton();
        }
    }
}
