/*
 * Shows the player's current daily quests as a list of selectable cells beside a detail panel for
 * one quest, and runs reward collection and server syncing for them. Quest data is read from the
 * DataCenter singleton's QuestManager, and cells are reused by index and call back into
 * OnClickQuest and OnClickChangeQuest. Show refreshes quest statuses, then Init builds the cells,
 * picks the quest to display and colors the reward columns by premium state. Displaying a quest
 * starts a coroutine that either runs the reward flow for a Complete quest or uploads the progress
 * of InProgress quests. The completingQuests and syncQuest handles track those runs and are
 * stopped on disable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestsWindow : Window
{
    /// <summary>
    /// Raised by OnClickCloseButton; this window does not hide itself, so the subscriber decides
    /// what closing does.
    /// </summary>
    public System.Action onClickCloseButton;
    /// <summary>
    /// Raised after a quest reward has been collected from the gift window, in both the tutorial
    /// and the server flow.
    /// </summary>
    public System.Action onQuestRewarded;
    
    [SerializeField]
    private Text questName;
    [SerializeField]
    private Text questTask;
    [SerializeField]
    private Text questState;
    [Space, SerializeField]
    private Text normalRewardTitle;
    [SerializeField]
    private Image normalRewardImage;
    [SerializeField]
    private Text normalRewardText;
    [Space, SerializeField]
    private Text premiumRewardTitle;
    [SerializeField]
    private Image premiumRewardImage;
    [SerializeField]
    private Text premiumRewardText;
    
    /// <summary>
    /// Moved by SetViewState between normalRewardPosition and tutorialRewardPosition, depending on
    /// whether the chosen quest is a tutorial quest.
    /// </summary>
    [Space, SerializeField]
    private RectTransform normalRewardTransform;
    [SerializeField]
    private Image rewardImage;
    [SerializeField]
    private Text rewardText;
    /// <summary>
    /// Shown exactly when the detail widgets are hidden, because SetViewState sets it to the
    /// opposite of their state.
    /// </summary>
    [SerializeField]
    private Text emptyText;
    
    [SerializeField]
    private UiQuestSelectButton questButtonPrefab;

    /// <summary>
    /// Pool of cells indexed like QuestManager.CurrentQuests. It grows on demand from the prefab
    /// and never shrinks, so UpdateCells relies on UpdateCurrentQuestsPanel having created one cell
    /// for each quest.
    /// </summary>
    private List<UiQuestSelectButton> uiQuestCells = new List<UiQuestSelectButton>();

    /// <summary>
    /// Index into CurrentQuests of the quest in the detail panel, or -1 when there is none.
    /// </summary>
    private int activeQuest = -1;
    
    [Space, SerializeField]
    private Vector2 normalRewardPosition;
    [SerializeField]
    private Vector2 tutorialRewardPosition;
    
    private bool isGotAllReward;
    
    /// <summary>
    /// Handle of the running CompleteQuest coroutine, or null when idle; CompleteQuest sets it back
    /// to null when it ends normally.
    /// </summary>
    private Coroutine completingQuests;
    
    /// <summary>
    /// Handle of the running SyncQuests coroutine, or null when idle.
    /// </summary>
    private Coroutine syncQuest;

    /// <summary>
    /// Both coroutines are stopped and their handles cleared, so the next Show starts idle.
    /// Resetting activeQuest makes the next Init choose the quest again.
    /// </summary>
    private void OnDisable()
    {
        if (completingQuests != null)
        {
            StopCoroutine(completingQuests);
            completingQuests = null;
        }
        if (syncQuest != null)
        {
            StopCoroutine(syncQuest);
            syncQuest = null;
        }
        activeQuest = -1;
    }

    /// <summary>
    /// The order matters: the cells must exist before ChangeQuestView calls UpdateCells, which
    /// indexes uiQuestCells by quest index.
    /// </summary>
    private void Init()
    {
        UpdateCurrentQuestsPanel();
        ChangeQuestView();
        SetRewardActive();
    }

    /// <summary>
    /// Each InProgress quest overwrites activeQuest, so the last one wins, but the first Complete
    /// quest stops the scan. Example: statuses [InProgress, Complete, InProgress] give 1, and
    /// [InProgress, Rewarded, InProgress] give 2. Rewarded quests are never chosen.
    /// </summary>
    private void ChangeQuestView()
    {
        UpdateCells();
        // Cleared first, so when no quest qualifies the panel falls back to the empty text.
        activeQuest = -1;
        if (SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests != null)
        {
            for (int i = 0; i < SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests.Count; i++)
            {
                if (SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests[i].QuestStatus == E_QuestStatus.InProgress)
                {
                    activeQuest = i;
                }
                else if (SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests[i].QuestStatus == E_QuestStatus.Complete)
                {
                    activeQuest = i;
                    break;
                }
            }
        }

        
        // A chosen quest is filled in through UpdateView, which also starts its complete or sync
        // coroutine.
        if (activeQuest > -1)
        {
            UpdateView(activeQuest);
            SetViewState(true);
        }
        else
        {
            SetViewState(false);
        }
    }

    public override void Show(bool animation = true)
    {
        base.Show(animation);
        // The prefab sits inside the list's own container as a template; hiding it keeps it out of
        // the visible list while the clones stay active.
        questButtonPrefab.gameObject.SetActive(false);
        // Statuses are refreshed before deciding between the list and the empty text, so
        // AllQuestsRewarded reflects current progress.
        if (SingletonResources<DataCenter>.Instance.QuestManager.IsQuestsLoaded)
        {
            for (int i = 0; i < SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests.Count; i++)
            {
                SingletonResources<DataCenter>.Instance.QuestManager.CheckQuestStatus(SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests[i]);
            }
        }
        // When every quest is rewarded, the cells are not rebuilt and only the empty text is
        // shown.
        if (!SingletonResources<DataCenter>.Instance.QuestManager.AllQuestsRewarded)
        {
            Init();
        }
        else
        {
            SetViewState(false);
        }
    }

    /// <summary>
    /// Hides every pooled cell, then for each quest k reuses or creates cell k, shows it unless the
    /// quest is Rewarded, binds it to index k and wires its callbacks. Example: with three pooled
    /// cells and two quests, the third cell stays hidden.
    /// </summary>
    public void UpdateCurrentQuestsPanel()
    {
        for (int i = 0; i < uiQuestCells.Count; i++)
        {
            uiQuestCells[i].gameObject.SetActive(false);
        }
        for (int k = 0; k < SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests.Count; k++)
        {
            if (uiQuestCells.Count <= k)
            {
                // The clone is parented like the prefab, so it joins the same layout container.
                UiQuestSelectButton uiQuestSelectButton = Instantiate(questButtonPrefab, questButtonPrefab.transform.parent);
                uiQuestCells.Add(uiQuestSelectButton);
            }
            uiQuestCells[k].gameObject.SetActive(SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests[k].QuestStatus != E_QuestStatus.Rewarded);
            uiQuestCells[k].Set(k);
            // The callbacks are assigned rather than added, so repeated rebuilds do not stack
            // handlers on a cell.
            uiQuestCells[k].onClickQuest = OnClickQuest;
            uiQuestCells[k].onClickChangeQuest = OnClickChangeQuest;
        }
        SetViewState(true);
    }

    /// <summary>
    /// True shows the detail widgets and hides emptyText; false does the reverse. Unless every
    /// quest is rewarded, it also sets activeQuest to the first InProgress quest, if there is one,
    /// and lays out the reward columns for that quest.
    /// </summary>
    private void SetViewState(bool state)
    {
        questName.gameObject.SetActive(state);
        questTask.gameObject.SetActive(state);
        questState.gameObject.SetActive(state);
        normalRewardTitle.gameObject.SetActive(state);
        premiumRewardTitle.gameObject.SetActive(state);
        rewardImage.gameObject.SetActive(state);
        rewardText.gameObject.SetActive(state);
        
        emptyText.gameObject.SetActive(!state);
        if (!SingletonResources<DataCenter>.Instance.QuestManager.AllQuestsRewarded)
        {
            for (int i = 0; i < SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests.Count; i++)
            {
                if (SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests[i].QuestStatus == E_QuestStatus.InProgress)
                {
                    activeQuest = i;
                    break;
                }
            }
            
            // If no quest is InProgress, activeQuest keeps its earlier value, which may point at a
            // Complete quest.
            if (activeQuest > -1)
            {
                if (SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests[activeQuest].isTutorial)
                {
                    // Tutorial quests show only the normal reward, moved to
                    // tutorialRewardPosition.
                    premiumRewardTitle.gameObject.SetActive(false);
                    normalRewardTransform.anchoredPosition = tutorialRewardPosition;
                    // Only the Text component is disabled; its GameObject was just activated
                    // above.
                    normalRewardTitle.enabled = false;
                }
                else
                {
                    premiumRewardTitle.gameObject.SetActive(true);
                    normalRewardTransform.anchoredPosition = normalRewardPosition;
                    normalRewardTitle.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the quest's status, then builds localization keys from the numeric quest type.
    /// Both reward columns load the same gift icon from the UI bundle. Each call starts a new
    /// UpdateQuest coroutine.
    /// </summary>
    private void UpdateView(int index)
    {
        Quest quest = SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests[index];

        SingletonResources<DataCenter>.Instance.QuestManager.CheckQuestStatus(quest);
        questName.text = Localization.Instance.Get($"quest_name_{(int)quest.questType}");
        questTask.text = string.Format(Localization.Instance.Get($"quest_task_{(int)quest.questType}"), quest.questTargetValue);
        // The current value is truncated to int before formatting, so a CurrentValue of 2.7
        // displays as 2.
        questState.text = string.Format(Localization.Instance.Get($"quest_state_{(int)quest.questType}"), (int)quest.CurrentValue, quest.questTargetValue);
        normalRewardImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, $"GiftIcon_{(int)quest.rewardType}");
        premiumRewardImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, $"GiftIcon_{(int)quest.rewardType}");
        // Undo and hint rewards are shown as percentages through a localized template, so a
        // normalReward of 0.25 renders as 25. Every other type shows the raw number.
        switch (quest.rewardType)
        {
            case E_GiftCurrency.ForUndo:
            case E_GiftCurrency.ForHint:
                normalRewardText.text = string.Format(Localization.Instance.Get($"gift_currency_{(int)quest.rewardType}"), quest.normalReward * 100f);
                premiumRewardText.text = string.Format(Localization.Instance.Get($"gift_currency_{(int)quest.rewardType}"), quest.premiumReward * 100f);
                break;
            default:
                normalRewardText.text = quest.normalReward.ToString();
                premiumRewardText.text = quest.premiumReward.ToString();
                break;
        }

        // Every time a quest is displayed, including on a cell click, it triggers a completion or
        // sync attempt.
        StartCoroutine(UpdateQuest(quest));
    }

    /// <summary>
    /// Premium players get the premium column in iconActiveColor and the normal column in
    /// iconDisableColor; other players get the reverse. Only colors change here.
    /// </summary>
    private void SetRewardActive()
    {
        if (SingletonResources<DataCenter>.Instance.IsPremium)
        {
            normalRewardTitle.color = SingletonScriptableObject<GameConfig>.Instance.iconDisableColor;
            normalRewardText.color = SingletonScriptableObject<GameConfig>.Instance.iconDisableColor;
            normalRewardImage.color = SingletonScriptableObject<GameConfig>.Instance.iconDisableColor;
            premiumRewardTitle.color = SingletonScriptableObject<GameConfig>.Instance.iconActiveColor;
            premiumRewardText.color = SingletonScriptableObject<GameConfig>.Instance.iconActiveColor;
            premiumRewardImage.color = SingletonScriptableObject<GameConfig>.Instance.iconActiveColor;
        }
        else
        {
            normalRewardTitle.color = SingletonScriptableObject<GameConfig>.Instance.iconActiveColor;
            normalRewardText.color = SingletonScriptableObject<GameConfig>.Instance.iconActiveColor;
            normalRewardImage.color = SingletonScriptableObject<GameConfig>.Instance.iconActiveColor;
            premiumRewardTitle.color = SingletonScriptableObject<GameConfig>.Instance.iconDisableColor;
            premiumRewardText.color = SingletonScriptableObject<GameConfig>.Instance.iconDisableColor;
            premiumRewardImage.color = SingletonScriptableObject<GameConfig>.Instance.iconDisableColor;
        }
    }

    /// <summary>
    /// Clicking a cell makes that quest active and reruns UpdateView, so clicking a Complete quest
    /// opens its reward flow.
    /// </summary>
    private void OnClickQuest(int index)
    {
        activeQuest = index;
        UpdateView(index);
    }
    
    /// <summary>
    /// Shows and refreshes the cells of unrewarded quests, and switches the detail panel to the
    /// empty text when every quest is rewarded. It needs uiQuestCells to hold at least as many
    /// cells as there are quests.
    /// </summary>
    private void UpdateCells()
    {
        bool anyQuestShown = false;
        for (int i = 0; i < SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests.Count; i++)
        {
            var quest = SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests[i];
            if (quest.QuestStatus == E_QuestStatus.Rewarded)
            {
                uiQuestCells[i].gameObject.SetActive(false);
                continue;
            }

            uiQuestCells[i].gameObject.SetActive(true);
            uiQuestCells[i].UpdateView();
            anyQuestShown = true;
        }
        
        if (anyQuestShown)
        {
            SetViewState(true);
        }
        else
        {
            SetViewState(false);
        }
    }
    
    
    /// <summary>
    /// Asks for confirmation, then asks the server to replace the quest at index while a loading
    /// window is shown. On success it turns off IsChangeQuestAvailable, swaps the old quest for the
    /// returned one and redraws slot index. On failure it shows the error message localized by
    /// code.
    /// </summary>
    private void OnClickChangeQuest(int index)
    {
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton = () =>
        {
            messageWindow.Hide(false);

            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);

            // The quest is read when OK is pressed, not when the dialog opens.
            Quest quest = SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests[index];
            SingletonMonoBehaviour<NetworkController>.Instance.UserChangeDailyQuest(quest.id, (dailyQuest) =>
            {
                loadingWindow.Hide(false);
                SingletonResources<DataCenter>.Instance.QuestManager.IsChangeQuestAvailable = false;
                SingletonResources<DataCenter>.Instance.QuestManager.RemoveQuest(quest);
                SingletonResources<DataCenter>.Instance.QuestManager.SetDailyQuest(dailyQuest);
                UpdateCells();
                UpdateView(index);

            }, (code, message) =>
            {
                loadingWindow.Hide(false);

                MessageWindow _messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                _messageWindow.onClickOkButton = () =>
                {
                    _messageWindow.Hide(true);
                };
                _messageWindow.Show(Localization.Instance.Get($"error_{code}"), true);
            });
        };
        messageWindow.onClickCancelButton = () =>
        {
            messageWindow.Hide(true);
        };
        messageWindow.Show(Localization.Instance.Get("msg_quest_change"), true);
    }

    public override void OnClickCloseButton()
    {
        onClickCloseButton?.Invoke();
    }
    
    /// <summary>
    /// If either handle is set, it waits one frame before continuing. Complete quests then go to
    /// CompleteQuest; all others trigger SyncQuests over the whole list. The handle is stored in
    /// its field while the run is awaited.
    /// </summary>
    IEnumerator UpdateQuest(Quest quest)
    {
        if (completingQuests != null ||
            syncQuest != null)
        {
            yield return null;
        }

        if (quest.QuestStatus == E_QuestStatus.Complete)
        {
            yield return completingQuests = StartCoroutine(CompleteQuest(quest));
        }
        else 
        {
            yield return syncQuest = StartCoroutine(SyncQuests());
        }
    }

    /// <summary>
    /// Returns at once unless the quest is Complete. For tutorial quests, some reward types are
    /// first sent to the server as currency changes, and then the gift window offers the reward.
    /// Other quests first upload their progress, then open the gift window on success or show an
    /// error message on failure. The reward amount is premiumReward for premium players and
    /// normalReward otherwise.
    /// </summary>
    IEnumerator CompleteQuest(Quest quest)
    {
        if (quest.QuestStatus != E_QuestStatus.Complete)
        {
            yield break;
        }

        if (quest.isTutorial)
        {
            switch (quest.rewardType)
            {
                // The first label matches the enum's zero value.
                case default(E_GiftCurrency):
                case E_GiftCurrency.EventPoint:
                case E_GiftCurrency.Fragments:
                case E_GiftCurrency.TimeTravelPotion:
                    SingletonMonoBehaviour<NetworkController>.Instance.ChangeCurrency((int)quest.rewardType, quest.normalReward, null, (code, message) =>
                    {
                        // Only error code 476 falls back to GameController.ChangeCurrency; any
                        // other failure code gets no handling here.
                        if (code == 476)
                        {
                            StartCoroutine(GameController.Instance.ChangeCurrency((int)quest.rewardType, quest.normalReward));
                        }
                    });
                    break;
            }

            GiftWindow giftWindow = WindowManager.Instance.GetWindow<GiftWindow>();
            Gift gift = new Gift(quest.rewardType,
                SingletonResources<DataCenter>.Instance.IsPremium ? quest.premiumReward : quest.normalReward);
            giftWindow.onClickGetButton = () =>
            {
                SingletonResources<DataCenter>.Instance.QuestManager.CompleteQuest(quest);
                GameController.Instance.CollectGift(gift);
                giftWindow.Hide(false);
                if (gift.currency == E_GiftCurrency.GainPoint)
                {
                    GameController.Instance.StartDistributeGainPoint();
                }
                // The view is rebuilt after the reward, so the next Complete or InProgress quest
                // is shown; the rewarded tutorial quest has left the list, so the cells and the
                // active index are set anew.
                activeQuest = -1;
                UpdateCurrentQuestsPanel();
                ChangeQuestView();
                onQuestRewarded?.Invoke();
            };
            giftWindow.Show(gift, string.Format(Localization.Instance.Get("quest_reward_window_title"), Localization.Instance.Get($"quest_name_{(int)quest.questType}")));

            // Yields frames until the gift window reports itself shown.
            while (!giftWindow.IsShow())
            {
                yield return null;
            }
        }
        else
        {
            LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
            loadingWindow.Show(false);
            var request = SingletonMonoBehaviour<NetworkController>.Instance.UserUpdateDailyQuest(quest.id, quest.CurrentValue,
                () =>
                {
                    loadingWindow.Hide(false);
                    // The server has accepted the progress, so the quest no longer needs syncing.
                    quest.IsSyncNeed = false;
                    Gift gift = new Gift(quest.rewardType,
                        SingletonResources<DataCenter>.Instance.IsPremium ? quest.premiumReward : quest.normalReward);
                    GiftWindow giftWindow = WindowManager.Instance.GetWindow<GiftWindow>();
                    giftWindow.onClickGetButton = () =>
                    {
                        SingletonResources<DataCenter>.Instance.QuestManager.CompleteQuest(quest);
                        GameController.Instance.CollectGift(gift);
                        giftWindow.Hide(false);
                        if (gift.currency == E_GiftCurrency.GainPoint)
                        {
                            GameController.Instance.StartDistributeGainPoint();
                        }
                        // Only ChangeQuestView runs here; it calls UpdateCells, which hides the
                        // cell of the quest just rewarded.
                        ChangeQuestView();
                        onQuestRewarded?.Invoke();

                    };
                    giftWindow.Show(gift, string.Format(Localization.Instance.Get("quest_reward_window_title"), Localization.Instance.Get($"quest_name_{(int)quest.questType}")));
                }, (code, message) =>
                {
                    loadingWindow.Hide(false);
                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton = () =>
                    {
                        messageWindow.Hide(true);
                    };
                    messageWindow.Show(Localization.Instance.Get($"error_{code}"), true);
                }, true);
                
            // The loop keeps the coroutine, and so the completingQuests handle, alive for the
            // whole network request.
            while (!request.isDone)
            {
                yield return null;
            }
        }
        
        // Reached after either branch finishes waiting; the early yield break above skips it and
        // leaves both the highlight and the handle untouched.
        InterfaceController.Instance.QuestButton.SetHighlighted(false);
        completingQuests = null;
    }

    /// <summary>
    /// Uploads one quest's progress when it is flagged for sync, InProgress and not a tutorial
    /// quest, waits for the request, then clears syncQuest.
    /// </summary>
    IEnumerator SyncQuest(Quest quest)
    {
        if (quest.IsSyncNeed && quest.QuestStatus == E_QuestStatus.InProgress && !quest.isTutorial)
        {
            var request = SingletonMonoBehaviour<NetworkController>.Instance.UserUpdateDailyQuest(quest.id, quest.CurrentValue,
                () =>
                {
                    quest.IsSyncNeed = false;
                }, (code, message) =>
                {
                    MessageWindow errorMessageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    errorMessageWindow.onClickOkButton = () =>
                    {
                        errorMessageWindow.Hide(true);
                    };
                    errorMessageWindow.Show(Localization.Instance.Get($"error_{code}"), true);
                }, false);
                
                
            while (!request.isDone)
            {
                yield return null;
            }
        }
        
        syncQuest = null;
    }
    
     /// <summary>
     /// Walks CurrentQuests by index and rereads the count on each pass. Each flagged, InProgress,
     /// non-tutorial quest is uploaded, followed by a wait for the request and one extra frame, so
     /// only one request is in flight at a time. A failure shows an error message and leaves
     /// IsSyncNeed set, so a later pass sends that quest again.
     /// </summary>
     IEnumerator SyncQuests()
    {
        if (SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests != null &&
            SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests.Count > 0)
        {
            int loop = 0;
            while (loop < SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests.Count)
            {
                Quest quest = SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests[loop];
                if (quest.IsSyncNeed && quest.QuestStatus == E_QuestStatus.InProgress && !quest.isTutorial)
                {
                    var request = SingletonMonoBehaviour<NetworkController>.Instance.UserUpdateDailyQuest(quest.id, quest.CurrentValue,
                       () =>
                        {
                            quest.IsSyncNeed = false;
                        }, (code, message) =>
                        {
                            MessageWindow errorMessageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                            errorMessageWindow.onClickOkButton = () =>
                            {
                                errorMessageWindow.Hide(true);
                            };
                            errorMessageWindow.Show(Localization.Instance.Get($"error_{code}"), true);
                        }, false);
                        
                    while (!request.isDone)
                    {
                        yield return null;
                    }
                    yield return null;
                }

                loop++;
            }
        }
        syncQuest = null;
    }
}
