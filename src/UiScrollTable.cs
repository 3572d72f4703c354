/*
 * Refreshes a list of scroll cells in step with a ScrollRect. Scrolling redraws visible cells that
 * are still flagged, and NeedUpdate defers a full pass to LateUpdate, so many requests in one
 * frame give a single pass. Init must run first, since it creates the list and hooks the scroll
 * listener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiScrollTable : MonoBehaviour {
    public ScrollRect ScrollRect { get; set; }

    public List<UiScrollCell> uiScrollCells;
    public bool isNeedNextCellUpdate = false;

    public bool IsNeedUpdate { get; set; }

    /// <summary>
    /// The flag is cleared before the pass, so a request made during the pass waits for the next
    /// frame.
    /// </summary>
    private void LateUpdate() {
        if (this.IsNeedUpdate) {
            this.IsNeedUpdate = false;

            this.ForcedUpdateVisibleCells();
        }
    }

    public virtual void Init() {
        this.uiScrollCells = new List<UiScrollCell>();
        this.ScrollRect = this.GetComponent<ScrollRect>();
        this.ScrollRect.onValueChanged.AddListener(this.OnScrollRectValueChanged);
    }

    private void OnScrollRectValueChanged(Vector2 value) {
        for (int index = 0; index < this.uiScrollCells.Count; index++) {
            if (this.uiScrollCells[index].IsVisible && this.uiScrollCells[index].IsNeedUpdate) {
                this.uiScrollCells[index].UpdateCell();
            }
        }
    }

    public void NeedUpdate() {
        this.IsNeedUpdate = true;
    }

    /// <summary>
    /// Flags every cell but redraws only the visible ones. With isNeedNextCellUpdate set, it also
    /// redraws the first hidden cell after a visible run; for example, visibility [hidden, visible,
    /// visible, hidden, hidden] redraws indexes 1, 2 and 3.
    /// </summary>
    public virtual void ForcedUpdateVisibleCells() {
        bool isUpdatedAlready = false;

        for (int index = 0; index < this.uiScrollCells.Count; index++) {
            this.uiScrollCells[index].IsNeedUpdate = true;

            if (this.uiScrollCells[index].IsVisible) {
                this.uiScrollCells[index].UpdateCell();
                isUpdatedAlready = true;
            } else {
                if (this.isNeedNextCellUpdate && isUpdatedAlready) {
                    this.uiScrollCells[index].UpdateCell();
                    isUpdatedAlready = false;
                }
            }
        }
    }

    public virtual void ForcedUpdateCells() {
        for (int index = 0; index < this.uiScrollCells.Count; index++) {
            this.uiScrollCells[index].UpdateCell();
        }
    }
}
