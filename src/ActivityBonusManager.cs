/*
 * Rebuilds the day's activity reward list from a server response and decides whether the next
 * reward in order can be claimed. The stored last-bonus day is moved forward to match the server.
 * CheckActivityBonus clears InGameTodayTime when the network date passes that day.
 * CollectActiveBonusCount points at the next unclaimed reward in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivityBonusManager : MonoBehaviour
{
	public List<ActivityBonus> ActivityRewards { get { return activityBonuses; } }
	public int CollectActiveBonusCount { get; set; }

	private List<ActivityBonus> activityBonuses = new List<ActivityBonus>();

	public void SetActivityBonuses( Response.DailyActivity dailyActivity )
	{
		activityBonuses.Clear();

		CollectActiveBonusCount = dailyActivity.received_rewards_count;

		// Moves the stored day only forward, so a server time on an earlier day leaves it in
		// place.
		if (SingletonResources<DataCenter>.Instance.LastActivityBonusTime.ToDateTime().Date <
			dailyActivity.last_received_time.UnixTimeToDateTime().Date)
		{
			SingletonResources<DataCenter>.Instance.LastActivityBonusTime = dailyActivity.last_received_time.UnixTimeToDateTime().Ticks;
		}

		for (int i = 0; i < dailyActivity.activity_rewards.Length; i++)
		{
			ActivityBonus ab = new ActivityBonus( dailyActivity.activity_rewards[ i ].id,
				dailyActivity.activity_rewards[ i ].condition,
				dailyActivity.activity_rewards[ i ].reward_type,
				dailyActivity.activity_rewards[ i ].value );
			activityBonuses.Add( ab );	
		}
		// Called here so any date rollover is applied right after loading; the returned flag is
		// not needed at this point.
		CheckActivityBonus();
	}

	public bool CheckActivityBonus()
	{
		if (SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Date > SingletonResources<DataCenter>.Instance.LastActivityBonusTime.ToDateTime().Date)
		{
			SingletonResources<DataCenter>.Instance.LastActivityBonusTime = SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks;
			SingletonResources<DataCenter>.Instance.InGameTodayTime = 0.0f;
		}

		// True only when unclaimed rewards remain and today's in-game time has reached the next
		// reward's condition. For example, a count of 2 checks the reward at index 2.
		if (CollectActiveBonusCount < SingletonResources<DataCenter>.Instance.ActivityBonusManager.activityBonuses.Count 
		    && activityBonuses[CollectActiveBonusCount].condition <= SingletonResources<DataCenter>.Instance.InGameTodayTime )
		{
			return true;
		}

		return false;
	}
}
