/*
 * Holds the inspector-assigned active skills together with shared modifier values that other code
 * sets and reads while skills are in effect.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ActiveSkillManager : MonoBehaviour
{
	[SerializeField]
	private ActiveSkill[] activeSkills;
	public ActiveSkill[] ActiveSkills { get { return activeSkills; } }

	public static event Action<int> onUseActiveSkill;

	public int LastUseActiveSkillId { get; set; }

	public ObscuredFloat NextActiveSkillModifier { get; set; }
	public ObscuredFloat TapDamageModifier { get; set; }
	public ObscuredFloat WeakPointDamageModifier { get; set; }
	public ObscuredFloat GoldDropModifier { get; set; }
	public ObscuredFloat GoldTapModifier { get; set; }

	public void Init()
	{
		// -1 is used because it can never be a valid index into the skill array.
		LastUseActiveSkillId = -1;
	}

	public void UpdateData()
	{
		for (int i = 0; i < activeSkills.Length; i++) activeSkills[i].UpdateData();
	}

	public void CleaningSkills()
	{
		// Resets four modifiers to zero; NextActiveSkillModifier and LastUseActiveSkillId keep
		// their values.
		WeakPointDamageModifier =
			TapDamageModifier =
				GoldDropModifier =
					GoldTapModifier = 0.0f;
	}
}
