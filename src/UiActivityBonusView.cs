/*
 * One slot in the activity bonus ladder. Init loads the reward at the given index and shows its
 * gift icon, required minutes and amount. The three state methods switch between the received and
 * active markers, and Unavailable hides both.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiActivityBonusView : MonoBehaviour
{
    [SerializeField]
    private Image rewardImage;
    [SerializeField]
    private Text timeText;
    [SerializeField]
    private Text rewardText;

    [SerializeField]
    private GameObject receivedGO;
    [SerializeField]
    private GameObject activeGO;

    private ActivityBonus activityBonus;

    public void Init(int id)
    {
        activityBonus = DataCenter.Instance.ActivityBonusManager.ActivityRewards[id];

        // The currency enum, cast to int, picks the icon, for example "GiftIcon_2".
        rewardImage.sprite = BundleManager.Instance.GetAsset<Sprite>(
            GameConfig.Instance.bundleUi,
            "GiftIcon_" + (int)activityBonus.gift.currency
        );
        // condition is divided by 60 to fill the minutes label, so 1800 shows as 30.
        timeText.text = string.Format(Localization.Instance.Get("activity_bonus_min"), (float)activityBonus.condition / 60f);
        rewardText.text = string.Format(
            Localization.Instance.Get("reward_currency_" + (int)activityBonus.gift.currency),
            activityBonus.gift.GetValueDisplay()
        );
    }
    public void Unavailable()
    {
        receivedGO.SetActive(false);
        activeGO.SetActive(false);
    }

    /// <summary>
    /// Collected means the received marker is on and the active marker is off.
    /// </summary>
    public void Collect(bool animation = true)
    {
        receivedGO.SetActive(true);
        activeGO.SetActive(false);
    }

    /// <summary>
    /// Available is the reverse of Collect: the active marker is on and the received marker is off.
    /// </summary>
    public void Available(bool animation = true)
    {
        receivedGO.SetActive(false);
        activeGO.SetActive(true);
    }
}
