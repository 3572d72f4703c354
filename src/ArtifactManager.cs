/*
 * Turns the levels of two inspector-assigned artifact arrays, normal and special, into effect
 * modifiers and per-artifact damage values, and sums the damage of every owned artifact.
 * UpdateData runs UpdateParams over normal artifacts, then UpdateSpecialParams over special ones,
 * then UpdateTotalDamageModifier. Init must run first because it allocates the per-skill arrays
 * that some normal artifacts write into. An artifact counts as owned when its Level is above zero.
 * The normal artifact with id 15 sets the multiplier applied to every artifact's damage.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ArtifactManager : MonoBehaviour
{
	[SerializeField]
	private Artifact[] artifacts;
	public Artifact[] Artifacts { get { return artifacts; } }

	[SerializeField]
	private Artifact[] specialArtifacts;
	public Artifact[] SpecialArtifacts { get { return specialArtifacts; } }

	/// <summary>
	/// Both owned counts are recomputed from scratch in UpdateTotalDamageModifier.
	/// </summary>
	public ObscuredInt OwnedNormalArtifactCount { get; private set; }
	public ObscuredInt OwnedSpecialArtifactCount { get; private set; }

	/// <summary>
	/// Remaining slots are the configured total minus the owned count; for example, 30 configured
	/// and 12 owned gives 18.
	/// </summary>
	public int AvailableArtifactCount { get { return SingletonScriptableObject<GameConfig>.Instance.artifactCount - OwnedNormalArtifactCount; } }
	public int AvailableSpecialArtifactCount { get { return SingletonScriptableObject<GameConfig>.Instance.specialArtifactCount - OwnedSpecialArtifactCount; } }

	public ObscuredFloat TotalDamageModifier { get; private set; }

	/// <summary>
	/// Indexed by active skill id, with a length equal to the configured skill count set in Init.
	/// </summary>
	public ObscuredFloat[] ActiveSkillRollbackModifiers { get; private set; }
	public ObscuredFloat[] ActiveSkillDurationModifiers { get; private set; }

	public ObscuredFloat BonusGoldChanceModifier { get; private set; }
	public ObscuredFloat BossGoldModifier { get; private set; }
	public ObscuredFloat BossLifeModifier { get; private set; }
	public ObscuredFloat BossTimeModifier { get; private set; }
	public ObscuredFloat CriticalChanceModifier { get; private set; }
	public ObscuredFloat CriticalDamageModifier { get; private set; }
	public ObscuredFloat ArtifactDamageModifier { get; private set; }
	public ObscuredFloat RobotFrequencyModifier { get; private set; }
	public ObscuredFloat GoldTimeTravelModifier { get; private set; }
	public ObscuredFloat SupporterDamageModifier { get; private set; }
	public ObscuredFloat SupporterDeathChanceModifier { get; private set; }
	public ObscuredFloat SupporterDeathTimeModifier { get; private set; }
	public ObscuredFloat SupporterPriceModifier { get; private set; }
	public ObscuredFloat GoldModifier { get; private set; }
	public ObscuredFloat TimeTravelBonusModifier { get; private set; }
	public ObscuredFloat StageEnemyModifier { get; private set; }
	public ObscuredFloat TapDamageModifier { get; private set; }
	public ObscuredFloat ChestChanceModifier { get; private set; }
	public ObscuredFloat ChestGoldModifier { get; private set; }
	public ObscuredFloat WeakPointAreaModifier { get; private set; }
	public ObscuredFloat WeakPointDamageModifier { get; private set; }
	public ObscuredFloat WeakPointFrequencyModifier { get; private set; }
	public ObscuredFloat WeakPointSpeedModifier { get; private set; }

	/// <summary>
	/// Set only from special artifacts, which select one of these values by id 0 to 7.
	/// </summary>
	public ObscuredFloat SkipingFirtsStage { get; private set; }
	public ObscuredFloat SkipingSecondStage { get; private set; }
	public ObscuredFloat SkipingThirdStage { get; private set; }
	public ObscuredFloat SkipingSixthStage { get; private set; }
	public ObscuredFloat SkipingFourthStage { get; private set; }
	public ObscuredFloat SkipingSeventhStage { get; private set; }
	public ObscuredFloat SkipingEighthStage { get; private set; }
	public ObscuredFloat SkipingNinthStage { get; private set; }

	public void Init()
	{
		// These arrays must exist before UpdateData runs, since artifact ids 18 to 29 write into
		// them by activeSkillId.
		ActiveSkillRollbackModifiers = new ObscuredFloat[SingletonScriptableObject<GameConfig>.Instance.activeSkillCount];
		ActiveSkillDurationModifiers = new ObscuredFloat[SingletonScriptableObject<GameConfig>.Instance.activeSkillCount];

		UpdateData();
	}

	public void UpdateData()
	{
		for(int i = 0; i < artifacts.Length; i++) UpdateParams(artifacts[i]);
		for(int i = 0; i < specialArtifacts.Length; i++) UpdateSpecialParams(specialArtifacts[i]);

		UpdateTotalDamageModifier();
	}

	public void UpdateParams(Artifact artifact)
	{
		// Effect grows linearly with level: a base effect of 0.05 at level 3 gives 0.15, and level
		// 0 gives 0.
		artifact.EffectValue = artifact.baseEffectValue * artifact.Level;

		// The id picks which modifier receives the effect; an id with no case still gets its
		// damage values computed below.
		switch (artifact.id)
		{
			case 0:
				GoldModifier = artifact.EffectValue;
				break;
			case 1:
				ChestGoldModifier = artifact.EffectValue;
				break;
			case 2:
				ChestChanceModifier = artifact.EffectValue;
				break;
			case 3:
				BonusGoldChanceModifier =artifact.EffectValue;
				break;
			case 4:
				BossGoldModifier = artifact.EffectValue;
				break;
			case 5:
				SupporterPriceModifier = artifact.EffectValue;
				break;
			case 6:				
				GoldTimeTravelModifier = artifact.EffectValue;
				break;
			case 7:
				BossLifeModifier = artifact.EffectValue;
				break;
			case 8:
				BossTimeModifier = artifact.EffectValue;
				break;
			case 9:
				SupporterDeathChanceModifier = artifact.EffectValue;
				break;
			case 10:
				SupporterDeathTimeModifier = artifact.EffectValue;
				break;
			case 11:
				CriticalChanceModifier = artifact.EffectValue;
				break;
			case 12:
				CriticalDamageModifier = artifact.EffectValue;
				break;
			case 13:
				TapDamageModifier = artifact.EffectValue;
				break;
			case 14:
				SupporterDamageModifier = artifact.EffectValue;
				break;
			case 15:
				ArtifactDamageModifier = artifact.EffectValue;
				// A changed multiplier rescales every artifact from its stored base damage;
				// artifacts later in the array also apply it in their own pass.
				UpdateDamageModifiers();
				break;
			case 16:
				StageEnemyModifier = artifact.EffectValue;
				break;
			case 17:
				TimeTravelBonusModifier = artifact.EffectValue;
				break;
			case 18:
			case 19:
			case 20:
			case 21:
			case 22:
			case 23:
			case 24:
			case 25:
				// Eight ids share this branch, and the slot they write comes from the artifact's
				// activeSkillId, not from its id.
				ActiveSkillRollbackModifiers[artifact.activeSkillId] = artifact.EffectValue;
				break;
			case 26:
			case 27:
			case 28:
			case 29:
				ActiveSkillDurationModifiers[artifact.activeSkillId] = artifact.EffectValue;
				break;
			case 30:
				WeakPointSpeedModifier = artifact.EffectValue;
				break;
			case 31:
				WeakPointAreaModifier = artifact.EffectValue;
				break;
			case 32:
				WeakPointDamageModifier = artifact.EffectValue;
				break;
			case 33:
				WeakPointFrequencyModifier = artifact.EffectValue;
				break;
			case 34:
				RobotFrequencyModifier = artifact.EffectValue;
				break;
		}

		if (artifact.Level > 0)
		{
			// Damage grows by upgradeDamageModifier for each level above one and is then scaled by
			// the artifact-damage multiplier; NextDamageModifier is the gain the next level would
			// add. Example: base 0.1, upgrade 0.05, level 3 and multiplier 0.2 give base 0.2,
			// damage 0.24 and next 0.06.
			artifact.BaseDamageModifier = artifact.baseDamageModifier + artifact.upgradeDamageModifier * (artifact.Level - 1);
			artifact.DamageModifier = artifact.BaseDamageModifier * (1 + ArtifactDamageModifier);
			artifact.NextDamageModifier = (artifact.baseDamageModifier + artifact.upgradeDamageModifier * artifact.Level) * (1 + ArtifactDamageModifier) - artifact.DamageModifier;
		}
		else
		{
			// Unowned artifacts add nothing to the total; NextDamageModifier is not changed in
			// this branch.
			artifact.BaseDamageModifier =
				artifact.DamageModifier =
					0.0f;
		}
	}

	public void UpdateSpecialParams(Artifact artifact)
	{
		// Uses the same level scaling and damage formulas as UpdateParams, with the id choosing
		// one of the stage-skip values.
		artifact.EffectValue = artifact.baseEffectValue * artifact.Level;

		switch (artifact.id)
		{
			case 0:
				SkipingFirtsStage = artifact.EffectValue;
				break;
			case 1:
				SkipingSecondStage = artifact.EffectValue;
				break;
			case 2:
				SkipingThirdStage = artifact.EffectValue;
				break;
			case 3:
				SkipingFourthStage = artifact.EffectValue;
				break;
			case 4:
				SkipingSixthStage = artifact.EffectValue;
				break;
			case 5:
				SkipingSeventhStage = artifact.EffectValue;
				break;
			case 6:
				SkipingEighthStage = artifact.EffectValue;
				break;
			case 7:
				SkipingNinthStage = artifact.EffectValue;
				break;
		}

		if (artifact.Level > 0)
		{
			artifact.BaseDamageModifier = artifact.baseDamageModifier + artifact.upgradeDamageModifier * (artifact.Level - 1);
			artifact.DamageModifier = artifact.BaseDamageModifier * (1 + ArtifactDamageModifier);
			artifact.NextDamageModifier = (artifact.baseDamageModifier + artifact.upgradeDamageModifier * artifact.Level) * (1 + ArtifactDamageModifier) - artifact.DamageModifier;
		}
		else
		{
			artifact.BaseDamageModifier =
				artifact.DamageModifier =
					0.0f;
		}
	}

	/// <summary>
	/// Recounts owned artifacts and re-sums damage from the current per-artifact values, so it must
	/// run after those values are updated. Any new high total is also recorded in
	/// Statistics.MaxDps.
	/// </summary>
	public void UpdateTotalDamageModifier()
	{
		OwnedNormalArtifactCount = 0;
		OwnedSpecialArtifactCount = 0;
		TotalDamageModifier = 0.0f;

		for (int i = 0; i < artifacts.Length; i ++)
		{
			if (artifacts[i].Level > 0)
			{
				TotalDamageModifier += artifacts[i].DamageModifier;
				OwnedNormalArtifactCount ++;
			}
		}

		for (int i = 0; i < specialArtifacts.Length; i ++)
		{
			if (specialArtifacts[i].Level > 0)
			{
				TotalDamageModifier += specialArtifacts[i].DamageModifier;
				OwnedSpecialArtifactCount ++;
			}
		}

		if (TotalDamageModifier > Statistics.MaxDps) Statistics.MaxDps = TotalDamageModifier;
	}

	/// <summary>
	/// Recomputes damage from each artifact's stored BaseDamageModifier, so unowned artifacts stay
	/// at zero. The next-level gain is rebuilt with the new multiplier.
	/// </summary>
	private void UpdateDamageModifiers()
	{
		for (int i = 0; i < artifacts.Length; i ++)
		{
			artifacts[i].DamageModifier = artifacts[i].BaseDamageModifier * (1 + ArtifactDamageModifier);
			artifacts[i].NextDamageModifier = (artifacts[i].baseDamageModifier + artifacts[i].upgradeDamageModifier * artifacts[i].Level) * (1 + ArtifactDamageModifier) - artifacts[i].DamageModifier;
		}

		for (int i = 0; i < specialArtifacts.Length; i ++)
		{
			specialArtifacts[i].DamageModifier = specialArtifacts[i].BaseDamageModifier * (1 + ArtifactDamageModifier);
			specialArtifacts[i].NextDamageModifier = (specialArtifacts[i].baseDamageModifier + specialArtifacts[i].upgradeDamageModifier * specialArtifacts[i].Level) * (1 + ArtifactDamageModifier) - specialArtifacts[i].DamageModifier;
		}
	}

	/// <summary>
	/// Only unowned artifacts are candidates, keyed by artifact id with their probability field as
	/// the value. Two artifacts sharing an id would make Dictionary.Add throw.
	/// </summary>
	public Dictionary<int, float> GetAvailableArtifactsProbabilities()
	{
		Dictionary<int, float> artifactsProbabilites = new Dictionary<int, float>();

		for (int i = 0; i < artifacts.Length; i++)
		{
			if (artifacts[i].Level == 0) artifactsProbabilites.Add(artifacts[i].id, artifacts[i].probability);
		}

		return artifactsProbabilites;
	}
}
