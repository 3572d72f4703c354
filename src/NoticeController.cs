/*
 * Shows or hides badge icons, one GameObject per E_NoticeType, looked up by the enum's integer
 * value. While enabled it listens to static events from GameController, AchievementManager and
 * TimeManager. Achievement events refresh the achievement badge at once. A gold change only sets a
 * flag, so the active-skill and supporter badges are recomputed on the next per-second tick. The
 * daily, clan and chat badges are polled on every tick. Each refresh asks CheckStatus, which reads
 * the DataCenter singleton, and passes the answer to SetStatus; Init refreshes every badge in one
 * pass.
 */
using UnityEngine;

public class NoticeController : MonoBehaviour
{
    public static NoticeController Instance { get; private set; }

    /// <summary>
    /// Indexed by the integer value of E_NoticeType, so the order in the inspector must match the
    /// enum. Any type whose value is at or past the array length throws in SetStatus.
    /// </summary>
    [SerializeField] private GameObject[] noticIcons;

    /// <summary>
    /// Set by gold changes and by OnMessageReceived and cleared after the next tick, so many
    /// changes within one second cost only one recomputation.
    /// </summary>
    bool isNeedUpdate;

    private void OnEnable()
    {
        // Instance is assigned in both Awake and OnEnable, so it is restored after OnDisable
        // cleared it.
        Instance = this;

        GameController.onGoldChanged += OnGoldChanged;
        GameController.onCollectAchievementReward += OnCollectAchievementReward;

        AchievementManager.onAchievementComplete += OnAchievementComplete;
        TimeManager.onEverySecondUpdate += OnEverySecondUpdate;
    }

    private void OnDisable()
    {
        GameController.onGoldChanged -= OnGoldChanged;
        GameController.onCollectAchievementReward -= OnCollectAchievementReward;

        AchievementManager.onAchievementComplete -= OnAchievementComplete;
        TimeManager.onEverySecondUpdate -= OnEverySecondUpdate;

        // Cleared here and set again in OnEnable when the object is re-enabled.
        Instance = null;
    }

    private void OnGoldChanged(double value)
    {
        isNeedUpdate = true;
    }

    private void OnCollectAchievementReward(int value)
    {
        UpdateStatus(E_NoticeType.Achievement);
    }

    private void OnAchievementComplete(int value)
    {
        UpdateStatus(E_NoticeType.Achievement);
    }

    private void OnMessageReceived()
    {
        isNeedUpdate = true;
    }

    private void OnEverySecondUpdate()
    {
        // Example: gold changes five times within one second, and the active-skill and supporter
        // checks still run only once, on that second's tick.
        if (isNeedUpdate)
        {
            UpdateStatus(E_NoticeType.ActiveSkill);
            UpdateStatus(E_NoticeType.Supporter);

            isNeedUpdate = false;
        }

        UpdateStatus(E_NoticeType.Daily);
        UpdateStatus(E_NoticeType.Clan);
        UpdateStatus(E_NoticeType.Chat);
    }

    #region Monobehaviour

    private void Awake()
    {
        Instance = this;
    }

    #endregion

    public void Init()
    {
        UpdateStatusAll();
    }

    private void UpdateStatusAll()
    {
        // Casts the loop index to E_NoticeType, so with six icons it refreshes types 0 to 5
        // whether or not each value is named in the enum.
        for (int i = 0; i < noticIcons.Length; i++)
            UpdateStatus((E_NoticeType)i);
    }

    private void UpdateStatus(E_NoticeType noticeType)
    {
        // Check status
        bool status = CheckStatus(noticeType);

        // Show notice
        SetStatus(noticeType, status);
    }

    private void SetStatus(E_NoticeType noticeType, bool isShow)
    {
        noticIcons[(int)noticeType].SetActive(isShow);
    }

    private bool CheckStatus(E_NoticeType noticeType)
    {
        switch (noticeType)
        {
            case E_NoticeType.Achievement:
                // Returns true at the first achievement whose IsReward is true. An empty list
                // leaves the badge off.
                foreach (var achievement in SingletonResources<DataCenter>.Instance.AchievementManager.Achievements)
                    if (achievement.IsReward())
                        return true;
                break;

            case E_NoticeType.ActiveSkill:
                // Lit when any skill is still at level 0, the hero level has reached its
                // unlockLevel, and the current gold covers its Price.
                foreach (var activeSkill in SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills)
                    if (activeSkill.Level == 0 && SingletonResources<DataCenter>.Instance.HeroData.Level >= activeSkill.unlockLevel && SingletonResources<DataCenter>.Instance.Gold >= activeSkill.Price)
                        return true;
                break;

            case E_NoticeType.Supporter:
                // Only the supporter right after the highest unlocked one is checked. For example,
                // with HighestSupporterId 4 it looks at SupporterData[5]. From 19 upward nothing
                // is checked and the badge stays off.
                if (SingletonResources<DataCenter>.Instance.SupporterManager.HighestSupporterId < 19)
                {
                    SupporterData supporter = SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData[SingletonResources<DataCenter>.Instance.SupporterManager.HighestSupporterId + 1];

                    if (supporter.Level == 0 && SingletonResources<DataCenter>.Instance.Gold >= supporter.BaseUpgradePrice)
                        return true;
                }
                break;

            case E_NoticeType.Daily:
                if (SingletonResources<DataCenter>.Instance.ActivityBonusManager.CheckActivityBonus() || SingletonResources<DataCenter>.Instance.DailyRewardManager.CheckDailyReward())
                    return true;
                break;

            case E_NoticeType.Clan:
                // Lit if either the clan dungeon or the regular dungeon reports that it is
                // available. The second check runs only when the first is false.
                if (SingletonResources<DataCenter>.Instance.ClanDungeonManager.IsReady())
                    return true;
                else if (SingletonResources<DataCenter>.Instance.DungeonManager.CheckDungeonTime())
                    return true;
                break;

            case E_NoticeType.Chat:
                if (SingletonMonoBehaviour<ChatController>.Instance.ContainsBufferMessage())
                    return true;
                break;
        }

        // Reached when no case returned true, and also for any type the switch does not list.
        return false;
    }
}
