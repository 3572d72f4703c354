/*
 * A data asset that pairs a numeric building id with its BuildingInfo.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Building", menuName = "ScriptableObject/Building", order = 1)]
public class Building : ScriptableObject
{
    public int id;
    public BuildingInfo buildingInfo;
}
