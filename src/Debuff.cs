/*
 * Debuff pairs a type with an amount. DebuffManager keeps a list of them and rebuilds three summed
 * modifiers from scratch after every add, remove or clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Debuff {
  public E_DebuffType debuffType;
  public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat value;
}

public class DebuffManager : MonoBehaviour {  
  private List<Debuff> debuffs = new List<Debuff>();
  public List<Debuff> Debuffs { get { return debuffs; } }

  public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat GoldModifier { get; private set; }
  public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat CriticalDamageModifier { get; private set; }
  public CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat SupporterDamageModifier { get; private set; }

  public void AddDebuff(Debuff debuff) {
    debuffs.Add(debuff);
    UpdateParams();
  }

  public void RemoveDebuff(Debuff debuff) {
    if (debuffs.Contains(debuff)) {
      // Removal compares references, since Debuff has no equality override. A debuff not in the
      // list leaves the list unchanged, but the modifiers are still recomputed.
      debuffs.Remove(debuff);
    }

    UpdateParams();
  }

  public void RemoveAll() {
    debuffs.Clear();

    UpdateParams();
  }

  public void UpdateParams() {
    // Totals restart from zero and add every matching debuff: two GoldAmount debuffs of 0.1 and
    // 0.2 give a GoldModifier of 0.3. Types other than the three listed add nothing.
    GoldModifier = 0;
    CriticalDamageModifier = 0;
    SupporterDamageModifier = 0;

    for (int i = 0; i < debuffs.Count; i++) {
      switch (debuffs[i].debuffType) {
        case E_DebuffType.GoldAmount:
          GoldModifier += debuffs[i].value;
          break;
        case E_DebuffType.CriticalDamage:
          CriticalDamageModifier += debuffs[i].value;
          break;
        case E_DebuffType.SupporterDamage:
          SupporterDamageModifier += debuffs[i].value;
          break;
      }
    }
  }
}
