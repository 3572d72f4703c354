using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The game's tuning and service settings, loaded from the asset Resources/GameConfig.
/// </summary>
[CreateAssetMenu(fileName = "GameConfig", menuName = "ScriptableObject/GameConfig", order = 1)]
public class GameConfig : SingletonScriptableObject<GameConfig>
{
    // Network
    // Every API path is appended to apiUrl, so it ends in "/".
    public string apiUrl;
    public string apiKey;
    // Salt of the per-request secret (NetworkController.Code).
    public ObscuredString networkCode;
    public ObscuredFloat networkUpdateTime;

    // Bundles
    public string bundleUrl;
    // Raised on every launch before BundleManager.Init, so the manifest is fetched anew.
    public int AssetBundleVersion;
    public string bundleUi;
    public ObscuredString bundlePrefabs;
    public string bundleSounds;
    public string bundleSkins;
    public string bundleEvent;
    public string bundleSupporters;
    public string bundleEnemies;
    public string bundleBackgrounds;

    // Counts
    public int achievementMaxLevel;
    public int achievementCount;
    // Crystals per achievement reward level.
    public ObscuredInt[] achievementRewards;
    public int artifactCount;
    public int specialArtifactCount;
    public int activeSkillCount;
    public int supporterCount;
    public int passiveSkillCount;
    public int inventoryCellsCount;
    public int chestId;

    // Stages
    public ObscuredInt maxStage;
    public int stageInLocation;
    public int normalLocationCount;
    public ObscuredInt minEnemyCountInStage;
    public int enemyCountInStage;
    public int failEnemyCount;
    public int dropFragmentsAfterStage;
    public int dropFragmentsEvery_X_Stage;
    public long dropFragmentsCount;
    // Fragments for a time travel at a stage: stage ^ timeTravelBonusPower * timeTravelBonusModifier.
    public float timeTravelBonusPower;
    public float timeTravelBonusModifier;
    // Above this many crystals the account is reported as a cheater.
    public long crystalsAmount;
    public ObscuredFloat slashAttackMax;
    // Taps per second that still deal damage.
    public int tapAttackMax;
    public float robotTimeout;

    // Positions and colors
    public Vector3 enemyPosition;
    public Vector3 inscriptionPosition;
    public Vector3 digitHeroPosition;
    public Vector3 digitTurretPosition;
    public Color digitDamageColor;
    public Color digitCriticalColor;
    public Color digitTurretColor;
    public Color iconActiveColor;
    public Color iconDisableColor;
    // Indexed by E_Currency.
    public Color[] dropColors;
    // Indexed by the clans' color_id.
    public Color[] clanColors;

    // Weak points and events
    public ObscuredFloat baseWeakPointRadius;
    public ObscuredFloat baseWeakPointSize;
    public ObscuredFloat baseWeakPointProbability;
    public ObscuredFloat baseWeakPointDuration;
    public ObscuredFloat baseWeakPointSpeed;
    public ObscuredInt eventPointAmount;
    public int minEventGettingRewardTime;
    public int maxEventGettingRewardTime;
    public float minQuestDropItemTime;
    public float maxQuestDropItemTime;

    // Supporters
    // Seconds a killed supporter stays dead: recoverTime + recoverTimePerId * id.
    public float recoverTime;
    public float recoverTimePerId;
    // Crystals to recover a supporter at once, per started minute of its dead time.
    public float recoverPricePerMinute;
    public float recoverDiscount;
    public ObscuredInt supporterEvolveRequiredLevel;
    public double evolveModifier;
    public int[] evolveLevel;
    // Level that opens each passive skill, plus one entry past the last skill.
    public ObscuredInt[] passiveUnlockLevel;
    public float baseGainPointDamageModifier;

    // Artifacts
    // The n-th normal artifact costs n * artifactPriceGrowth ^ n fragments.
    public double artifactPriceGrowth;
    // Crystals to sell an artifact, per owned normal artifact.
    public long artifactSellPrice;

    // Dungeons
    public int dungeonStageCount;
    // Indexed by dungeon id.
    public float[] dungeonScrollDropChance;
    public int dungeonAdsMax;
    public float clanDungeonAttackTime;
    public ObscuredInt clanDungeonAttackTimeLimit;
    public ObscuredInt clanDungeonMinBossHp;
    public ObscuredInt clanDungeonDamageReward;
    public ObscuredInt[] clanDungeonsLocationId;

