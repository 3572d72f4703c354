/*
 * The data for a robot effect: its type, probability and value, an ads flag, an integer flag and a
 * linked active skill id.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "RobotEffect", menuName = "ScriptableObject/RobotEffect", order = 1)]
public class RobotEffect : ScriptableObject
{
    public int id;
    public E_EffectType effectType;
    public bool isPerAds;
    public ObscuredFloat probability;
    public ObscuredFloat value;
    public bool isVariableInteger;
    public int activeSkillId;
}
