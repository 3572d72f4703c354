/*
 * Runs one dungeon session. Start loads dungeon data and shows the first enemy. Per-frame input
 * turns taps and drags into attacks on the current enemy. The enemy's callbacks then move the run
 * forward: each hide makes the next enemy, and a boss kill moves to the next stage. EndDungeon
 * works out how many stages were cleared. From that it either opens a portal scroll through the
 * network or pays out crystals and shows the reward window. The boss timeout path can offer a
 * rewarded ad to restart the timer, up to a configured count per run.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public class DungeonController : SingletonMonoBehaviour<DungeonController>
{
	//===========================================Events
	public static event System.Action onDungeonEnter;
	public static event System.Action onDungeonCompleted;


	[SerializeField] private InputTrail inputTrail;
	[SerializeField] private InputController inputController;
	[SerializeField] private WeakPointGenerator weakPointGenerator;

	[Space]
	[SerializeField] private UiChatTabs uiChatTabs;
	[SerializeField] private UiStageInfoView uiStageInfoView;
	[SerializeField] private UiEnemyInfoView uiEnemyInfoView;

	[SerializeField] private Text totalDPSText;

	[Space]
	[SerializeField] private GameObject bossInscriptionPrefab;
	[SerializeField] private GameObject victoryInscriptionPrefab;
	[SerializeField] private GameObject fallInscriptionPrefab;

	[SerializeField] private GameObject digitFlyPrefab;


	//===========================================Network
	private bool isCrystalsSent;

	//===========================================Others
	private float attackFactor = 0;
	/// <summary>
	/// Damage dealt since the last once-per-second tick. UpdateEverySecond shows it and clears it,
	/// so the label shows damage from the last second.
	/// </summary>
	private double totalDPS = 0;

	//===========================================MonoBehaviour
	private void OnEnable()
	{
		TimeManager.onEverySecondUpdate += UpdateEverySecond;
	}

	private void OnDisable()
	{
		TimeManager.onEverySecondUpdate -= UpdateEverySecond;
	}

	/// <summary>
	/// Runs from TimeManager.onEverySecondUpdate, which is only subscribed while this component is
	/// enabled.
	/// </summary>
	private void UpdateEverySecond()
	{
		totalDPSText.text = totalDPS.ToDecimalDisplay();
		totalDPS = 0;
	}

	protected override void Awake()
	{
		base.Awake();

		// The crypto key is applied here only when no SceneController instance exists.
		if(SceneController.Instance == null)
		{
			CryptoController.ApplyPrefsCryptoKey();
		}
	}

	private void Start()
	{
		// DataCenter and ObjectManager are set to Dungeon mode before anything reads CurrentStage
		// or builds an enemy.
		DataCenter.Instance.UpdateData(E_GameMode.Dungeon);
		ObjectManager.Instance.Init(E_GameMode.Dungeon);

		QuestController.Instance.SubscribeQuestsDungeon();

		inputTrail.SetStage(DataCenter.Instance.StageManager.CurrentStage);
		uiChatTabs.Init();
		ChatController.Instance.Init();

		GenerateEnemy();

		onDungeonEnter?.Invoke();
		uiStageInfoView.SetStage($"{DataCenter.Instance.StageManager.CurrentStage}/{SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount}");

		AudioManager.Instance.PlayMusic("Main");
	}

	private void Update()
	{
		if(inputController.IsPress)
		{
			// A zero direction makes RaycastAll report the colliders under the touch point.
			var raycastHit = Physics2D.RaycastAll(inputController.WorldPosition, Vector2.zero);
			if(inputController.IsTap)
			{
				if(raycastHit.Length > 0)
				{
					// Only the first hit is checked. A weak point under the finger gets a
					// weak-point attack, and anything else (or nothing) gets a normal tap.
					if(raycastHit[0].collider.CompareTag("WeakPoint"))
					{
						WeakPointAttack();
					}
					else
					{
						TapAttack();
					}
				}
				else
				{
					TapAttack();
				}

			}
		}

		// attackFactor counts seconds and resets each time it passes 1 / slashAttackMax. For
		// example, slashAttackMax 10 gives one drag attack about every 0.1 s. The timer runs and
		// resets even when no drag is happening.
		attackFactor += Time.deltaTime;
		if(attackFactor > 1f / SingletonScriptableObject<GameConfig>.Instance.slashAttackMax)
		{
			attackFactor = 0;
			if(inputController.IsDrag)
			{
				TapAttack();
			}
		}
	}


	//===========================================Game Logic
	private void TapAttack()
	{
		var attackType = E_AttackType.Normal;
		var criticalModifier = DataCenter.Instance.CriticalDamageModifierRandom;
		// A random modifier above 1 marks the hit as critical. The damage is the hero's current
		// damage times that modifier either way.
		if(criticalModifier > 1)
		{
			attackType = E_AttackType.Critical;
		}

		DataCenter.Instance.CurrentEnemy.Attacked(DataCenter.Instance.CurrentHeroDamage * criticalModifier, attackType);
		ObjectManager.Instance.Hero.PlayAttack();
	}

	private void WeakPointAttack()
	{
		AudioManager.Instance.PlaySound("WeakPointAttack");
		weakPointGenerator.HideWeakPoint();
		DataCenter.Instance.CurrentEnemy.Attacked(DataCenter.Instance.HeroData.WeakPointDamage * DataCenter.Instance.CriticalDamageModifierRandom, E_AttackType.WeakPoint);
	}

	private void EndDungeon()
	{
		inputController.IsEnabled = false;

		var currentDungeon = DataCenter.Instance.DungeonManager.CurrentDungeon;
		// The stage counter is one past the last cleared stage. On a final boss kill, NextStage
		// runs first: with 10 stages, CurrentStage becomes 11, so stageComplete is 10. Leaving
		// during stage 1 gives 0, which loads the menu with no reward.
		var stageComplete = DataCenter.Instance.StageManager.CurrentStage - 1;
		if(stageComplete > 0)
		{
			// A scroll roll happens only on a full clear while this dungeon's special artifact is
			// still level 0. Otherwise the crystal reward is paid.
			if(DataCenter.Instance.ArtifactManager.SpecialArtifacts[currentDungeon.id].Level == 0 &&
				stageComplete == SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount)
			{
				// Random.value is in [0, 1], so a drop chance of 0.25 succeeds about a quarter of
				// the time. On a miss, crystals are paid instead.
				if(Random.value <= SingletonScriptableObject<GameConfig>.Instance.dungeonScrollDropChance[currentDungeon.id])
				{
					SyncScroll(currentDungeon.id);
				}
				else
				{
					StartCoroutine(QuitingFromDungeon(stageComplete));
				}
			}
			else
			{
				StartCoroutine(QuitingFromDungeon(stageComplete));
			}
		}
		else
		{
			SceneController.Instance.LoadScene("Scenes/DungeonMenuScene");
		}
	}

	/// <summary>
	/// Pays the same crystals as QuitingFromDungeon, but starts the currency sync without waiting
	/// and shows the reward window at once.
	/// </summary>
	public void QuitFromDungeon(int stageComplete)
	{
		// The reward is split evenly per stage and multiplied by the stages cleared. For example,
		// a reward of 100 over 10 stages with 7 cleared gives 10 * 7 = 70.
		var value = ((int)DataCenter.Instance.DungeonManager.CurrentDungeon.reward / SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount) * stageComplete;
		Statistics.CollectedCrystals += value;
		DataCenter.Instance.Crystals += value;

		if(stageComplete == SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount)
		{
			onDungeonCompleted?.Invoke();
		}

		PlayerPrefs.Save();

		StartCoroutine(ChangeCurrency(0, value));

		var window = WindowManager.Instance.GetWindow<DungeonRewardWindow>();
		window.onClickGetButton = () => { SceneController.Instance.LoadScene("Scenes/DungeonMenuScene"); };
		window.Show(stageComplete, value, false);
	}

	/// <summary>
	/// The scroll path grants no crystals. After the server succeeds, the artifact is set to level
	/// 1. The reward window then gets the scroll id in place of a crystal amount, with the flag set
	/// to true.
	/// </summary>
	private void SyncScroll(int scrollId)
	{
		NetworkController.Instance.OpenPortalScroll(
		scrollId,
		() =>
		{
			//Success
			var stageComplete = DataCenter.Instance.StageManager.CurrentStage - 1;

			// The artifact level must change before the damage modifiers and AllDamage data are
			// recomputed, so the new artifact counts.
			var artifact = DataCenter.Instance.ArtifactManager.SpecialArtifacts[scrollId];
			artifact.Level = 1;
			DataCenter.Instance.ArtifactManager.UpdateSpecialParams(artifact);
			DataCenter.Instance.ArtifactManager.UpdateTotalDamageModifier();
			DataCenter.Instance.RefreshData(E_EffectType.AllDamage);

			if(stageComplete == SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount)
			{
				onDungeonCompleted?.Invoke();
			}

			var window = WindowManager.Instance.GetWindow<DungeonRewardWindow>();
			window.onClickGetButton = () => { SceneController.Instance.LoadScene("Scenes/DungeonMenuScene"); };
			window.Show(stageComplete, scrollId, true);
		},
		(code, message) =>
		{
			//Fail
			var window = WindowManager.Instance.GetWindow<MessageWindow>();
			// Pressing OK on the error message calls SyncScroll again with the same id. This
			// repeats until the server succeeds.
			window.onClickOkButton = () =>
			{
				SyncScroll(scrollId);
				window.Hide();
			};

			window.Show(Localization.Instance.Get("error_" + code), true);
		});
	}

	/// <summary>
	/// Crystals are added locally and saved before the server call. The reward window opens only
	/// after ChangeCurrency finishes.
	/// </summary>
	private IEnumerator QuitingFromDungeon(int stage)
	{
		var value = ((int)DataCenter.Instance.DungeonManager.CurrentDungeon.reward / SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount) * stage;
		Statistics.CollectedCrystals += value;
		DataCenter.Instance.Crystals += value;

		if(stage == SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount)
		{
			onDungeonCompleted?.Invoke();
		}

		PlayerPrefs.Save();

		// Here 0 is passed as the currency type to NetworkController.ChangeCurrency.
		yield return ChangeCurrency(0, value);

		var window = WindowManager.Instance.GetWindow<DungeonRewardWindow>();
		window.onClickGetButton = () => { SceneController.Instance.LoadScene("Scenes/DungeonMenuScene"); };
		window.Show(stage, value, false);
	}


	//===========================================Network
	private IEnumerator ChangeCurrency(int type, double value)
	{
		// On failure, OK starts a fresh ChangeCurrency coroutine. The first coroutine keeps
		// waiting below and finishes once any retry sets isCrystalsSent.
		var www = NetworkController.Instance.ChangeCurrency(type, value, () => { isCrystalsSent = true; }, (code, message) =>
		{
			var window = WindowManager.Instance.GetWindow<MessageWindow>();
			window.onClickOkButton = () =>
			{
				StartCoroutine(ChangeCurrency(type, value));
				window.Hide();
			};

			window.Show(Localization.Instance.Get("error_" + code), true);
		});

		// The wait has two steps: first for the request to finish, then for the success callback
		// to set the flag. A failed request leaves the loop waiting on the flag.
		while(!www.isDone)
		{
			yield return null;
		}

		while(!isCrystalsSent)
		{
			yield return null;
		}
	}

	private void GenerateEnemy()
	{
		// The enemy's level comes from the dungeon stage manager, so StageManager must be a
		// DungeonStageManager here. The callbacks hooked below drive the whole enemy and stage
		// loop.
		var enemy = DataCenter.Instance.GenerateEnemy((DataCenter.Instance.StageManager as DungeonStageManager).GetEnemyStage());

		enemy.onShow = OnEnemyShow;
		enemy.onAttacked = OnEnemyAttacked;
		enemy.onBossTimerUpdate = OnBossTimerUpdate;
		enemy.onBossTimerComplete = OnBossTimerComplete;
		enemy.onDead = OnEnemyDead;
		enemy.onHide = OnEnemyHide;

		enemy.Show();

		// Bosses get the boss inscription and the pause-boss button. Other enemies hide that
		// button.
		if(enemy.EnemyType == E_EnemyType.Boss)
		{
			ObjectPool.Spawn(bossInscriptionPrefab, SingletonScriptableObject<GameConfig>.Instance.inscriptionPosition);
			uiStageInfoView.ShowPauseBossButton();
		}
		else
		{
			uiStageInfoView.HideBossButton();
		}

		uiStageInfoView.SetEnemy(DataCenter.Instance.StageManager.CurrentEnemyNumber, DataCenter.Instance.StageManager.EnemyCountInStage);
		uiEnemyInfoView.SetName(enemy.Name);
		uiEnemyInfoView.SetHp(enemy.Hp, enemy.TotalHp);
		uiEnemyInfoView.HideTimer();
	}

	private void OnEnemyShow()
	{
		if(DataCenter.Instance.CurrentEnemy.EnemyType == E_EnemyType.Boss)
		{
			AudioManager.Instance.PlaySound("BossShow");
			uiEnemyInfoView.ShowTimer();
		}

		uiEnemyInfoView.Show();
	}

	/// <summary>
	/// Normal, critical and weak-point hits all add to the per-second damage and differ only in
	/// popup colour. Other attack types add nothing but still refresh the HP bar.
	/// </summary>
	private void OnEnemyAttacked(double damage, E_AttackType attackType)
	{
		if(attackType == E_AttackType.Normal)
		{
			totalDPS += damage;

			if(GameSettings.FlyingTextPopUp)
			{
				ShowDigitFly(damage.ToDecimalDisplay(), SingletonScriptableObject<GameConfig>.Instance.digitHeroPosition, SingletonScriptableObject<GameConfig>.Instance.digitDamageColor, true);
			}
		}

		if(attackType == E_AttackType.Critical || attackType == E_AttackType.WeakPoint)
		{
			totalDPS += damage;

			if(GameSettings.FlyingTextPopUp)
			{
				ShowDigitFly(damage.ToDecimalDisplay(), SingletonScriptableObject<GameConfig>.Instance.digitHeroPosition, SingletonScriptableObject<GameConfig>.Instance.digitCriticalColor, true);
			}
		}

		uiEnemyInfoView.SetHp(DataCenter.Instance.CurrentEnemy.Hp, DataCenter.Instance.CurrentEnemy.TotalHp);
	}

	private void OnBossTimerUpdate(float time, float duration)
	{
		uiEnemyInfoView.SetTime(time, duration);
		uiStageInfoView.SetBossTime(time);
	}

	private void OnBossTimerComplete()
	{
		FailToKillBoss();
	}

	private void OnEnemyDead()
	{
		var enemy = DataCenter.Instance.CurrentEnemy;

		uiEnemyInfoView.Hide();

		if(enemy.EnemyType == E_EnemyType.Boss)
		{
			AudioManager.Instance.PlaySound("BossDead");
		}
	}

	/// <summary>
	/// Called when the enemy leaves the screen. Its status decides whether the run moves on or the
	/// same slot is filled again.
	/// </summary>
	private void OnEnemyHide()
	{
		if(DataCenter.Instance.CurrentEnemy.EnemyStatus == E_EnemyStatus.Dead)
		{
			if(DataCenter.Instance.CurrentEnemy.EnemyType == E_EnemyType.Boss)
			{
				// A boss kill on the last stage advances the counter and then ends the run. The
				// counter must move first so EndDungeon counts this stage as cleared.
				if(DataCenter.Instance.StageManager.CurrentStage >= SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount)
				{
					NextStage();
					EndDungeon();
				}
				else
				{
					NextStage();
					GenerateEnemy();
				}

				return;
			}

			// A normal kill moves to the next enemy slot in the same stage.
			DataCenter.Instance.StageManager.CurrentEnemyNumber += 1;
			GenerateEnemy();
		}
		else
		{
			// An enemy hidden while not dead is replaced without moving the enemy number or the
			// stage.
			GenerateEnemy();
		}
	}

	private void FailToKillBoss()
	{
		AudioManager.Instance.PlaySound("BossFail");
		ObjectPool.Spawn(fallInscriptionPrefab, SingletonScriptableObject<GameConfig>.Instance.inscriptionPosition);

		// The ad offer appears only while AdsUsedCount is below dungeonAdsMax and an ad is ready.
		// Otherwise the run ends at once.
		if(DungeonManager.AdsUsedCount < SingletonScriptableObject<GameConfig>.Instance.dungeonAdsMax && AdsController.Instance.IsReady() == true)
		{
			var window = WindowManager.Instance.GetWindow<MessageWindow>();

			// Time stops only after the prompt finishes animating in. Cancel and both ad outcomes
			// set the time scale back to 1.
			window.onEndShowAnimation = () => { Time.timeScale = 0; };
			window.onClickCancelButton = () =>
			{
				Time.timeScale = 1;
				window.Hide();
				EndDungeon();
			};
			window.onClickOkButton = () =>
			{
				window.Hide();

				System.Action<bool> callback = (bool value) =>
				{
					// The boss timer restarts only when the ad succeeds; it restarts again after
					// the ad counter goes up.
					if(value == true)
					{
						DataCenter.Instance.CurrentEnemy.BossTimerRestart();
					}

					if(value == true)
					{
						Time.timeScale = 1;
						// A watched ad uses up one of the run's allowed retries.
						DungeonManager.AdsUsedCount++;
						DataCenter.Instance.CurrentEnemy.BossTimerRestart();
					}
					else
					{
						Time.timeScale = 1;
						EndDungeon();
					}
				};

				AdsController.Instance.ShowVideo(callback);
			};

			// The message shows the retries left, for example max 3 with 1 used gives 2.
			window.Show(string.Format(Localization.Instance.Get("msg_dungeon_ads"), SingletonScriptableObject<GameConfig>.Instance.dungeonAdsMax - DungeonManager.AdsUsedCount), true);
		}
		else
		{
			EndDungeon();
		}
	}

	/// <summary>
	/// Moves the stage manager forward and updates the stage label as current/total.
	/// </summary>
	private void NextStage()
	{
		DataCenter.Instance.StageManager.NextStage();
		uiStageInfoView.SetStage($"{DataCenter.Instance.StageManager.CurrentStage}/{SingletonScriptableObject<GameConfig>.Instance.dungeonStageCount}");
	}


	/// <summary>
	/// Takes a pooled popup and plays the text from fromPosition. isScatter is passed straight to
	/// TextFly.Play.
	/// </summary>
	public void ShowDigitFly(string text, Vector3 fromPosition, Color color, bool isScatter = false)
	{
		var textFly = ObjectPool.Spawn(digitFlyPrefab).GetComponent<TextFly>();
		textFly.Play(text, fromPosition, color, isScatter);
	}

	/// <summary>
	/// Asks for confirmation first. Only OK ends the run, through the same EndDungeon reward logic.
	/// </summary>
	public void OnClickExitButton()
	{
		AudioManager.Instance.PlaySound("Click");

		var window = WindowManager.Instance.GetWindow<MessageWindow>();
		window.onClickOkButton = () =>
		{
			window.Hide();
			EndDungeon();
		};
		window.onClickCancelButton = () => { window.Hide(); };
		window.Show(Localization.Instance.Get("msg_dungeon_exit"), true);
	}
}
