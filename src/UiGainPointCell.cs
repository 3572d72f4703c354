/*
 * Shows a supporter's icon, its previous gain points, and the newly added points together with the
 * damage bonus they give.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiGainPointCell : MonoBehaviour
{
    [SerializeField] private Image iconImage;
    [SerializeField] private Text gainPointText;
    [SerializeField] private Text oldGainPointText;
    [SerializeField] private Text newGainPointText;

    public void Init(int supporterId, int oldGainPoint, int newGainPoint)
    {
        iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "SupporterIcon_" + supporterId);
        gainPointText.text = Localization.Instance.Get("gain_point");
        oldGainPointText.text = oldGainPoint.ToString();
        // The bonus percent is baseGainPointDamageModifier × newGainPoint × 100, so a modifier of
        // 0.01 with 3 points gives about 3.
        newGainPointText.text = string.Format(Localization.Instance.Get("gain_point_add"), newGainPoint, SingletonScriptableObject<GameConfig>.Instance.baseGainPointDamageModifier * newGainPoint * 100);
    }
}
