/*
 * Shows one artifact as a scroll row. Init binds the artifact, loads its icon, border and name by
 * id and rarity, and wires the two upgrade buttons. UpdateCell then redraws level, damage, effect,
 * price and button states from the artifact and the player's currencies. The isNormal flag chosen
 * at Init picks every localization and sprite key prefix, and which currency is checked for
 * affordability: fragments for normal artifacts, event points for special ones. Clicks upgrade
 * through GameController, then recompute the bulk-upgrade button and, for single upgrades, redraw
 * the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiArtifactCell : UiScrollCell
{
    [SerializeField] private Image iconImage;
    [SerializeField] private Image borderImage;
    [SerializeField] private Text nameText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text damageText;
    [SerializeField] private Text effectText;
    [SerializeField] private Text priceText;
    [SerializeField] private Button upgradeButton;
    [SerializeField] private Text upgradeButtonText;
    [SerializeField] private Image fragments;
    [SerializeField] private Image eventPoints;

    [SerializeField] private UiMultiButton uiMultiButton;

    [SerializeField] private RectTransform rectTransform;

    private Artifact artifact;
    /// <summary>
    /// Fixed at Init; false means a special artifact, which uses the special_ keys, is checked
    /// against event points and never gets the bulk button enabled by UpdateCell.
    /// </summary>
    private bool isNormal;

    public void Init(Artifact artifact, bool isNormal)
    {
        this.artifact = artifact;
        this.isNormal = isNormal;
        if (isNormal == true)
        {
            iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi,
            "ArtifactIcon_" + artifact.id);
            borderImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi,
               "Border_" + artifact.rarity);
            nameText.text = Localization.Instance.Get("artifact_name_" + artifact.id);
        }
        else
        {
            iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi,
            "SpecialArtifactIcon_" + artifact.id);
            borderImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi,
               "Border_" + artifact.rarity);
            nameText.text = Localization.Instance.Get("special_artifact_name_" + artifact.id);
        }

        // Button 0 upgrades one level and button 1 upgrades in bulk; both handlers read artifact
        // and isNormal, which are already assigned above.
        uiMultiButton.onClickFirstButton = OnClickUpgradeButton;
        uiMultiButton.onClickSecondButton = OnClickUpgradeXButton;
        uiMultiButton.Init();
    }

    public override void UpdateCell()
    {
        base.UpdateCell();

        // Unowned artifacts (level 0 or below) hide the whole row, so only owned ones appear in
        // the list.
        if (artifact.Level > 0)
        {
            gameObject.SetActive(true);

            levelText.gameObject.SetActive(true);
            damageText.gameObject.SetActive(true);
            effectText.gameObject.SetActive(true);
            priceText.gameObject.SetActive(true);

            levelText.text = string.Format(Localization.Instance.Get("artifact_level"), artifact.Level);
            // DamageModifier is a fraction shown as a whole percent and truncated by the int cast:
            // 0.257 prints as 25.
            damageText.text = string.Format(Localization.Instance.Get("artifact_damage"), (int)(artifact.DamageModifier * 100));

            if (isNormal == true)
            {
                effectText.text = string.Format(Localization.Instance.Get($"artifact_effect_{artifact.id}"),
                    artifact.isVariableInteger == true ? artifact.EffectValue : artifact.EffectValue * 100);
                // Each kind hides the icon of the currency it does not use.
                eventPoints.enabled = false;
            }
            else
            {
                effectText.text = string.Format(Localization.Instance.Get($"special_artifact_effect_{artifact.id}"),
                    artifact.isVariableInteger == true ? artifact.EffectValue : artifact.EffectValue * 100);
                fragments.enabled = false;
            }

            // A levelMax of -1 means there is no cap; otherwise upgrading is offered only while
            // Level is below levelMax.
            if (artifact.levelMax == -1 || artifact.Level < artifact.levelMax)
            {
                // The price depends on the current level and the artifact's two cost coefficients;
                // the curve itself is computed by GameConfig.
                long price = SingletonScriptableObject<GameConfig>.Instance.
                    GetArtifactUpgradePrice(artifact.Level, artifact.costCoX, artifact.costCoY);
                priceText.text = price.ToDecimalDisplay();

                if (isNormal == true)
                {
                    // The single upgrade is enabled only when fragments cover the price; the label
                    // previews the next damage percent and the base effect step.
                    uiMultiButton.SetInteractable(0, SingletonResources<DataCenter>.Instance.Fragments >= price);
                    uiMultiButton.SetText(0, string.Format(Localization.Instance.Get($"artifact_upgrade_{artifact.id}"),
                        (int)(artifact.NextDamageModifier * 100),
                        artifact.isVariableInteger == true ? artifact.baseEffectValue : artifact.baseEffectValue * 100));
                    uiMultiButton.SetAllowMultipleButton(true);
                }
                else
                {
                    // Special artifacts never get the bulk button here. In OnClickUpgradeButton
                    // this runs after CalculateUpgrableLevels, so it overrides whatever that
                    // method set on button 1.
                    uiMultiButton.SetInteractable(1, false);
                    uiMultiButton.SetInteractable(0, SingletonResources<DataCenter>.Instance.EventPoint >= price);
                    uiMultiButton.SetText(0, string.Format(Localization.Instance.Get($"special_artifact_upgrade_{artifact.id}"),
                        (int)(artifact.NextDamageModifier * 100),
                        artifact.isVariableInteger == true ? artifact.baseEffectValue : artifact.baseEffectValue * 100));
                    uiMultiButton.SetAllowMultipleButton(true);
                }
            }
            else
            {
                // At the cap the price becomes a dash and the single upgrade is disabled; the bulk
                // button keeps whatever state it last had.
                priceText.text = "-";

                uiMultiButton.SetInteractable(0, false);

                uiMultiButton.SetText(0, Localization.Instance.Get("artifact_upgrade_max"));
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the bulk button (index 1) to the largest affordable batch for the fragments on hand.
    /// The checks run in order: exactly the levels left to the cap, then 100, 50 and 25, then any
    /// count from 10 up; below 10 the button is disabled. For example, 37 affordable levels offers
    /// +25 with the price of 25 levels, and 12 offers +12.
    /// </summary>
    private void CalculateUpgrableLevels()
    {
        int upgradeLevels = artifact.GetArtifactUpgradableLevels(SingletonResources<DataCenter>.Instance.Fragments);
        // Finishing to the cap takes priority over the fixed tiers. With levelMax 50, Level 40 and
        // 9 affordable levels, 9 + 1 = 10 = 50 - 40, so +10 is offered.
        if (upgradeLevels + 1 == artifact.levelMax - artifact.Level)
        {
            uiMultiButton.SetInteractable(1, true);
            uiMultiButton.SetText(1, string.Format("+{0}\n{1}", upgradeLevels + 1, artifact.GetUpgradeXLevelPrice(upgradeLevels + 1).ToDecimalDisplay()));
            return;
        }
        if (upgradeLevels >= 100)
        {
            uiMultiButton.SetInteractable(1, true);
            uiMultiButton.SetText(1, string.Format("+{0}\n{1}", 100, artifact.GetUpgradeXLevelPrice(100).ToDecimalDisplay()));
            return;
        }
        if (upgradeLevels >= 50)
        {
            uiMultiButton.SetInteractable(1, true);
            uiMultiButton.SetText(1, string.Format("+{0}\n{1}", 50, artifact.GetUpgradeXLevelPrice(50).ToDecimalDisplay()));
            return;
        }
        if (upgradeLevels >= 25)
        {
            uiMultiButton.SetInteractable(1, true);
            uiMultiButton.SetText(1, string.Format("+{0}\n{1}", 25, artifact.GetUpgradeXLevelPrice(25).ToDecimalDisplay()));
            return;
        }
        if (upgradeLevels >= 10)
        {
            uiMultiButton.SetInteractable(1, true);
            uiMultiButton.SetText(1, string.Format("+{0}\n{1}", upgradeLevels, artifact.GetUpgradeXLevelPrice(upgradeLevels).ToDecimalDisplay()));
        }
        else
        {
            uiMultiButton.SetInteractable(1, false);
        }
    }

    /// <summary>
    /// Moves the row to the end of its parent, so calling this on rows in a sorted order lays them
    /// out in that order.
    /// </summary>
    public void UpGameObject()
    {
        rectTransform.SetAsLastSibling();
    }

    /// <summary>
    /// Upgrades one level through the GameController call for the artifact's kind. It then
    /// recomputes the bulk button before UpdateCell, so UpdateCell's special-artifact branch has
    /// the last word on button 1.
    /// </summary>
    public void OnClickUpgradeButton()
    {
        if (isNormal == true)
        {
            GameController.Instance.UpgradeArtifact(artifact.id, 1);
        }
        else
        {
            GameController.Instance.UpgradeSpecialArtifact(artifact.id);
        }
        CalculateUpgrableLevels();
        UpdateCell();
    }

    /// <summary>
    /// Repeats CalculateUpgrableLevels' tier choice so the batch bought matches the label. Only
    /// normal artifacts act. Afterwards it refreshes only the bulk button and does not call
    /// UpdateCell itself.
    /// </summary>
    public void OnClickUpgradeXButton()
    {
        if (isNormal == true)
        {
            // Read from the current fragments at click time, using the same count the label was
            // built from.
            int upgradeLevels = artifact.GetArtifactUpgradableLevels(SingletonResources<DataCenter>.Instance.Fragments);
            if (upgradeLevels + 1 == artifact.levelMax - artifact.Level)
            {
                GameController.Instance.UpgradeArtifact(artifact.id, upgradeLevels + 1);
                CalculateUpgrableLevels();
                return;
            }
            if (upgradeLevels >= 100)
            {
                GameController.Instance.UpgradeArtifact(artifact.id, 100);
                CalculateUpgrableLevels();
                return;
            }
            if (upgradeLevels >= 50)
            {
                GameController.Instance.UpgradeArtifact(artifact.id, 50);
                CalculateUpgrableLevels();
                return;
            }
            if (upgradeLevels >= 25)
            {
                GameController.Instance.UpgradeArtifact(artifact.id, 25);
                CalculateUpgrableLevels();
                return;
            }
            if (upgradeLevels >= 10)
            {
                GameController.Instance.UpgradeArtifact(artifact.id, upgradeLevels);
                CalculateUpgrableLevels();
            }
            else
            {
                // Fewer than 10 affordable levels buys nothing and only disables the button.
                CalculateUpgrableLevels();
            }
        }
    }

    /// <summary>
    /// Opens the detail window for this artifact, passing the id together with isNormal.
    /// </summary>
    public void OnClickInfoButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        InterfaceController.Instance.ShowArtifactWindow(artifact.id, isNormal);
    }
}
