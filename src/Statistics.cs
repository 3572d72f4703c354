using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Lifetime counters of the player, kept in ObscuredPrefs so they survive restarts; the
/// achievements read their progress from them.
/// </summary>
public static class Statistics
{
	/// <summary>
	/// The strings are the stored keys. A missing key reads as 0, so renaming a key restarts that
	/// counter for existing players.
	/// </summary>
	public static int HighestStage { get => ObscuredPrefs.GetInt("statistics_highest_stage"); set => ObscuredPrefs.SetInt("statistics_highest_stage", value); }
	public static bool IsSyncHighestStage { get => ObscuredPrefs.GetBool("statistics_is_sync_highest_stage"); set => ObscuredPrefs.SetBool("statistics_is_sync_highest_stage", value); }
	public static int KilledEnemy { get => ObscuredPrefs.GetInt("statistics_killed_enemy"); set => ObscuredPrefs.SetInt("statistics_killed_enemy", value); }
	public static int KilledBoss { get => ObscuredPrefs.GetInt("statistics_killed_boss"); set => ObscuredPrefs.SetInt("statistics_killed_boss", value); }
	public static int KilledChest { get => ObscuredPrefs.GetInt("statistics_killed_chest"); set => ObscuredPrefs.SetInt("statistics_killed_chest", value); }

	/// <summary>
	/// Gold outgrows a long, so it is kept as an invariant-culture string.
	/// </summary>
	public static double CollectedGold
	{
		// A missing or unparsable value reads as 0. Parsing and writing both use the invariant
		// culture, so a device whose decimal separator is a comma reads back what it wrote.
		get => double.TryParse(ObscuredPrefs.GetString("statistics_collected_gold"), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
		// "R" gives a string that parses back to the same double, e.g. 1.2345678901234567E+20.
		set => ObscuredPrefs.SetString("statistics_collected_gold", value.ToString("R", CultureInfo.InvariantCulture));
	}

	public static long CollectedCrystals { get => ObscuredPrefs.GetLong("statistics_collected_crystals"); set => ObscuredPrefs.SetLong("statistics_collected_crystals", value); }
	public static long CollectedFragments { get => ObscuredPrefs.GetLong("statistics_collected_fragments"); set => ObscuredPrefs.SetLong("statistics_collected_fragments", value); }
	public static int CollectedTimeTravelPotions { get => ObscuredPrefs.GetInt("statistics_collected_potions"); set => ObscuredPrefs.SetInt("statistics_collected_potions", value); }
	public static int TimeTravelPotionsFromDrop { get => ObscuredPrefs.GetInt("statistics_potions_from_drop"); set => ObscuredPrefs.SetInt("statistics_potions_from_drop", value); }
	public static int TimeTravelPotionsFromGifts { get => ObscuredPrefs.GetInt("statistics_potions_from_gifts"); set => ObscuredPrefs.SetInt("statistics_potions_from_gifts", value); }
	public static int TimeTravelPotionsFromRewards { get => ObscuredPrefs.GetInt("statistics_potions_from_rewards"); set => ObscuredPrefs.SetInt("statistics_potions_from_rewards", value); }
	public static int TimeTravelCount { get => ObscuredPrefs.GetInt("statistics_time_travel_count"); set => ObscuredPrefs.SetInt("statistics_time_travel_count", value); }
	public static int CriticalHit { get => ObscuredPrefs.GetInt("statistics_critical_hit"); set => ObscuredPrefs.SetInt("statistics_critical_hit", value); }
	public static int TapAllTimes { get => ObscuredPrefs.GetInt("statistics_tap_all_times"); set => ObscuredPrefs.SetInt("statistics_tap_all_times", value); }
	public static int WeakPointHit { get => ObscuredPrefs.GetInt("statistics_weak_point_hit"); set => ObscuredPrefs.SetInt("statistics_weak_point_hit", value); }
	public static int UsedSkills { get => ObscuredPrefs.GetInt("statistics_used_skills"); set => ObscuredPrefs.SetInt("statistics_used_skills", value); }
	public static int LevelUpSupporters { get => ObscuredPrefs.GetInt("statistics_level_up_supporters"); set => ObscuredPrefs.SetInt("statistics_level_up_supporters", value); }
	public static int RecoveredSupporters { get => ObscuredPrefs.GetInt("statistics_recovered_supporters"); set => ObscuredPrefs.SetInt("statistics_recovered_supporters", value); }
	public static int OwnedArtifacts { get => ObscuredPrefs.GetInt("statistics_owned_artifacts"); set => ObscuredPrefs.SetInt("statistics_owned_artifacts", value); }
	public static int SelledArtifacts { get => ObscuredPrefs.GetInt("statistics_selled_artifacts"); set => ObscuredPrefs.SetInt("statistics_selled_artifacts", value); }
	public static int CollectedRobotBonus { get => ObscuredPrefs.GetInt("statistics_collected_robot_bonus"); set => ObscuredPrefs.SetInt("statistics_collected_robot_bonus", value); }
	/// <summary>
	/// A float keeps about 7 significant digits. Above 16,777,216 it can no longer hold every whole
	/// number.
	/// </summary>
	public static float MaxDps { get => ObscuredPrefs.GetFloat("statistics_max_dps"); set => ObscuredPrefs.SetFloat("statistics_max_dps", value); }
	public static int DungeonCount { get => ObscuredPrefs.GetInt("statistics_dungeon_count"); set => ObscuredPrefs.SetInt("statistics_dungeon_count", value); }

	/// <summary>
	/// Read from the supporters' current damage; achievement levels never go back, so the highest
	/// value reached stays counted.
	/// </summary>
	public static double HighestSupportersDamage => SingletonResources<DataCenter>.Instance.CurrentSupportsDamage;
}
