/// <summary>
/// The server's quest status numbers: 0 and 2 are the quests still shown. QuestManager names the
/// open state Available and QuestsWindow names it InProgress; both are the same state.
/// </summary>
public enum E_QuestStatus
{
    Available = 0,
    InProgress = Available,
    Rewarded = 1,
    Complete = 2,
    NotAvailable = 3
}
