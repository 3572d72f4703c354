/*
 * Base class for scroll table rows, tracking a redraw flag and whether the row is active and not
 * culled.
 */
using UnityEngine;

public class UiScrollCell : MonoBehaviour
{
    [SerializeField] private CanvasRenderer canvasRenderer;

    public bool IsNeedUpdate { get; set; }

    public bool IsVisible => gameObject.activeSelf == true && canvasRenderer.cull == false;

    public virtual void UpdateCell()
    {
        // Overrides must call the base method so the redraw flag is cleared.
        IsNeedUpdate = false;
    }
}
