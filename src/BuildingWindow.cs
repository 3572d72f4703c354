/*
 * Fills a building detail window from a Building: owner clan label, localized name, icon, star
 * row, effect lines and weekly reward. Closing plays a click sound and invokes onClickCloseButton,
 * which Hide clears, so callers must assign it again each time the window is opened.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingWindow : Window
{

    public System.Action onClickCloseButton;

    [SerializeField] Image iconImage;
    [SerializeField] GameObject[] starGOs;
    [SerializeField] Text nameText;
    [SerializeField] Text clanNameText;
    [SerializeField] Text effectsText;
    [SerializeField] Text weekRewardText;

    public void Show(Building building, string clanName = null, Color clanColor = new Color(), bool animation = true)
    {
        base.Show(animation);


        // A null or empty clan name means the building has no owner and is shown in white.
        if (string.IsNullOrEmpty(clanName))
        {
            clanNameText.text = Localization.Instance.Get("building_owner_no");
            clanNameText.color = Color.white;
        }

        else
        {
            clanNameText.text = clanName;
            clanNameText.color = clanColor;
        }


        nameText.text = Localization.Instance.Get("building_name_" + building.id);
        iconImage.sprite = Resources.Load<Sprite>("BuildingIcons/BuildingIcon_" + building.id);
        // Sizes the image to the sprite's own pixel rect.
        iconImage.rectTransform.sizeDelta = iconImage.sprite.rect.size;

        for (int i = 0; i < starGOs.Length; i++)
        {
            // Activates the first `stars` objects; with 2 stars and 5 objects, indices 0 and 1
            // show.
            starGOs[i].SetActive(i < building.buildingInfo.stars);
        }


        // Cleared so the appends below start fresh on each Show.
        effectsText.text = null;
        foreach (var effect in building.buildingInfo.effects)
        {
            // Effect values are fractions scaled to percent with the sign dropped, so -0.15
            // formats as 15.
            effectsText.text += string.Format(
                Localization.Instance.Get("building_effect_" + effect.type),
                Mathf.Abs(effect.value * 100f)
            );
        }


        weekRewardText.text = string.Format(Localization.Instance.Get("building_week_reward"), SingletonScriptableObject<GameConfig>.Instance.clanBuildingWeekReward);
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);
        // Dropped so a later opening doesn't reuse a stale handler.
        onClickCloseButton = null;
    }

    public override void OnClickCloseButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Sounds/Click");
        if (onClickCloseButton != null) onClickCloseButton();
    }
}
