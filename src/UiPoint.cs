/*
 * Drives a hint pointer that plays a swipe or click animation at a given spot. Each Show method
 * turns the object on, places it, and restarts its animation from the beginning. Hide turns it off
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPoint : MonoBehaviour
{
    [SerializeField] RectTransform rectTransform = default;
    [SerializeField] Animator animator = default;

    /// <summary>
    /// Added to a world position in ShowClickWorldPosition, shifting the pointer right by 0.8 and
    /// down by 1.4.
    /// </summary>
    private Vector3 questOffset = new Vector3(0.8f, -1.4f, 0);
    /// <summary>
    /// The state name is hashed once here so that Play can take an int.
    /// </summary>
    private int swipeHash = Animator.StringToHash("SwipeAnimation");
    private int clickHash = Animator.StringToHash("ClickAnimation");

    #region - Initialize -
    public void SetAnchor(Vector2 anchorMin, Vector2 anchorMax)
    {
        rectTransform.anchorMin = anchorMin;
        rectTransform.anchorMax = anchorMax;
    }
    #endregion


    #region - Animation -
    public void ShowSwipe(Vector2 position)
    {
        gameObject.SetActive(true);

        rectTransform.anchoredPosition = position;

        animator.enabled = true;
        // Layer -1 with a normalized time of 0 restarts the state from its start on every call.
        animator.Play(swipeHash, -1, 0f);
        // Evaluating a zero-length step applies the first pose right away, before the next frame.
        animator.Update(0f);
    }

    public void ShowClickWorldPosition(Vector3 position)
    {
        gameObject.SetActive(true);
        // Places by world position, unlike ShowSwipe and ShowClick, which use anchored UI
        // positions.
        rectTransform.position = position + questOffset;
        animator.enabled = true;
        animator.Play(clickHash, -1, 0f);
        animator.Update(0f);
    }

    [ContextMenu("GetPosition")]
    public void GetPosition()
    {
        Debug.Log(transform.position.ToString());
    }

    public void ShowClick(Vector2 position)
    {
        gameObject.SetActive(true);

        rectTransform.anchoredPosition = position;

        animator.enabled = true;
        animator.Play(clickHash, -1, 0f);
        animator.Update(0f);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        // The animator is left disabled until the next Show call turns it on again.
        animator.enabled = false;
    }
    #endregion
}
