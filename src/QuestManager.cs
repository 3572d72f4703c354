/*
 * Tracks the player's quests and the quest items enemies may drop. Tutorial quests come from the
 * Inspector array, and daily quests come from server responses. AddQuest registers a quest, lists
 * its collectable item as droppable and starts the drop timer. UpdateQuestValue adds progress, and
 * CheckQuestStatus moves a quest from Available to Complete, takes its item off the droppable list
 * and raises onQuestComplete. CompleteQuest then marks the quest Rewarded. CurrentQuests,
 * DroppableItems, the drop timer and the inventory's QuestItems counts (indexed by GetItemByQuest)
 * are shared by all of these and must change together.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class QuestManager : MonoBehaviour
{
    [SerializeField]
    private TutorialQuest[] quests;

    private bool isQuestComplete;

    /// <summary>
    /// Set by StartDropItemTimer and cleared to null once no droppable items remain or on disable,
    /// which turns IsQuestItemDrop off.
    /// </summary>
    private Timer droppableItemTimer;

    public TutorialQuest[] Quests
    {
        get
        {
            return this.quests;
        }
    }

    public bool IsQuestsLoaded
    {
        get
        {
            // True only when some quest is unrewarded and the quests were stamped on the current
            // network day; e.g. a load at 23:50 reads false after midnight, so a new daily set is
            // needed.
            if (this.CurrentQuests.Count == 0)
            {
                return false;
            }
            if (this.AllQuestsRewarded)
            {
                return false;
            }
            // QuestsLoadDate holds ticks from SetDailyQuests; only the calendar days are compared,
            // not the time of day.
            return this.QuestsLoadDate.ToDateTime().Date == SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Date;
        }
    }

    public bool IsTutorialComplete { get; private set; }

    public bool IsCompletedQuestAvailable
    {
        get
        {
            bool tmp = false;
            // Scans the whole list and reports whether any quest is Complete but not yet Rewarded.
            foreach (Quest i in this.CurrentQuests)
            {
                if (i.QuestStatus == E_QuestStatus.Complete)
                {
                    tmp = true;
                }
            }
            return tmp;
        }
    }

    public List<Quest> CurrentQuests { get; set; } = new List<Quest>();

    public List<int> DroppableItems { get; set; } = new List<int>();

    /// <summary>
    /// An empty or null list counts as all rewarded, so IsQuestsLoaded turns false until quests
    /// arrive.
    /// </summary>
    public bool AllQuestsRewarded
    {
        get
        {
            bool tmp = true;
            if (this.CurrentQuests != null && this.CurrentQuests.Count > 0)
            {
                foreach (Quest q in this.CurrentQuests)
                {
                    // One quest that is not Rewarded makes the result false for good; the loop
                    // still visits the rest.
                    tmp = tmp && q.QuestStatus == E_QuestStatus.Rewarded;

                }
            }
            return tmp;
        }
    }

    public bool IsChangeQuestAvailable { get; set; }

    public bool IsQuestItemDrop
    {
        get
        {
            // Reads the droppable list through DataCenter rather than this, and is true only after
            // a timer exists and has stopped counting.
            return DataCenter.Instance.QuestManager.DroppableItems != null && this.droppableItemTimer != null && !this.droppableItemTimer.IsCounting;
        }
    }

    public long QuestsLoadDate { get; private set; }

    /// <summary>
    /// Static, so handlers see completions from any instance; raised each time CheckQuestStatus is
    /// called on a Complete quest.
    /// </summary>
    public static event Action<Quest> onQuestComplete;

    private void OnDisable()
    {
        // Without a timer IsQuestItemDrop stays false until AddQuest starts a new one.
        this.droppableItemTimer = null;
    }

    /// <summary>
    /// Tutorial quests that are NotAvailable or Complete are added as open; Rewarded ones are not
    /// added again. If none are added the tutorial counts as finished.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < this.quests.Length; i++)
        {
            // Quests already Available are also skipped here, not just Rewarded ones.
            if (quests[i].quest.QuestStatus == E_QuestStatus.NotAvailable || quests[i].quest.QuestStatus == E_QuestStatus.Complete)
            {
                this.AddQuest(quests[i].quest);
            }
        }

        if (CurrentQuests.Count == 0)
        {
            IsTutorialComplete = true;
        }
    }

    public void ClearQuests()
    {
        // Only the lists and the inventory counts are reset; the drop timer is left as it is.
        this.CurrentQuests.Clear();
        this.DroppableItems.Clear();
        for (int y = 0; y < DataCenter.Instance.InventoryManager.QuestItems.Length; y++)
        {
            DataCenter.Instance.InventoryManager.QuestItems[y].Count = 0;
        }
    }

    public void AddQuest(Quest quest)
    {
        // Duplicates are ignored, so re-adding a quest changes neither its status nor the item
        // lists.
        if (!this.CurrentQuests.Contains(quest))
        {
            this.CurrentQuests.Add(quest);
            if (quest.IsCollectingItems && quest.QuestStatus != E_QuestStatus.Rewarded)
            {
                Debug.Log($"Add item from {quest.questType}");
                DroppableItems.Add(this.GetItemByQuest(quest));
                // Seeds the inventory count from saved progress, e.g. a poisons quest at 3 sets
                // QuestItems[1].Count to 3.
                DataCenter.Instance.InventoryManager.QuestItems[GetItemByQuest(quest)].Count = (int)quest.CurrentValue;
                // A running countdown is not restarted when a second collecting quest is added.
                if(droppableItemTimer == null || !droppableItemTimer.IsCounting)
                {
                    StartDropItemTimer();
                }
            }
            if (quest.isTutorial)
            {
                // Every tutorial quest added is set Available whatever its earlier status; only
                // BuyScrolls is re-checked here.
                IsTutorialComplete = false;
                if (quest.questType == E_QuestType.BuyScrolls)
                {
                    quest.QuestStatus = E_QuestStatus.Available;
                    // BuyScrolls progress is the owned normal artifact count, so the check can
                    // complete it at once.
                    quest.SetValue(DataCenter.Instance.ArtifactManager.OwnedNormalArtifactCount);
                    CheckQuestStatus(quest);
                    return;
                }
                else
                {
                    quest.QuestStatus = E_QuestStatus.Available;
                }
            }
        }
    }

    /// <summary>
    /// Clearing the last droppable item also drops the timer, which stops all quest-item drops. A
    /// removed tutorial quest goes back to NotAvailable, unless it was rewarded.
    /// </summary>
    public void RemoveQuest(Quest quest)
    {
        if (this.CurrentQuests.Contains(quest))
        {
            this.CurrentQuests.Remove(quest);
            if (quest.IsCollectingItems)
            {
                this.DroppableItems.Remove(GetItemByQuest(quest));
                // Zeroes the item count even if the quest had finished collecting.
                DataCenter.Instance.InventoryManager.QuestItems[GetItemByQuest(quest)].Count = 0;
                if(DroppableItems.Count == 0)
                {
                    this.droppableItemTimer = null;
                }
            }
            if (quest.isTutorial)
            {
                // Removing any tutorial quest marks the tutorial finished, which lengthens later
                // drop timers.
                IsTutorialComplete = true;
                if (quest.QuestStatus != E_QuestStatus.Rewarded)
                    quest.QuestStatus = E_QuestStatus.NotAvailable;
            }
        }
    }

    public void SetProgress(int id, double value, int statusId)
    {
        // id indexes the Inspector quest array, not a quest id field.
        Quest quest = quests[id].quest;
        quest.CurrentValue = value;
        quest.QuestStatus = (E_QuestStatus)statusId;
        // Only status ids 0 and 2 add the quest, mark the tutorial unfinished and run the status
        // check; other ids just store the value and status.
        if (statusId == 0 || statusId == 2)
        {
            this.AddQuest(quest);
            IsTutorialComplete = false;
            CheckQuestStatus(quest);
        }
    }

    public void SetDailyQuests(Response.DailyQuest[] dailyQuests)
    {
        this.ClearQuests();

        // Stamped before the quests are added, so IsQuestsLoaded compares against the day of this
        // response.
        QuestsLoadDate = SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks;

        for (int i = 0; i < dailyQuests.Length; i++)
        {
            this.SetDailyQuest(dailyQuests[i]);
        }
    }

    public void SetDailyQuest(Response.DailyQuest dailyQuest)
    {
        Quest quest = new Quest();
        quest.id = dailyQuest.id;
        quest.questType = (E_QuestType)dailyQuest.type_id;
        quest.questTargetValue = dailyQuest.target_value;
        quest.CurrentValue = dailyQuest.current_value;
        quest.rewardType = (E_GiftCurrency)dailyQuest.reward_type;
        quest.normalReward = dailyQuest.normal_reward;
        quest.premiumReward = dailyQuest.premium_reward;
        quest.QuestStatus = (E_QuestStatus)dailyQuest.status;

        // After ClearQuests a match can only be an earlier entry with the same id in this
        // response; it takes only the new progress and keeps its own status.
        if (CurrentQuests.Exists(obj => obj.id == quest.id))
        {
            Quest dataQuest = CurrentQuests.Find(obj => obj.id == quest.id);
            dataQuest.CurrentValue = quest.CurrentValue;
            if (dataQuest.QuestStatus != E_QuestStatus.Complete)
                CheckQuestStatus(dataQuest);
        }
        else
        {
            this.AddQuest(quest);
        }
    }

    public void UpdateQuestByItem(int id)
    {
        // Item ids 0 to 4 mirror GetItemByQuest; each item advances both the normal and the large
        // collect quest of its kind, and other ids do nothing.
        switch(id)
        {
            case 0:
                UpdateQuestValue(E_QuestType.CollectBones, 1);
                UpdateQuestValue(E_QuestType.LargeCollectBones, 1);
                break;
            case 1:
                UpdateQuestValue(E_QuestType.CollectPoisons, 1);
                UpdateQuestValue(E_QuestType.LargeCollectPoisons, 1);
                break;
            case 2:
                UpdateQuestValue(E_QuestType.CollectLocks, 1);
                UpdateQuestValue(E_QuestType.LargeCollectLocks, 1);
                break;
            case 3:
                UpdateQuestValue(E_QuestType.CollectScales, 1);
                UpdateQuestValue(E_QuestType.LargeCollectScales, 1);
                break;
            case 4:
                UpdateQuestValue(E_QuestType.CollectSpears, 1);
                UpdateQuestValue(E_QuestType.LargeCollectSpears, 1);
                break;
            default:
                break;
        }
    }

    public int GetItemByQuest(Quest quest)
    {
        // Returns -1 for types that collect nothing; callers use the result as a QuestItems index.
        switch (quest.questType)
        {
            case E_QuestType.CollectBones:
            case E_QuestType.LargeCollectBones:
                return 0;
            case E_QuestType.CollectPoisons:
            case E_QuestType.LargeCollectPoisons:
                return 1;
            case E_QuestType.CollectLocks:
            case E_QuestType.LargeCollectLocks:
                return 2;
            case E_QuestType.CollectScales:
            case E_QuestType.LargeCollectScales:
                return 3;
            case E_QuestType.CollectSpears:
            case E_QuestType.LargeCollectSpears:
                return 4;
            default:
                return -1;
        }
    }

    public void UpdateQuestValue(E_QuestType questType, double value)
    { 
        // Only the first Available quest of the type is updated; with none, nothing changes,
        // including inventory counts.
        int quest = this.CurrentQuests.FindIndex(obj => obj.questType == questType && obj.QuestStatus == E_QuestStatus.Available);
        if (quest == -1)
        {
            return;
        }
        Quest q = this.CurrentQuests[quest];
        if (q.IsCollectingItems)
        {
            // The count always grows by one, so an item that advances both a normal and a large
            // quest adds two to the same slot.
            DataCenter.Instance.InventoryManager.QuestItems[GetItemByQuest(q)].Count += 1;
        }
        switch (questType)
        {
            case E_QuestType.ReachLevel:
            case E_QuestType.UpgradeDps:
                // These types carry an absolute value that only rises, e.g. current 40: a value of
                // 35 is ignored, 50 is stored.
                if (value > q.CurrentValue)
                {
                    q.SetValue(value);
                    DataCenter.Instance.QuestManager.CheckQuestStatus(q);
                }
                break;
            case E_QuestType.EnterTop100Event:
                // The stored value is replaced, even by a lower one.
                q.SetValue(value);
                this.CheckQuestStatus(q);
                break;
            default:
                // Other types accumulate, e.g. 4 plus 1 gives 5.
                q.SetValue(q.CurrentValue + value);
                this.CheckQuestStatus(q);
                break;
        }
    }

    public void CheckQuestStatus(Quest quest)
    {
        switch (quest.QuestStatus)
        {
            case E_QuestStatus.Available:
                if (quest.questType == E_QuestType.EnterTop100Event)
                {
                    // This type completes when the event has started, the player is a member and
                    // the value is at or below the target, e.g. 57 against 100.
                    if (DataCenter.Instance.EventManager.CurrentEvent.EventStatus == E_EventStatus.Start && DataCenter.Instance.EventManager.CurrentEvent.IsMemeber && quest.CurrentValue <= quest.questTargetValue)
                    {
                        quest.QuestStatus = E_QuestStatus.Complete;
                        // Recursing runs the Complete branch at once, so the item stops dropping
                        // and listeners hear in the same call.
                        this.CheckQuestStatus(quest);
                    }
                }
                else
                {
                    if (quest.CurrentValue >= quest.questTargetValue)
                    {
                        quest.QuestStatus = E_QuestStatus.Complete;
                        this.CheckQuestStatus(quest);
                    }
                }
                break;
            case E_QuestStatus.Complete:
                // For non-collecting quests the key is -1, which the list does not hold.
                if(DroppableItems.Contains(GetItemByQuest(quest)))
                {
                    DroppableItems.Remove(GetItemByQuest(quest));
                }
                if(DroppableItems.Count == 0)
                {
                    this.droppableItemTimer = null;
                }
                if (onQuestComplete != null)
                {
                    // Other statuses fall through unchanged.
                    onQuestComplete(quest);
                }
                break;
        }
    }

    public void CompleteQuest(Quest quest)
    {
        quest.QuestStatus = E_QuestStatus.Rewarded;
        if (quest.IsCollectingItems)
        {
            // Daily quests stay in the list as Rewarded, so AllQuestsRewarded can become true;
            // tutorial quests are removed.
            DataCenter.Instance.InventoryManager.QuestItems[this.GetItemByQuest(quest)].Count = 0;
        }
        if (quest.isTutorial)
        {
            this.RemoveQuest(quest);
        }
    }

    /// <summary>
    /// Reused by GetAvailableItemsToDrop, so each call replaces what the last call returned.
    /// </summary>
    List<int> availableItems = new List<int>();
    /// <summary>
    /// Keeps the enemy's items that are still droppable, in the enemy's order and with its
    /// duplicates.
    /// </summary>
    public List<int> GetAvailableItemsToDrop(Enemy enemy)
    {
        availableItems.Clear();
        for (int i = 0; i < enemy.DroppingItems.Count; i++)
        {
            if(DroppableItems.Contains(enemy.DroppingItems[i]))
            {
                availableItems.Add(enemy.DroppingItems[i]);
            }
        }
        return availableItems;
    }

    public void StartDropItemTimer()
    {
        if(IsTutorialComplete)
        {
            // During the tutorial the range is a third, e.g. a 30 to 90 range becomes 10 to 30.
            this.droppableItemTimer = new Timer(UnityEngine.Random.Range(GameConfig.Instance.minQuestDropItemTime, GameConfig.Instance.maxQuestDropItemTime));
        }
        else
        {
            this.droppableItemTimer = new Timer(UnityEngine.Random.Range(GameConfig.Instance.minQuestDropItemTime/3, GameConfig.Instance.maxQuestDropItemTime/3));
        }
    }
}
