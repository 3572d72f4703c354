/*
 * Presents a premium purchase offer. Show loads three gift icons from the UI bundle, picks a
 * platform warning, and reads the price of one fixed store item from the purchase handler. The OK
 * button hands that cached item to the caller's callback, close runs its own callback, and Hide
 * clears both. The privacy policy and terms buttons open external pages after turning off the ads
 * controller's pause flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PremiumWindow : Window
{
    public Action onClickCloseButton;
    public Action<StoreItem> onClickOkButton;

    [SerializeField] private Image rubiesImage;
    [SerializeField] private Image gainPointImage;
    [SerializeField] private Image timeTravelPotionImage;
    [SerializeField] private Text warningText;
    [SerializeField] private Text priceText;

    private StoreItem storeItem;
    public override void Show(bool animation = true)
    {
        base.Show(animation);

        rubiesImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "GiftIcon_0");
        gainPointImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "GiftIcon_3");
        timeTravelPotionImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "GiftIcon_2");

        // Only an iPhone player gets the iOS warning; every other platform, the editor included,
        // gets the Android text.
        warningText.text = (Application.platform == RuntimePlatform.IPhonePlayer) ? Localization.Instance.Get("premium_window_warning_ios") : Localization.Instance.Get("premium_window_warning_android");

        // The item at index 23 is cached for OnClickOkButton; its DisplayPrice is then replaced by
        // the store's localized price string, which also becomes the label.
        storeItem = SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems[23];
        SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems[23].DisplayPrice = SingletonMonoBehaviour<PurchaseHandler>.Instance.GetProduct(SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems[23].productId).metadata.localizedPriceString;
        priceText.text = SingletonResources<DataCenter>.Instance.StoreItemManager.StoreItems[23].DisplayPrice;
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickOkButton = null;
        onClickCloseButton = null;
    }

    public void OnClickOkButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if (onClickOkButton != null)
        {
            // storeItem is set only by Show, so before the first Show this passes null.
            onClickOkButton(storeItem);
        }
    }

    public override void OnClickCloseButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }

    public void OnClickPrivacyPolicyButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        // IsAvailablePauseAds is set to false before Application.OpenURL opens the page.
        SingletonMonoBehaviour<AdsController>.Instance.IsAvailablePauseAds = false;
        Application.OpenURL("https://studio.example/en/privacy_policy_gameteam");
    }

    public void OnClickTermsOfUseButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");

        SingletonMonoBehaviour<AdsController>.Instance.IsAvailablePauseAds = false;
        Application.OpenURL("https://studio.example/en/terms_of_use_gameteam");
    }
}
