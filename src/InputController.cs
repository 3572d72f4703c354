/*
 * Polls the left mouse button or touch each frame and exposes press, tap and drag flags plus the
 * pointer's world position at z = 0. Presses are ignored while a UI object is selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputController : MonoBehaviour 
{
    public bool IsPress { get; protected set; }
    public bool IsTap { get; protected set; }
    public bool IsDrag { get; protected set; }
    public bool IsEnabled { get; set; }
    protected Vector3 prevPosition;
    protected Vector3 worldPosition;
    public Vector3 WorldPosition => worldPosition;
    protected EventSystem eventSystem;

    void Start()
    {
        IsEnabled = true;
        eventSystem = FindObjectOfType<EventSystem>();
    }
    protected virtual void Update()
    {
        // The flags are per-frame values, so they are cleared before any early return.
        IsPress = false;
        IsTap   = false;
        IsDrag  = false;
        
        // When disabled, prevPosition is not updated either.
        if(IsEnabled == false) return;

        if(Input.GetMouseButton(0) && eventSystem.currentSelectedGameObject == null)
        {
            IsPress = true;
            worldPosition = CameraController.Instance.currCamera.ScreenToWorldPoint(Input.mousePosition);
            worldPosition.z = 0;
            if(Input.GetMouseButtonDown(0))
            {
                IsTap = true;
            }
            else if(Input.GetMouseButtonUp(0) == false)
            {
                // The threshold is in screen pixels per frame. A move from (100,100) to (106,108)
                // covers exactly 10 and counts as a drag.
                if((prevPosition - Input.mousePosition).magnitude >= 10)
                {
                    IsDrag = true;
                }
            }
        }
        prevPosition = Input.mousePosition;
    }
}
