/// <summary>
/// Event kind; EventManager scores only when it matches the running event.
/// </summary>
public enum E_EventType
{
    Stage,
    Likes,
    LevelSupporters
}
