/// <summary>
/// Imported by DungeonManager.cs through `using static Wallet;`; no member of it is used.
/// </summary>
public static class Wallet
{
}
