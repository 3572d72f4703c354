/*
 * Clan dungeon stage manager that keeps its location id in an ObscuredInt and never reports a boss
 * stage.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ClanDungeonStageManager : StageManager
{
    private ObscuredInt currentLocationId = 0;

    public override int CurrentLocationId
    {
        get => currentLocationId;
        set => currentLocationId = value;
    }

    public override bool IsBoss => false;
}
