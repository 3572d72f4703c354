/*
 * Reads touch input each frame: all flags reset first, and while any touch is down IsPress is set
 * and the world position is taken from Input.mousePosition. Touches that began this frame among
 * the first three set IsTap and are counted in TouchCount.
 */
using UnityEngine;

public class TapsInputController : InputController
{
    public int TouchCount { get; private set; }

    protected override void Update()
    {
        IsPress = false;
        IsTap = false;
        TouchCount = 0;

        if (!IsEnabled)
            return;

        if (Input.touchCount > 0)
        {
            IsPress = true;
            worldPosition = CameraController.Instance.currCamera.ScreenToWorldPoint(Input.mousePosition);
            worldPosition.z = 0;

            // Only the first three touches are checked. Example: five touches, two of them among
            // the first three just began, gives TouchCount 2.
            for (int i = 0; i < 3 && i < Input.touchCount; i++)
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    IsTap = true;
                    TouchCount++;
                }
        }
    }
}
