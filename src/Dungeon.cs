/*
 * Editor-created asset for one dungeon: its id, reward, location id, and minimum and maximum
 * stage.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "Dungeon", menuName = "ScriptableObject/Dungeon", order = 1)]
public class Dungeon : ScriptableObject
{
    public int id;
    public ObscuredInt reward;
    public int locationId;

    [Space] 
    public int minStage;
    public int maxStage;
}
