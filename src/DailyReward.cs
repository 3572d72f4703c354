/*
 * Holds a daily reward id and the array of gifts it grants; the array is stored by reference, not
 * copied.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class DailyReward
{
    #region Fields

    public int id;
    public Gift[] gifts;

    #endregion

    #region Functions

    public DailyReward(int id, Gift[] gifts)
    {
        this.id = id;
        this.gifts = gifts;
    }

    #endregion
}
