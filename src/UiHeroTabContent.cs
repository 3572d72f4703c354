/*
 * Hero tab that fills a scroll table with the hero cell followed by one cell per active skill, and
 * asks the table to refresh whenever gold changes. Init builds everything once. Later shows and
 * gold events only call NeedUpdate. The time-travel cell is initialised here but not added to the
 * table list.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UiHeroTabContent : UiTabContent {
	[SerializeField]
	private UiScrollTable uiScrollTable;
	[SerializeField]
	private UiTimeTravelCell uiTimeTravelCell;
	[SerializeField]
	private UiHeroCell uiHeroCell;
	[SerializeField]
	private UiActiveSkillCell uiActiveSkillCellPrefab;

	private void OnEnable() {
		// Subscribed only while enabled, so a hidden tab does no refresh work on gold changes.
		GameController.onGoldChanged += OnGoldChanged;
	}

	private void OnDisable() {
		GameController.onGoldChanged -= OnGoldChanged;
	}

	private void OnGoldChanged(double value) {
		UpdateContent();
	}

	protected override void Init() {
		base.Init();

		uiScrollTable.Init();
		uiTimeTravelCell.Init();
		uiHeroCell.Init(SingletonResources<DataCenter>.Instance.HeroData);

		// 스킬 셀 생성
		UiActiveSkillCell[] uiActiveSkillCells = new UiActiveSkillCell[SingletonScriptableObject<GameConfig>.Instance.activeSkillCount];

		for(int i = 0; i < uiActiveSkillCells.Length; i++) {
			// Clones share the template's parent. Skill i binds to ActiveSkills[i], so that list
			// needs at least activeSkillCount entries.
			uiActiveSkillCells[i] = Instantiate(uiActiveSkillCellPrefab, uiActiveSkillCellPrefab.transform.parent);
			uiActiveSkillCells[i].Init(SingletonResources<DataCenter>.Instance.ActiveSkillManager.ActiveSkills[i]);
		}

		// The template is destroyed after cloning, so only the clones remain in the layout.
		Destroy(uiActiveSkillCellPrefab.gameObject);

		// 히어로
		uiScrollTable.uiScrollCells.Add(uiHeroCell);

		// 스킬
		uiScrollTable.uiScrollCells.AddRange(uiActiveSkillCells);

		// 업데이트
		uiScrollTable.ForcedUpdateCells();
	}

	public override void UpdateContent() {
		base.UpdateContent();
		uiScrollTable.NeedUpdate();
	}
}
