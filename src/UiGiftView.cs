/*
 * Shows one gift as an icon and a value text, both keyed by the gift's currency code and filled
 * with the gift's display value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiGiftView : MonoBehaviour
{
    [SerializeField] private Image iconImage;
    [SerializeField] private Text valueText;

    public void Init(Gift gift)
    {
        iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "GiftIcon_" + (int)gift.currency);
        valueText.text = string.Format(Localization.Instance.Get("gift_currency_" + (int)gift.currency), gift.GetValueDisplay());
    }
}
