/*
 * A data asset that pairs a passive skill id with its effect type.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PassiveSkill", menuName = "ScriptableObject/PassiveSkill", order = 1)]
public class PassiveSkill : ScriptableObject
{
    public int id;
    public E_EffectType effectType;
}
