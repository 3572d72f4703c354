/*
 * Stage manager for dungeon runs that keeps its stage, enemy and location counters as ObscuredInt
 * and maps the run's stage onto the current dungeon's enemy-stage range.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class DungeonStageManager : StageManager
{
    private ObscuredInt currentStage = 1;
    private ObscuredInt currentEnemyNumber = 1;
    private ObscuredInt currentLocationId = 0;

    public override int CurrentStage
    {
        get { return (int)this.currentStage; }
        set { this.currentStage = value; }
    }

    public override int CurrentEnemyNumber
    {
        // Reads are capped at one past the enemy count per stage.
        get { return Mathf.Min((int)this.currentEnemyNumber, EnemyCountInStage + 1); }
        set { this.currentEnemyNumber = value; }
    }

    public override int CurrentLocationId
    {
        get { return (int)this.currentLocationId; }
        set { this.currentLocationId = value; }
    }

    public int GetEnemyStage()
    {
        Dungeon dungeon = DataCenter.Instance.DungeonManager.CurrentDungeon;

        // Integer math, multiplying first: minStage 100, maxStage 200 and stage 6 give 100 + 500 /
        // 10 = 150; stage 11 reaches 200.
        return dungeon.minStage + ((dungeon.maxStage - dungeon.minStage) * ((int)this.currentStage - 1)) / 10;
    }
}
