/// <summary>
/// Indexes NoticeController.noticIcons, so the order matches that array.
/// </summary>
public enum E_NoticeType
{
    Achievement,
    ActiveSkill,
    Supporter,
    Daily,
    Clan,
    Chat
}
