/*
 * A data asset holding a building's star rating and its list of effects.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BuildingInfo", menuName = "ScriptableObject/BuildingInfo", order = 1)]
public class BuildingInfo : ScriptableObject
{
    public int stars;
    public Effect[] effects;
}
