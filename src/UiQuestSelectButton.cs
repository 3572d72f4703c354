using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One quest in the quests window list: its name and progress, a mark once it is complete, and a
/// change button while the day's change is still available.
/// </summary>
public class UiQuestSelectButton : MonoBehaviour
{
    public Action<int> onClickQuest;
    public Action<int> onClickChangeQuest;

    [SerializeField] private Text nameText;
    [SerializeField] private Text stateText;
    [SerializeField] private GameObject completeGO;
    [SerializeField] private GameObject changeButton;

    /// <summary>
    /// Index into QuestManager.CurrentQuests.
    /// </summary>
    private int questIndex;

    public void Set(int questIndex)
    {
        this.questIndex = questIndex;
        UpdateView();
    }

    public void UpdateView()
    {
        Quest quest = DataCenter.Instance.QuestManager.CurrentQuests[questIndex];
        nameText.text = Localization.Instance.Get($"quest_name_{(int)quest.questType}");
        stateText.text = $"{(int)quest.CurrentValue}/{quest.questTargetValue}";
        completeGO.SetActive(quest.QuestStatus == E_QuestStatus.Complete);
        // Tutorial quests cannot be changed.
        changeButton.SetActive(!quest.isTutorial && quest.QuestStatus == E_QuestStatus.InProgress && DataCenter.Instance.QuestManager.IsChangeQuestAvailable);
    }

    public void OnClickQuest()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        onClickQuest?.Invoke(questIndex);
    }

    public void OnClickChangeQuest()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound("Click");
        onClickChangeQuest?.Invoke(questIndex);
    }
}
