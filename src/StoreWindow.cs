/*
 * Shows the hero wearing the dressed skins, along with the crystal and event point balances, and
 * lets the player preview, dress or buy skins from tabbed lists. While the window is enabled, it
 * listens to GameController events, so the balances and hero refresh when currency changes or a
 * purchase completes. Show wires each skin tab's callbacks to this window's handlers, so every
 * skin tab content must be a UiSkinsTabContent.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreWindow : Window
{
    public System.Action onClickCloseButton;
    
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

    /// <summary>
    /// Subscriptions are paired with OnDisable, so a disabled window stops receiving events and is
    /// not subscribed twice when enabled again.
    /// </summary>
    private void OnEnable()
    {
        GameController.onCrystalsChanged += OnCrystalsChanged;
        GameController.onEventPointChanged += OnEventPointChanged;
        GameController.onSkinBought += OnSkinBought;
    }
    
    private void OnDisable()
    {
        GameController.onCrystalsChanged -= OnCrystalsChanged;
        GameController.onEventPointChanged -= OnEventPointChanged;
        GameController.onSkinBought -= OnSkinBought;
    }

    private void OnCrystalsChanged (long value)
    {
        UpdateContent();
    }
    
    private void OnEventPointChanged (int value)
    {
        UpdateContent();
    }

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        nameText.text = Localization.Instance.Get("hero_name");
        levelText.text = string.Format(Localization.Instance.Get("hero_level"), DataCenter.Instance.HeroData.Level);
        damageText.text = string.Format(Localization.Instance.Get("hero_damage"), DataCenter.Instance.HeroData.Damage.ToDecimalDisplay());
        
        // The cast throws an InvalidCastException if any content in the skin tabs is not a
        // UiSkinsTabContent. Handlers are reassigned on every Show, replacing earlier ones.
        foreach (var skinsUiTab in skinsUiTabs.TabContents)
        {
            var uiSkinsTabContent = (UiSkinsTabContent)skinsUiTab;
            uiSkinsTabContent.onClickSelectButton = OnClickSkinSelectButton;
            uiSkinsTabContent.onClickButton = OnClickSkinButton;
        }
        
        uiTabs.Init();
        uiTabs.ActiveTabContent.UpdateContent();
        UpdateContent();
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);
        
        onClickCloseButton = null;
    }

    private void UpdateContent()
    {
        crystalsText.text = DataCenter.Instance.Crystals.ToDecimalDisplay();
        eventPointText.text = DataCenter.Instance.EventPoint.ToDecimalDisplay();

        // Reapplies the dressed head, body and weapon skins by id, so the hero shows the stored
        // outfit after every refresh.
        hero.ApplySkin(DataCenter.Instance.HeroData.HeadSkinId);
        hero.ApplySkin(DataCenter.Instance.HeroData.BodySkinId);
        hero.ApplySkin(DataCenter.Instance.HeroData.WeaponSkinId);
    }
    
    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Click");
        
        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }

    /// <summary>
    /// Previews a skin on the hero without dressing it. Weapons then play the attack animation, and
    /// every other type plays the skill animation.
    /// </summary>
    private void OnClickSkinSelectButton(int id)
    {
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
    /// An open skin is dressed at once, and the tab, balances and damage text are refreshed, since
    /// dressing can change hero damage. A closed skin goes to BuySkin instead, and its dressing
    /// happens in OnSkinBought when GameController raises that event. The animation plays in both
    /// cases.
    /// </summary>
    private void OnClickSkinButton(int id)
    {
        Skin skin = DataCenter.Instance.SkinManager.Skins[id];
        
        if (skin.IsOpen)
        {
            GameController.Instance.DressSkin(skin);
            
            skinsUiTabs.ActiveTabContent.UpdateContent();
            UpdateContent();

            damageText.text = string.Format(Localization.Instance.Get("hero_damage"), DataCenter.Instance.HeroData.Damage.ToDecimalDisplay());
        }
        else
        {
            GameController.Instance.BuySkin(skin.skinId);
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

    /// <summary>
    /// Dresses the bought skin right away, repeating the refresh and animation done for open skins
    /// in OnClickSkinButton.
    /// </summary>
    private void OnSkinBought(Skin skin)
    {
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
