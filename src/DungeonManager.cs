/*
 * Holds the dungeon list and the dungeon-wide state. The rollback time, last entry time and open
 * countdown are read from and written to ObscuredPrefs on every access. The ad count and current
 * dungeon id live only in memory as static values.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using static Wallet;


public class DungeonManager : MonoBehaviour
{
	[SerializeField] private Dungeon[] dungeons;


	//=============================================================Static
	public static int AdsUsedCount { get; set; }
	/// <summary>
	/// Index into the serialized dungeons array. CurrentDungeon throws if it is outside the array.
	/// </summary>
	public static int CurrentDungeonId { get; set; }

	/// <summary>
	/// Each access reads or writes ObscuredPrefs directly, with nothing cached.
	/// </summary>
	public static long RollbackDateTime
	{
		get { return ObscuredPrefs.GetLong("dungeon_rollback_date_time"); }
		set { ObscuredPrefs.SetLong("dungeon_rollback_date_time", value); }
	}

	public static long LastDungeonTime
	{
		get { return ObscuredPrefs.GetLong("dungeon_last_date_time"); }
		set { ObscuredPrefs.SetLong("dungeon_last_date_time", value); }
	}

	/// <summary>
	/// Dungeon entry is open only when this stored value is zero, as CheckDungeonTime checks.
	/// </summary>
	public static int TimeToOpenDungeon
	{
		get { return ObscuredPrefs.GetInt("dungeon_time"); }
		set { ObscuredPrefs.SetInt("dungeon_time", value); }
	}

    public Dungeon[] Dungeons => dungeons;

    public Dungeon CurrentDungeon => dungeons[CurrentDungeonId];


    //=============================================================Methods
    public bool CheckDungeonTime()
	{
		return TimeToOpenDungeon == 0;
	}
}
