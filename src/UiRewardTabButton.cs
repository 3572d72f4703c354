/*
 * Tab button that, in addition to the base SetActive, tints its image and label with colours set
 * in the Inspector, one pair for the active state and one for the inactive state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiRewardTabButton : UiTabButton
{
    [SerializeField] Text text = null;

    [SerializeField] Color onColor;
    [SerializeField] Color offColor;
    [SerializeField] Color onTextColor;
    [SerializeField] Color offTextColor;

    public override void SetActive(bool value)
    {
        base.SetActive(value);

        if (value)
        {
            image.color = onColor;
            text.color = onTextColor;
        }
        else
        {
            image.color = offColor;
            text.color = offTextColor;
        }
    }
}
