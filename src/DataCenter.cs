/*
 * Holds the player's state in one object that survives scene loads: most values are read from or
 * written to ObscuredPrefs on every property access, doubles as invariant round-trip strings, and
 * the managers are fetched from the same game object. Init must run before play, and UpdateData
 * runs it on first use. Init sets up the managers and rebuilds skin and supporter effects, and
 * each rebuild ends in RefreshModifiers, which turns levels and modifiers into the damage numbers
 * the fight reads. GenerateEnemy picks and scales the next enemy from the stage manager and the
 * boss flags. The wipe and progress methods reset or restore the saved state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The player's game state: currencies, flags and times kept in ObscuredPrefs, the managers that sit
/// on the same prefab, the stage manager of the current game mode, the current enemy and the
/// modifiers that turn levels into damage and gold. It outlives scene loads.
/// </summary>
public class DataCenter : SingletonResources<DataCenter>
{
	/// <summary>
	/// Normal enemy HP is MonsterBaseHp * MonsterHpGrowth^(stage - 1): stage 1 has 10, stage 2 has
	/// 13 and stage 11 about 137.9. Gold is MonsterGoldShare of that HP times GoldModifier, so a
	/// stage 1 enemy with no bonus gives 1.5, which GenerateEnemy rounds up to 2.
	/// </summary>
	private const double MonsterBaseHp = 10;
	private const double MonsterHpGrowth = 1.3;
	private const double MonsterGoldShare = 0.15;
	/// <summary>
	/// Bosses multiply HP and gold by these factors before their own modifiers; chests, and a
	/// normal enemy that wins the bonus-gold roll, use ChestGoldFactor.
	/// </summary>
	private const double BossHpFactor = 5;
	private const double BossGoldFactor = 5;
	private const double ChestGoldFactor = 10;
	/// <summary>
	/// Chance per enemy, only in Normal mode, before ArtifactManager.ChestChanceModifier is added.
	/// </summary>
	private const float ChestChance = 0.05f;
	/// <summary>
	/// Base critical chance and critical multiplier; the artifact, passive skill, skin and building
	/// bonuses are added on top of these.
	/// </summary>
	private const float CriticalChance = 0.02f;
	private const float BaseCriticalDamage = 2f;
	/// <summary>
	/// Multiplier of the hero's damage for a weak point hit, before the weak point bonuses.
	/// </summary>
	private const double WeakPointDamageFactor = 3;
	/// <summary>
	/// In seconds; BossTime and RobotFrequency scale these by their modifiers.
	/// </summary>
	private const float BaseBossTime = 30f;
	private const float BaseRobotFrequency = 60f;
	private const int OfflineSecondsPerEnemy = 10;
	/// <summary>
	/// In Normal mode during a started event, a boss on a stage that is a multiple of this is a
	/// special boss.
	/// </summary>
	private const int SpecialBossStageStep = 10;

	[SerializeField]
	private HeroData heroData;

	/// <summary>
	/// Set by Init, so UpdateData sets up the managers only on its first call.
	/// </summary>
	private bool isInit;

	/// <summary>
	/// These static values are held in memory, not in prefs; WipeAll resets OfflineBonusGold.
	/// </summary>
	public static double OfflineBonusGold { get; set; }
	public static bool IsRateAppShowed { get; set; }
	public static bool IsServiceAuthShowed { get; set; }
	public static bool IsCheckOfflineBonus { get; set; }

	/// <summary>
	/// Each accessor calls GetComponent on every use, so these managers must sit on this game
	/// object; a missing one yields null.
	/// </summary>
	public AchievementManager AchievementManager => GetComponent<AchievementManager>();
	public ActiveSkillManager ActiveSkillManager => GetComponent<ActiveSkillManager>();
	public ActivityBonusManager ActivityBonusManager => GetComponent<ActivityBonusManager>();
	public ArtifactManager ArtifactManager => GetComponent<ArtifactManager>();
	public BuildingManager BuildingManager => GetComponent<BuildingManager>();
	public ClanDungeonManager ClanDungeonManager => GetComponent<ClanDungeonManager>();
	public ClanGiftManager ClanGiftManager => GetComponent<ClanGiftManager>();
	public ClanSkillManager ClanSkillManager => GetComponent<ClanSkillManager>();
	public CollectingWordsManager CollectingWordsManager => GetComponent<CollectingWordsManager>();
	public DailyRewardManager DailyRewardManager => GetComponent<DailyRewardManager>();
	public DungeonManager DungeonManager => GetComponent<DungeonManager>();
	public EventBossManager EventBossManager => GetComponent<EventBossManager>();
	public EventManager EventManager => GetComponent<EventManager>();
	public InventoryManager InventoryManager => GetComponent<InventoryManager>();
	public LimitedRewardManager LimitedRewardManager => GetComponent<LimitedRewardManager>();
	public LocationManager LocationManager => GetComponent<LocationManager>();
	public PassiveSkillManager PassiveSkillManager => GetComponent<PassiveSkillManager>();
	public QuestManager QuestManager => GetComponent<QuestManager>();
	public RobotEffectManager RobotEffectManager => GetComponent<RobotEffectManager>();
	public SiegeManager SiegeManager => GetComponent<SiegeManager>();
	public SkinManager SkinManager => GetComponent<SkinManager>();
	public StoreItemManager StoreItemManager => GetComponent<StoreItemManager>();
	public SupporterManager SupporterManager => GetComponent<SupporterManager>();

	/// <summary>
	/// Built by UpdateData for the game mode of the scene that is starting.
	/// </summary>
	public StageManager StageManager { get; private set; }

	/// <summary>
	/// HeroData and Hero return the same serialized object.
	/// </summary>
	public HeroData HeroData => heroData;
	public HeroData Hero => heroData;
	/// <summary>
	/// Set by GenerateEnemy and cleared by UpdateData; while it is null the damage getters use the
	/// non-boss values.
	/// </summary>
	public Enemy CurrentEnemy { get; set; }
	public E_GameMode GameMode { get; private set; }

	#region Currencies

	/// <summary>
	/// Kept as a round-trip invariant string, so gold keeps full double precision; it reads 0
	/// whenever the stored text does not parse.
	/// </summary>
	public double Gold { get => GetDouble("gold", 0); set => SetDouble("gold", value); }
	/// <summary>
	/// Long and int currencies use ObscuredPrefs' typed keys, and every read or write goes to
	/// prefs.
	/// </summary>
	public long Crystals { get => ObscuredPrefs.GetLong("crystals"); set => ObscuredPrefs.SetLong("crystals", value); }
	public long Fragments { get => ObscuredPrefs.GetLong("fragments"); set => ObscuredPrefs.SetLong("fragments", value); }
	public int EventPoint { get => ObscuredPrefs.GetInt("event_point"); set => ObscuredPrefs.SetInt("event_point", value); }
	public int TimeTravelPotion { get => ObscuredPrefs.GetInt("time_travel_potion"); set => ObscuredPrefs.SetInt("time_travel_potion", value); }

	/// <summary>
	/// Amounts already dropped on the field but not collected yet; GameController.Start credits
	/// what is left when the game comes back.
	/// </summary>
	public double CachedGold { get => GetDouble("cached_gold", 0); set => SetDouble("cached_gold", value); }
	/// <summary>
	/// Each cached amount has its own key; WipeRun zeroes CachedGold and WipeAll zeroes the rest.
	/// </summary>
	public long CachedCrystals { get => ObscuredPrefs.GetLong("cached_crystals"); set => ObscuredPrefs.SetLong("cached_crystals", value); }
	public long CachedFragments { get => ObscuredPrefs.GetLong("cached_fragments"); set => ObscuredPrefs.SetLong("cached_fragments", value); }
	public int CachedLikes { get => ObscuredPrefs.GetInt("cached_likes"); set => ObscuredPrefs.SetInt("cached_likes", value); }
	public int CachedEventPoint { get => ObscuredPrefs.GetInt("cached_event_point"); set => ObscuredPrefs.SetInt("cached_event_point", value); }
	public int CachedTimeTravelPotion { get => ObscuredPrefs.GetInt("cached_time_travel_potion"); set => ObscuredPrefs.SetInt("cached_time_travel_potion", value); }
	public int CachedGainPoint { get => ObscuredPrefs.GetInt("cached_gain_point"); set => ObscuredPrefs.SetInt("cached_gain_point", value); }

	#endregion

	#region Premium, purchases and flags

	/// <summary>
	/// IsPremium adds 1 to the all-damage sum in RefreshModifiers, so with no other bonus premium
	/// doubles the base damage multiplier.
	/// </summary>
	public bool IsPremium { get => ObscuredPrefs.GetBool("is_premium"); set => ObscuredPrefs.SetBool("is_premium", value); }
	/// <summary>
	/// These two are held in memory only, unlike the prefs-backed flags around them.
	/// </summary>
	public bool IsPremiumShowed { get; set; }
	public bool IsPremiumRequested { get; set; }
	/// <summary>
	/// Stored as DateTime ticks; WipeAll writes default, which is zero ticks.
	/// </summary>
	public DateTime PremiumEndingTime { get => new DateTime(ObscuredPrefs.GetLong("premium_ending_time")); set => ObscuredPrefs.SetLong("premium_ending_time", value.Ticks); }
	public bool IsPremiumAccountPurchased { get => ObscuredPrefs.GetBool("is_premium_account_purchased"); set => ObscuredPrefs.SetBool("is_premium_account_purchased", value); }
	public bool IsChangeNicknamePurchased { get => ObscuredPrefs.GetBool("is_change_nickname_purchased"); set => ObscuredPrefs.SetBool("is_change_nickname_purchased", value); }
	public bool IsNicknameChangedFree { get => ObscuredPrefs.GetBool("is_nickname_changed_free"); set => ObscuredPrefs.SetBool("is_nickname_changed_free", value); }
	public bool IsClanCreationPurchased { get => ObscuredPrefs.GetBool("is_clan_creation_purchased"); set => ObscuredPrefs.SetBool("is_clan_creation_purchased", value); }
	public bool IsGuardianShield { get => ObscuredPrefs.GetBool("is_guardian_shield"); set => ObscuredPrefs.SetBool("is_guardian_shield", value); }

	/// <summary>
	/// False once the artifact levels were changed here, so the server's scroll list no longer
	/// overwrites them.
	/// </summary>
	public bool IsScrollsSync { get => ObscuredPrefs.GetBool("is_scrolls_sync", true); set => ObscuredPrefs.SetBool("is_scrolls_sync", value); }
	/// <summary>
	/// Set by WipeTimeTravel after the run is reset and cleared by WipeAll.
	/// </summary>
	public bool IsTimeTravelling { get => ObscuredPrefs.GetBool("is_time_travelling"); set => ObscuredPrefs.SetBool("is_time_travelling", value); }
	public bool DontShowLeagueButton { get => ObscuredPrefs.GetBool("dont_show_league_button"); set => ObscuredPrefs.SetBool("dont_show_league_button", value); }

	/// <summary>
	/// A code from an invite link waiting to be sent; null once sent.
	/// </summary>
	public string InviteCode { get; set; }

	#endregion

	#region Times

	/// <summary>
	/// GetOfflineTimeSeconds turns OfflineTime into a date with ToDateTime; WipeAll sets these
	/// three times to 0.
	/// </summary>
	public long OfflineTime { get => ObscuredPrefs.GetLong("offline_time"); set => ObscuredPrefs.SetLong("offline_time", value); }
	public long LastActivityBonusTime { get => ObscuredPrefs.GetLong("last_activity_bonus_time"); set => ObscuredPrefs.SetLong("last_activity_bonus_time", value); }
	public long LastDailyRewardTime { get => ObscuredPrefs.GetLong("last_daily_reward_time"); set => ObscuredPrefs.SetLong("last_daily_reward_time", value); }
	public int CollectDailyRewardCount { get => ObscuredPrefs.GetInt("collect_daily_reward_count"); set => ObscuredPrefs.SetInt("collect_daily_reward_count", value); }
	public float InGameTodayTime { get => ObscuredPrefs.GetFloat("in_game_today_time"); set => ObscuredPrefs.SetFloat("in_game_today_time", value); }

	/// <summary>
	/// Boss time is 30 seconds scaled by the artifact modifier, and the clan skill bonus is added
	/// only in Dungeon mode: an artifact modifier of 0.2 with a dungeon bonus of 0.1 gives 30 * 1.3
	/// = 39 seconds.
	/// </summary>
	public float BossTime => BaseBossTime * (1 + ArtifactManager.BossTimeModifier + (GameMode == E_GameMode.Dungeon ? (float)ClanSkillManager.DungeonBossTimeModifier : 0f));
	/// <summary>
	/// A frequency modifier of 0.25 gives 60 * 0.75 = 45.
	/// </summary>
	public float RobotFrequency => BaseRobotFrequency * (1 - ArtifactManager.RobotFrequencyModifier);

	#endregion

	#region Modifiers

	/// <summary>
	/// Boss values are chosen only when the current enemy's type is Boss; a SpecialBoss or a chest
	/// gets the normal values.
	/// </summary>
	public double CurrentHeroDamage => IsBossEnemy ? heroData.BossDamage : heroData.Damage;

	/// <summary>
	/// Damage of every hired supporter that is alive.
	/// </summary>
	public double CurrentSupportsDamage
	{
		get
		{
			// Sums the values RefreshModifiers last stored, so the total is current only after a
			// refresh.
			double damage = 0;
			foreach (SupporterData supporterData in SupporterManager.SupporterData)
			{
				if (supporterData.IsAlive && supporterData.IsAvaliable) damage += IsBossEnemy ? supporterData.BossDamage : supporterData.Damage;
			}
			return damage;
		}
	}

	/// <summary>
	/// The multiplier of one hit: the critical damage on a critical hit, otherwise 1.
	/// </summary>
	public float CriticalDamageModifierRandom => UnityEngine.Random.value < CriticalChance + ArtifactManager.CriticalChanceModifier + PassiveSkillManager.CriticalChanceModifier + BuildingManager.CriticalChanceModifier ? CriticalDamageModifier : 1f;
	/// <summary>
	/// With no bonuses a critical hit does 2 times damage, and CriticalDamageModifierRandom rolls
	/// one 2% of the time.
	/// </summary>
	public float CriticalDamageModifier => BaseCriticalDamage + ArtifactManager.CriticalDamageModifier + PassiveSkillManager.CriticalDamageModifier + SkinManager.CriticalDamageModifier + BuildingManager.CriticalDamageModifier;
	/// <summary>
	/// Additive bonuses on top of 1, times the permanent store factor: bonuses of 0.5 and 0.25 with
	/// a permanent factor of 2 give (1 + 0.75) * 2 = 3.5.
	/// </summary>
	public float GoldModifier => (1 + ArtifactManager.GoldModifier + PassiveSkillManager.GoldModifier + SkinManager.GoldModifier + BuildingManager.GoldModifier + DailyRewardGoldModifier) * StoreGoldPermanentModifier;
	/// <summary>
	/// Same shape as GoldModifier: building 0.2 and clan skill 0.3 with a permanent factor of 1
	/// give 1.5.
	/// </summary>
	public float FragmentModifier => (1 + BuildingManager.FragmentModifier + ClanSkillManager.FragmentsModifier) * StoreFragmentsPermanentModifier;

	/// <summary>
	/// One potion is used per time travel, when the player has one.
	/// </summary>
	public int TimeTravelPotionUseAmount => Mathf.Min(TimeTravelPotion, 1);
	/// <summary>
	/// Artifacts add enemies per stage and the store item takes them away; the float artifact
	/// modifier is cut toward zero before the subtraction, so 2.7 counts as 2.
	/// </summary>
	public int StageEnemyModifier => (int)ArtifactManager.StageEnemyModifier - StoreEnemyCountModifier;

	/// <summary>
	/// Bonuses that last until the next time travel.
	/// </summary>
	public float RobotDamageModifier { get => ObscuredPrefs.GetFloat("robot_damage_modifier"); set => ObscuredPrefs.SetFloat("robot_damage_modifier", value); }
	public float DailyRewardGoldModifier { get => ObscuredPrefs.GetFloat("daily_reward_gold_modifier"); set => ObscuredPrefs.SetFloat("daily_reward_gold_modifier", value); }
	public float StoreDamageModifier { get => ObscuredPrefs.GetFloat("store_damage_modifier"); set => ObscuredPrefs.SetFloat("store_damage_modifier", value); }
	/// <summary>
	/// An int count subtracted in StageEnemyModifier; WipeRun zeroes it together with the three
	/// float bonuses above.
	/// </summary>
	public int StoreEnemyCountModifier { get => ObscuredPrefs.GetInt("store_enemy_count_modifier"); set => ObscuredPrefs.SetInt("store_enemy_count_modifier", value); }

	/// <summary>
	/// Bought once for good; 1 means not bought.
	/// </summary>
	public float StoreGoldPermanentModifier { get => (float)GetDouble("store_gold_permanent_modifier", 1); set => SetDouble("store_gold_permanent_modifier", value); }
	/// <summary>
	/// Both fall back to 1 like the gold factor, so an unset key leaves FragmentModifier and the
	/// damage multiplier unchanged.
	/// </summary>
	public float StoreFragmentsPermanentModifier { get => (float)GetDouble("store_fragments_permanent_modifier", 1); set => SetDouble("store_fragments_permanent_modifier", value); }
	public float StoreDamagePermanentModifier { get => (float)GetDouble("store_damage_permanent_modifier", 1); set => SetDouble("store_damage_permanent_modifier", value); }

	/// <summary>
	/// Kept in memory, not in prefs; GetStoreItemPrice multiplies item 5's price by this count plus
	/// 1, so at count 2 a price of 10 costs 30.
	/// </summary>
	public int InstaKillMobCount { get; set; }

	/// <summary>
	/// While the boss is paused only normal enemies come; the boss of a paused or failed fight is
	/// skipped once, and after a failed fight it comes back by itself after FailEnemyCount enemies.
	/// </summary>
	public bool IsPauseBoss { get; set; }
	public bool IsSkipBoss { get; set; }
	public bool IsFailBoss { get; set; }
	/// <summary>
	/// GenerateEnemy decrements this once per enemy while IsFailBoss is true; reaching 0 or below
	/// lifts the pause.
	/// </summary>
	public int FailEnemyCount { get; set; }
	public DeadData SupporterDeadData { get; set; }

	/// <summary>
	/// A null CurrentEnemy counts as not a boss.
	/// </summary>
	private bool IsBossEnemy => CurrentEnemy != null && CurrentEnemy.EnemyType == E_EnemyType.Boss;

	#endregion

	protected override void Awake()
	{
		base.Awake();
		// Keeps this object, and with it every manager component, across scene loads; the base
		// Awake runs first.
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The order matters: the managers are set up before the skin and supporter rebuilds read them,
	/// both rebuilds end in RefreshModifiers, and AchievementManager is set up last, after the
	/// damage numbers exist.
	/// </summary>
	public void Init()
	{
		isInit = true;
		ActiveSkillManager.Init();
		ArtifactManager.Init();
		PassiveSkillManager.Init();
		RobotEffectManager.Init();
		StoreItemManager.Init();
		SkinManager.Init();
		InventoryManager.Init();
		QuestManager.Init();
		UpdateSkinsRelatedData();
		UpdateSupporterRelatedData(-1);
		AchievementManager.Init();
	}

	/// <summary>
	/// Builds the stage manager of the mode and brings the skills, skins and supporters up to date
	/// for the scene that starts.
	/// </summary>
	public void UpdateData(E_GameMode mode)
	{
		// Only the first call of a session runs Init; later calls switch the mode and refresh.
		if (!isInit) Init();
		GameMode = mode;
		// Cleared so the damage getters do not keep treating the previous scene's boss as current
		// until GenerateEnemy sets a new enemy.
		CurrentEnemy = null;
		// Each special mode gets its own StageManager subclass whose location comes from that
		// mode's manager; every other mode uses a plain StageManager.
		switch (mode)
		{
			case E_GameMode.Dungeon:
				StageManager = new DungeonStageManager { CurrentLocationId = DungeonManager.CurrentDungeon.locationId };
				break;
			case E_GameMode.ClanDungeon:
				StageManager = new ClanDungeonStageManager { CurrentLocationId = ClanDungeonManager.GetLocationId() };
				break;
			case E_GameMode.Siege:
				StageManager = new BuildingStageManager { CurrentLocationId = SiegeManager.GetLocationId() };
				break;
			default:
				StageManager = new StageManager();
				break;
		}
		// Runs after GameMode and StageManager are set; the two rebuilds each end in
		// RefreshModifiers, so the damage numbers are recomputed twice here.
		ActiveSkillManager.UpdateData();
		UpdateSkinsRelatedData();
		UpdateSupporterRelatedData(-1);
	}

	public void RefreshData(E_EffectType type, int id = -1)
	{
		// Every effect change, whatever its type or id, leads to a full recomputation.
		RefreshModifiers();
	}

	/// <summary>
	/// Recomputes what the levels and modifiers give: the active skills' numbers, every
	/// supporter's damage and the hero's tap, boss and weak point damage.
	/// </summary>
	public void RefreshModifiers()
	{
		foreach (ActiveSkill activeSkill in ActiveSkillManager.ActiveSkills)
		{
			// Power grows linearly and price geometrically per level: initValue 5 with power 2 at
			// level 3 gives 11, and initCost 100 with costModifier 1.5 at level 2 costs floor(225)
			// = 225. Duration and rollback use artifact arrays indexed by skill id, so those
			// arrays need an entry for every id.
			activeSkill.Power = activeSkill.initValue + activeSkill.power * activeSkill.Level;
			activeSkill.Price = Math.Floor(activeSkill.initCost * Math.Pow(activeSkill.costModifier, activeSkill.Level));
			activeSkill.Duration = activeSkill.effectPeroid * (1 + ArtifactManager.ActiveSkillDurationModifiers[activeSkill.id]);
			activeSkill.Rollback = activeSkill.rollbackDuration * (1 - ArtifactManager.ActiveSkillRollbackModifiers[activeSkill.id]);
		}

		// Additive damage bonuses on top of 1, premium adding 1, times the permanent store factor;
		// it scales both supporters and the hero, and with premium as the only bonus and a factor
		// of 1 it is 2.
		double allDamage = (1 + ArtifactManager.TotalDamageModifier + PassiveSkillManager.AllDamageModifier + SkinManager.AllDamageModifier + BuildingManager.TotalDamageModifier
			+ StoreDamageModifier + RobotDamageModifier + (IsPremium ? 1 : 0)) * StoreDamagePermanentModifier;
		// Extra multiplier applied on top of normal damage to get boss damage.
		double bossDamage = 1 + PassiveSkillManager.AllBossDamageModifier;

		// Every supporter gets its damage set, but only those alive and hired add to this sum,
		// which feeds the hero's damage below.
		double supportersDamage = 0;
		foreach (SupporterData supporterData in SupporterManager.SupporterData)
		{
			supporterData.UpdateInfo();
			// allDamage 2, supporter bonuses of 0.5 and GainPoint 4 with a base gain-point
			// modifier of 0.1 give 2 * (1 + 0.5 + 0.4) = 3.8 times base damage.
			double modifier = allDamage * (1 + ArtifactManager.SupporterDamageModifier + PassiveSkillManager.SupporterDamageModifiers[supporterData.id]
				+ BuildingManager.SupportersDamageModifier + supporterData.GainPoint * GameConfig.Instance.baseGainPointDamageModifier);
			// The last argument is the damage the next level would add, scaled by the same
			// modifier: base 100 and next base 120 at 3.8 give 76.
			supporterData.SetDamage(supporterData.BaseDamage * modifier, supporterData.BaseDamage * modifier * bossDamage, (supporterData.NextBaseDamage - supporterData.BaseDamage) * modifier);
			if (supporterData.IsAlive && supporterData.IsAvaliable) supportersDamage += supporterData.Damage;
		}

		heroData.UpdateInfo();
		double tapDamage = allDamage * (1 + ArtifactManager.TapDamageModifier + PassiveSkillManager.TapDamageModifier + SkinManager.TapDamageModifier
			+ ClanSkillManager.TapDamageModifier + ActiveSkillManager.TapDamageModifier);
		// The hero's damage adds a share of the alive supporters' total: base 50 with a tap factor
		// of 2, supporters at 1000 and a share of 0.01 give 100 + 10 = 110.
		double damage = heroData.BaseDamage * tapDamage + supportersDamage * PassiveSkillManager.TapDamageOfSupportersModifier;
		// Three times that damage times its own bonuses, so 110 with no bonus gives 330.
		double weakPointDamage = damage * WeakPointDamageFactor * (1 + ArtifactManager.WeakPointDamageModifier + PassiveSkillManager.WeakPointDamageModifier + ActiveSkillManager.WeakPointDamageModifier);
		heroData.SetDamage(damage, damage * bossDamage, weakPointDamage, (heroData.NextBaseDamage - heroData.BaseDamage) * tapDamage);
	}

	/// <summary>
	/// Passive skills count only for supporters that are hired and alive, so a death or a recovery
	/// rebuilds them.
	/// </summary>
	public void UpdateSupporterRelatedData(int supporterId)
	{
		// Cleared first, so effects come back only from supporters alive and hired now; each adds
		// its first OpenPassiveSkillCount skills from the parallel id and value arrays.
		PassiveSkillManager.Clear();
		foreach (SupporterData supporterData in SupporterManager.SupporterData)
		{
			supporterData.UpdateInfo();
			if (!supporterData.IsAlive || !supporterData.IsAvaliable) continue;
			for (int i = 0; i < supporterData.OpenPassiveSkillCount; i++)
			{
				PassiveSkillManager.AddPassiveEffect(supporterData.passiveSkillIds[i], supporterData.passiveSkillValues[i], supporterData.id);
			}
		}
		// Runs after the passive effects are rebuilt because the damage formulas read them.
		RefreshModifiers();
	}

	/// <summary>
	/// Only the three skins the hero wears give their bonus.
	/// </summary>
	public void UpdateSkinsRelatedData()
	{
		// Cleared, then the head, body and weapon skins are added before the damage refresh reads
		// them.
		SkinManager.Clear();
		SkinManager.AddSkinEffect(heroData.HeadSkinId);
		SkinManager.AddSkinEffect(heroData.BodySkinId);
		SkinManager.AddSkinEffect(heroData.WeaponSkinId);
		RefreshModifiers();
	}

	/// <summary>
	/// Applies the server's scroll levels while no local change is waiting to be synced.
	/// </summary>
	public void SetArtifacts(Response.UserScrolls scrolls)
	{
		// While a local change is waiting, the whole server list is ignored.
		if (!IsScrollsSync) return;
		foreach (Response.Scroll scroll in scrolls.normal)
		{
			// Scroll types past the end of the artifact array are skipped.
			if (scroll.scroll_type < ArtifactManager.Artifacts.Length) ArtifactManager.Artifacts[scroll.scroll_type].Level = scroll.scroll_level;
		}
		foreach (Response.Scroll scroll in scrolls.portal)
		{
			if (scroll.scroll_type < ArtifactManager.SpecialArtifacts.Length) ArtifactManager.SpecialArtifacts[scroll.scroll_type].Level = scroll.scroll_level;
		}
		// ArtifactManager.UpdateData runs before RefreshModifiers, which reads the artifact
		// modifiers.
		ArtifactManager.UpdateData();
		RefreshModifiers();
	}

	#region Enemies and gold

	public Enemy GenerateEnemy(int stage)
	{
		E_EnemyType enemyType = E_EnemyType.Normal;
		int id;
		// A boss comes only when the stage manager reports one and neither pause nor skip is set;
		// choosing one clears IsFailBoss.
		if (StageManager.IsBoss && !IsPauseBoss && !IsSkipBoss)
		{
			bool isEvent = EventManager.CurrentEvent != null && EventManager.CurrentEvent.EventStatus == E_EventStatus.Start;
			// A special boss needs Normal mode, a started event and a stage that is a multiple of
			// 10: stage 20 qualifies, stage 25 gets a plain Boss.
			enemyType = GameMode == E_GameMode.Normal && isEvent && stage % SpecialBossStageStep == 0 ? E_EnemyType.SpecialBoss : E_EnemyType.Boss;
			id = StageManager.GetBossId();
			IsFailBoss = false;
		}
		else if (GameMode == E_GameMode.Normal && UnityEngine.Random.value < ChestChance + ArtifactManager.ChestChanceModifier)
		{
			// The boss branch is checked first, so a chest never replaces a boss; with an artifact
			// bonus of 0.03 the chance is 0.05 + 0.03 = 8%.
			enemyType = E_EnemyType.Chest;
			id = GameConfig.Instance.chestId;
		}
		else
		{
			id = StageManager.GetEnemyId();
		}

		// The decrement runs only while IsFailBoss is true because && short-circuits; with
		// FailEnemyCount 3 the pause lifts on the third enemy generated.
		if (IsFailBoss && --FailEnemyCount <= 0)
		{
			IsFailBoss = false;
			IsPauseBoss = false;
		}
		// A skip lasts one enemy: it is cleared after every generation, whichever branch ran.
		IsSkipBoss = false;

		// Base HP and gold are computed for every type, then scaled by type below.
		double hp = MonsterBaseHp * Math.Pow(MonsterHpGrowth, stage - 1);
		double gold = MonsterGold(stage);
		switch (enemyType)
		{
			case E_EnemyType.Boss:
			case E_EnemyType.SpecialBoss:
				// With no bonus a stage 1 boss has 10 * 5 = 50 HP; the clan skill HP bonus counts
				// only in Dungeon mode.
				hp *= BossHpFactor * (1 + ArtifactManager.BossLifeModifier + BuildingManager.BossLifeModifier + (GameMode == E_GameMode.Dungeon ? (float)ClanSkillManager.DungeonBossHpModifier : 0f));
				gold *= BossGoldFactor * (1 + ArtifactManager.BossGoldModifier + SkinManager.BossGoldModifier);
				break;
			case E_EnemyType.Chest:
				gold *= ChestGoldFactor * (1 + ArtifactManager.ChestGoldModifier + PassiveSkillManager.ChestGoldModifier + SkinManager.ChestGoldModifier);
				break;
			default:
				// A normal enemy in any mode can win this roll and give ten times its gold.
				if (UnityEngine.Random.value < ArtifactManager.BonusGoldChanceModifier) gold *= ChestGoldFactor;
				break;
		}

		// Enemies are reused from ObjectManager by id, so it needs an entry for every enemy, boss
		// and chest id; gold is rounded up once here.
		CurrentEnemy = ObjectManager.Instance.Enemies[id];
		CurrentEnemy.Init(id, enemyType, hp, Math.Ceiling(gold));
		return CurrentEnemy;
	}

	/// <summary>
	/// Gold of one normal enemy of the stage.
	/// </summary>
	private double MonsterGold(int stage)
	{
		// Reads GoldModifier on every call, so a changed bonus takes effect at once.
		return MonsterBaseHp * Math.Pow(MonsterHpGrowth, stage - 1) * MonsterGoldShare * GoldModifier;
	}

	public double TotalStageMonsterGold(int stage)
	{
		// Rounds once for the whole stage: 1.5 gold per enemy with 10 enemies gives 15, where
		// rounding each enemy would give 20.
		return Math.Ceiling(MonsterGold(stage) * GameConfig.Instance.enemyCountInStage);
	}

	public RobotEffect GetRandomRobotEffect()
	{
		Dictionary<int, float> probabilities = new Dictionary<int, float>();
		// Each effect's probability becomes its weight, keyed by id, and the chosen id indexes
		// RobotEffects, so ids must match array positions.
		foreach (RobotEffect robotEffect in RobotEffectManager.RobotEffects) probabilities.Add(robotEffect.id, robotEffect.probability);
		return RobotEffectManager.RobotEffects[Calculation.GetRandomIdInSet(probabilities)];
	}

	public int GetStoreItemPrice(int storeItemId)
	{
		// Every item other than id 5 costs its listed price cut to an int.
		StoreItem storeItem = StoreItemManager.StoreItems[storeItemId];
		// Killing an enemy at once costs more each time it is bought in a session.
		return storeItem.id == 5 ? (int)storeItem.price * (InstaKillMobCount + 1) : (int)storeItem.price;
	}

	public int GetOfflineTimeSeconds()
	{
		// Seconds from the saved offline time to network time, floored at 0 so a saved time later
		// than now gives 0; the cast drops fractions.
		return Mathf.Max(0, (int)(TimeManager.Instance.NetworkDateTime - OfflineTime.ToDateTime()).TotalSeconds);
	}

	/// <summary>
	/// The gold of one normal enemy of the current stage for every OfflineSecondsPerEnemy seconds.
	/// </summary>
	public double CalculateOfflineBonus(int seconds)
	{
		// A fresh StageManager gives the saved normal stage whatever mode runs: at stage 1 with no
		// gold bonus, 3600 seconds give ceil(1.5 * 3600 / 10) = 540.
		return Math.Ceiling(MonsterGold(new StageManager().CurrentStage) * seconds / OfflineSecondsPerEnemy);
	}

	#endregion

	#region Time travel, wipe and progress

	/// <summary>
	/// Fragments a time travel from the current stage gives; a used potion doubles them.
	/// </summary>
	public long GetTimeTravelBonus(bool isUsePotion = false)
	{
		// The stage bonus comes from GameConfig, times the fragment and artifact modifiers.
		double bonus = GameConfig.Instance.GetTimeTravelStageCompletionBonus(new StageManager().CurrentStage) * FragmentModifier * (1 + ArtifactManager.TimeTravelBonusModifier);
		// With a potion the bonus is multiplied by 2, or by 1 when none is left, so asking for one
		// without a potion gives no extra; the result is cut to a long.
		return (long)(bonus * (isUsePotion ? 1 + TimeTravelPotionUseAmount : 1));
	}

	/// <summary>
	/// Starts the run again: gold, hero, supporters, skills, stage and the bonuses of the run are
	/// reset; artifacts, skins and currencies stay.
	/// </summary>
	public void WipeTimeTravel(bool isUsePotion)
	{
		// Spends at most one potion, and none when the count is 0.
		if (isUsePotion) TimeTravelPotion -= TimeTravelPotionUseAmount;
		WipeRun();
		IsTimeTravelling = true;
		// PlayerPrefs.Save writes the reset to disk at once.
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Removes the local game data. isWipeAccount also removes what belongs to the account
	/// (statistics, achievements, premium, purchases and chat); isWipeUser also forgets the signed-in user.
	/// </summary>
	public void WipeAll(bool isWipeAccount, bool isWipeUser = false)
	{
		WipeRun();
		// Chained assignment sets every listed property to 0, each write going to prefs.
		Crystals = Fragments = CachedCrystals = CachedFragments = 0;
		EventPoint = TimeTravelPotion = CachedLikes = CachedEventPoint = CachedTimeTravelPotion = CachedGainPoint = 0;
		foreach (Artifact artifact in ArtifactManager.Artifacts) artifact.Level = 0;
		foreach (Artifact artifact in ArtifactManager.SpecialArtifacts) artifact.Level = 0;
		foreach (SupporterData supporterData in SupporterManager.SupporterData) supporterData.GainPoint = 0;
		foreach (Skin skin in SkinManager.Skins) skin.IsOpen = false;
		foreach (Letter letter in InventoryManager.Letters) letter.Count = 0;
		// The default outfit is skins 0, 1 and 2 for head, body and weapon.
		heroData.HeadSkinId = 0;
		heroData.BodySkinId = 1;
		heroData.WeaponSkinId = 2;
		// The permanent factors go back to 1, their neutral value.
		StoreGoldPermanentModifier = StoreFragmentsPermanentModifier = StoreDamagePermanentModifier = 1f;
		IsGuardianShield = IsTimeTravelling = false;
		// True again, so the next server scroll list is applied.
		IsScrollsSync = true;
		OfflineTime = LastActivityBonusTime = LastDailyRewardTime = 0;
		CollectDailyRewardCount = 0;
		InGameTodayTime = 0;
		OfflineBonusGold = 0;

		if (isWipeAccount)
		{
			ChatController.Instance.Wipe();
			// Resets every writable property of Statistics through reflection;
			// Activator.CreateInstance gives 0 or false for value types, while a reference type
			// needs a parameterless constructor.
			foreach (var property in typeof(Statistics).GetProperties())
			{
				if (property.CanWrite) property.SetValue(null, Activator.CreateInstance(property.PropertyType));
			}
			foreach (Achievement achievement in AchievementManager.Achievements) achievement.Level = achievement.RewardLevel = 0;
			foreach (LimitedReward limitedReward in LimitedRewardManager.LimitedRewards) limitedReward.IsCollected = false;
			IsPremium = IsPremiumAccountPurchased = IsChangeNicknamePurchased = IsNicknameChangedFree = IsClanCreationPurchased = DontShowLeagueButton = false;
			PremiumEndingTime = default;
		}

		if (isWipeUser)
		{
			User.Id = 0;
			User.SessionKey = User.Nickname = User.SocialName = User.SocialType = User.SocialToken = "";
		}

		Init();
		// After Init, which adds the tutorial quests back: an empty list makes the next sync load the quests anew.
		QuestManager.ClearQuests();
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Resets the run state shared by both wipes; it neither saves nor recomputes damage, so
	/// WipeAll runs Init afterwards and WipeTimeTravel only saves.
	/// </summary>
	private void WipeRun()
	{
		Gold = CachedGold = 0;
		heroData.Level = 1;
		foreach (SupporterData supporterData in SupporterManager.SupporterData)
		{
			supporterData.Level = supporterData.EvolveCount = 0;
			supporterData.RecoverDateTime = 0;
			supporterData.IsAlive = supporterData.IsAvaliable = false;
			// Closes every passive skill slot, passiveSkillCount per supporter.
			for (int i = 0; i < GameConfig.Instance.passiveSkillCount; i++) supporterData.SetOpenPassiveSkill(i, false);
		}
		foreach (ActiveSkill activeSkill in ActiveSkillManager.ActiveSkills) activeSkill.Wipe();
		// Back to stage 1, enemy 1, location 0 of the normal mode.
		SetStage(1, 1, 0);
		RobotDamageModifier = DailyRewardGoldModifier = StoreDamageModifier = 0;
		StoreEnemyCountModifier = 0;
		IsPauseBoss = IsSkipBoss = IsFailBoss = false;
	}

	/// <summary>
	/// The stage comes from a fresh StageManager, so it is the normal-mode stage even inside a
	/// dungeon; each array follows its manager's order, which SetProgress reads back by the same
	/// index.
	/// </summary>
	public Progress GetProgress()
	{
		StageManager stageManager = new StageManager();
		SupporterData[] supporters = SupporterManager.SupporterData;
		Achievement[] achievements = AchievementManager.Achievements;
		return new Progress
		{
			gold = Gold,
			heroLevel = heroData.Level,
			stage = stageManager.CurrentStage,
			enemyNumber = stageManager.CurrentEnemyNumber,
			locationId = stageManager.CurrentLocationId,
			highestStage = Statistics.HighestStage,
			headSkinId = heroData.HeadSkinId,
			bodySkinId = heroData.BodySkinId,
			weaponSkinId = heroData.WeaponSkinId,
			supporterLevels = Array.ConvertAll(supporters, supporter => supporter.Level),
			supporterEvolves = Array.ConvertAll(supporters, supporter => supporter.EvolveCount),
			supporterGainPoints = Array.ConvertAll(supporters, supporter => supporter.GainPoint),
			supporterPassiveSkills = Array.ConvertAll(supporters, supporter => supporter.OpenPassiveSkillCount),
			artifactLevels = Array.ConvertAll(ArtifactManager.Artifacts, artifact => artifact.Level),
			specialArtifactLevels = Array.ConvertAll(ArtifactManager.SpecialArtifacts, artifact => artifact.Level),
			activeSkillLevels = Array.ConvertAll(ActiveSkillManager.ActiveSkills, activeSkill => activeSkill.Level),
			achievementLevels = Array.ConvertAll(achievements, achievement => achievement.Level),
			achievementRewardLevels = Array.ConvertAll(achievements, achievement => achievement.RewardLevel),
			openSkins = Array.ConvertAll(SkinManager.Skins, skin => skin.IsOpen),
			storeGoldPermanentModifier = StoreGoldPermanentModifier,
			storeFragmentsPermanentModifier = StoreFragmentsPermanentModifier,
			storeDamagePermanentModifier = StoreDamagePermanentModifier
		};
	}

	/// <summary>
	/// Writes a saved progress over the local data; isRefresh also rebuilds the managers at once,
	/// for callers that do not run Init afterwards.
	/// </summary>
	public void SetProgress(Progress progress, bool isRefresh = false)
	{
		Gold = progress.gold;
		heroData.Level = progress.heroLevel;
		// A stage or enemy number below 1 is raised to 1.
		SetStage(Mathf.Max(1, progress.stage), Mathf.Max(1, progress.enemyNumber), progress.locationId);
		// The highest stage only rises: a save with a lower value leaves the local record.
		Statistics.HighestStage = Mathf.Max(Statistics.HighestStage, progress.highestStage);
		heroData.HeadSkinId = progress.headSkinId;
		heroData.BodySkinId = progress.bodySkinId;
		heroData.WeaponSkinId = progress.weaponSkinId;
		for (int i = 0; i < SupporterManager.SupporterData.Length; i++)
		{
			SupporterData supporterData = SupporterManager.SupporterData[i];
			// At returns the type's default, 0 or false, when the array is null or too short, so a
			// save with fewer entries sets the rest to 0.
			supporterData.Level = At(progress.supporterLevels, i);
			supporterData.EvolveCount = At(progress.supporterEvolves, i);
			supporterData.GainPoint = At(progress.supporterGainPoints, i);
			// Opens the first N slots, N being the saved count: a count of 2 opens slots 0 and 1
			// and closes the others.
			for (int j = 0; j < GameConfig.Instance.passiveSkillCount; j++) supporterData.SetOpenPassiveSkill(j, j < At(progress.supporterPassiveSkills, i));
		}
		for (int i = 0; i < ArtifactManager.Artifacts.Length; i++) ArtifactManager.Artifacts[i].Level = At(progress.artifactLevels, i);
		for (int i = 0; i < ArtifactManager.SpecialArtifacts.Length; i++) ArtifactManager.SpecialArtifacts[i].Level = At(progress.specialArtifactLevels, i);
		for (int i = 0; i < ActiveSkillManager.ActiveSkills.Length; i++) ActiveSkillManager.ActiveSkills[i].Level = At(progress.activeSkillLevels, i);
		for (int i = 0; i < AchievementManager.Achievements.Length; i++)
		{
			AchievementManager.Achievements[i].Level = At(progress.achievementLevels, i);
			AchievementManager.Achievements[i].RewardLevel = At(progress.achievementRewardLevels, i);
		}
		for (int i = 0; i < SkinManager.Skins.Length; i++) SkinManager.Skins[i].IsOpen = At(progress.openSkins, i);
		StoreGoldPermanentModifier = progress.storeGoldPermanentModifier;
		StoreFragmentsPermanentModifier = progress.storeFragmentsPermanentModifier;
		StoreDamagePermanentModifier = progress.storeDamagePermanentModifier;
		PlayerPrefs.Save();
		// The data is saved before Init rebuilds the managers from it.
		if (isRefresh) Init();
	}

	#endregion

	/// <summary>
	/// Writes the normal mode's saved stage whatever mode is running.
	/// </summary>
	private static void SetStage(int stage, int enemyNumber, int locationId)
	{
		// The instance is dropped on return, so its properties must store what they are given.
		StageManager stageManager = new StageManager();
		stageManager.CurrentStage = stage;
		stageManager.CurrentEnemyNumber = enemyNumber;
		stageManager.CurrentLocationId = locationId;
	}

	private static T At<T>(T[] values, int index)
	{
		// Callers pass loop indexes starting at 0.
		return values != null && index < values.Length ? values[index] : default;
	}

	private static double GetDouble(string key, double defaultValue)
	{
		// Invariant culture with NumberStyles.Float parses the round-trip text on any device
		// locale; text that does not parse gives defaultValue.
		return double.TryParse(ObscuredPrefs.GetString(key), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : defaultValue;
	}

	private static void SetDouble(string key, double value)
	{
		// The "R" format round-trips, so parsing returns the same double: 0.1 is stored as 0.1 and
		// a large gold value as 1E+20.
		ObscuredPrefs.SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
	}
}
