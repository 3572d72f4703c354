/*
 * Shows one clan skill, looked up by index in ClanSkillManager.ClanSkills, with its icon, name,
 * description, level, effect, costs and upgrade button. Set caches the skill and writes the texts
 * that do not change. UpdateCell refreshes the parts that depend on level and funds, so it can be
 * called again after an upgrade without calling Set. An upgrade click passes the cached skill to
 * the handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiClanSkillCell : MonoBehaviour
{
	public Action<ClanSkill> onClickUpgrade;

	[SerializeField] Image iconImage;
	[SerializeField] Text nameText;
	[SerializeField] Text levelText;
	[SerializeField] Text effectValueText;
	[SerializeField] Text decriptionText;
	[SerializeField] GameObject crystalGO;
	[SerializeField] Text crystalText;
	[SerializeField] GameObject clanPointsGO;
	[SerializeField] Text clanPointsText;
	[Space]
	[SerializeField] Button upgradeButton;
	[SerializeField] Text upgradeText;

	ClanSkill skill;

	public void Set( int value )
	{
		// The value is an index into ClanSkills, not a skill id. The icon and text keys use
		// skill.id.
		skill = SingletonResources<DataCenter>.Instance.ClanSkillManager.ClanSkills [value];

		iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>( SingletonScriptableObject<GameConfig>.Instance.bundleUi, $"ClanSkillIcon_{skill.id}" );
		nameText.text = Localization.Instance.Get( $"clan_skill_name_{skill.id}" );
		decriptionText.text = Localization.Instance.Get( $"clan_skill_description_{skill.id}" );

		UpdateCell();
	}

	public void UpdateCell()
	{
		levelText.text = string.Format( Localization.Instance.Get( "clan_skill_level" ), skill.Level );
		if( skill.Level == 0 )
		{
			effectValueText.gameObject.SetActive( false );
		}
		else
		{
			effectValueText.gameObject.SetActive( true );
			// Integer-valued skills show EffectValue as it is. Other skills show it as a whole
			// percentage; for example, 0.25 becomes 25.
			effectValueText.text = string.Format( Localization.Instance.Get( $"clan_skill_effect_{skill.id}" ),
			 skill.isVariableInteger ? ( float ) skill.EffectValue : Convert.ToInt32( skill.EffectValue * 100 ) );
		}

		// Both cost blocks are switched on first, so a cell reused after showing a maxed skill
		// shows its costs again. The max-level branch then hides them.
		crystalGO.SetActive( true );
		clanPointsGO.SetActive( true );
		crystalText.text = skill.CostCrystals.ToDecimalDisplay();
		clanPointsText.text = skill.CostClanPoints.ToDecimalDisplay();

		// At LevelMax the costs are hidden, the button is disabled, and it shows the max-level
		// text.
		if( skill.Level == skill.LevelMax )
		{
			crystalGO.SetActive( false );
			clanPointsGO.SetActive( false );
			upgradeButton.interactable = false;
			upgradeText.text = Localization.Instance.Get( "clan_skill_max" );
		}
		else
		{
			// Upgrading is enabled only when the clan's rubies cover the crystal cost, its points
			// cover the point cost, and the viewer is the owner or a co-owner. For example, a cost
			// of 100 crystals against 90 rubies disables it. Both branches write the same upgrade
			// text, with non-integer values scaled by 100.
			if( SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.total_rubies >= skill.CostCrystals
			  && SingletonMonoBehaviour<ClanManager>.Instance.ClanMember.points >= skill.CostClanPoints
			  && ( SingletonMonoBehaviour<ClanManager>.Instance.IsOwner || SingletonMonoBehaviour<ClanManager>.Instance.IsCoowner ) )
			{
				upgradeButton.interactable = true;
				upgradeText.text = string.Format( Localization.Instance.Get( $"clan_skill_upgrade_{skill.id}" ), skill.isVariableInteger ? ( float ) skill.baseEffectValue : skill.baseEffectValue * 100 );
			}
			else
			{
				upgradeButton.interactable = false;
				upgradeText.text = string.Format( Localization.Instance.Get( $"clan_skill_upgrade_{skill.id}" ), skill.isVariableInteger ? ( float ) skill.baseEffectValue : skill.baseEffectValue * 100 );
			}
		}
	}

	public void OnClickUpgradeButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound( "Click" );
		if( onClickUpgrade != null )
			onClickUpgrade( skill );
	}
}
