/*
 * Store page showing the hero in the skins currently worn, the crystal and event point totals, and
 * tabs of skins. Show fills the hero name, level and damage, wires both skin callbacks into every
 * skin tab, initializes the inner tabs and refreshes modifiers. UpdateContent repaints the totals
 * and reapplies the worn head, body and weapon skins. A skin click either dresses an owned skin or
 * starts buying it, and onSkinBought dresses the new skin. Previewing changes only the displayed
 * hero until the next UpdateContent restores the worn set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiStoreTabContent : UiTabContent
{
    [SerializeField]
    private UiTabs uiTabs;
    [SerializeField]
    private UiTabs skinsUiTabs;

    [SerializeField]
    private Hero hero;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text damageText;
    [SerializeField]
    private Text eventPointText;
    [SerializeField]
    private Text crystalsText;

    [Space]
    [SerializeField]
    private GameObject infoGO;

    private void OnEnable()
    {
        GameController.onCrystalsChanged += OnCrystalsChanged;
        GameController.onEventPointChanged += OnEventPointChanged;
        GameController.onSkinBought += OnSkinBought;

        // The info panel starts closed each time the tab is enabled.
        infoGO.SetActive(false);

        // Redraws on enable instead of waiting for a currency or skin event.
        UpdateContent();
    }

    private void OnDisable()
    {
        GameController.onCrystalsChanged -= OnCrystalsChanged;
        GameController.onEventPointChanged -= OnEventPointChanged;
        GameController.onSkinBought -= OnSkinBought;
    }

    /// <summary>
    /// The currency handlers ignore their argument and reread the totals through UpdateContent.
    /// </summary>
    private void OnCrystalsChanged(long value)
    {
        UpdateContent();
    }

    private void OnEventPointChanged(int value)
    {
        UpdateContent();
    }

    public override void Show()
    {
        base.Show();

        nameText.text = Localization.Instance.Get("hero_name");
        levelText.text = string.Format(Localization.Instance.Get("hero_level"), DataCenter.Instance.HeroData.Level);
        damageText.text = string.Format(Localization.Instance.Get("hero_damage"), DataCenter.Instance.HeroData.Damage.ToDecimalDisplay());

        // Wired on every Show by plain assignment, which replaces earlier handlers.
        foreach (var item in skinsUiTabs.TabContents)
        {
            (item as UiSkinsTabContent).onClickSelectButton = OnClickSkinSelectButton;
            (item as UiSkinsTabContent).onClickButton = OnClickSkinButton;
        }

        uiTabs.Init();
        // Runs after uiTabs.Init so the active inner tab shows current data.
        uiTabs.ActiveTabContent.UpdateContent();

        DataCenter.Instance.RefreshModifiers();
        UpdateContent();
    }

    public override void UpdateContent()
    {
        crystalsText.text = DataCenter.Instance.Crystals.ToDecimalDisplay();
        eventPointText.text = DataCenter.Instance.EventPoint.ToDecimalDisplay();

        // The three calls reset any preview back to the skins the hero is wearing.
        hero.ApplySkin(DataCenter.Instance.HeroData.HeadSkinId);
        hero.ApplySkin(DataCenter.Instance.HeroData.BodySkinId);
        hero.ApplySkin(DataCenter.Instance.HeroData.WeaponSkinId);
    }

    private void OnClickSkinSelectButton(int id)
    {
        var skin = DataCenter.Instance.SkinManager.Skins[id];

        // Preview only: the skin is applied to the displayed hero with no GameController call.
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

    private void OnClickSkinButton(int id)
    {
        var skin = DataCenter.Instance.SkinManager.Skins[id];

        // IsOpen decides whether to dress the skin or buy it.
        if (skin.IsOpen)
        {
            GameController.Instance.DressSkin(skin);

            skinsUiTabs.ActiveTabContent.UpdateContent();

            UpdateContent();

            // Damage is refreshed here because UpdateContent does not touch the damage text.
            damageText.text = string.Format(Localization.Instance.Get("hero_damage"), DataCenter.Instance.HeroData.Damage.ToDecimalDisplay());
        }
        else
        {
            // After a purchase, dressing and redrawing happen in OnSkinBought.
            GameController.Instance.BuySkin(skin.skinId);
        }

        // The animation plays in both branches: weapons play an attack, other skin types play a
        // skill.
        if (skin.skinType == E_SkinType.Weapon)
        {
            hero.PlayAttack();
        }
        else
        {
            hero.PlaySkill();
        }
    }

    private void OnSkinBought(Skin skin)
    {
        // A newly bought skin is worn at once, with the same redraw steps as dressing an owned
        // skin.
        GameController.Instance.DressSkin(skin);

        skinsUiTabs.ActiveTabContent.UpdateContent();

        UpdateContent();

        damageText.text = string.Format(Localization.Instance.Get("hero_damage"), DataCenter.Instance.HeroData.Damage.ToDecimalDisplay());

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
