/*
 * Scroll-list cell for the hero. Init loads its art and localized texts once and wires a
 * two-button buy control, and UpdateCell refreshes level, damage and price and whether gold covers
 * one upgrade. The second button buys a batch sized from the levels that gold affords, and the
 * cell caches that count between clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiHeroCell : UiScrollCell {

	[SerializeField]
	private Image iconImage;
	[SerializeField]
	private Image borderImage;
	[SerializeField]
	private Text nameText;
	[SerializeField]
	private Text levelText;
	[SerializeField]
	private Text damageText;
	[SerializeField]
	private Text priceText;
	[SerializeField]
	private Text descriptionText;
	[SerializeField]
	private UiMultiButton uiMultiButton;

	private HeroData hero;
	/// <summary>
	/// Starts at int.MaxValue so the Mathf.Min in OnClickUpgradeXButton follows current gold until
	/// CalculateUpgradableLevels first runs.
	/// </summary>
	private int lastUpgradableLevels = int.MaxValue;

	public void Init(HeroData hero) {
		this.hero = hero;

		iconImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "HeroIcon");
		borderImage.sprite = SingletonMonoBehaviour<BundleManager>.Instance.GetAsset<Sprite>(SingletonScriptableObject<GameConfig>.Instance.bundleUi, "Border_4");
		nameText.text = Localization.Instance.Get("hero_name");
		descriptionText.text = Localization.Instance.Get("hero_desc");

		uiMultiButton.onClickFirstButton = OnClickUpgradeButton;
		uiMultiButton.onClickSecondButton = OnClickUpgradeXButton;
		uiMultiButton.Init();
	}
    
	public override void UpdateCell() {
		base.UpdateCell();

		double price = hero.BaseUpgradePrice;

		levelText.text = string.Format(Localization.Instance.Get("hero_level"), hero.Level.ToString());
		damageText.text = string.Format(Localization.Instance.Get("hero_damage"), hero.Damage.ToDecimalDisplay());
		priceText.text = price.ToDecimalDisplay();

		// Button 0 buys a single level, so it is enabled only while gold reaches the base upgrade
		// price.
		uiMultiButton.SetInteractable(0, SingletonResources<DataCenter>.Instance.Gold >= price);
		uiMultiButton.SetText(0, string.Format(Localization.Instance.Get("hero_upgrade"),
			hero.DamageIncrease.ToDecimalDisplay())
		);
		// Lets the batch button appear after a single-upgrade click; Init had turned this off.
		uiMultiButton.SetAllowMultipleButton(true);
	}

	private void Upgrade(int amount) {
		GameController.Instance.UpgradeHeroLevel(amount);
	}

	/// <summary>
	/// Labels the batch button from the levels current gold affords: 1200 offers +1000, 730 offers
	/// +500, 42 offers +42, and under 10 disables it with its old text left in place.
	/// </summary>
	private void CalculateUpgradableLevels() {
		int amount = hero.GetUpgradableLevel(SingletonResources<DataCenter>.Instance.Gold);
		lastUpgradableLevels = amount;

		if(amount >= 1000) {
			uiMultiButton.SetInteractable(1, true);
			uiMultiButton.SetText(1, string.Format("+{0}\n{1}", 1000, hero.GetPrice(1000).ToDecimalDisplay()));

		}
		else if(amount >= 500) {
			uiMultiButton.SetInteractable(1, true);
			uiMultiButton.SetText(1, string.Format("+{0}\n{1}", 500, hero.GetPrice(500).ToDecimalDisplay()));
		}
		else if(amount >= 100) {
			uiMultiButton.SetInteractable(1, true);
			uiMultiButton.SetText(1, string.Format("+{0}\n{1}", 100, hero.GetPrice(100).ToDecimalDisplay()));
		}
		else if(amount >= 10) {
			uiMultiButton.SetInteractable(1, true);
			uiMultiButton.SetText(1, string.Format("+{0}\n{1}", amount, hero.GetPrice(amount).ToDecimalDisplay()));
		}
		else {
			uiMultiButton.SetInteractable(1, false);
		}
	}

	private void OnClickUpgradeButton() {
		Upgrade(1);
		// Recomputed after each single buy so the batch button matches the gold now left.
		CalculateUpgradableLevels();
	}

	private void OnClickUpgradeXButton() {
		// The minimum keeps the buy within what the label last offered: with the label at +100 and
		// gold now affording 600, it still buys 100. Under 10, nothing is bought.
		int amount = Mathf.Min(hero.GetUpgradableLevel(SingletonResources<DataCenter>.Instance.Gold), lastUpgradableLevels);

		if(amount >= 1000) {
			Upgrade(1000);
		}
		else if(amount >= 500) {
			Upgrade(500);
		}
		else if(amount >= 100) {
			Upgrade(100);
		}
		else if(amount >= 10) {
			Upgrade(amount);
		}

		CalculateUpgradableLevels();
	}
}
