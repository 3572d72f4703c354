/*
 * Shows the stat penalties of a wounded supporter and the crystal price to recover it, and tracks
 * the supporter's recovery timer while open. Show subscribes to two events on the chosen
 * SupporterData and Hide removes them, so Hide is expected to follow a Show. When the timer
 * completes, the window hides itself. The OK button only raises onClickOkButton, leaving the
 * recovery itself to the caller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SupporterRecoverWindow : Window
{
    public System.Action onClickCloseButton;
    public System.Action onClickOkButton;

    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Image borderImage;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text descriptionText;
    [SerializeField]
    private Text propertiesNameText;
    [SerializeField]
    private Text propertiesValueText;
    [SerializeField]
    private Text recoverTimeText;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Button okButton;
    [SerializeField]
    private Text okButtonText;

    /// <summary>
    /// Set by Show. Hide uses it to remove the timer handlers added there.
    /// </summary>
    private SupporterData supporterData;

    public void Show(int supporterId, bool animation = true)
    {
        base.Show(animation);

        supporterData = DataCenter.Instance.SupporterManager.SupporterData[supporterId];
        
        iconImage.sprite = BundleManager.Instance.GetAsset<Sprite>(
            GameConfig.Instance.bundleUi, "SupporterIcon_" + supporterData.id);

        // Picks the first tier whose threshold is at least the evolve count. For example, with
        // thresholds {0, 5, 10} and EvolveCount 3, index 1 is chosen and Border_1 is loaded. If
        // the count exceeds every threshold, the border sprite is left as it was.
        for (var i = 0; i < GameConfig.Instance.evolveLevel.Length; i++)
        {
            if (supporterData.EvolveCount <= GameConfig.Instance.evolveLevel[i])
            {
                borderImage.sprite = BundleManager.Instance.GetAsset<Sprite>(
                    GameConfig.Instance.bundleUi, "Border_" + i);
                break;
            }
        }
        
        titleText.text = string.Format(Localization.Instance.Get("supporter_wounded"), 
            Localization.Instance.Get("supporter_name_" + supporterData.id));
        descriptionText.text = Localization.Instance.Get("supporter_die_desc");
        propertiesNameText.text = string.Format("{0}\n{1}\n{2}\n{3}",
            Localization.Instance.Get("damage"),
            Localization.Instance.Get("touching_damage"),
            Localization.Instance.Get("get_gold"),
            Localization.Instance.Get("critical_damage"));
        // Penalties are shown with a minus sign. The two modifiers are fractions turned into whole
        // percents by truncation, so 0.255 displays as -25%.
        propertiesValueText.text = string.Format("-{0}\n-{1}\n-{2}%\n-{3}%",
            supporterData.Damage.ToDecimalDisplay(),
            DataCenter.Instance.SupporterDeadData.HeroDamage.ToDecimalDisplay(),
            (int)(DataCenter.Instance.SupporterDeadData.GoldModifier * 100f),
            (int)(DataCenter.Instance.SupporterDeadData.CriticalDamageModifier * 100f)
        );

        // The price is computed once per Show from the dead time and the configured discount, and
        // OK is enabled only if the crystal balance covers it. Timer updates change only the time
        // text, not the price or the button.
        long price = GameConfig.Instance.GetRecoverPrice(supporterData.DeadTime, GameConfig.Instance.recoverDiscount);
        priceText.text = price.ToDecimalDisplay();
        
        okButton.interactable = DataCenter.Instance.Crystals >= price;
        okButtonText.text = Localization.Instance.Get("supporter_recover_now");
        
        supporterData.onDeadComplete += OnDeadTimerComplete;
        supporterData.onDeadTimerUpdate += OnDeadTimerUpdate;
    }
    
    public override void Hide(bool animation = true)
    {
        base.Hide(animation);
        
        supporterData.onDeadComplete -= OnDeadTimerComplete;
        supporterData.onDeadTimerUpdate -= OnDeadTimerUpdate;
        
        onClickOkButton = null;
        onClickCloseButton = null;
    }

    private void OnDeadTimerComplete()
    {
        Hide ();
    }

    private void OnDeadTimerUpdate(float duration)
    {
        // Rewrites the remaining recovery time each time the supporter's timer reports a new
        // duration.
        recoverTimeText.text = string.Format(Localization.Instance.Get("supporter_recovery_time"), duration.ToTimeFormat());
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
