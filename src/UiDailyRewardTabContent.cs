/*
 * Shows the daily login rewards one week of seven at a time. Init works out the week from the
 * collected count and binds the views to that week's rewards. Init also reruns on
 * onDailyLoginRewardCollect. UpdateContent marks past days as collected and lights the next one
 * when the manager reports a reward due.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDailyRewardTabContent : UiTabContent
{
    [SerializeField]
    private UiDailyRewardView[] uiDailyRewardViews;
    [SerializeField]
    private Text descriptionText;
    [SerializeField]
    private Text weekText;
    [SerializeField]
    private Button getButton;
    [SerializeField]
    private Text getButtonText;
    [SerializeField]
    private GameObject getButtonGlowGO;

    private int week;

    private void OnEnable()
    {
        GameController.onDailyLoginRewardCollect += Init;
    }

    private void OnDisable()
    {
        GameController.onDailyLoginRewardCollect -= Init;
    }

    protected override void Init()
    {
        base.Init();

        // Integer division, so 9 collected gives week 1, covering days 7 to 13.
        week = DataCenter.Instance.CollectDailyRewardCount / 7;

        // Binds each view of the current week to that week's reward, while rewards remain.
        for (int i = 0; i < uiDailyRewardViews.Length && i + 7 * week < DataCenter.Instance.DailyRewardManager.DailyRewards.Count; i++)
        {
            uiDailyRewardViews[i].Init(DataCenter.Instance.DailyRewardManager.DailyRewards[i + 7 * week].id);
        }

        descriptionText.text = Localization.Instance.Get("daily_reward_description");
        getButtonText.text = Localization.Instance.Get("activity_bonus_collect");
        // The week is shown 1-based.
        weekText.text = string.Format(Localization.Instance.Get("daily_reward_week"), week + 1);
        UpdateContent();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        for (int i = 0; i < uiDailyRewardViews.Length; i++)
        {
            // With 9 collected in week 1, views 0 and 1 are collected (days 7 and 8) and views 2
            // onward are unavailable.
            if (i + 7 * week < DataCenter.Instance.CollectDailyRewardCount)
            {
                uiDailyRewardViews[i].Collect(false);
            }
            else
            {
                uiDailyRewardViews[i].Unavailable();
            }
        }

        if (DataCenter.Instance.DailyRewardManager.CheckDailyReward())
        {
            // The index is the count minus the week's start: 9 - 7 = 2, the first uncollected day.
            uiDailyRewardViews[DataCenter.Instance.CollectDailyRewardCount - week * 7].Available(true);

            getButton.interactable = true;
            getButtonGlowGO.SetActive(true);
        }
        else
        {
            getButton.interactable = false;
            getButtonGlowGO.SetActive(false);
        }
    }

    public void OnClickDailyRewardButton()
    {
        AudioManager.Instance.PlaySound("Click");

        // Only this view is marked here; the full redraw runs when onDailyLoginRewardCollect
        // invokes Init.
        uiDailyRewardViews[DataCenter.Instance.CollectDailyRewardCount - 7 * week].Collect();

        GameController.Instance.CollectDailyReward();
    }
}
