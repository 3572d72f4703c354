/*
 * Shows one supporter as a row in a scroll table, with a main action button and a bulk upgrade
 * button. Init binds the data, loads the icon, name and skill sprites, subscribes to the
 * dead-timer event, and wires the two button callbacks. UpdateCell works out the row's state:
 * unlock, level up, unlock a skill, evolve, or recover. It stores the chosen action in
 * currentButtonType so that OnClickUpgradeButton knows what to do. CalculateUpgradableLevels sets
 * the bulk button's label and caches the count it offered, and OnClickUpgradeXButton never buys
 * more than that cached count.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiSupporterCell : UiScrollCell
{
    [SerializeField] Image iconImage = default;
    [SerializeField] Image borderImage = default;
    [SerializeField] Text nameText = default;
    [SerializeField] Text levelText = default;
    [SerializeField] Text damageText = default;
    [SerializeField] Text goldPriceText = default;
    [SerializeField] Text crystalsPriceText = default;
    [SerializeField] GameObject passiveSkillsGO = default;
    [SerializeField] Image[] passiveSkillImages = default;
    [SerializeField] Text timeToRecoverText = default;
    [SerializeField] UiMultiButton uiMultiButton = default;
    [SerializeField] GameObject noticeIcon = default;
    private SupporterData supporterData = default;
    /// <summary>
    /// Recomputed in every UpdateCell call as MaxLevel - Level, and used to clamp every upgrade
    /// amount.
    /// </summary>
    private int upgradableLevelToMax = default;
    private ButtonType currentButtonType = default;
    /// <summary>
    /// Starts at int.MaxValue, so the Min in OnClickUpgradeXButton has no effect until
    /// CalculateUpgradableLevels has run.
    /// </summary>
    private int lastMaxPurchaseLevel = int.MaxValue;
    /// <summary>
    /// Indexed by skill slot; the off set loads the same icon name with a "_0" suffix.
    /// </summary>
    private Sprite[] onPassiveSkillSprites = default;
    private Sprite[] offPassiveSkillSprites = default;

    public void Init(SupporterData data)
    {
        supporterData = data;
        iconImage.sprite = BundleManager.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, $"SupporterIcon_{supporterData.id}");
        nameText.text = Localization.Instance.Get($"supporter_name_{supporterData.id}");

        // The handler updates the recovery countdown text whenever the supporter's dead timer
        // changes.
        supporterData.onDeadTimerUpdate += OnDeadTimerUpdate;

        onPassiveSkillSprites = new Sprite[SingletonScriptableObject<GameConfig>.Instance.passiveSkillCount];
        offPassiveSkillSprites = new Sprite[SingletonScriptableObject<GameConfig>.Instance.passiveSkillCount];

        for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.passiveSkillCount; i++)
        {
            onPassiveSkillSprites[i] = BundleManager.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, $"PassiveSkillMiniIcon_{supporterData.passiveSkillIds[i]}");
            offPassiveSkillSprites[i] = BundleManager.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, $"PassiveSkillMiniIcon_{supporterData.passiveSkillIds[i]}_0");
        }

        UpdatePassiveSkill();
        UpdateBorder();
        timeToRecoverText.gameObject.SetActive(false);

        // Callbacks are assigned before uiMultiButton.Init runs.
        uiMultiButton.onClickFirstButton = OnClickUpgradeButton;
        uiMultiButton.onClickSecondButton = OnClickUpgradeXButton;

        uiMultiButton.Init();
    }

    public override void UpdateCell()
    {
        base.UpdateCell();
        gameObject.SetActive(true);
        upgradableLevelToMax = supporterData.MaxLevel - supporterData.Level;

        // Unlocked supporters split into alive, who pay in gold, and dead, who pay in crystals to
        // recover.
        if (supporterData.IsAvaliable)
        {
            noticeIcon.SetActive(false);

            passiveSkillsGO.SetActive(true);
            timeToRecoverText.gameObject.SetActive(false);

            levelText.text = string.Format(Localization.Instance.Get("supporter_level"), supporterData.Level);
            damageText.text = string.Format(Localization.Instance.Get("supporter_damage"), supporterData.Damage.ToDecimalDisplay());

            if (supporterData.IsAlive)
            {
                iconImage.color = SingletonScriptableObject<GameConfig>.Instance.iconActiveColor;
                crystalsPriceText.gameObject.SetActive(false);
                goldPriceText.gameObject.SetActive(true);

                // If the current level allows more skills than are open, unlocking a skill comes
                // before evolving or levelling up.
                int passiveSkillUnlockedCount = SingletonScriptableObject<GameConfig>.Instance.GetPassiveSkillUnlockedCount(supporterData.Level);

                if (supporterData.OpenPassiveSkillCount < passiveSkillUnlockedCount)
                {
                    // upgrade passive skill

                    double price = supporterData.GetPassiveSkillPrice();

                    goldPriceText.text = price.ToDecimalDisplay();
                    currentButtonType = ButtonType.Skill;

                    // Button index 0 is the main action; it is enabled only when the player has
                    // enough gold for the price shown.
                    uiMultiButton.SetInteractable(0, DataCenter.Instance.Gold >= price);
                    uiMultiButton.SetText(0, Localization.Instance.Get("supporter_unlock_skill"));
                    uiMultiButton.SetAllowMultipleButton(false);
                }
                else if (upgradableLevelToMax <= 0)
                {
                    // evolve

                    double evolvePrice = supporterData.EvolvePrice;

                    // Reached when no skill is pending and no levels are left before MaxLevel.
                    goldPriceText.text = evolvePrice.ToDecimalDisplay();
                    currentButtonType = ButtonType.Evolve;

                    uiMultiButton.SetInteractable(0, DataCenter.Instance.Gold >= evolvePrice);
                    uiMultiButton.SetText(0, Localization.Instance.Get("supporter_evolve"));
                    uiMultiButton.SetAllowMultipleButton(false);
                }
                else
                {
                    // upgrade

                    double price = (double)supporterData.BaseUpgradePrice;

                    goldPriceText.text = price.ToDecimalDisplay();
                    currentButtonType = ButtonType.Upgrade;

                    uiMultiButton.SetInteractable(0, DataCenter.Instance.Gold >= price);
                    uiMultiButton.SetText(0, string.Format(Localization.Instance.Get("supporter_upgrade"), supporterData.DamageIncrease.ToDecimalDisplay()));
                    // Only plain levelling allows the second, bulk button.
                    uiMultiButton.SetAllowMultipleButton(true);
                }
            }
            else
            {
                passiveSkillsGO.SetActive(false);
                timeToRecoverText.gameObject.SetActive(true);
                iconImage.color = SingletonScriptableObject<GameConfig>.Instance.iconDisableColor;
                // The recovery price comes from the config, based on how long the supporter has
                // been dead.
                long price = SingletonScriptableObject<GameConfig>.Instance.GetRecoverPrice(supporterData.DeadTime, 0);
                goldPriceText.gameObject.SetActive(false);
                crystalsPriceText.gameObject.SetActive(true);
                crystalsPriceText.text = price.ToDecimalDisplay();
                currentButtonType = ButtonType.Recover;

                // Recovery checks crystals instead of gold.
                uiMultiButton.SetInteractable(0, DataCenter.Instance.Crystals >= price);
                uiMultiButton.SetText(0, Localization.Instance.Get("supporter_recover"));
                uiMultiButton.SetAllowMultipleButton(false);
            }
        }
        else
        {
            // unlock
            if (supporterData.id <= SingletonResources<DataCenter>.Instance.SupporterManager.HighestSupporterId + 1)
            {
                // Shown only for ids up to one past the highest supporter id. For example, if the
                // highest is 3, supporter 4 is offered and supporter 5 is hidden.
                crystalsPriceText.gameObject.SetActive(false);
                goldPriceText.gameObject.SetActive(true);
                iconImage.color = SingletonScriptableObject<GameConfig>.Instance.iconDisableColor;

                double price = supporterData.BaseUpgradePrice;

                levelText.text = null;
                damageText.text = null;
                goldPriceText.text = price.ToDecimalDisplay();
                // Unlocking reuses the Upgrade action, so the click buys a single level through
                // UpgradeHero(1).
                currentButtonType = ButtonType.Upgrade;

                var interactable = DataCenter.Instance.Gold >= price;

                uiMultiButton.SetInteractable(0, interactable);
                uiMultiButton.SetText(0, Localization.Instance.Get("supporter_unlock"));
                uiMultiButton.SetAllowMultipleButton(false);

                // Only in this unlock state does the notice badge depend on whether the player can
                // afford it.
                if(interactable)
                    noticeIcon.SetActive(true);
                else
                    noticeIcon.SetActive(false);
            }
            else
                gameObject.SetActive(false);
        }
    }

    private void CalculateUpgradableLevels()
    {
        // The largest number of levels the current gold can buy. It is cached so the bulk click
        // can cap itself by what the label showed.
        int maxPurchaseLevel = supporterData.GetUpgradableLevel(DataCenter.Instance.Gold);
        lastMaxPurchaseLevel = maxPurchaseLevel;

        // Tiers are checked in order. For example, 250 affordable levels shows "+100", 37 shows
        // "+37", and anything below 10 (other than the first case) disables the button.
        if (maxPurchaseLevel == upgradableLevelToMax - 1)
        {
            uiMultiButton.SetInteractable(1, true);
            uiMultiButton.SetText(1, $"+{maxPurchaseLevel}\n{supporterData.GetPrice(maxPurchaseLevel).ToDecimalDisplay()}");
        }
        else if (maxPurchaseLevel >= 500)
        {
            uiMultiButton.SetInteractable(1, true);
            uiMultiButton.SetText(1, $"+{500}\n{supporterData.GetPrice(500).ToDecimalDisplay()}");
        }
        else if (maxPurchaseLevel >= 100)
        {
            uiMultiButton.SetInteractable(1, true);
            uiMultiButton.SetText(1, $"+{100}\n{supporterData.GetPrice(100).ToDecimalDisplay()}");
        }
        else if (maxPurchaseLevel >= 10)
        {
            uiMultiButton.SetInteractable(1, true);
            uiMultiButton.SetText(1, $"+{maxPurchaseLevel}\n{supporterData.GetPrice(maxPurchaseLevel).ToDecimalDisplay()}");
        }
        else
        {
            uiMultiButton.SetInteractable(1, false);
        }
    }

    private void UpdatePassiveSkill()
    {
        int openedSkills = supporterData.OpenPassiveSkillCount;

        for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.passiveSkillCount; i++)
        {
            // The first OpenPassiveSkillCount slots get the on sprite, and the rest get the off
            // sprite.
            if (i < openedSkills)
                passiveSkillImages[i].sprite = onPassiveSkillSprites[i];
            else
                passiveSkillImages[i].sprite = offPassiveSkillSprites[i];
        }
    }

    private void UpdateBorder()
    {
        // Walks the thresholds from highest to lowest and takes the first one reached. For
        // example, with thresholds [0, 5, 10] and EvolveCount 7, it picks Border_1. If none is
        // reached, the sprite stays as it was.
        for (int i = SingletonScriptableObject<GameConfig>.Instance.evolveLevel.Length - 1; i >= 0; i--)
        {
            if (supporterData.EvolveCount >= SingletonScriptableObject<GameConfig>.Instance.evolveLevel[i])
            {
                borderImage.sprite = BundleManager.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, $"Border_{i}");
                break;
            }
        }
    }

    /// <summary>
    /// The request is capped by the levels left before MaxLevel. For example, 500 requested with
    /// 120 left buys 120.
    /// </summary>
    private void UpgradeHero(int amount)
    {
        GameController.Instance.UpgradeSupporterLevel(supporterData.id, Mathf.Min(upgradableLevelToMax, amount));
    }

    private void OnClickUpgradeButton()
    {
        switch (currentButtonType)
        {
            case ButtonType.Upgrade:
                UpgradeHero(1);
                break;
            case ButtonType.Skill:
                // The skill icons are refreshed only when the controller reports that the unlock
                // succeeded; the same holds for the evolve border.
                if (GameController.Instance.UnlockSupporterPassiveSkill(supporterData.id))
                    UpdatePassiveSkill();
                break;
            case ButtonType.Evolve:
                if (GameController.Instance.EvolveSupporter(supporterData.id))
                    UpdateBorder();
                break;
            case ButtonType.Recover:
                GameController.Instance.RecoverSupporter(supporterData.id);
                break;
        }

        // Runs after every action so the bulk button matches the new gold and level.
        CalculateUpgradableLevels();
    }

    private void OnClickUpgradeXButton()
    {
        AudioManager.Instance.PlaySound("Click");

        // Taking the Min with lastMaxPurchaseLevel keeps the click from buying more than the label
        // offered, even if gold went up in between.
        int maxPurchaseLevel = Mathf.Min(supporterData.GetUpgradableLevel(DataCenter.Instance.Gold), lastMaxPurchaseLevel);

        // The first branch that matches picks the amount; below 10 nothing is bought, but the bulk
        // label is still recalculated.
        if (maxPurchaseLevel == upgradableLevelToMax)
        {
            UpgradeHero(maxPurchaseLevel);
        }
        else if (maxPurchaseLevel >= 500)
        {
            UpgradeHero(500);
        }
        else if (maxPurchaseLevel >= 100)
        {
            UpgradeHero(100);
        }
        else if (maxPurchaseLevel >= 10)
        {
            UpgradeHero(maxPurchaseLevel);
        }

        CalculateUpgradableLevels();
    }

    public void OnClickInfoButton()
    {
        AudioManager.Instance.PlaySound("Click");
        InterfaceController.Instance.ShowSupporterWindow(supporterData.id);
    }

    private void OnDeadTimerUpdate(float deadTime)
    {
        // The text field is null-checked before it is written.
        if (timeToRecoverText != null)
            timeToRecoverText.text = string.Format(Localization.Instance.Get("supporter_time_to_recover"), deadTime.ToTimeFormat());
    }

    /// <summary>
    /// Records which action the main button performs on its next click.
    /// </summary>
    private enum ButtonType
    {
        Upgrade,
        Skill,
        Evolve,
        Recover
    }
}
