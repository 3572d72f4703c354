/*
 * Serializable plain data for one attack: its timing, whether it is long-distance, and the names
 * of its effects and emit point.
 */
using UnityEngine;

[System.Serializable]
public class Attack
{
    #region Fields

    public float frequency;
    public float duration;
    public float hitTime;
    public bool isLongDistance;
    public float longDistanceEffectDuration;
    public string effectName;
    public string explosionName;
    public string emitPoint;

    #endregion
}
