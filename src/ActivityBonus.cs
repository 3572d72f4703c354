/*
 * Pairs an activity bonus id with a time condition, kept as an obscured float, and the gift built
 * from a reward type and value.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ActivityBonus
{
    #region Fields

    public int id;
    public ObscuredFloat condition;
    public Gift gift;

    #endregion

    #region Functions

    public ActivityBonus(int id, int time, int rewardType, float rewardValue)
    {
        this.id = id;
        this.condition = time;
        this.gift = new Gift((E_GiftCurrency)rewardType, (double)rewardValue);
    }

    #endregion
}
