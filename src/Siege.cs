/*
 * Client-side model of one siege built from a server response, tracking remaining personal and
 * alliance attacks, the siege's time window and the alliance sieges it can help. The response
 * constructor converts the Unix start, end and next-attack times to DateTime and passes everything
 * on to the field constructor. UseAttack and UseAllianceAttack each spend one attack and set
 * isAllianceAttack, which the siege controller reads to choose how the attack result is reported.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using static SystemExtensions;

public class Siege
{
    public int Id { get; private set; }
    public Response.Building Building { get; private set; }
    public ObscuredInt RemainsAttack { get; private set; }
    public bool IsJoin { get; private set; }
    public E_SiegeStatus Status { get; set; }
    public DateTime StartTime { get; private set; }
    public DateTime EndTime { get; private set; }
    public DateTime AttackCooldown { get; private set; }
    public bool IsHelpingAvailable { get; private set; }
    public ObscuredInt AllianceRemainsAttack { get; private set; }
    public Response.AllianceSiege[] AllianceSiege { get; private set; }
    /// <summary>
    /// Set by UseAttack and UseAllianceAttack to record whether the last spent attack was made for
    /// an allied clan.
    /// </summary>
    public bool isAllianceAttack;
    /// <summary>
    /// Index into AllianceSiege of the clan chosen by the last UseAllianceAttack; read when the
    /// alliance result is reported.
    /// </summary>
    public int AllianceClanIndex;

    public double TotalClanDamage { get; set; }

    public Siege(
        Response.Siege siege) :
        this(
            siege.id,
            siege.building,
            siege.remains_attack,
            siege.is_join,
            siege.status,
            UnixTimeToDateTime(siege.start_time),
            UnixTimeToDateTime(siege.end_time),
            UnixTimeToDateTime(siege.attack_next),
            siege.alliance_remains_attack,
            siege.alliance_siege,
            siege.alliance_help_available)
    {
    }

    public Siege(
        int id,
        Response.Building building,
        int remainsAttack,
        bool is_join,
        E_SiegeStatus siegeStatus,
        DateTime startTime,
        DateTime endTime,
        DateTime attackCooldown,
        int allianceRemainsAttack,
        Response.AllianceSiege[] allianceSiege,
        bool helping)
    {
        Id = id;
        // A missing building, or one with id 0 or below, is stored as null, so Building is null
        // whenever the response carries no real building.
        Building = building?.id > 0 ? building : null;
        RemainsAttack = remainsAttack;
        IsJoin = is_join;
        Status = siegeStatus;
        StartTime = startTime;
        EndTime = endTime;
        AttackCooldown = attackCooldown;
        AllianceRemainsAttack = allianceRemainsAttack;
        AllianceSiege = allianceSiege;
        IsHelpingAvailable = helping;
    }

    /// <summary>
    /// Stored in ObscuredPrefs under a fixed key, so the value persists across sessions; reading
    /// returns 0 when nothing has been stored.
    /// </summary>
    public long RollbackSiegeAttackDateTime
    {
        get => ObscuredPrefs.GetLong("siege_attack_rollback_date_time", 0L);
        private set => ObscuredPrefs.SetLong("siege_attack_rollback_date_time", value);
    }

    public void UseAttack()
    {
        // Spends one personal attack and marks the attack as a non-alliance one.
        RemainsAttack--;
        isAllianceAttack = false;
    }

    /// <summary>
    /// Looks for the alliance siege with the given clan id and records its index for reporting.
    /// Alliance attacks are spent first; with none left a personal attack is used instead, so
    /// AllianceRemainsAttack 0 and RemainsAttack 3 leave RemainsAttack 2. If no entry matches,
    /// nothing changes.
    /// </summary>
    public void UseAllianceAttack(int clanId)
    {
        for (int i = 0; i < AllianceSiege.Length; i++)
        {
            if (AllianceSiege[i].clan_id == clanId)
            {
                if (AllianceRemainsAttack > 0)
                {
                    AllianceRemainsAttack--;
                }
                else
                {
                    RemainsAttack--;
                }
                AllianceClanIndex = i;
                isAllianceAttack = true;
            }
        }
    }

    public void SetStatus(E_SiegeStatus siegeStatus)
    {
        Status = siegeStatus;
    }

    public override string ToString()
    {
        return $"[Siege: Id={Id}, Building={Building}, RemainsAttack={RemainsAttack}, IsJoin={IsJoin}, Status={Status}, StartTime={StartTime}, EndTime={EndTime}, TotalClanDamage={TotalClanDamage}, RollbackSiegeAttackDateTime={RollbackSiegeAttackDateTime}]";
    }
}
