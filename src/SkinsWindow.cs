/*
 * Runs the hero skin screen: it shows the hero's name, level and damage, the crystal and
 * event-point totals, and a hero model wearing the equipped head, body and weapon skins. Show
 * fills the text, gives each skin tab content the two click handlers, initialises the tabs and
 * then refreshes. While the window is enabled, every change to crystals or event points redraws
 * the totals and skins. One handler only previews a skin on the model, and the other dresses or
 * buys it through GameController.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SkinsWindow : Window
{
    public Action onClickCloseButton = null;

    [SerializeField] UiTabs uiTabs = null;
    [SerializeField] Hero hero = null;
    [SerializeField] Text nameText = null;
    [SerializeField] Text levelText = null;
    [SerializeField] Text damageText = null;
    [SerializeField] Text eventPointText = null;
    [SerializeField] Text crystalsText = null;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means a disabled window gets no
    /// GameController events.
    /// </summary>
    private void OnEnable()
    {
        GameController.onCrystalsChanged += OnCrystalsChanged;
        GameController.onEventPointChanged += OnEventPointChanged;
    }

    private void OnDisable()
    {
        GameController.onCrystalsChanged -= OnCrystalsChanged;
        GameController.onEventPointChanged -= OnEventPointChanged;
    }

    void OnCrystalsChanged(long value)
    {
        UpdateContent();
    }

    void OnEventPointChanged(int value)
    {
        UpdateContent();
    }

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        nameText.text = Localization.Instance.Get("hero_name");
        levelText.text = string.Format(Localization.Instance.Get("hero_level"), DataCenter.Instance.Hero.Level);
        damageText.text = string.Format(Localization.Instance.Get("hero_damage"), DataCenter.Instance.Hero.Damage.ToDecimalDisplay());

        // Every tab content must be a UiSkinsTabContent, because the result of the cast is used
        // without a null check.
        foreach (UiTabContent uiTabContent in uiTabs.TabContents)
        {
            (uiTabContent as UiSkinsTabContent).onClickSelectButton = OnClickSkinSelectButton;
            (uiTabContent as UiSkinsTabContent).onClickButton = OnClickSkinButton;
        }

        uiTabs.Init();

        UpdateContent();
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        // The close callback is cleared on each Hide, so the owner must assign it again every time
        // the window is shown.
        onClickCloseButton = null;
    }

    void UpdateContent()
    {
        crystalsText.text = DataCenter.Instance.Crystals.ToDecimalDisplay();
        eventPointText.text = DataCenter.Instance.EventPoint.ToDecimalDisplay();

        hero.ApplySkin(DataCenter.Instance.Hero.HeadSkinId);
        hero.ApplySkin(DataCenter.Instance.Hero.BodySkinId);
        hero.ApplySkin(DataCenter.Instance.Hero.WeaponSkinId);
    }

    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Sounds/Click");

        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }

    void OnClickSkinSelectButton(int id)
    {
        // Only previews the skin on the model and makes no GameController call; a weapon skin
        // plays the attack animation and any other type plays the skill animation.
        Skin skin = DataCenter.Instance.SkinManager.Skins[id];

        hero.ApplySkin(skin);

        if (skin.skinType == E_SkinType.Weapon)
        {
            hero.PlayAttack();
        }
        else
        {
            hero.PlaySkill();
        }
    }

    /// <summary>
    /// An owned skin is dressed at once, and a locked one is bought; the
    /// animation plays even when the purchase fails.
    /// </summary>
    void OnClickSkinButton(int id)
    {
        Skin skin = DataCenter.Instance.SkinManager.Skins[id];

        if (skin.IsOpen)
        {
            GameController.Instance.DressSkin(skin);

            uiTabs.ActiveTabContent.UpdateContent();
            UpdateContent();
        }
        else
        {
            GameController.Instance.BuySkin(skin.id);

            uiTabs.ActiveTabContent.UpdateContent();
            UpdateContent();
        }

        if (skin.skinType == E_SkinType.Weapon)
        {
            hero.PlayAttack();
        }
        else
        {
            hero.PlaySkill();
        }
    }
}
