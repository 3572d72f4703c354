/*
 * Tracks stage progress: the stage, enemy number and location id are kept in ObscuredPrefs under
 * fixed keys, and the current Location is held in memory. Each stage has EnemyCountInStage normal
 * enemies followed by a boss at number count plus one. NextStage advances with chances to skip
 * stages by last digit. ChangeStage advances by one and reports whether the location should
 * change. Both reset the enemy number.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class StageManager
{
    private Background currentBackground;

    private Location currentLocation;

    public virtual int CurrentStage
    {
        get
        {
            return ObscuredPrefs.GetInt("current_stage", 1);
        }
        set
        {
            ObscuredPrefs.SetInt("current_stage", value);
        }
    }

    public virtual int CurrentEnemyNumber
    {
        get
        {
            // Clamped so a stored number past the boss reads as the boss, e.g. count 10 and stored
            // 14 give 11.
            return Mathf.Min(ObscuredPrefs.GetInt("current_enemy_number", 1), EnemyCountInStage + 1);
        }
        set
        {
            ObscuredPrefs.SetInt("current_enemy_number", value);
        }
    }

    public virtual int CurrentLocationId
    {
        get
        {
            return ObscuredPrefs.GetInt("current_location_id", 0);
        }
        set
        {
            ObscuredPrefs.SetInt("current_location_id", value);
        }
    }

    public virtual bool IsBoss
    {
        get
        {
            // Given the clamp, true only at number count plus one.
            return this.CurrentEnemyNumber > EnemyCountInStage;
        }
    }

    public virtual int EnemyCountInStage
    {
        get
        {
            // Config base plus the DataCenter modifier, floored at the minimum, e.g. 10 with
            // modifier -4 and minimum 8 gives 8.
            return Mathf.Max(GameConfig.Instance.minEnemyCountInStage, GameConfig.Instance.enemyCountInStage + DataCenter.Instance.StageEnemyModifier);
        }
    }

    public Location CurrentLocation
    {
        get
        {
            return this.currentLocation;
        }
        set
        {
            this.currentLocation = value;
        }
    }

    public int GetEnemyId()
    {
        // The integer Random.Range excludes its upper bound, so every index can be picked.
        return this.currentLocation.enemyIds[Random.Range(0, this.currentLocation.enemyIds.Length)];
    }

    public int GetBossId()
    {
        // Picks the boss by the stage's place in its location block, e.g. with 5 stages per
        // location, stage 7 gives index 1.
        return this.currentLocation.bossEnemyIds[(this.CurrentStage - 1) % GameConfig.Instance.stageInLocation];
    }

    public int ChangeStage()
    {
        // Stops at maxStage; returns a location id to switch to, or -1.
        this.CurrentStage = Mathf.Min(this.CurrentStage + 1, GameConfig.Instance.maxStage);
        this.CurrentEnemyNumber = 1;

        return GetSwapLocationId(this.CurrentStage);
    }

    public int GetSwapLocationId(int stage)
    {
        // A switch happens only at the first stage of a block, e.g. with 5 stages per location and
        // 3 locations, stage 11 gives 10 % 3 = 1; -1 if that is already current.
        if ((stage - 1) % GameConfig.Instance.stageInLocation == 0)
        {
            int newLocation = (stage - 1) % GameConfig.Instance.normalLocationCount;
            if (newLocation != this.CurrentLocationId)
            {
                return newLocation;
            }
        }
        return -1;
    }
    public virtual void NextStage()
    {
        this.CurrentStage = Mathf.Min(this.CurrentStage + 1, GameConfig.Instance.maxStage);
        if (DataCenter.Instance.GameMode == E_GameMode.Normal)
        {
            // In Normal mode the last digit after advancing picks an artifact skip chance tested
            // against Random.value in [0, 1], so 0.25 skips about one time in four.
            int x = Mathf.Abs(this.CurrentStage % 10);
            if(x == 1 && DataCenter.Instance.ArtifactManager.SkipingFirtsStage >= Random.value)
            {
                this.CurrentStage = Mathf.Min(this.CurrentStage + 1, GameConfig.Instance.maxStage);
                x = Mathf.Abs(this.CurrentStage % 10);
            }
            // Checks run in rising order and x is updated, so a skip from digit 1 to 2 can chain
            // on; digits 5 and 0 have no skip.
            if(x == 2 && DataCenter.Instance.ArtifactManager.SkipingSecondStage >= Random.value)
            {
                this.CurrentStage = Mathf.Min(this.CurrentStage + 1, GameConfig.Instance.maxStage);
                x = Mathf.Abs(this.CurrentStage % 10);
            }
            if (x == 3 && DataCenter.Instance.ArtifactManager.SkipingThirdStage >= Random.value)
            {
                this.CurrentStage = Mathf.Min(this.CurrentStage + 1, GameConfig.Instance.maxStage);
                x = Mathf.Abs(this.CurrentStage % 10);
            }
            if (x == 4 && DataCenter.Instance.ArtifactManager.SkipingFourthStage >= Random.value)
            {
                this.CurrentStage = Mathf.Min(this.CurrentStage + 1, GameConfig.Instance.maxStage);
                x = Mathf.Abs(this.CurrentStage % 10);
            }
            if (x == 6 && DataCenter.Instance.ArtifactManager.SkipingSixthStage >= Random.value)
            {
                this.CurrentStage = Mathf.Min(this.CurrentStage + 1, GameConfig.Instance.maxStage);
                x = Mathf.Abs(this.CurrentStage % 10);
            }
            if (x == 7 && DataCenter.Instance.ArtifactManager.SkipingSeventhStage >= Random.value)
            {
                this.CurrentStage = Mathf.Min(this.CurrentStage + 1, GameConfig.Instance.maxStage);
                x = Mathf.Abs(this.CurrentStage % 10);
            }
            if (x == 8 && DataCenter.Instance.ArtifactManager.SkipingEighthStage >= Random.value)
            {
                this.CurrentStage = Mathf.Min(this.CurrentStage + 1, GameConfig.Instance.maxStage);
                x = Mathf.Abs(this.CurrentStage % 10);
            }
            if (x == 9 && DataCenter.Instance.ArtifactManager.SkipingNinthStage >= Random.value)
            {
                this.CurrentStage = Mathf.Min(this.CurrentStage + 1, GameConfig.Instance.maxStage);
            }
        }
        // Every new stage starts at its first enemy, skips included.
        this.CurrentEnemyNumber = 1;
    }
}
