/*
 * Keeps the current clan dungeon record in a static field shared by all instances and turns the
 * clan's total damage into a boss level. The boss at each level has clanDungeonMinBossHp ×
 * 1.05^(level − 1) HP, and the level is how many bosses the damage reaches into. CalculateBossHp
 * also stores that level in CurrentLevel, which GetLocationId reads.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ClanDungeonManager : MonoBehaviour
{
    [SerializeField] private Gift[] clanDungeonRewards;
    
    private static ClanDungeon clanDungeon;

    public ClanDungeon ClanDungeon
    {
        get => clanDungeon;
        private set => clanDungeon = value;
    }

    public Gift[] ClanDungeonRewards => clanDungeonRewards;

    public int CurrentLevel { get; private set; }

    public void SetClanDungeon(ClanDungeon value)
    {
        clanDungeon = value;
        // hpLeft is discarded here; only the level is kept.
        CurrentLevel = CalculateLevel(clanDungeon.TotalClanDamage, out var hpLeft);
    }

    public double CalculateBossHp(out double hpLeft, float damage = 0f)
    {
        // With a minimum HP of 100 and 150 damage, the boss sums are 100 and then 205, so this
        // gives level 2 with 55 HP left, and the boss HP is 100 × 1.05 = 105.
        CurrentLevel = CalculateLevel(clanDungeon.TotalClanDamage + damage, out hpLeft);

        double hp = (int) SingletonScriptableObject<GameConfig>.Instance.clanDungeonMinBossHp *
                          Mathf.Pow(1.05f, CurrentLevel - 1);

        Debug.Log($"Level: {CurrentLevel}, HP: {hp}, HP left: {hpLeft}");

        return hp;
    }

    public Gift GetGift(float damage)
    {
        // Zero, negative and NaN damage give no gift.
        if (!(damage > 0f))
        {
            return null;
        }
        
        // Event points are the whole damage divided by clanDungeonDamageReward with integer
        // division: 2500.7 damage at 1000 per point gives 2.
        return new Gift(E_GiftCurrency.EventPoint,
            damage > 0f ? (int) damage / (int) SingletonScriptableObject<GameConfig>.Instance.clanDungeonDamageReward : 1);
    }
    
    public int GetLocationId(bool isNext = false)
    {
        // Locations cycle by level: with three ids, level 4 uses index 1 and the next level uses
        // index 2.
        if (isNext) return (int) SingletonScriptableObject<GameConfig>.Instance.clanDungeonsLocationId[(CurrentLevel + 1) % SingletonScriptableObject<GameConfig>.Instance.clanDungeonsLocationId.Length];
        
        return (int) SingletonScriptableObject<GameConfig>.Instance.clanDungeonsLocationId[CurrentLevel % SingletonScriptableObject<GameConfig>.Instance.clanDungeonsLocationId.Length];
    }

    private int CalculateLevel(float totalDamage, out double hpLeft)
    {
        int level = 0;
        var totalHp = 0f;
        // The loop runs at least once, so zero damage gives level 1 with a full first boss, and
        // damage exactly equal to a sum stays on that level with 0 HP left.
        do
        {
            totalHp += (int) SingletonScriptableObject<GameConfig>.Instance.clanDungeonMinBossHp *
                       Mathf.Pow(1.05f, level);
            level++;
        } while (totalDamage > totalHp);

        hpLeft = totalHp - totalDamage;

        return level;
    }

    public int CalculateLevel(float damage)
    {
        int level = 0;
        var totalHp = 0f;
        do
        {
            totalHp += (int) SingletonScriptableObject<GameConfig>.Instance.clanDungeonMinBossHp *
                       Mathf.Pow(1.05f, level);
            level++;
        } while (damage > totalHp);

        return level;
    }

    public bool IsReady()
    {
        // Ready only when a record exists, its next attack time has passed and the dungeon has
        // started, both judged by network time.
        return ClanDungeon != null && (clanDungeon.NextAttackTime < SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime &&
                                  clanDungeon.StartTime <= SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime);
    }
}
