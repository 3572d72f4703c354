/*
 * Holds an artifact's tuning data and its level, which is kept in ObscuredPrefs. It prices
 * multi-level upgrades by summing the per-level prices from GameConfig, and it uses a binary
 * search over those sums to count how many levels a given amount of currency covers.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "Artifact", menuName = "ScriptableObject/Artifact", order = 1)]
public class Artifact : ScriptableObject
{
	public int id;

	public bool isVariableInteger;

	public ObscuredFloat baseEffectValue;

	public float probability;

	public E_EffectType effectType;

	public int activeSkillId;

	public ObscuredFloat baseDamageModifier;

	public ObscuredFloat upgradeDamageModifier;

	public ObscuredInt levelMax;

	public int rarity;

	public float costCoX;

	public float costCoY;

	public bool isSpecial;

	public int Level
	{
		get
		{
			// Special artifacts keep their level under a separate key prefix, so the same id can
			// hold two independent levels.
			return (!isSpecial) ? ObscuredPrefs.GetInt("artifact_level_" + id) : ObscuredPrefs.GetInt("special_artifact_level_" + id);
		}
		set
		{
			if (isSpecial)
			{
				ObscuredPrefs.SetInt("special_artifact_level_" + id, value);
			}
			else
			{
				ObscuredPrefs.SetInt("artifact_level_" + id, value);
			}
		}
	}

	public ObscuredFloat EffectValue
	{
		get;
		set;
	}

	public ObscuredFloat BaseDamageModifier
	{
		get;
		set;
	}

	public ObscuredFloat DamageModifier
	{
		get;
		set;
	}

	public ObscuredFloat NextDamageModifier
	{
		get;
		set;
	}

	public long GetUpgradeXLevelPrice(long amount)
	{
		// Sums the prices of levels Level through Level+amount-1; with Level 5 and amount 3 it
		// adds the prices at levels 5, 6 and 7.
		long num = 0L;
		for (int i = 0; i < amount; i++)
		{
			num += SingletonScriptableObject<GameConfig>.Instance.GetArtifactUpgradePrice(Level + i, costCoX, costCoY);
		}
		return num;
	}

	public int GetArtifactUpgradableLevels(double currency)
	{
		if (currency < SingletonScriptableObject<GameConfig>.Instance.GetArtifactUpgradePrice(Level, costCoX, costCoY))
		{
			return 0;
		}
		int high;
		// A levelMax of -1 sets the search bound to 105 levels; otherwise the bound is the number
		// of levels left before the maximum.
		if ((int)levelMax == -1)
		{
			high = 105;
		}
		else
		{
			high = (int)levelMax - Level;
		}
		int low = 1;
		// low stays an affordable count (1 was checked above) while high is treated as too costly.
		// The loop halves the gap until the two are adjacent and then returns low. Each probe sums
		// mid prices again.
		while (high - low > 1)
		{
			int mid = (high + low) / 2;
			if (GetUpgradeXLevelPrice(mid) > currency)
			{
				high = mid;
			}
			else
			{
				low = mid;
			}
		}
		return low;
	}

	public override string ToString()
	{
		return string.Format("[Artifact: Level={0}, EffectValue={1}, BaseDamageModifier={2}, DamageModifier={3}, NextDamageModifier={4}]", new object[5]
		{
			Level,
			EffectValue,
			BaseDamageModifier,
			DamageModifier,
			NextDamageModifier
		});
	}
}
