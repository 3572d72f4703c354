/*
 * Shows one achievement as a row: its icon, a name with the current goal filled in, star progress,
 * and a claim button. Init must run first, because it stores the achievement that UpdateCell
 * reads. UpdateCell puts the row into one of three states: finished, reward waiting, or in
 * progress. Clicking claims the reward through the game controller and then redraws the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAchievementCell : MonoBehaviour
{
    [SerializeField] Image iconImage = default;
    [SerializeField] Text nameText = default;
    [SerializeField] Text progressText = default;
    [SerializeField] Text rewardText = default;
    [SerializeField] Button button = default;
    [SerializeField] Text buttonText = default;
    [SerializeField] Image[] starImages = default;
    [SerializeField] GameObject noticeIcon = default;
    [SerializeField] Sprite onStarSprite = default;
    [SerializeField] Sprite offStarSprite = default;
    /// <summary>
    /// Set only by Init; UpdateCell and OnClickButton both read it.
    /// </summary>
    private Achievement achievement = default;

    #region - Initialize -
    public void Init(Achievement achievement)
    {
        this.achievement = achievement;

        iconImage.sprite = BundleManager.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, $"AchievementIcon_{achievement.id}");
    }

    public void UpdateCell()
    {
        // The index is capped at achievementMaxLevel - 1, so a fully rewarded achievement still
        // reads the last goal. For example, with a max of 5 and RewardLevel 5, the index is 4.
        double condition = achievement.conditions[Mathf.Min(achievement.RewardLevel, SingletonScriptableObject<GameConfig>.Instance.achievementMaxLevel - 1)];
        nameText.text = string.Format(Localization.Instance.Get($"achievement_{achievement.id}"), condition.ToDecimalDisplay());
        // A star is lit when its index is below RewardLevel, so stars count claimed rewards, not
        // reached levels.
        for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.achievementMaxLevel; i++)
            starImages[i].sprite = i < achievement.RewardLevel ? onStarSprite : offStarSprite;

        // Finished state: the top level is reached and nothing is left to claim, so the button is
        // locked and labelled as complete.
        if (achievement.Level == SingletonScriptableObject<GameConfig>.Instance.achievementMaxLevel && !achievement.IsReward())
        {
            rewardText.gameObject.SetActive(false);

            button.interactable = false;
            buttonText.gameObject.SetActive(true);
            buttonText.text = Localization.Instance.Get("achievement_complete");

            progressText.gameObject.SetActive(false);
        }
        else if (achievement.IsReward())
        {
            rewardText.gameObject.SetActive(true);
            rewardText.text = SingletonScriptableObject<GameConfig>.Instance.achievementRewards[achievement.RewardLevel].ToString();

            button.interactable = true;
            buttonText.gameObject.SetActive(false);

            progressText.gameObject.SetActive(false);
        }
        else
        {
            rewardText.gameObject.SetActive(true);
            rewardText.text = SingletonScriptableObject<GameConfig>.Instance.achievementRewards[achievement.RewardLevel].ToString();

            button.interactable = false;
            buttonText.gameObject.SetActive(false);

            progressText.gameObject.SetActive(true);
            progressText.text = $"{achievement.Progress.ToDecimalDisplay()}/{condition.ToDecimalDisplay()}";
        }

        // The notice badge follows the button, so it shows only in the reward-waiting branch.
        noticeIcon.SetActive(button.interactable);
    }
    #endregion


    #region - OnClick -
    public void OnClickButton()
    {
        GameController.Instance.CollectAchievementReward(achievement.id);
        // Redraws right away so the row reflects whatever the controller changed.
        UpdateCell();
    }
    #endregion
}
