/*
 * One row in a skin list. Init binds a Skin and loads its icon, name and effect text. UpdateCell
 * recomputes the button and price display from ownership and current balances. Clicks play a sound
 * and pass the skin id to whichever callback the owner assigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiSkinCell : MonoBehaviour {
    /// <summary>
    /// Both callbacks receive the skin id; if a callback is null, the click only plays the sound.
    /// </summary>
    public Action<int> onClickSelectButton;
    public Action<int> onClickButton;

    [SerializeField] private Image iconImage;
    [SerializeField] private Text nameText;
    [SerializeField] private Text effectText;
    [SerializeField] private Text crystalPriceText;
    [SerializeField] private Text eventPointPriceText;
    [SerializeField] private Button button;
    [SerializeField] private Text buttonText;

    private Skin skin;

    public void Init(Skin skin) {
        this.skin = skin;

        this.iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "SkinIcon_" + skin.skinId);
        this.nameText.text = Localization.Instance.Get("skin_name_" + skin.skinId);
        // The effect value is treated as a fraction and multiplied by 100, so 0.25 is formatted
        // into the localized string as 25.
        this.effectText.text = string.Format(Localization.Instance.Get("skin_effect_" + skin.skinId), skin.effectValue * 100f);
    }

    /// <summary>
    /// An owned skin hides both prices, and its button is disabled only when this skin is the one
    /// equipped for its skin type. An unowned skin shows its price in its currency and enables the
    /// button only if the balance covers it; for example, price 50 with 40 crystals leaves the
    /// button disabled.
    /// </summary>
    public void UpdateCell() {
        if (this.skin.IsOpen) {
            this.eventPointPriceText.gameObject.SetActive(false);
            this.crystalPriceText.gameObject.SetActive(false);

            if (SingletonResources<DataCenter>.Instance.HeroData.GetSkinId(this.skin.skinType) == this.skin.skinId) {
                this.button.interactable = false;
                this.buttonText.text = Localization.Instance.Get("skin_btn_dressed");
            } else {
                this.button.interactable = true;
                this.buttonText.text = Localization.Instance.Get("skin_btn_dress");
            }
        } else {
            this.buttonText.text = Localization.Instance.Get("skin_btn_buy");

            // Currencies other than Crystal and EventPoint match no case, so the price texts and
            // button state stay as they were.
            switch (this.skin.currency) {
                case E_Currency.Crystal:
                    this.eventPointPriceText.gameObject.SetActive(false);
                    this.crystalPriceText.gameObject.SetActive(true);
                    this.crystalPriceText.text = this.skin.price.ToString();
                    this.button.interactable = (int)this.skin.price <= SingletonResources<DataCenter>.Instance.Crystals;
                    break;
                case E_Currency.EventPoint:
                    this.eventPointPriceText.gameObject.SetActive(true);
                    this.crystalPriceText.gameObject.SetActive(false);
                    this.eventPointPriceText.text = this.skin.price.ToString();
                    this.button.interactable = (int)this.skin.price <= SingletonResources<DataCenter>.Instance.EventPoint;
                    break;
            }
        }
    }

    public void OnClickSelectButton() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if (this.onClickSelectButton != null) {
            this.onClickSelectButton(this.skin.skinId);
        }
    }

    public void OnClickButton() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if (this.onClickButton != null) {
            this.onClickButton(this.skin.skinId);
        }
    }
}
