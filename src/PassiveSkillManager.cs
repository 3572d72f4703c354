/*
 * Adds up passive skill bonuses into modifier totals stored as ObscuredFloat from the anti-cheat
 * library, which keeps the values masked in memory. Init must run before AddPassiveEffect or
 * Clear, because both use the per-supporter array that Init sizes from supporterCount.
 * AddPassiveEffect adds a value to the total chosen by skill id, and Clear sets every total back
 * to zero, so a caller can rebuild the totals by clearing them and adding each effect again.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PassiveSkillManager : MonoBehaviour
{
    [SerializeField] private PassiveSkill[] passiveSkills;

    public PassiveSkill[] PassiveSkills => passiveSkills;

    public ObscuredFloat[] SupporterDamageModifiers { get; private set; }
    public ObscuredFloat AllDamageModifier { get; private set; }
    public ObscuredFloat AllBossDamageModifier { get; private set; }
    public ObscuredFloat CriticalChanceModifier { get; private set; }
    public ObscuredFloat CriticalDamageModifier { get; private set; }
    public ObscuredFloat GoldModifier { get; private set; }
    public ObscuredFloat TapDamageModifier { get; private set; }
    public ObscuredFloat TapDamageOfSupportersModifier { get; private set; }
    public ObscuredFloat ChestGoldModifier { get; private set; }
    public ObscuredFloat WeakPointDamageModifier { get; private set; }

    public void Init()
    {
        SupporterDamageModifiers = new ObscuredFloat[SingletonScriptableObject<GameConfig>.Instance.supporterCount];
    }

    public void AddPassiveEffect(int passiveSkillId, float passiveSkillValue, int supporterId)
    {
        // Ids 0 to 9 each map to one total, and any other id is ignored. The totals are sums: two
        // id 6 skills worth 0.1 and 0.25 leave GoldModifier at 0.35. Only id 0 uses supporterId.
        switch (passiveSkillId)
        {
            case 0:
                // Added to the helper's own damage entry; supporterId must be below supporterCount.
                SupporterDamageModifiers[supporterId] += passiveSkillValue;
                break;
            case 1:
                AllDamageModifier += passiveSkillValue;
                break;
            case 2:
                CriticalDamageModifier += passiveSkillValue;
                break;
            case 3:
                CriticalChanceModifier += passiveSkillValue;
                break;
            case 4:
                TapDamageOfSupportersModifier += passiveSkillValue;
                break;
            case 5:
                TapDamageModifier += passiveSkillValue;
                break;
            case 6:
                GoldModifier += passiveSkillValue;
                break;
            case 7:
                ChestGoldModifier += passiveSkillValue;
                break;
            case 8:
                AllBossDamageModifier += passiveSkillValue;
                break;
            case 9:
                WeakPointDamageModifier += passiveSkillValue;
                break;
        }
    }

    public void Clear()
    {
        // Resets each entry in place, so the array keeps its supporterCount length.
        for (int i = 0; i < SupporterDamageModifiers.Length; i++)
        {
            SupporterDamageModifiers[i] = 0;
        }

        AllDamageModifier = 0;
        AllBossDamageModifier = 0;
        CriticalChanceModifier = 0;
        CriticalDamageModifier = 0;
        GoldModifier = 0;
        TapDamageModifier = 0;
        TapDamageOfSupportersModifier = 0;
        ChestGoldModifier = 0;
        WeakPointDamageModifier = 0;
    }
}
