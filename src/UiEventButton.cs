using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lobby event button: counts down to the event's start while waiting and to its end while it
/// runs, and shows a loader once it has ended.
/// </summary>
public class UiEventButton : MonoBehaviour
{
    [SerializeField] private Text timerText;
    [SerializeField] private GameObject loadingGO;
    [SerializeField] private Button button;

    private void OnEnable()
    {
        TimeManager.onEverySecondUpdate += OnTimerUpdate;
    }

    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= OnTimerUpdate;
    }

    private void OnTimerUpdate()
    {
        MyEvent myEvent = DataCenter.Instance.EventManager.CurrentEvent;
        if (myEvent == null)
        {
            return;
        }

        var time = myEvent.EventStatus == E_EventStatus.Wait ? myEvent.StartTime : myEvent.EndTime;
        timerText.text = time.Subtract(TimeManager.Instance.NetworkDateTime).TotalSeconds.ToTimeFormat();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// End shows the loader and disables the button until the next event arrives.
    /// </summary>
    public void ApplyStatus(E_EventStatus status)
    {
        timerText.gameObject.SetActive(status != E_EventStatus.End);
        loadingGO.SetActive(status == E_EventStatus.End);
        button.interactable = status != E_EventStatus.End;
    }
}
