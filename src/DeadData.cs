/*
 * Holds hero damage plus gold and critical-damage modifiers. Each is exposed through a getter
 * whose private setter is used only by the constructor, so values are fixed after creation.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class DeadData
{
    public double HeroDamage { get; private set; }
    public float GoldModifier { get; private set; }
    public float CriticalDamageModifier { get; private set; }

    public DeadData(double heroDamage, float goldModifier, float criticalDamageModifier)
    {
        this.HeroDamage = heroDamage;
        this.GoldModifier = goldModifier;
        this.CriticalDamageModifier = criticalDamageModifier;
    }
}
