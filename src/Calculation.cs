using System.Collections.Generic;
using UnityEngine;

public static class Calculation
{
    public static float Clamp(float value, float min, float max)
    {
        if (value < min)
        {
            return min;
        }
        return value > max ? max : value;
    }

    /// <summary>
    /// Picks a key with a chance in proportion to its weight: weights 1 and 3 give the second key
    /// three times in four. Returns -1 when no weight is above zero.
    /// </summary>
    public static int GetRandomIdInSet(Dictionary<int, float> probabilities)
    {
        float total = 0f;
        foreach (float probability in probabilities.Values)
        {
            total += probability;
        }

        float rate = Random.Range(0f, total);
        int result = -1;
        foreach (KeyValuePair<int, float> pair in probabilities)
        {
            if (pair.Value <= 0f)
            {
                continue;
            }
            result = pair.Key;
            if (rate < pair.Value)
            {
                break;
            }
            rate -= pair.Value;
        }
        return result;
    }
}
