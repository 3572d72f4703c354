/*
 * Marks the active tab only by toggling an overlay object, without calling the base behaviour.
 */
using UnityEngine;

public class UiOverlayTabButton : UiTabButton
{
    [SerializeField] private GameObject overlayGO;

    public override void SetActive(bool value)
    {
        overlayGO.SetActive(value);
    }
}
