using System;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Client-side snapshot of the clan dungeon built from the server response, like Siege.
/// </summary>
public class ClanDungeon
{
    public int Id { get; private set; }
    public float TotalClanDamage { get; private set; }
    public ObscuredInt RemainsAttack { get; private set; }
    public int AttackCooldown { get; set; }
    public DateTime NextAttackTime { get; set; }
    public DateTime StartTime { get; private set; }

    /// <summary>
    /// Server times arrive as Unix timestamps; a start_time of 0 means the dungeon is running now.
    /// </summary>
    public ClanDungeon(Response.ClanDungeon value)
    {
        Id = value.clan_dungeon_id;
        TotalClanDamage = value.damage;
        RemainsAttack = value.attack_remaining;
        AttackCooldown = value.attack_cooldown;
        NextAttackTime = value.attack_next.UnixTimeToDateTime();
        StartTime = value.start_time.UnixTimeToDateTime();
    }
}
