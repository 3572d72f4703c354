/*
 * The data for a location: its boss and regular enemy ids and a background index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Location", menuName = "ScriptableObject/Location", order = 1)]
public class Location : ScriptableObject
{
    public int id;
    public int[] bossEnemyIds;
    public int[] enemyIds;
    public int backgroundIndex;
}
