/*
 * Holds the daily login reward table built from a server response. It decides whether a new reward
 * is due by comparing the calendar dates of TimeManager's network time and DataCenter's last claim
 * time. GetDailyReward returns a stored entry after refreshing its fragment gifts from the current
 * time-travel bonus.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class DailyRewardManager : MonoBehaviour
{
    private List<DailyReward> dailyRewards = new List<DailyReward>();

    public List<DailyReward> DailyRewards => dailyRewards;

    public void SetDailyLoginRewards(Response.DailyLoginReward[] rewards)
    {
        dailyRewards.Clear();

        List<Gift> gifts = new List<Gift>();

        foreach (Response.DailyLoginReward reward in rewards)
        {
            // One list is reused for every reward. ToArray copies it into a new array, so each
            // DailyReward keeps its own gifts.
            gifts.Clear();

            for (int i = 0; i < reward.rewards.Length; i++)
            {
                gifts.Add(new Gift((E_GiftCurrency)reward.rewards[i].reward_type, reward.rewards[i].value));
            }

            dailyRewards.Add(new DailyReward(reward.id, gifts.ToArray()));
        }
    }

    public bool CheckDailyReward()
    {
        // Only dates are compared. A claim at 23:59 yesterday makes a reward due at 00:00 today,
        // while any time on the same day returns false.
        if (TimeManager.Instance.NetworkDateTime.Date > DataCenter.Instance.LastDailyRewardTime.ToDateTime().Date)
        {
            return true;
        }

        return false;
    }

    public DailyReward GetDailyReward(int id)
    {
        DailyReward giftById = null;

        foreach (DailyReward item in dailyRewards)
        {
            if (item.id == id)
            {
                giftById = item;
                break;
            }
        }

        if (giftById == null) return null;

        foreach (Gift item in giftById.gifts)
        {
            if (item.currency == E_GiftCurrency.Fragments)
            {
                // Changes the stored Gift in place, so later reads of DailyRewards see the
                // refreshed value as well.
                item.value = DataCenter.Instance.GetTimeTravelBonus(false);
            }
        }

        return giftById;
    }
}
