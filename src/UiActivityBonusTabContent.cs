/*
 * Tab page for the online-time bonus ladder. Init binds each bonus view to the reward at the same
 * index. UpdateContent then marks views below CollectActiveBonusCount as collected and the rest as
 * unavailable. OnBonusCheck runs every second through TimeManager: it refreshes today's online
 * time and, when the manager reports a bonus ready, lights the next view and the collect button.
 * UpdateContent also reruns on GameController.onDailyActivityCollect.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiActivityBonusTabContent : UiTabContent
{
    [SerializeField]
    private Text descriptionText;
    [SerializeField]
    private Text onlineTimeText;
    [SerializeField]
    private UiActivityBonusView[] uiActivityBonusViews;
    [SerializeField]
    private Button getButton;
    [SerializeField]
    private Text getButtonText;
    [SerializeField]
    private GameObject getButtonGlowGO;

    private void OnEnable()
    {
        TimeManager.onEverySecondUpdate += OnBonusCheck;
        GameController.onDailyActivityCollect += UpdateContent;
    }

    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= OnBonusCheck;
        GameController.onDailyActivityCollect -= UpdateContent;
    }

    protected override void Init()
    {
        base.Init();

        for (int i = 0; i < uiActivityBonusViews.Length; i++)
        {
            // View i shows the entry at index i of ActivityRewards.
            uiActivityBonusViews[i].Init(i);
        }

        UpdateContent();
    }

    public override void UpdateContent()
    {
        base.UpdateContent();

        descriptionText.text = Localization.Instance.Get("activity_bonus_desc");
        getButtonText.text = Localization.Instance.Get("activity_bonus_collect");

        for (int i = 0; i < uiActivityBonusViews.Length; i++)
        {
            // With a count of 3, views 0 to 2 show as collected and all later views as
            // unavailable.
            if (i < DataCenter.Instance.ActivityBonusManager.CollectActiveBonusCount)
            {
                uiActivityBonusViews[i].Collect(false);
            }
            else
            {
                uiActivityBonusViews[i].Unavailable();
            }
        }

        // Refreshes the ready bonus and the button at once instead of waiting for the next second
        // tick.
        OnBonusCheck();
    }

    public void OnBonusCheck()
    {
        onlineTimeText.text = string.Format(
            Localization.Instance.Get("activity_bonus_online_time"),
            DataCenter.Instance.InGameTodayTime.ToTimeFormat()
        );

        if (DataCenter.Instance.ActivityBonusManager.CheckActivityBonus())
        {
            // The next uncollected view sits at index CollectActiveBonusCount, so with 3
            // collected, view 3 lights up.
            uiActivityBonusViews[DataCenter.Instance.ActivityBonusManager.CollectActiveBonusCount].Available(true);
            getButton.interactable = true;
            getButtonGlowGO.SetActive(true);
        }
        else
        {
            getButton.interactable = false;
            getButtonGlowGO.SetActive(false);
        }
    }

    public void OnClickGetButton()
    {
        AudioManager.Instance.PlaySound("Click");

        // The count is read before CollectActivityBonus, so the marked view and the index passed
        // to it both point at the bonus being collected.
        uiActivityBonusViews[DataCenter.Instance.ActivityBonusManager.CollectActiveBonusCount].Collect();

        GameController.Instance.CollectActivityBonus(DataCenter.Instance.ActivityBonusManager.CollectActiveBonusCount);

        UpdateContent();
    }
}
