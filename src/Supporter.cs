/*
 * Animates one supporter unit tied to a SupporterData through SetSupporterData. That call must
 * come before Show, Idle, Recover or OnDisable, which all dereference the data. Attacks loop
 * through animation events: OnEndAttackAnimation picks the next attack clip, and OnAttackAnimation
 * raises onAttack with the supporter id and its boss or normal damage. Show marks the unit alive,
 * may raise the highest supporter id, and either resumes a death period still running or starts
 * attacking. Die starts the data's dead timer, and Recover clears it and restarts the attack loop.
 */
using System;
using UnityEngine;

public class Supporter : MonoBehaviour
{
    [SerializeField] private Animator animator;

    private SpriteRenderer[] spriteRenderers;
    private SupporterData supporterData;

    /// <summary>
    /// Raised with the supporter id and the damage for the current enemy.
    /// </summary>
    public event Action<int, double> onAttack;

    private int idleHash = Animator.StringToHash("IdleAnimation");
    private int attack1Hash = Animator.StringToHash("Attack1Animation");
    private int attack2Hash = Animator.StringToHash("Attack2Animation");
    private int dieHash = Animator.StringToHash("DieAnimation");

    public void SetSupporterData(SupporterData data)
    {
        supporterData = data;
    }

    #region MonoBehaviour functions

    private void OnDisable()
    {
        // Detaches the data's OnDeadUpdate from the per-tick event when the object is disabled;
        // removing a handler that is not attached does nothing.
        TimeManager.onTimeHightUpdate -= supporterData.OnDeadUpdate;
    }

    public void Awake()
    {
        // Includes inactive children, so parts hidden at start are also tinted and layered.
        spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);

        int layerId = SortingLayer.NameToID("Supporter");

        foreach (var spriteRend in spriteRenderers)
        {
            spriteRend.sortingLayerID = layerId;
        }
    }

    #endregion

    public void Show()
    {
        supporterData.IsAlive = true;
        supporterData.IsAvaliable = true;
        gameObject.SetActive(true);

        // Update hightest unlocked supporter
        if (SingletonResources<DataCenter>.Instance.SupporterManager.HighestSupporterId < supporterData.id)
        {
            // A new highest supporter also rebuilds the background platforms; showing a lower
            // supporter again changes neither.
            SingletonResources<DataCenter>.Instance.SupporterManager.HighestSupporterId = supporterData.id;

            //update back platform
            SingletonMonoBehaviour<ObjectManager>.Instance.UpdateBackgroundPlatforms();
        }

        // Check time recover
        if (supporterData.RecoverDateTime > SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks)
            Die(SystemExtensions.ToSeconds(supporterData.RecoverDateTime - SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks));
        else
        {
            // Reached when RecoverDateTime is not after the current network ticks. Otherwise the
            // remaining ticks, converted by ToSeconds, went to Die and the death state resumed.
            supporterData.RecoverDateTime = 0;
            OnEndAttackAnimation();
        }
    }

    public void Die(float deadTime)
    {
        supporterData.StartDeadTimer(deadTime);
        animator.Play(dieHash, -1, 0f);
        animator.Update(0f);
    }

    public void Idle()
    {
        TimeManager.onTimeHightUpdate -= supporterData.OnDeadUpdate;

        // A dead supporter keeps its death pose; only a living one returns to idle.
        if (supporterData.IsAlive)
        {
            animator.Play(idleHash, -1, 0f);
            animator.Update(0f);
        }
    }

    public void Recover()
    {
        supporterData.IsAlive = true;
        supporterData.RecoverDateTime = 0;

        // Undoes the disabled tint that OnEndDieAnimation applied.
        SetSpriteColor(SingletonScriptableObject<GameConfig>.Instance.iconActiveColor);

        TimeManager.onTimeHightUpdate -= supporterData.OnDeadUpdate;

        OnEndAttackAnimation();
    }

    private void SetSpriteColor(Color color)
    {
        foreach (var spriteRend in spriteRenderers)
            spriteRend.color = color;
    }

    #region Animidation event
    
    public void OnEndAttackAnimation()
    {
        // Random.value above 0.7 picks the second attack, so it plays about 30% of the time and
        // the first about 70%.
        animator.Play(UnityEngine.Random.value > 0.7f ? attack2Hash : attack1Hash, -1, 0f);
        animator.Update(0f);
    }

    public void OnAttackAnimation()
    {
        // Raised only with a subscriber and a current enemy; a Boss enemy gets BossDamage,
        // anything else Damage.
        if (onAttack != null && SingletonResources<DataCenter>.Instance.CurrentEnemy != null)
            onAttack(supporterData.id, SingletonResources<DataCenter>.Instance.CurrentEnemy.EnemyType == E_EnemyType.Boss ? supporterData.BossDamage : supporterData.Damage);
    }

    public void OnEndDieAnimation()
    {
        SetSpriteColor(SingletonScriptableObject<GameConfig>.Instance.iconDisableColor);
    }

    #endregion

}
