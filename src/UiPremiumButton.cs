/*
 * Show turns on the button together with its scale and shine effects; Hide only deactivates the
 * object and leaves the effect settings as they were.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPremiumButton : MonoBehaviour
{
    [SerializeField] private Scale scale = default;
    [SerializeField] GameObject shineGO = default;
    [SerializeField] Button button = default;

    public void Show()
    {
        gameObject.SetActive(true);
        scale.SetEnabled(true);
        shineGO.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
