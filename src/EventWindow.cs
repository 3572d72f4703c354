using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The current event and the leaderboard of its league. The player's own row is selected, and its
/// rank is reported through onReceiveCurrentRank.
/// </summary>
public class EventWindow : Window
{
    public static event Action<int> onReceiveCurrentRank;

    public Action onClickButton;
    public Action onClickCloseButton;

    [SerializeField]
    private UiLeaderboardCell uiLeaderboardCellPrefab;

    private List<UiLeaderboardCell> uiLeaderboardCells = new List<UiLeaderboardCell>();

    public override void Show(bool animation = true)
    {
        base.Show(animation);

        // The league of the event when the player is in one, else the league the player would join.
        MyEvent currentEvent = DataCenter.Instance.EventManager.CurrentEvent;
        int league = currentEvent.League > 0 ? currentEvent.League : DataCenter.Instance.EventManager.GetLeague();

        NetworkController.Instance.GetEventRanks(currentEvent.Id, league, UpdateCells, (code, message) =>
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () => { messageWindow.Hide(true); };
            messageWindow.Show(Localization.Instance.Get("error_" + code), true);
        });
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);

        onClickButton = null;
        onClickCloseButton = null;
    }

    /// <summary>
    /// Cells are reused by index; the ones beyond the list stay hidden.
    /// </summary>
    private void UpdateCells(Response.Member[] members)
    {
        uiLeaderboardCellPrefab.gameObject.SetActive(false);
        for (int i = 0; i < uiLeaderboardCells.Count; i++)
        {
            uiLeaderboardCells[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < members.Length; i++)
        {
            if (uiLeaderboardCells.Count <= i)
            {
                uiLeaderboardCells.Add(Instantiate(uiLeaderboardCellPrefab, uiLeaderboardCellPrefab.transform.parent));
            }

            Response.Member member = members[i];
            bool isPlayer = member.id == User.Id;
            uiLeaderboardCells[i].Set(member.id, member.rank, member.name, member.short_name, member.score, isPlayer);
            uiLeaderboardCells[i].gameObject.SetActive(true);

            if (isPlayer && onReceiveCurrentRank != null)
            {
                onReceiveCurrentRank(member.rank);
            }
        }
    }

    public void OnClickButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickButton != null)
        {
            onClickButton();
        }
    }

    public override void OnClickCloseButton()
    {
        AudioManager.Instance.PlaySound("Click");

        if (onClickCloseButton != null)
        {
            onClickCloseButton();
        }
    }
}
