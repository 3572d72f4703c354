using System;

/// <summary>
/// The saved game progress that users/setProgress stores and users/getProgress returns. DataCenter
/// fills it in GetProgress and applies it in SetProgress; the arrays follow the managers' arrays.
/// </summary>
[Serializable]
public class Progress
{
	public double gold;
	public int heroLevel;
	public int stage;
	public int enemyNumber;
	public int locationId;
	public int highestStage;
	public int headSkinId;
	public int bodySkinId;
	public int weaponSkinId;
	public int[] supporterLevels;
	public int[] supporterEvolves;
	public int[] supporterGainPoints;
	public int[] supporterPassiveSkills;
	public int[] artifactLevels;
	public int[] specialArtifactLevels;
	public int[] activeSkillLevels;
	public int[] achievementLevels;
	public int[] achievementRewardLevels;
	public bool[] openSkins;
	public float storeGoldPermanentModifier = 1f;
	public float storeFragmentsPermanentModifier = 1f;
	public float storeDamagePermanentModifier = 1f;

	/// <summary>
	/// An empty save (the server's "{}") has no hero level, so it is not applied.
	/// </summary>
	public bool CheckProgress()
	{
		return heroLevel > 0;
	}
}
