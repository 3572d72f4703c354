/*
 * Shows one active skill as a row in a scroll list. Init binds the skill and sets its icon,
 * localized name and name color once. UpdateCell reruns through the scroll-cell base and refreshes
 * everything else from hero level, gold and skill level. A skill the hero's level has not reached
 * shows as a locked teaser only while the skill at the previous index is learned; otherwise the
 * cell hides itself. The upgrade button passes the skill id to GameController.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiActiveSkillCell : UiScrollCell
{
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text descriptionText;
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Button upgradeButton;
    [SerializeField]
    private Text upgradeButtonText;
    [SerializeField]
    private GameObject noticeIcon;

    /// <summary>
    /// Set by Init and read by UpdateCell and the click handler, so Init has to run before either.
    /// </summary>
    private ActiveSkill activeSkill;

    public void Init(ActiveSkill activeSkill)
    {
        this.activeSkill = activeSkill;

        // The asset name is built from the id, so id 3 loads "ActiveSkillIcon_3".
        iconImage.sprite = BundleManager.Instance.GetAsset<Sprite>(GameConfig.Instance.bundleUi, "ActiveSkillIcon_" + activeSkill.id);
        nameText.text = Localization.Instance.Get("askill_name_" + activeSkill.id);
        nameText.color = activeSkill.color;
    }

    public override void UpdateCell()
    {
        base.UpdateCell();

        if (DataCenter.Instance.HeroData.Level >= activeSkill.unlockLevel)
        {
            gameObject.SetActive(true);

            double price = activeSkill.Price;

            // The button is enabled only when gold covers the price; equal amounts count as
            // enough.
            upgradeButton.interactable = DataCenter.Instance.Gold >= price;

            priceText.gameObject.SetActive(true);
            priceText.text = price.ToDecimalDisplay();

            // Level 0 means the hero's level allows the skill but it has not been bought, so the
            // button reads "unlock".
            if (activeSkill.Level > 0)
            {
                noticeIcon.SetActive(false);

                iconImage.color = GameConfig.Instance.iconActiveColor;

                levelText.gameObject.SetActive(true);
                levelText.text = string.Format(Localization.Instance.Get("askill_level"), activeSkill.Level);
                // Integer skills show "+power"; others show power as a percent, so a power of 0.05
                // reads "+5%".
                upgradeButtonText.text = string.Format(
                    Localization.Instance.Get("askill_upgrade"),
                    activeSkill.isVariableInteger ? "+" + activeSkill.power : "+" + activeSkill.power * 100 + "%"
                );
            }
            else
            {
                iconImage.color = GameConfig.Instance.iconDisableColor;

                levelText.gameObject.SetActive(false);
                upgradeButtonText.text = Localization.Instance.Get("unlock");

                // The notice icon appears only for an unbought skill the player can already
                // afford.
                if (upgradeButton.interactable)
                {
                    noticeIcon.SetActive(true);
                }
                else
                {
                    noticeIcon.SetActive(false);
                }
            }

            // An unbought skill previews Power plus power. Non-integer values are multiplied by
            // 100 before formatting, so 0.25 is shown as 25.
            float power = activeSkill.Level > 0 ? activeSkill.Power : activeSkill.Power + activeSkill.power;

            descriptionText.gameObject.SetActive(true);
            descriptionText.text = string.Format(Localization.Instance.Get("askill_desc_" + activeSkill.id), activeSkill.isVariableInteger ? power : power * 100);
        }
        else if (activeSkill.id > 0 && DataCenter.Instance.ActiveSkillManager.ActiveSkills[activeSkill.id - 1].Level > 0)
        {
            // Reached when the hero is below unlockLevel but the entry at index id - 1 of
            // ActiveSkills has a level above 0. Id 0 never takes this path.
            gameObject.SetActive(true);

            noticeIcon.SetActive(false);

            iconImage.color = GameConfig.Instance.iconDisableColor;

            levelText.gameObject.SetActive(false);
            priceText.gameObject.SetActive(false);
            descriptionText.gameObject.SetActive(false);

            upgradeButton.interactable = false;
            // The disabled button shows the hero level the skill needs.
            upgradeButtonText.text = string.Format(Localization.Instance.Get("askill_unlock_level"), activeSkill.unlockLevel);
        }
        else
        {
            // Every other locked skill is hidden completely.
            gameObject.SetActive(false);
        }
    }

    public void OnClickUpgradeButton()
    {
        // Only the id is passed on; the row is refreshed through later UpdateCell calls.
        GameController.Instance.UpgradeActiveSkill(activeSkill.id);
    }
}
