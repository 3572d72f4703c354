/*
 * A victory popup that names the captured building and lists its effects, with an OK callback that
 * Hide clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class SiegeVictoryWindow : Window
{
    public System.Action onClickOkButton;

    [SerializeField] private Text text;
    [SerializeField] private Text effectsText;
    [SerializeField] private Button okButton;

    public void Show(Building building, bool animation = true)
    {
        base.Show(animation);
        text.text = string.Format(Localization.Instance.Get("siege_victory_message"), Localization.Instance.Get($"building_name_{building.id}"));

        // Cleared before appending one entry per effect. Fractions show as positive percents, so
        // -0.2 becomes 20.
        effectsText.text = null;
        foreach (var effect in building.buildingInfo.effects)
        {
            effectsText.text += string.Format(Localization.Instance.Get($"building_effect_{effect.type}"), Mathf.Abs(effect.value * 100));
        }
    }

    public override void Hide(bool animation = true)
    {
        base.Hide(animation);
        // Callers must set onClickOkButton again for each showing.
        onClickOkButton = null;
    }

    public void OnClickOkButton()
    {
        AudioManager.Instance.PlaySound("Click");
        onClickOkButton?.Invoke();
    }
}
