/*
 * A set of gifts bounded by start and end ticks, whose collected flag is saved in ObscuredPrefs
 * under a key built from its id.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "LimitedReward", menuName = "ScriptableObject/LimitedReward", order = 1)]
public class LimitedReward : ScriptableObject
{
    public int id;
    public ObscuredLong startTicks;
    public ObscuredLong endTicks;
    public Gift[] gifts;

    public bool IsCollected
    {
        set => ObscuredPrefs.SetBool($"limited_reward_is_collected_{id}", value);

        get => ObscuredPrefs.GetBool($"limited_reward_is_collected_{id}");
    }
}
