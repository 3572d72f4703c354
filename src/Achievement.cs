/*
 * Keeps an achievement's level and claimed-reward level in ObscuredPrefs, under keys built from
 * id, so each asset id has its own pair of saved values. Progress is kept only in memory.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Achievement", menuName = "ScriptableObject/Achievement", order = 1)]
public class Achievement : ScriptableObject
{
    public int id;

    public double[] conditions;

    public int Level {
        get {
            return ObscuredPrefs.GetInt("achievement_level_" + id, 0);
        }
        set  {
            ObscuredPrefs.SetInt("achievement_level_" + id, value);
        }
    }

    public int RewardLevel {
        get {
            return ObscuredPrefs.GetInt("achievement_reward_level_" + id, 0);
        }
        set {
            ObscuredPrefs.SetInt("achievement_reward_level_" + id, value);
        }
    }

    public double Progress {
        get;
        set;
    }

    /// <summary>
    /// True while levels remain unclaimed: Level 3 with RewardLevel 1 gives true. Both default to
    /// 0, so a new id gives false.
    /// </summary>
    public bool IsReward()
    {
        return RewardLevel < Level;
    }
}
