/*
 * Renders the header row of the artifact list: the total damage bonus, owned normal and special
 * counts against the configured totals, and the price and state of the buy button. UpdateCell
 * reads everything fresh from DataCenter and GameConfig on each call. The buy button only opens
 * the gacha window.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiArtifactTopCell : UiScrollCell
{
    [SerializeField] private Text totalDamageText;
    [SerializeField] private Text ownedArtifactText;
    [SerializeField] private Text ownedSpecialArtifacts;
    [SerializeField] private Text priceText;
    [SerializeField] private Button buyButton;
    [SerializeField] private Text buyButtonText;

    /// <summary>
    /// Empty; the header needs no binding because UpdateCell reads global state directly.
    /// </summary>
    public void Init()
    {

    }

    public override void UpdateCell()
    {
        base.UpdateCell();

        totalDamageText.text = string.Format(Localization.Instance.Get("artifacts_total_damage"),
            SingletonResources<DataCenter>.Instance.ArtifactManager.TotalDamageModifier.ToPercent());
        ownedArtifactText.text = string.Format(Localization.Instance.Get("artifact_owned"),
            SingletonResources<DataCenter>.Instance.ArtifactManager.OwnedNormalArtifactCount,
            SingletonScriptableObject<GameConfig>.Instance.artifactCount);
        ownedSpecialArtifacts.text = string.Format(Localization.Instance.Get("special_artifact_owned"),
            SingletonResources<DataCenter>.Instance.ArtifactManager.OwnedSpecialArtifactCount,
            SingletonScriptableObject<GameConfig>.Instance.specialArtifactCount);

        // The next price is indexed by the number of normal artifacts owned, so each purchase
        // raises it, and affordability is checked against fragments. When none are left to obtain,
        // the row shows a dash and the max label.
        if (SingletonResources<DataCenter>.Instance.ArtifactManager.AvailableArtifactCount > 0)
        {
            long price = SingletonScriptableObject<GameConfig>.Instance.GetNextArtifactPrice((int)SingletonResources<DataCenter>.Instance.ArtifactManager.OwnedNormalArtifactCount);
            priceText.text = price.ToDecimalDisplay();
            buyButton.interactable = SingletonResources<DataCenter>.Instance.Fragments >= price;
            buyButtonText.text = Localization.Instance.Get("artifact_buy");
        }
        else
        {
            priceText.text = "-";
            buyButton.interactable = false;
            buyButtonText.text = Localization.Instance.Get("artifact_buy_max");
        }
    }

    public void OnClickBuyButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        InterfaceController.Instance.ShowGachaWindow();
    }
}
