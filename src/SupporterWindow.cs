/*
 * Fills a detail panel for one supporter: an icon tinted by alive state, a border chosen by evolve
 * tier, level, damage, gain point bonus and a list of passive skills. The regular passive slots
 * come from the supporter's own skill ids and values, each drawn active or dimmed according to
 * IsOpenPassiveSkill. Slot 7 is reserved for the evolve bonus. Nothing is refreshed after Show, so
 * the panel reflects the data as it was when opened.
 */
using UnityEngine;
using UnityEngine.UI;

public class SupporterWindow : Window
{
    public System.Action onClickCloseButton;
    
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Image borderImage;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text damageText;
    [SerializeField]
    private Text descriptionText;
    [SerializeField]
    private Text gainPointText;
    [SerializeField]
    private Text gainPointDpsText;
    [SerializeField]
    private Image[] passiveSkillIcons;
    [SerializeField]
    private Text[] passiveSkillNameTexts;
    [SerializeField]
    private Text[] passiveSkillDescTexts;
    [SerializeField]
    private Text[] passiveSkillLevelTexts;

    private SupporterData supporterData;

    /// <summary>
    /// Text colors for unlocked passive names and descriptions, and the dark color used for locked
    /// entries.
    /// </summary>
    private Color nameColor = new Color32(253, 218, 144, 255);
    private Color descColor = new Color32(255, 255, 255, 255);
    private Color disabledColor = new Color32(41, 10, 0, 255);

    public void Show(int supporterId, bool animation = true)
    {
        base.Show(animation);

        supporterData = DataCenter.Instance.SupporterManager.SupporterData[supporterId];
        
        iconImage.sprite = BundleManager.Instance.GetAsset<Sprite>(
            GameConfig.Instance.bundleUi, "SupporterIcon_" + supporterData.id);
        
        iconImage.color = supporterData.IsAlive 
            ? GameConfig.Instance.iconActiveColor
            : GameConfig.Instance.iconDisableColor;
        
        // Scans the tiers from the highest down and takes the highest threshold the evolve count
        // has reached. For example, with thresholds {0, 5, 10} and EvolveCount 7, index 1 is
        // chosen and Border_1 is loaded. A count below every threshold leaves the sprite
        // unchanged.
        for (var i = GameConfig.Instance.evolveLevel.Length - 1; i >= 0 ; i--)
        {
            if (supporterData.EvolveCount >= GameConfig.Instance.evolveLevel[i])
            {
                borderImage.sprite = BundleManager.Instance.GetAsset<Sprite>(
                    GameConfig.Instance.bundleUi, "Border_" + i);
                break;
            }
        }

        nameText.text = Localization.Instance.Get("supporter_name_" + supporterData.id);
        levelText.text = string.Format(Localization.Instance.Get("supporter_level"), supporterData.Level);
        damageText.text = string.Format(Localization.Instance.Get("supporter_damage"), supporterData.Damage.ToDecimalDisplay());
        descriptionText.text = Localization.Instance.Get("supporter_desc_" + supporterData.id);
        gainPointText.text = "+" + supporterData.GainPoint;
        // The bonus is the base modifier times GainPoint, shown as a percent. For example,
        // modifier 0.01 and 5 points give 0.01 * 5 * 100 = 5.
        gainPointDpsText.text = string.Format(
            Localization.Instance.Get("gain_point_dps"),            
            (GameConfig.Instance.baseGainPointDamageModifier * supporterData.GainPoint) * 100f 
                    );

        // The slot arrays need at least passiveSkillCount entries, plus index 7 used below. Each
        // level label shows the level at which that slot unlocks, taken from passiveUnlockLevel by
        // slot index.
        for (var i = 0; i < GameConfig.Instance.passiveSkillCount; i++)
        {
            if (supporterData.IsOpenPassiveSkill(i))
            {
                passiveSkillIcons[i].color = GameConfig.Instance.iconActiveColor;
                passiveSkillNameTexts[i].color = nameColor;
                passiveSkillDescTexts[i].color = descColor;
            }
            else
            {
                passiveSkillIcons[i].color = GameConfig.Instance.iconDisableColor;
                passiveSkillNameTexts[i].color = disabledColor;
                passiveSkillDescTexts[i].color = disabledColor;
            }
            
            passiveSkillIcons[i].sprite = BundleManager.Instance.GetAsset<Sprite>(
                GameConfig.Instance.bundleUi, "PassiveSkillIcon_" + supporterData.passiveSkillIds[i]);
            
            passiveSkillLevelTexts[i].text = string.Format(Localization.Instance.Get("supporter_level"), 
                GameConfig.Instance.passiveUnlockLevel[i]);

            passiveSkillNameTexts[i].text = Localization.Instance.Get("passive_skill_name_" + supporterData.passiveSkillIds[i]);

            // Skill values are fractions, scaled by 100 for the localized description format.
            passiveSkillDescTexts[i].text = string.Format(
                Localization.Instance.Get("passive_skill_desc_" + supporterData.passiveSkillIds[i]),
                supporterData.passiveSkillValues[i] * 100f
            );
        }

        // Slot 7 shows the evolve bonus and is drawn as active once the supporter has evolved at
        // least once.
        if (supporterData.EvolveCount > 0)
        {
            passiveSkillIcons[7].color = GameConfig.Instance.iconActiveColor;
            passiveSkillNameTexts[7].color = nameColor;
            passiveSkillDescTexts[7].color = descColor;
        }
        else
        {
            passiveSkillIcons[7].color = GameConfig.Instance.iconDisableColor;
            passiveSkillNameTexts[7].color = disabledColor;
            passiveSkillDescTexts[7].color = disabledColor;
        }

        passiveSkillIcons[7].sprite = BundleManager.Instance.GetAsset<Sprite>(
            GameConfig.Instance.bundleUi, "PassiveSkillIconEvolve");
        
        // The next evolve level is the required level times one more than the current count. For
        // example, required level 50 and EvolveCount 1 give 50 * 2 = 100.
        passiveSkillLevelTexts[7].text = string.Format(Localization.Instance.Get("supporter_level"), 
            GameConfig.Instance.supporterEvolveRequiredLevel * (supporterData.EvolveCount + 1));

        passiveSkillNameTexts[7].text = Localization.Instance.Get("passive_skill_name_evolve");

        passiveSkillDescTexts[7].text = string.Format(
            Localization.Instance.Get("passive_skill_desc_evolve"),
            supporterData.MaxLevel
        );
    }
    
    public override void Hide(bool animation = true)
    {
        base.Hide(animation);
        
        // The callback is cleared, so it has to be assigned again after each Show.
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