    // Clans, alliances and sieges
    public ObscuredInt clanCreatePrice;
    public ObscuredInt allianceCreatePrice;
    public ObscuredInt clanNameCharacterLimit;
    public int clanShortNameCharacterMin;
    public int clanShortNameCharacterMax;
    public int clanDescriptionCharacterLimit;
    public int allianceMembersCount;
    public int clanBuildingWeekReward;
    public float siegeAttakTime;
    public int siegeAttakLimit;
    // Indexed by building stars - 1.
    public int[] siegeLocationIds;

    // Chat
    public float chatUpdateTime;
    public float chatPremiumUpdateTime;
    public int chatMessagesMax;
    public double chatPrice2Time;
    public int chatWorldMessagePrice;
    public int chatWorldMessagePrice2;
    public ObscuredInt chatMessageCharacterLimit;

    // Anti-cheat and other
    public ObscuredInt captchaRotationAngle;
    public ObscuredFloat differenceNetworkTime;
    public ObscuredFloat differenceRealTime;
    public ObscuredFloat maxTimeScale;
    public ObscuredInt maxSpeedHackDetected;
    public ObscuredInt nicknameCharactersLimit;
    // Seconds offline after which a notification is sent.
    public int[] notificationOfflineBonusTimes;
    public int[] notificationComeBackTimes;

    /// <summary>
    /// True when appVersion is at least the version the server asks for on this platform, compared
    /// number by number ("1.10" is above "1.9"); an empty server version passes.
    /// </summary>
    public bool CheckAppVersion(Response.Version version, string appVersion)
    {
        string required = Application.platform == RuntimePlatform.IPhonePlayer ? version.version_ios : version.version_android;
        if (string.IsNullOrEmpty(required))
        {
            return true;
        }

        string[] need = required.Split('.');
        string[] have = appVersion.Split('.');
        for (int i = 0; i < Math.Max(need.Length, have.Length); i++)
        {
            int n = 0, h = 0;
            if (i < need.Length) int.TryParse(need[i], out n);
            if (i < have.Length) int.TryParse(have[i], out h);
            if (h != n)
            {
                return h > n;
            }
        }

        return true;
    }

    public Color GetDropColor(E_Currency currency)
    {
        return (int)currency < dropColors.Length ? dropColors[(int)currency] : Color.white;
    }

    public long GetTimeTravelStageCompletionBonus(int stage)
    {
        return (long)(Math.Pow(stage, timeTravelBonusPower) * timeTravelBonusModifier);
    }

    public float GetRecoverTime(int supporterId)
    {
        return recoverTime + recoverTimePerId * supporterId;
    }

    public long GetRecoverPrice(float deadTime, float discount)
    {
        if (deadTime <= 0)
        {
            return 0;
        }

        return (long)Math.Ceiling(Math.Ceiling(deadTime / 60f) * recoverPricePerMinute * (1f - discount));
    }

    /// <summary>
    /// How many passive skills a supporter of this level has unlocked.
    /// </summary>
    public int GetPassiveSkillUnlockedCount(int level)
    {
        int count = 0;
        while (count < passiveSkillCount && level >= passiveUnlockLevel[count])
        {
            count++;
        }

        return count;
    }

    /// <summary>
    /// Fragments to raise an artifact from level to level + 1.
    /// </summary>
    public long GetArtifactUpgradePrice(int level, float costCoX, float costCoY)
    {
        return (long)Math.Round(costCoX * Math.Pow(level + 1, costCoY));
    }

    /// <summary>
    /// Fragments for the next normal artifact when ownedNormalCount are owned.
    /// </summary>
    public long GetNextArtifactPrice(int ownedNormalCount)
    {
        int n = ownedNormalCount + 1;
        return (long)Math.Floor(n * Math.Pow(artifactPriceGrowth, n));
    }

    public long GetArtifactSellPrice(int ownedNormalCount)
    {
        return artifactSellPrice * ownedNormalCount;
    }

    /// <summary>
    /// Fragments returned for selling an artifact: what the last artifact bought cost plus every
    /// upgrade paid up to its level.
    /// </summary>
    public long GetArtifactReturnValue(int level, int ownedNormalCount, float costCoX, float costCoY)
    {
        long value = GetNextArtifactPrice(ownedNormalCount - 1);
        for (int i = 1; i < level; i++)
        {
            value += GetArtifactUpgradePrice(i, costCoX, costCoY);
        }

        return value;
    }
}
