/*
 * Always activates the button object; value only turns its Scale and shine object on or off.
 */
using UnityEngine;

public class UiDailyButton : MonoBehaviour
{
    [SerializeField]
    private Scale scale;
    [SerializeField]
    private GameObject shineGO;

    public void SetActive(bool value)
    {
        gameObject.SetActive(true);
        scale.SetEnabled(value);
        shineGO.SetActive(value);
    }
}
