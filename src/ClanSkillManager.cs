/*
 * Turns clan skill levels into the modifiers other game code reads. UpdateSkills loads each
 * skill's level from the current membership, or zero without one, and then recomputes every
 * modifier. SetData pushes server skill data into the same array, matched by position.
 * UpgradeSkill raises one skill and refreshes only that skill's modifier.
 */
using UnityEngine;

public class ClanSkillManager : MonoBehaviour {
  [SerializeField]
  private ClanSkill[] clanSkills;
  public ClanSkill[] ClanSkills { get { return clanSkills; } }

  public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat FragmentsModifier { get; private set; }
  public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat TapDamageModifier { get; private set; }
  public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat DungeonDamageModifier { get; private set; }
  public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat DungeonAttackTimeModifier { get; private set; }
  public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat DungeonBossHpModifier { get; private set; }
  public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat DungeonBossTimeModifier { get; private set; }
  public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat ClanMembersCountModifier { get; private set; }
  public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat AllianceAttackModifier { get; private set; }
  public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat SiegeAttackTime { get; private set; }

  public void UpdateSkills() {
    for (int i = 0; i < clanSkills.Length; i++) {
      if (ClanManager.Instance.IsClanMember) {
        // The membership's skills list is read at the same index as clanSkills, so both must list
        // skills in the same order and the server list must be at least as long.
        clanSkills[i].Init(ClanManager.Instance.ClanMember.skills[i].level);
      } else {
        // Without a clan every skill is set to level 0, which makes every effect value zero in
        // UpdateParams.
        clanSkills[i].Init(0);
      }
    }

    UpdateData();
  }

  public void SetData(Response.ClanSkills value) {
    for (int i = 0; i < clanSkills.Length; i++) {
      clanSkills[i].Set(value.skills[i]);
    }
  }

  public void UpdateData() {
    for (int i = 0; i < clanSkills.Length; i++) {
      UpdateParams(clanSkills[i]);
    }
  }

  public void UpdateParams(ClanSkill clanSkill) {
    // The effect grows linearly with level: a base of 0.05 at level 3 gives 0.15. The skill id,
    // not its array position, chooses which modifier receives the value, and ids outside 1 to 9
    // change none.
    clanSkill.EffectValue = clanSkill.baseEffectValue * clanSkill.Level;
    switch (clanSkill.id) {
      case 1:
        FragmentsModifier = clanSkill.EffectValue;
        break;
      case 2:
        TapDamageModifier = clanSkill.EffectValue;
        break;
      case 3:
        DungeonDamageModifier = clanSkill.EffectValue;
        break;
      case 4:
        DungeonAttackTimeModifier = clanSkill.EffectValue;
        break;
      case 5:
        DungeonBossHpModifier = clanSkill.EffectValue;
        break;
      case 6:
        DungeonBossTimeModifier = clanSkill.EffectValue;
        break;
      case 7:
        ClanMembersCountModifier = clanSkill.EffectValue;
        break;
      case 8:
        AllianceAttackModifier = clanSkill.EffectValue;
        break;
      case 9:
        SiegeAttackTime = clanSkill.EffectValue;
        break;
    }
  }

  public void UpgradeSkill(ClanSkill clanSkill) {
    // UpdateParams must follow so that the matching modifier reflects the new level.
    clanSkill.UpgradeSkill();
    UpdateParams(clanSkill);
  }
}
