using UnityEngine;

/// <summary>
/// Visibility and the attention effects are controlled separately: Show/Hide only toggle the
/// object, SetHighlighted only toggles the effects.
/// </summary>
public class UiPremiumChatButton : MonoBehaviour
{
    [SerializeField] private Scale scale = default;
    [SerializeField] GameObject shineGO = default;

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetHighlighted(bool value)
    {
        scale.SetEnabled(value);
        shineGO.SetActive(value);
    }
}
