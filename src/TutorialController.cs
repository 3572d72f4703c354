using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the basic tutorial and then the tutorial quests. The basic tutorial is a row of steps; a
/// step ends when the player has done what its hint says:
/// 0 kill an enemy, 1 pick up gold, 2 upgrade the hero, 3 hire a supporter, 4 meet the boss,
/// 5 hit a weak point (they appear from this step), 6 beat the boss, 7 tap the robot (it appears
/// from this step), 8 learn an active skill, 9 use an active skill.
/// After that the tutorial quests of QuestManager are handed out until all are rewarded. The step
/// and both stages are saved, so a restart goes on where it stopped. onTutorialComplete is raised
/// at the end of each stage.
/// </summary>
public class TutorialController : SingletonMonoBehaviour<TutorialController>
{
    public static event Action onTutorialComplete;

    private const int stepCount = 10;

    [SerializeField] private UiPoint uiPoint;
    [SerializeField] private Text hintText;

    private bool isStarted;

    public static bool IsCompleteBasicTutorial
    {
        get => ObscuredPrefs.GetBool("tutorial_basic_complete", false);
        set => ObscuredPrefs.SetBool("tutorial_basic_complete", value);
    }

    public static bool IsCompleteTutorialQuests
    {
        get => ObscuredPrefs.GetBool("tutorial_quests_complete", false);
        set => ObscuredPrefs.SetBool("tutorial_quests_complete", value);
    }

    public static bool IsTutorialComplete => IsCompleteBasicTutorial && IsCompleteTutorialQuests;

    public static int Step
    {
        get => ObscuredPrefs.GetInt("tutorial_step", 0);
        private set => ObscuredPrefs.SetInt("tutorial_step", value);
    }

    /// <summary>
    /// Called on every network start of the game scene, so it only goes on with what is left.
    /// </summary>
    public void Init()
    {
        isStarted = true;
        if (!IsCompleteBasicTutorial)
        {
            InterfaceController.Instance.SetButtonState(true);
            ShowStep();
        }
        else if (!IsCompleteTutorialQuests)
        {
            SingletonResources<DataCenter>.Instance.QuestManager.Init();
        }
    }

    public void DestroyTutorial()
    {
        Destroy(gameObject);
    }

    private void Update()
    {
        if (!isStarted || IsTutorialComplete)
        {
            return;
        }

        if (!IsCompleteBasicTutorial)
        {
            if (IsStepDone(Step))
            {
                NextStep();
            }
        }
        // Rewarded tutorial quests leave the list, so an empty list means they are all done.
        else if (!SingletonResources<DataCenter>.Instance.QuestManager.CurrentQuests.Exists(quest => quest.isTutorial))
        {
            IsCompleteTutorialQuests = true;
            PlayerPrefs.Save();
            onTutorialComplete?.Invoke();
        }
    }

    private void NextStep()
    {
        Step++;
        if (Step < stepCount)
        {
            ShowStep();
            return;
        }

        IsCompleteBasicTutorial = true;
        PlayerPrefs.Save();
        uiPoint.Hide();
        hintText.gameObject.SetActive(false);
        InterfaceController.Instance.SetButtonState(false);
        InterfaceController.Instance.QuestButton.gameObject.SetActive(true);
        SingletonResources<DataCenter>.Instance.QuestManager.Init();
        onTutorialComplete?.Invoke();
    }

    private void ShowStep()
    {
        hintText.gameObject.SetActive(true);
        hintText.text = Localization.Instance.Get("tutorial_step_" + Step);

        switch (Step)
        {
            case 0:
            case 4:
            case 6:
                // Attack the enemy.
                uiPoint.ShowSwipe(Vector2.zero);
                break;
            case 1:
                // Drops fall around the enemy.
                uiPoint.ShowClickWorldPosition(SingletonScriptableObject<GameConfig>.Instance.enemyPosition);
                break;
            case 7:
                SingletonMonoBehaviour<ObjectManager>.Instance.Robot.Show();
                uiPoint.ShowClickWorldPosition(SingletonMonoBehaviour<ObjectManager>.Instance.Robot.GetPosition());
                break;
            default:
                uiPoint.Hide();
                break;
        }
    }

    /// <summary>
    /// Each check also holds once the player is past it, so a step done early ends at once.
    /// </summary>
    private bool IsStepDone(int step)
    {
        DataCenter dataCenter = SingletonResources<DataCenter>.Instance;
        switch (step)
        {
            case 0:
                return Statistics.KilledEnemy > 0;
            case 1:
                return Statistics.CollectedGold > 0;
            case 2:
                return dataCenter.HeroData.Level > 1;
            case 3:
                return Statistics.LevelUpSupporters > 0;
            case 4:
                return Statistics.KilledBoss > 0 || dataCenter.CurrentEnemy.EnemyType == E_EnemyType.Boss;
            case 5:
                return Statistics.WeakPointHit > 0;
            case 6:
                return Statistics.KilledBoss > 0;
            case 7:
                return Statistics.CollectedRobotBonus > 0;
            case 8:
                return Array.Exists(dataCenter.ActiveSkillManager.ActiveSkills, skill => skill.Level > 0);
            default:
                return Statistics.UsedSkills > 0;
        }
    }
}
