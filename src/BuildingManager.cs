/*
 * Holds the serialized list of buildings and turns the effects of the one currently owned building
 * into seven summed modifiers that other code reads. UpdateParams resets every modifier to zero,
 * records the building, then adds each effect's value into the modifier matching its type.
 * CleanParams resets the same state and forgets the building. Because every update starts from
 * zero, calling UpdateParams again with the same building does not stack its bonuses.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BuildingManager : MonoBehaviour
{

    [SerializeField]
    Building[] buildings;
    public Building[] Buildings
    {
        get
        {
            return buildings;
        }
    }

    /// <summary>
    /// Building whose effects produced the current modifiers; null after CleanParams or after
    /// UpdateParams with null.
    /// </summary>
    public Building OwnedBuilding { get; private set; }

    /// <summary>
    /// Each modifier is the plain sum of the matching effect values of OwnedBuilding, and zero when
    /// no building is owned; for example two AllDamage effects of 0.1 and 0.25 give
    /// TotalDamageModifier 0.35.
    /// </summary>
    public ObscuredFloat TotalDamageModifier { get; private set; }
    public ObscuredFloat GoldModifier { get; private set; }
    public ObscuredFloat CriticalChanceModifier { get; private set; }
    public ObscuredFloat CriticalDamageModifier { get; private set; }
    public ObscuredFloat BossLifeModifier { get; private set; }
    public ObscuredFloat FragmentModifier { get; private set; }
    public ObscuredFloat SupportersDamageModifier { get; private set; }

    /// <summary>
    /// Ids are one-based: id 1 returns the first array element, while id 0 or an id above the array
    /// length throws IndexOutOfRangeException.
    /// </summary>
    public Building GetBuilding(int id)
    {
        return buildings[id - 1];
    }

    public void UpdateParams(int buildingId)
    {
        UpdateParams(GetBuilding(buildingId));
    }

    public void UpdateParams(Building building)
    {
        // Resetting first makes a building change or a repeated call replace the previous totals
        // instead of adding to them.
        TotalDamageModifier = 0;
        GoldModifier = 0;
        CriticalChanceModifier = 0;
        CriticalDamageModifier = 0;
        BossLifeModifier = 0;
        FragmentModifier = 0;
        SupportersDamageModifier = 0;

        OwnedBuilding = building;

        // A null building leaves all modifiers at zero, the same state CleanParams produces.
        if (OwnedBuilding == null)
        {
            return;
        }

        foreach (Effect effect in OwnedBuilding.buildingInfo.effects)
        {
            switch (effect.type)
            {
                case E_EffectType.AllDamage:
                    {
                        TotalDamageModifier = TotalDamageModifier + effect.value;
                        break;
                    }

                case E_EffectType.GoldAmount:
                    {
                        GoldModifier = GoldModifier + effect.value;
                        break;
                    }

                case E_EffectType.CriticalChance:
                    {
                        CriticalChanceModifier = CriticalChanceModifier + effect.value;
                        break;
                    }

                case E_EffectType.CriticalDamage:
                    {
                        CriticalDamageModifier = CriticalDamageModifier + effect.value;
                        break;
                    }

                case E_EffectType.BossLife:
                    {
                        BossLifeModifier = BossLifeModifier + effect.value;
                        break;
                    }

                case E_EffectType.FragmentAmount:
                    {
                        FragmentModifier = FragmentModifier + effect.value;
                        break;
                    }

                case E_EffectType.SupportersDamage:
                    {
                        SupportersDamageModifier = SupportersDamageModifier + effect.value;
                        break;
                    }

                // An effect type without a case is logged as an error and adds nothing to any
                // modifier.
                default:
                    Debug.LogError("BuildingManager необходимо добваить свойство " + effect.type);
                    break;
            }
        }
    }

    /// <summary>
    /// Leaves the same empty state as UpdateParams(null).
    /// </summary>
    public void CleanParams()
    {
        TotalDamageModifier = 0;
        GoldModifier = 0;
        CriticalChanceModifier = 0;
        CriticalDamageModifier = 0;
        BossLifeModifier = 0;
        FragmentModifier = 0;
        SupportersDamageModifier = 0;
        OwnedBuilding = null;
    }
}
