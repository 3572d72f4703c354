/*
 * Tab that shows the hero's name, level and damage, plus fragment and event-point totals. The
 * totals are redrawn whenever a crystal, fragment or event-point event fires while the tab is
 * enabled. Artifact buy and sell events only clear the data center's IsScrollsSync flag. Show
 * fills the hero fields on every call and refreshes modifiers before drawing the totals.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiScrollsTabContent : UiTabContent {
    [SerializeField] private Text nameText;
    [SerializeField] private Text levelText;
    [SerializeField] private Text damageText;
    [SerializeField] private Text eventPointText;
    [SerializeField] private Text fragmentsText;
    [Space]
    [SerializeField] private GameObject infoGO;

    /// <summary>
    /// Subscriptions are paired with OnDisable, so a disabled tab gets no events. The info panel
    /// starts hidden each time the tab is enabled.
    /// </summary>
    private void OnEnable() {
        GameController.onCrystalsChanged += this.OnCrystalsChanged;
        GameController.onFragmentsChanged += this.OnFragmentsChanged;
        GameController.onEventPointChanged += this.OnEventPointsChanged;
        GameController.onBuyArtifact += BuyingArtifact;
        GameController.onSellArtifact += SellArtifact;

        this.infoGO.SetActive(false);
    }

    private void OnDisable() {
        GameController.onCrystalsChanged -= this.OnCrystalsChanged;
        GameController.onFragmentsChanged -= this.OnFragmentsChanged;
        GameController.onEventPointChanged -= this.OnEventPointsChanged;
        GameController.onBuyArtifact -= BuyingArtifact;
        GameController.onSellArtifact -= SellArtifact;
    }

    /// <summary>
    /// Crystals are not shown on this tab; a crystal change only triggers a redraw of the fragment
    /// and event-point texts.
    /// </summary>
    private void OnCrystalsChanged(long value) {
        this.UpdateContent();
    }

    private void OnFragmentsChanged(long value) {
        this.UpdateContent();
    }

    private void OnEventPointsChanged(int value) {
        this.UpdateContent();
    }

    public override void Show() {
        base.Show();

        this.nameText.text = Localization.Instance.Get("hero_name");
        this.levelText.text = string.Format(Localization.Instance.Get("hero_level"), SingletonResources<DataCenter>.Instance.HeroData.Level);
        this.damageText.text = string.Format(Localization.Instance.Get("hero_damage"), SingletonResources<DataCenter>.Instance.HeroData.Damage.ToDecimalDisplay());

        SingletonResources<DataCenter>.Instance.RefreshModifiers();

        this.UpdateContent();
    }

    public override void UpdateContent() {
        this.fragmentsText.text = SingletonResources<DataCenter>.Instance.Fragments.ToDecimalDisplay();
        this.eventPointText.text = SingletonResources<DataCenter>.Instance.EventPoint.ToDecimalDisplay();
    }

    /// <summary>
    /// Buying or selling an artifact clears IsScrollsSync. The id and amounts passed by the events
    /// are not used here.
    /// </summary>
    void BuyingArtifact(int id)
    {
        SingletonResources<DataCenter>.Instance.IsScrollsSync = false;
    }

    void SellArtifact(int id, double fragments, double crystals)
    {
        SingletonResources<DataCenter>.Instance.IsScrollsSync = false;
    }
}
