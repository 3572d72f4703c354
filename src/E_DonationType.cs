/// <summary>
/// The server's donation_type numbers; 0 is a plain donation.
/// </summary>
public enum E_DonationType
{
    Siege = 1,
    ClanDungeon = 2
}
