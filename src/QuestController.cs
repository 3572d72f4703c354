/*
 * Turns gameplay events into quest progress: each handler calls QuestManager.UpdateQuestValue, or
 * UpdateQuestByItem for items, with a quest type and an amount. The object is a singleton kept
 * across scene loads. Subscriptions come in four groups (game, dungeon, clan dungeon, siege), each
 * guarded by its own flag so repeated calls never attach a handler twice, which would count
 * progress twice. No method here unsubscribes, so the handlers stay attached as long as the static
 * events hold them. Several handlers update a normal quest type and its Large counterpart with the
 * same amount.
 */
using UnityEngine;

public class QuestController : SingletonMonoBehaviour<QuestController>
{
    /// <summary>
    /// One flag per subscription group, set after that group's handlers are attached.
    /// </summary>
    private bool isGameQuestSubed;
    private bool isSiegeQuestSubed;
    private bool isClanDungeonSubed;
    private bool isDungeonSubed;

    #region MonoBehaviour functions

    protected override void Awake()
    {
        base.Awake();

        // Kept across scene loads, so the flags and the attached handlers survive with the object.
        DontDestroyOnLoad(gameObject);
    }

    #endregion
    
    public void SubscribeQuestsGame()
    {
        if (isGameQuestSubed)
            return;

        GameController.onQuestItemCollecting += CollectingQuestItem;
        GameController.onBuyingFragments += BuyingFragments;
        GameController.onBuyArtifact += BuyingArtifact;
        // Both stage handlers run on every stage change: ReachingStage passes the stage number and
        // CompleteLevels counts one level.
        GameController.onStageChanged += ReachingStage;
        GameController.onStageChanged += CompleteLevels;
        GameController.onTimeTravelProcess += OnTimeTravelProcess;
        GameController.onArtifactDamageModifierChanged += TotalDpsChanging;
        GameController.onEventCompleted += JoiningEvent;
        GameController.onUseActiveSkill += UseActiveSkill;
        GameController.onClickWeakPoint += UseWeakPoint;
        GameController.onSupporterUpgrade += SupporterUpgrade;
        GameController.onEventRankReceived += EnterTopRanks;
        // EnterTopRanks is attached to two sources, and both feed the same quest type with the
        // reported rank.
        EventWindow.onReceiveCurrentRank += EnterTopRanks;

        isGameQuestSubed = true;
    }

    public void SubscribeQuestsDungeon()
    {
        if (isDungeonSubed)
            return;

        DungeonController.onDungeonEnter += EnteringDungeon;
        DungeonController.onDungeonCompleted += CompletingDungeon;

        isDungeonSubed = true;
    }

    public void SubscribeQuestClanDungeon()
    {
        if (isClanDungeonSubed)
            return;

        ClanDungeonController.onClanDungeonComplete += ClanDungeonComplete;

        isClanDungeonSubed = true;
    }

    public void SubscribeQuestSiege()
    {
        if (isSiegeQuestSubed)
            return;

        SiegeController.onAllianceHelp += AllianceHelp;
        SiegeController.onSiegeDamageDeal += SiegeDealDamage;
        SiegeController.onSiegeAttackComplete += SiegeCompeleAttack;

        isSiegeQuestSubed = true;
    }

    private void CollectingQuestItem(int id)
    {
        Debug.Log("Collecting item " + id);
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestByItem(id);
    }

    private void BuyingFragments(double value)
    {
        // The event's value is ignored; every purchase counts as 1.
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.BuyFragments, 1);
    }

    private void BuyingArtifact(int id)
    {
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.BuyScrolls, 1);
    }

    private void ReachingStage(int stage)
    {
        // Passes the stage number itself rather than an increment; reaching stage 40 passes 40.
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.ReachLevel, stage);
    }

    private void OnTimeTravelProcess()
    {
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.DoTimeTravel, 1);
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.LargeDoTimeTravel, 1);
    }

    private void TotalDpsChanging()
    {
        // Passes the current total modifier scaled by 100, not an increment; a TotalDamageModifier
        // of 1.25 passes 125.
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.UpgradeDps, (float)SingletonResources<DataCenter>.Instance.ArtifactManager.TotalDamageModifier * 100f);
    }

    private void JoiningEvent()
    {
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.EnterEvent, 1);
    }

    private void EnteringDungeon()
    {
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.EnterDungeon, 1);
    }

    private void CompletingDungeon()
    {
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.CompleteDungeon, 1);
    }

    private void ClanDungeonComplete()
    {
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.CompleteClanDungeon, 1);
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.LargeCompleteClanDungeon, 1);
    }

    private void UseActiveSkill(int id)
    {
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.UseActiveSkills, 1);
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.LargeUseActiveSkills, 1);
    }

    private void AllianceHelp()
    {
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.HelpAlliance, 1);
    }

    private void SiegeDealDamage(double value)
    {
        // Passes the damage dealt, so this quest type advances by amount rather than by count.
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.SiegeDealDamage, value);
    }

    private void SiegeCompeleAttack()
    {
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.SiegeCompleteAttacks, 1);
    }

    private void CompleteLevels(int stage)
    {
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.CompleteLevels, 1);
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.LargeCompleteLevels, 1);
    }

    private void SupporterUpgrade(int levelsCount)
    {
        // One upgrade event can cover several levels; upgrading 10 levels at once passes 10 to
        // both quest types.
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.UpgradeSupporters, levelsCount);
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.LargeUpgradeSupporters, levelsCount);
    }

    private void UseWeakPoint()
    {
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.UseWeakPoints, 1);
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.LargeUseWeakPoints, 1);
    }

    private void EnterTopRanks(int rank)
    {
        // Passes the rank as the value; the quest manager decides what counts as reaching the top.
        SingletonResources<DataCenter>.Instance.QuestManager.UpdateQuestValue(E_QuestType.EnterTop100Event, rank);
    }
}
