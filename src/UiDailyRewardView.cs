/*
 * Shows one daily reward slot, identified by the id passed to Init. UpdateView reads the reward
 * from the daily reward manager and picks a one-gift or two-gift layout for text and icon, plus a
 * day number within the week. Unavailable, Collect and Available switch which of the reward text,
 * received mark and active mark are visible. Available also refreshes the content.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDailyRewardView : MonoBehaviour
{
    [SerializeField] private Text rewardText;
    [SerializeField] private Image rewardImage;
    [SerializeField] private GameObject receivedGO;
    [SerializeField] private GameObject activeGO;
    [SerializeField] private Text dayText;

    private int id;

    public void Init(int id)
    {
        this.id = id;

        UpdateView();
    }

    public void UpdateView()
    {
        DailyReward dailyReward = SingletonResources<DataCenter>.Instance.DailyRewardManager.GetDailyReward(id);

        // A single gift uses the generic gift-currency key and icon. Otherwise the key and icon
        // name combine the currency codes of gifts 0 and 1, so only the first two gifts are shown.
        if (dailyReward.gifts.Length == 1)
        {
            rewardText.text = string.Format(Localization.Instance.Get("gift_currency_" + (int)dailyReward.gifts[0].currency), dailyReward.gifts[0].GetValueDisplay());
            rewardImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "GiftIcon_" + (int)dailyReward.gifts[0].currency);
        }
        else
        {
            rewardText.text = string.Format(Localization.Instance.Get("daily_reward_reward_" + (int)dailyReward.gifts[0].currency + "_" + (int)dailyReward.gifts[1].currency), dailyReward.gifts[0].GetValueDisplay(), dailyReward.gifts[1].GetValueDisplay());
            rewardImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "daily_reward_icon_" + (int)dailyReward.gifts[0].currency + "_" + (int)dailyReward.gifts[1].currency);
        }

        // Ids map onto days 1 to 7: id 9 gives 9 % 7 = 2, and id 14 gives 0, which is shown as 7.
        dayText.text = string.Format(Localization.Instance.Get("daily_reward_day"), dailyReward.id % 7 == 0 ? 7 : dailyReward.id % 7);
    }

    public void Unavailable()
    {
        // Not reached yet, so neither the text nor either mark is shown.
        rewardText.gameObject.SetActive(false);
        receivedGO.SetActive(false);
        activeGO.SetActive(false);
    }

    public void Collect(bool animation = true)
    {
        // Collected shows only the received mark; the animation flag is not used.
        rewardText.gameObject.SetActive(false);
        receivedGO.SetActive(true);
        activeGO.SetActive(false);
    }

    public void Available(bool animation = true)
    {
        rewardText.gameObject.SetActive(true);
        receivedGO.SetActive(false);
        activeGO.SetActive(true);

        // Refreshed here so the active slot shows current values.
        UpdateView();
    }
}
