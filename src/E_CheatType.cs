/// <summary>
/// Names three kinds of cheat: ObscuredCheat, Injection and SpeedHack.
/// </summary>
public enum E_CheatType
{
    ObscuredCheat,
    Injection,
    SpeedHack
}
