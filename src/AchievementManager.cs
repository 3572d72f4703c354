/*
 * Keeps an inspector-assigned array of achievements whose progress values come from Statistics
 * counters, first through Init and later through SetProgress calls. Each SetProgress call stores
 * the value and lets VerifyProgress raise the level by as many steps as the new value passes. It
 * then raises the static update event, and every level gained raises the complete event before
 * that. The id passed in is used as the array index, so callers must match the slot order set in
 * the inspector.
 */
using UnityEngine;
using System;

public class AchievementManager : MonoBehaviour
{
	[SerializeField]
	private Achievement[] achievements;

	public Achievement[] Achievements { get { return achievements; } }

	public static event Action<int> onAchievementUpdate;
	public static event Action<int> onAchievementComplete;


	/// <summary>
	/// Fills slots 0 to 16 in this fixed order from the matching counters, so the array must hold
	/// at least 17 entries or indexing throws.
	/// </summary>
	public void Init()
	{
		SetProgress(0, Statistics.KilledEnemy );
		SetProgress(1, Statistics.CollectedGold );
		SetProgress(2, Statistics.HighestStage);
		SetProgress(3, Statistics.CollectedFragments);
		SetProgress(4, Statistics.OwnedArtifacts);
		SetProgress(5, Statistics.SelledArtifacts);
		SetProgress(6, Statistics.HighestSupportersDamage);
		SetProgress(7, Statistics.KilledBoss);
		SetProgress(8, Statistics.TapAllTimes);
		SetProgress(9, Statistics.TimeTravelCount);
		SetProgress(10, Statistics.LevelUpSupporters);
		SetProgress(11, Statistics.KilledChest);		
		SetProgress(12, Statistics.CollectedRobotBonus);
		SetProgress(13, Statistics.CriticalHit);
		SetProgress(14, Statistics.UsedSkills);
		SetProgress(15, Statistics.WeakPointHit);
		SetProgress(16, Statistics.RecoveredSupporters);
	}

	/// <summary>
	/// Raises only the update event, so listeners refresh for an id without any change to its
	/// progress.
	/// </summary>
	public void UpdateAchievement(int id)
	{
		onAchievementUpdate?.Invoke(id);
	}

	public void SetProgress(int id, double value)
	{
		achievements[id].Progress = value;
		VerifyProgress(id);
		onAchievementUpdate?.Invoke(id);
	}

	/// <summary>
	/// Recursive: after each level gain it checks again, so one value that passes several
	/// thresholds climbs several levels. Example: conditions 10, 50, 100 with Level 0 and Progress
	/// 60 end at Level 2 and fire two complete events. It stops at the configured maximum level.
	/// </summary>
	private void VerifyProgress(int id)
	{
		Achievement achievement = achievements[id];

		if (achievement.Level == SingletonScriptableObject<GameConfig>.Instance.achievementMaxLevel) return ;

		if (achievement.Progress >= achievement.conditions[achievement.Level])
		{
			achievement.Level++;

			Debug.Log($"On Achievement id: {achievement.id}, level: {achievement.Level}");

			onAchievementComplete?.Invoke(id);

			VerifyProgress(id);
		}
	}
}
