/*
 * Holds one supporter's saved level, evolve count, gain points, passive skill flags and recovery
 * time, plus damage and price figures that UpdateInfo recomputes in memory. Prices grow 7.5% per
 * level from initCost, scaled by the artifact modifier, and level purchases are capped at
 * MaxLevel, which rises with each evolve. StartDeadTimer saves a recovery time and subscribes
 * OnDeadUpdate to TimeManager. Each update then reports the seconds left, and at zero the
 * supporter is marked alive and unsubscribed, and the recovery events fire.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "SupporterData", menuName = "ScriptableObject/SupporterData", order = 1)]
public class SupporterData : ScriptableObject
{
    /// <summary>
    /// Raised with the supporter id and 1 when recovery completes.
    /// </summary>
    public event Action<int, float> onRecoverSupporter;
    private Timer timer;
    
    public int id;
    public ObscuredDouble initCost;
    public ObscuredDouble initCostRework;
    [Space]
    public int[] passiveSkillIds;
    public ObscuredFloat[] passiveSkillValues;

    #region getter & setter
    public int Level
    {
        set => ObscuredPrefs.SetInt("supporter_level_" + id, value);
        get => ObscuredPrefs.GetInt("supporter_level_" + id);
    }

    /// <summary>
    /// Example: with a required level of 25 and one evolve, the cap is 2 * 25 = 50.
    /// </summary>
    public int MaxLevel => (EvolveCount + 1) * (int)GameConfig.Instance.supporterEvolveRequiredLevel;

    public int EvolveCount
    {
        set => ObscuredPrefs.SetInt("supporter_evolve_" + id, value);
        get => ObscuredPrefs.GetInt("supporter_evolve_" + id);
    }
    /// <summary>
    /// Ten times the price of the level at the current cap, floored.
    /// </summary>
    public double EvolvePrice => System.Math.Floor(GetPriceAtLevel(MaxLevel) * 10);
    public int GainPoint
    {
        set => ObscuredPrefs.SetInt("supporter_gain_point_" + id, value);
        get => ObscuredPrefs.GetInt("supporter_gain_point_" + id);
    }
    
    public ObscuredDouble BaseDamage { get; private set; }
    public ObscuredDouble BaseUpgradePrice { get; private set; }
    public ObscuredDouble BossDamage { get; set; }
    public ObscuredDouble Damage { get; set; }
    public ObscuredDouble DamageIncrease { get; private set; }
    public ObscuredDouble NextBaseDamage { get; private set; }

    public bool IsAvaliable { get; set; }
    public bool IsAlive { get; set; }
    public long RecoverDateTime
    {
        set => ObscuredPrefs.SetLong("supporter_recover_date_time_" + id, value);
        get => ObscuredPrefs.GetLong("supporter_recover_date_time_" + id);
    }
    /// <summary>
    /// Counts open skills from index 0 and stops at the first closed one, so if skills 0, 1 and 3
    /// are open, the count is 2.
    /// </summary>
    public int OpenPassiveSkillCount
    {
        get
        {
            var level = 0;

            for (var index = 0; index < GameConfig.Instance.passiveSkillCount; ++index)
            {
                if (IsOpenPassiveSkill(index) == false)
                {
                    break;
                }

                level++;
            }

            return level;
        }
    }

    public bool IsOpenPassiveSkill(int index)
    {
        return ObscuredPrefs.GetBool($"passive_skill_{index}_{id}");
    }

    public void SetOpenPassiveSkill(int index, bool value)
    {
        ObscuredPrefs.SetBool($"passive_skill_{index}_{id}", value);
    }

    /// <summary>
    /// The time left until RecoverDateTime, measured against network time; it is zero or below once
    /// that moment has passed.
    /// </summary>
    public float DeadTime => (RecoverDateTime - TimeManager.Instance.NetworkDateTime.Ticks).ToSeconds();
    #endregion getter & setter

    /// <summary>
    /// Raising EvolveCount lifts MaxLevel and the damage multipliers, so the cached values are
    /// recomputed at once.
    /// </summary>
    public void Evolve()
    {
        EvolveCount++;
        UpdateInfo();
    }

    public void SetDamage(double damage, double bossDamage, double increase)
    {
        Damage = damage;
        BossDamage = bossDamage;
        DamageIncrease = increase;
    }

    public void UpdateInfo()
    {
        BaseUpgradePrice = System.Math.Floor(GetPriceAtLevel(Level + 1));
        BaseDamage = GetBaseDamage(Level);
        NextBaseDamage = GetBaseDamage(Level + 1);

        // At level 0 the availability and alive flags are left unchanged; IsAlive is set only when
        // no recovery time is stored.
        if (Level > 0)
        {
            IsAvaliable = true;

            if (RecoverDateTime == 0)
            {
                IsAlive = true;
            }
        }  
    }

    public double GetPrice(int amount)
    {
        // This is the geometric sum of amount levels, each costing 1.075 times the one before. For
        // example, with a base of 100, 2 levels cost 100 + 107.5 = 207.5. The artifact modifier is
        // already in BaseUpgradePrice.
        var geometricSum = (double)BaseUpgradePrice * (1 - System.Math.Pow(1.075, amount)) / (1 - 1.075);

        return System.Math.Floor(geometricSum);
    }

    public int GetUpgradableLevel(double currency)
    {
        if (currency < BaseUpgradePrice)
        {
            return 0;
        }
        else
        {
            var geometricProgression = (double)BaseUpgradePrice;
            // This inverts the geometric sum and truncates, so the result is the largest whole
            // count of levels affordable.
            var amount = (int)(System.Math.Log(1 - currency * (1 - 1.075) / geometricProgression) / System.Math.Log(1.075));

            // Capped so that a purchase never takes the level past MaxLevel.
            return Mathf.Min(MaxLevel - Level, amount);
        }
    }

    public double GetPriceAtLevel(int targetLevel)
    {
        // Example: an initCost of 50 with no modifier gives 50 at level 1 and 50 * 1.075 = 53.75
        // at level 2.
        return initCost * System.Math.Pow(1.075, targetLevel - 1) * (1 + DataCenter.Instance.ArtifactManager.SupporterPriceModifier);
    }

    private double GetBaseDamage(int level)
    {
        // The 2500 factor applies only from the second evolve on, and each id above 9 multiplies
        // damage by a further 0.2. Level 0 gives 0, since 1.075^0 - 1 is 0.
        return initCost * System.Math.Pow(0.9718, level) * (System.Math.Pow(1.075, level) - 1) * System.Math.Pow(GameConfig.Instance.evolveModifier, EvolveCount) * System.Math.Pow(2500, System.Math.Max(0, EvolveCount - 1)) * System.Math.Pow(0.2, System.Math.Max(0, id - 9)) * 4;
    }

    public double GetPassiveSkillPrice()
    {
        // The count of open skills indexes the unlock-level table, so the next skill costs five
        // times the supporter price at that stage, floored.
        var stage = (int)GameConfig.Instance.passiveUnlockLevel[OpenPassiveSkillCount];

        return System.Math.Floor(GetPriceAtLevel(stage) * 5);
    }

    private void OnDeadComplete()
    {
        IsAlive = true;
        TimeManager.onTimeHightUpdate -= this.OnDeadUpdate;

        onRecoverSupporter?.Invoke(id, 1);
        onDeadComplete?.Invoke();
    }

    public event Action<float> onDeadTimerUpdate;
    public event Action onDeadComplete;
    public void OnDeadUpdate()
    {
        if (DeadTime <= 0)
        {
            OnDeadComplete();
        }
        else
        {
            onDeadTimerUpdate?.Invoke(DeadTime);
        }
    }

    /// <summary>
    /// Saves the recovery moment as ticks and calls OnDeadUpdate at once. Listeners then get the
    /// remaining time, or completion if time is 0 or less, without waiting for the next update.
    /// </summary>
    public void StartDeadTimer(float time)
    {
        IsAlive = false;

        var date = TimeManager.Instance.NetworkDateTime;
        date = date.AddSeconds(time);
        RecoverDateTime = date.Ticks;

        // The handler is removed in OnDeadComplete once the supporter recovers.
        TimeManager.onTimeHightUpdate += this.OnDeadUpdate;
        OnDeadUpdate();
    }
}
