using System;
using UnityEngine;

/// <summary>
/// Holds the current event and moves its status forward on network time: Wait to Start to End,
/// never backward. Scores count only for members while the event runs.
/// </summary>
public class EventManager : MonoBehaviour
{
    public static event Action<E_EventStatus> onEventStatusChanged;

    /// <summary>
    /// Seconds after a dropped like before the next one can drop.
    /// </summary>
    [SerializeField] private float likeDropTime = 30f;

    private Timer likeTimer;

    public MyEvent CurrentEvent { get; private set; }

    private void OnEnable()
    {
        TimeManager.onEverySecondUpdate += OnEverySecondUpdate;
    }

    private void OnDisable()
    {
        TimeManager.onEverySecondUpdate -= OnEverySecondUpdate;
    }

    private void OnEverySecondUpdate()
    {
        if (CurrentEvent == null)
        {
            return;
        }

        if (CurrentEvent.EventStatus == E_EventStatus.Wait && TimeManager.Instance.NetworkDateTime > CurrentEvent.StartTime)
        {
            SetEventStatus(E_EventStatus.Start);
        }
        else if (CurrentEvent.EventStatus == E_EventStatus.Start && TimeManager.Instance.NetworkDateTime > CurrentEvent.EndTime)
        {
            SetEventStatus(E_EventStatus.End);
        }
    }

    private void SetEventStatus(E_EventStatus eventStatus)
    {
        CurrentEvent.EventStatus = eventStatus;
        onEventStatusChanged?.Invoke(eventStatus);
    }

    public void SetEvent(MyEvent value)
    {
        CurrentEvent = value;
    }

    /// <summary>
    /// One league per 1000 stages reached, starting at 1: stage 2500 gives league 3.
    /// </summary>
    public int GetLeague()
    {
        return Statistics.HighestStage / 1000 + 1;
    }

    public bool CheckSyncScore()
    {
        return CurrentEvent != null && CurrentEvent.IsMemeber && !CurrentEvent.IsSyncScore;
    }

    public bool CheckSetScore(E_EventType eventType)
    {
        return CurrentEvent != null && CurrentEvent.IsMemeber && CurrentEvent.EventStatus == E_EventStatus.Start && CurrentEvent.EventType == eventType;
    }

    public bool CheckDropLike()
    {
        return CheckSetScore(E_EventType.Likes) && (likeTimer == null || !likeTimer.IsCounting);
    }

    public void StartLikeTimer()
    {
        likeTimer = new Timer(likeDropTime, null);
    }
}
