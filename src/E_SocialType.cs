/// <summary>
/// Sent to the server as an int; the names are stored in User.SocialType.
/// </summary>
public enum E_SocialType
{
    vk = 0,
    playGames = 1,
    gameCenter = 2
}
