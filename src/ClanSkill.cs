/*
 * Holds a clan skill whose level, maximum level and base costs are copied from a server
 * Response.Skill. Its costs grow in step with the level.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "ClanSkill", menuName = "ScriptableObject/ClanSkill", order = 1)]
public class ClanSkill : ScriptableObject
{
	public int id;

	public ObscuredFloat baseEffectValue;

	public E_EffectType effectType;

	public bool isVariableInteger;

	public int Level
	{
		get;
		private set;
	}

	public int LevelMax
	{
		get;
		private set;
	}

	public ObscuredFloat EffectValue
	{
		get;
		set;
	}

	private ObscuredInt baseCostCrystals
	{
		get;
		set;
	}

	private ObscuredInt baseCostClanPoints
	{
		get;
		set;
	}

	/// <summary>
	/// Cost of the next level: a base of 10 at Level 2 gives 30.
	/// </summary>
	public float CostCrystals => (int)baseCostCrystals * (Level + 1);

	public float CostClanPoints => (int)baseCostClanPoints * (Level + 1);

	public void Init(int value)
	{
		Level = value;
	}

	public void Set(Response.Skill value)
	{
		Level = value.level;
		LevelMax = value.level_max;
		baseCostCrystals = (ObscuredInt)value.cost.rubies;
		baseCostClanPoints = (ObscuredInt)value.cost.clan_points;
	}

	/// <summary>
	/// Does nothing once LevelMax is reached; until Set runs, LevelMax is 0, so no upgrade happens.
	/// </summary>
	public void UpgradeSkill()
	{
		if (Level < LevelMax)
		{
			Level++;
		}
	}
}
