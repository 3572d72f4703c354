/*
 * Stage manager for building mode that holds its location id as an ObscuredInt and never reports a
 * boss.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class BuildingStageManager : StageManager
{
    public override int CurrentLocationId
    {
        get => currentLocationId;
        set => currentLocationId = value;
    }

    public override bool IsBoss => false;

    private ObscuredInt currentLocationId = 0;
}
