/*
 * Store row for one StoreItem. Init sets the static parts: an icon sized to its sprite, the sale
 * badge, the description, and which price text shows for the item's currency. UpdateCell runs when
 * the owner calls it and after each click. It first applies item-specific rules keyed by id to
 * text and button state, then applies currency affordability or ad readiness.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiStoreCell : UiScrollCell {
    private const float SHOW_DURATION = 3f;

    [SerializeField] private Image iconImage;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text realPriceText;
    [SerializeField] private Text crystalsPriceText;
    [SerializeField] private Button buyButton;
    [SerializeField] private Text buyButtonText;
    [SerializeField] private Image saleImage;
    [SerializeField] private Text saleText;

    private StoreItem storeItem;

    public void Init(StoreItem storeItem) {
        this.storeItem = storeItem;

        this.iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "StoreItemIcon_" + storeItem.id);
        // The icon rect takes the sprite's native pixel size, so icons of different sizes are not
        // stretched to one box.
        this.iconImage.rectTransform.sizeDelta = this.iconImage.sprite.rect.size;

        // saleAmount is a fraction, so 0.5 renders as "-50%"; zero or less hides the badge.
        if (storeItem.saleAmount > 0) {
            this.saleImage.gameObject.SetActive(true);
            this.saleText.gameObject.SetActive(true);
            this.saleText.text = string.Format("-{0}%", storeItem.saleAmount * 100);
        } else {
            this.saleImage.gameObject.SetActive(false);
            this.saleText.gameObject.SetActive(false);
        }

        // Init reads the price once for the Crystal label. UpdateCell reads it again, so price
        // changes reach the texts of items 4, 5 and 8.
        int price = SingletonResources<DataCenter>.Instance.GetStoreItemPrice(storeItem.id);

        this.descriptionText.text = string.Format(Localization.Instance.Get("store_item_desc_" + storeItem.id), storeItem.value);

        switch (storeItem.currency) {
            case E_Currency.Ads:
                this.buyButtonText.text = Localization.Instance.Get("store_watch");
                this.realPriceText.gameObject.SetActive(true);
                this.realPriceText.text = Localization.Instance.Get("store_free");
                this.crystalsPriceText.gameObject.SetActive(false);
                break;
            case E_Currency.Real:
                this.buyButtonText.text = Localization.Instance.Get("store_buy");
                this.realPriceText.gameObject.SetActive(true);
                this.realPriceText.text = storeItem.DisplayPrice;
                this.crystalsPriceText.gameObject.SetActive(false);
                break;
            case E_Currency.Crystal:
                this.buyButtonText.text = Localization.Instance.Get("store_buy");
                this.crystalsPriceText.gameObject.SetActive(true);
                this.crystalsPriceText.text = Mathf.CeilToInt(price).ToString();
                this.realPriceText.gameObject.SetActive(false);
                break;

            // Ads and Free both show a free label, but from different localization keys, and Free
            // keeps the buy caption instead of the watch caption.
            case E_Currency.Free:
                this.buyButtonText.text = Localization.Instance.Get("store_buy");
                this.realPriceText.gameObject.SetActive(true);
                this.realPriceText.text = Localization.Instance.Get("free");
                this.crystalsPriceText.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// The button starts enabled on each pass, and the id switch may disable it. For Crystal items
    /// the currency check can only narrow that further, while Ads items overwrite it with ad
    /// readiness whatever the id rule decided.
    /// </summary>
    public override void UpdateCell() {
        base.UpdateCell();

        this.buyButton.interactable = true;

        int price = SingletonResources<DataCenter>.Instance.GetStoreItemPrice(storeItem.id);

        switch (this.storeItem.id) {
            case 0:
            case 3: {
                    // Items 0 and 3 scale their value by the total monster gold of the current
                    // stage; for example, value 2 with stage gold 1000 shows 2000.
                    double amount = SingletonResources<DataCenter>.Instance.TotalStageMonsterGold(SingletonResources<DataCenter>.Instance.StageManager.CurrentStage) * this.storeItem.value;

                    this.descriptionText.text = string.Format(Localization.Instance.Get("store_item_desc_" + this.storeItem.id), amount.ToDecimalDisplay());
                }
                break;
            case 2:
            case 9:
            case 25:
            case 26:
                // These ids show their value as a percentage, so 0.25 is displayed as 25.
                this.descriptionText.text = string.Format(Localization.Instance.Get("store_item_desc_" + this.storeItem.id), (this.storeItem.value * 100).ToDecimalDisplay());
                break;
            case 4:
                long bonus = SingletonResources<DataCenter>.Instance.GetTimeTravelBonus(false);

                this.descriptionText.text = string.Format(Localization.Instance.Get("store_item_desc_" + this.storeItem.id), bonus.ToDecimalDisplay());
                this.crystalsPriceText.text = price.ToString();
                break;
            case 5:
                this.crystalsPriceText.text = price.ToString();
                break;
            case 6:
                // Item 6 is enabled only while the stage has more enemies than the configured
                // minimum.
                this.buyButton.interactable = SingletonResources<DataCenter>.Instance.StageManager.EnemyCountInStage > SingletonScriptableObject<GameConfig>.Instance.minEnemyCountInStage;
                break;
            case 7:
                this.buyButton.interactable = !SingletonResources<DataCenter>.Instance.IsGuardianShield;
                break;
            case 8:
                this.crystalsPriceText.text = price.ToString();
                break;
            case 10:
                this.buyButton.interactable = !User.IsCollectStarterPack;
                break;
            case 11:
                // Items 11 to 13 are enabled only while their matching permanent modifier equals
                // exactly 1.
                this.buyButton.interactable = SingletonResources<DataCenter>.Instance.StoreGoldPermanentModifier == 1f;
                break;
            case 12:
                this.buyButton.interactable = SingletonResources<DataCenter>.Instance.StoreFragmentsPermanentModifier == 1f;
                break;
            case 13:
                this.buyButton.interactable = SingletonResources<DataCenter>.Instance.StoreDamagePermanentModifier == 1f;
                break;

            case 22:
                this.buyButton.interactable = !SingletonResources<DataCenter>.Instance.IsNicknameChangedFree;
                this.realPriceText.text = Localization.Instance.Get("free");
                break;
            case 23:
                if (SingletonResources<DataCenter>.Instance.IsPremium) {
                    // Days and Hours are components of the remaining TimeSpan. With 0 days 5 hours
                    // 30 minutes left, the hour text shows 5; with 3 days 5 hours left, the day
                    // text shows 3.
                    if ((SingletonResources<DataCenter>.Instance.PremiumEndingTime - SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime).Days < 1) {
                        this.descriptionText.text = string.Format(Localization.Instance.Get("premium_end_hour_desc"), (SingletonResources<DataCenter>.Instance.PremiumEndingTime - SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime).Hours);
                    } else {
                        this.descriptionText.text = string.Format(Localization.Instance.Get("premium_end_day_desc"), (SingletonResources<DataCenter>.Instance.PremiumEndingTime - SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime).Days);
                    }
                } else {
                    this.descriptionText.text = string.Format(Localization.Instance.Get("store_item_desc_" + this.storeItem.id), this.storeItem.value);
                }

                // Item 23 relabels its button as info, opens the premium window when clicked, and
                // is disabled while premium is active.
                this.buyButtonText.text = Localization.Instance.Get("info_btn");
                this.buyButton.interactable = !SingletonResources<DataCenter>.Instance.IsPremium;
                break;
        }

        switch (this.storeItem.currency) {
            case E_Currency.Crystal:
                if (this.buyButton.interactable) {
                    // Crystal items need a positive price no larger than the balance, so a price
                    // of 0 stays disabled even when crystals are available.
                    this.buyButton.interactable = SingletonResources<DataCenter>.Instance.Crystals >= price && price > 0;
                }
                break;
            case E_Currency.Ads:
                // Ad items depend only on ad readiness, which replaces any id-based decision made
                // above.
                this.buyButton.interactable = SingletonMonoBehaviour<AdsController>.Instance.IsReady();
                break;
        }
    }

    /// <summary>
    /// Item 23 opens the premium window, whose OK buys the item passed back to it; every other id
    /// buys at once. UpdateCell runs right after, before any result comes from the window.
    /// </summary>
    public void OnClickBuyButton() {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        switch (this.storeItem.id) {
            case 23:
                PremiumWindow window = WindowManager.Instance.GetWindow<PremiumWindow>();

                window.onClickCloseButton = () => window.Hide(true);
                window.onClickOkButton = (StoreItem value) => GameController.Instance.BuyStoreItem(value.id);

                window.Show(true);
                break;
            default:
                GameController.Instance.BuyStoreItem(this.storeItem.id);
                break;
        }

        this.UpdateCell();
    }
}
