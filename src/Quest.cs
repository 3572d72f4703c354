using UnityEngine;

/// <summary>
/// One quest: a tutorial quest set on its TutorialQuest asset, or a daily quest from the server.
/// A new quest is NotAvailable until QuestManager adds it.
/// </summary>
[System.Serializable]
public class Quest
{
    public int id;
    public E_QuestType questType;
    public double questTargetValue;
    public E_GiftCurrency rewardType;
    public int normalReward;
    public int premiumReward;
    public bool isTutorial;

    [SerializeField] private double currentValue;
    [SerializeField] private E_QuestStatus questStatus = E_QuestStatus.NotAvailable;

    public double CurrentValue
    {
        get => currentValue;
        set => currentValue = value;
    }

    public E_QuestStatus QuestStatus
    {
        get => questStatus;
        set => questStatus = value;
    }

    /// <summary>
    /// True while progress made here has not been sent to the server yet.
    /// </summary>
    public bool IsSyncNeed { get; set; }

    /// <summary>
    /// Collect quests are the ones that have a quest item to gather.
    /// </summary>
    public bool IsCollectingItems => DataCenter.Instance.QuestManager.GetItemByQuest(this) >= 0;

    public void SetValue(double value)
    {
        currentValue = value;
        IsSyncNeed = true;
    }
}
