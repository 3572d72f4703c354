/*
 * Fills a detail window for one artifact, taken from the normal list or the special list depending
 * on isNormal. Owned artifacts (level above zero) show their current level, damage and effect,
 * while unowned ones show base values labelled as level 1. Only owned normal artifacts get a sell
 * panel, and specials show a note that they cannot be sold instead. Close and sell clicks play a
 * sound and forward to caller-set actions, which Hide clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ArtifactWindow : Window
{
    public Action onClickCloseButton;
    public Action onClickSellButton;

    [SerializeField] private Image iconImage;
    [SerializeField] private Image borderImage;
    [SerializeField] private Text nameText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text damageText;
    [SerializeField] private Text effectText;

    [SerializeField] private GameObject sellPanelGO;
    [SerializeField] private Text sellQuestionText;
    [SerializeField] private Text sellPriceText;
    [SerializeField] private Button sellButton;
    [SerializeField] private Text sellButtonText;

    [SerializeField] private Text unableSellText;

    private Artifact artifact;

    /// <summary>
    /// artifactId indexes Artifacts when isNormal is true and SpecialArtifacts otherwise. The icon
    /// name prefix and the localization keys differ between the two lists.
    /// </summary>
    public void Show(int artifactId, bool isNormal, bool animation = true)
    {
        base.Show(animation);

        if (isNormal)
        {
            artifact = SingletonResources<DataCenter>.Instance.ArtifactManager.Artifacts[artifactId];

            // Sprites are fetched by name from the UI bundle: the icon by artifact id and the
            // frame by rarity.
            iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "ArtifactIcon_" + artifact.id);
            borderImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "Border_" + artifact.rarity);
            nameText.text = Localization.Instance.Get("artifact_name_" + artifact.id);

            // The cannot-sell note belongs to specials only, so it is hidden for normal artifacts.
            unableSellText.enabled = false;

            if (artifact.Level > 0)
            {
                levelText.text = string.Format(Localization.Instance.Get("artifact_level"), artifact.Level);
                // DamageModifier is a fraction shown as a whole percent, and the int cast
                // truncates, so 0.257 becomes 25.
                damageText.text = string.Format(Localization.Instance.Get("artifact_damage"), (int)(artifact.DamageModifier * 100f));
                // Integer-valued effects are shown as they are. Other effects are fractions scaled
                // to percent, so 0.15 becomes about 15.
                effectText.text = string.Format(Localization.Instance.Get("artifact_effect_" + artifact.id), artifact.isVariableInteger ? artifact.EffectValue : artifact.EffectValue * 100f);

                // Both the crystal price and the return value depend on how many normal artifacts
                // are owned.
                int currentArtifactsCount = (int)SingletonResources<DataCenter>.Instance.ArtifactManager.OwnedNormalArtifactCount;
                long sellPrice = SingletonScriptableObject<GameConfig>.Instance.GetArtifactSellPrice(currentArtifactsCount);
                // The return value also depends on this artifact's level and its two cost
                // coefficients.
                long returnValue = SingletonScriptableObject<GameConfig>.Instance.GetArtifactReturnValue(artifact.Level, currentArtifactsCount, artifact.costCoX, artifact.costCoY);

                sellPanelGO.SetActive(true);
                sellQuestionText.text = string.Format(Localization.Instance.Get("artifact_sell_question"), returnValue.ToDecimalDisplay());
                sellPriceText.text = sellPrice.ToDecimalDisplay();
                sellButtonText.text = Localization.Instance.Get("artifact_sell");
                // The question and price are always filled in, but the button is enabled only when
                // the crystal balance reaches the price.
                sellButton.interactable = SingletonResources<DataCenter>.Instance.Crystals >= sellPrice;
            }
            else
            {
                // Level 0 means unowned, so base values are shown as level 1 and no sell panel
                // appears.
                levelText.text = string.Format(Localization.Instance.Get("artifact_level"), 1);
                damageText.text = string.Format(Localization.Instance.Get("artifact_damage"), (int)(artifact.baseDamageModifier * 100f));
                effectText.text = string.Format(Localization.Instance.Get("artifact_effect_" + artifact.id), artifact.isVariableInteger ? artifact.baseEffectValue : artifact.baseEffectValue * 100f);

                sellPanelGO.SetActive(false);
            }
        }
        else
        {
            artifact = SingletonResources<DataCenter>.Instance.ArtifactManager.SpecialArtifacts[artifactId];

            iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "SpecialArtifactIcon_" + artifact.id);
            borderImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "Border_" + artifact.rarity);
            nameText.text = Localization.Instance.Get("special_artifact_name_" + artifact.id);

            unableSellText.enabled = true;

            // For an unowned special, base values are shown as level 1.
            if (artifact.Level > 0)
            {
                levelText.text = string.Format(Localization.Instance.Get("artifact_level"), artifact.Level);
                damageText.text = string.Format(Localization.Instance.Get("artifact_damage"), (int)(artifact.DamageModifier * 100f));
                effectText.text = string.Format(Localization.Instance.Get("special_artifact_effect_" + artifact.id), artifact.isVariableInteger ? artifact.EffectValue : artifact.EffectValue * 100f);
            }
            else
            {
                levelText.text = string.Format(Localization.Instance.Get("artifact_level"), 1);
                damageText.text = string.Format(Localization.Instance.Get("artifact_damage"), (int)(artifact.baseDamageModifier * 100f));
                effectText.text = string.Format(Localization.Instance.Get("special_artifact_effect_" + artifact.id), artifact.isVariableInteger ? artifact.baseEffectValue : artifact.baseEffectValue * 100f);
            }

            unableSellText.text = Localization.Instance.Get("special_artifact_sell");

            sellPanelGO.SetActive(false);
        }
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        // Both actions are cleared on hide, so they must be assigned again before the next
        // showing.
        onClickCloseButton = null;
        onClickSellButton = null;
    }

    public override void OnClickCloseButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }

    /// <summary>
    /// This only invokes the caller's action; the sale itself happens outside this window.
    /// </summary>
    public void OnClickSellButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if (onClickSellButton != null)
        {
            onClickSellButton();
        }
    }
}
