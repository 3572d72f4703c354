using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An enemy prefab from the enemies bundle. DataCenter.GenerateEnemy sets it up with Init and the
/// mode's controller wires the callbacks and shows it. Damage kills it; a boss also has a timer
/// that fails the fight when it runs out.
/// </summary>
public class Enemy : MonoBehaviour
{
    public Action onShow;
    public Action<double, E_AttackType> onAttacked;
    public Action onDead;
    public Action onHide;
    public Action<float, float> onBossTimerUpdate;
    public Action onBossTimerComplete;

    /// <summary>
    /// Quest item ids this enemy can drop, set on the prefab.
    /// </summary>
    [SerializeField] private List<int> droppingItems = new List<int>();

    private Timer bossTimer;

    public string Name { get; private set; }
    public double Hp { get; private set; }
    public double TotalHp { get; private set; }
    public double Gold { get; private set; }
    public E_EnemyType EnemyType { get; private set; }
    public E_EnemyStatus EnemyStatus { get; private set; }
    public List<int> DroppingItems => droppingItems;

    private void OnDisable()
    {
        // A hidden or unloaded enemy stops its boss timer, so it cannot fail a later fight.
        StopBossTimer();
    }

    /// <summary>
    /// id is the enemy id of the prefab name Enemy_{id}; it names the enemy.
    /// </summary>
    public void Init(int id, E_EnemyType enemyType, double hp, double gold)
    {
        Name = Localization.Instance.Get("enemy_name_" + id);
        EnemyType = enemyType;
        Gold = gold;
        Set(hp);
    }

    public void Set(double hp)
    {
        Set(hp, hp);
    }

    /// <summary>
    /// A clan dungeon boss keeps the damage the clan has already dealt: hp is the total and hpLeft
    /// what remains of it.
    /// </summary>
    public void Set(double hp, double hpLeft)
    {
        TotalHp = hp;
        Hp = hpLeft;
    }

    public void Show()
    {
        StopBossTimer();
        EnemyStatus = E_EnemyStatus.Live;
        gameObject.SetActive(true);
        onShow?.Invoke();

        if (EnemyType == E_EnemyType.Boss || EnemyType == E_EnemyType.SpecialBoss)
        {
            bossTimer = new Timer(DataCenter.Instance.BossTime, OnBossTimerComplete, (time, duration) => onBossTimerUpdate?.Invoke(time, duration));
        }
    }

    /// <summary>
    /// The object is turned off before onHide runs, because the handler may show this same enemy
    /// again as the next one.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
        onHide?.Invoke();
    }

    public void Attacked(double damage, E_AttackType attackType)
    {
        // A dead enemy takes no more hits while its death plays.
        if (EnemyStatus != E_EnemyStatus.Live)
        {
            return;
        }

        Hp = Math.Max(0, Hp - damage);
        onAttacked?.Invoke(damage, attackType);

        if (Hp <= 0)
        {
            Die();
        }
    }

    public void InstantlyKill()
    {
        if (EnemyStatus != E_EnemyStatus.Live)
        {
            return;
        }

        Hp = 0;
        Die();
    }

    public void BossTimerRestart()
    {
        bossTimer?.Restart();
    }

    private void Die()
    {
        EnemyStatus = E_EnemyStatus.Dead;
        StopBossTimer();
        onDead?.Invoke();
        StartCoroutine(HideAfterDeath());
    }

    private IEnumerator HideAfterDeath()
    {
        // Time for the death animation before the next enemy comes.
        yield return new WaitForSeconds(1f);
        Hide();
    }

    private void OnBossTimerComplete()
    {
        // A boss that outlasts its timer kills a random supporter; the guardian shield stops it.
        if (GameController.Instance != null)
        {
            GameController.Instance.KillRandomSupporter(0f);
        }

        onBossTimerComplete?.Invoke();
    }

    private void StopBossTimer()
    {
        bossTimer?.Stop();
        bossTimer = null;
    }
}
