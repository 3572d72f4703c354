/*
 * Tracks a tap sequence for a boss event. Points must be tapped in order from 0, a wrong tap sets
 * IsFail, and reaching point eventPointAmount - 1 sets IsComplete. StopEvent clears all state.
 */
using UnityEngine;

public class EventBossManager : MonoBehaviour
{
    public int PrevIndexTapped { get; private set; } = -1;

    public bool IsComplete { get; private set; }

    public bool IsFail { get; private set; }

    public void StopEvent()
    {
        IsComplete = false;
        IsFail = false;
        PrevIndexTapped = -1;
    }

    public void SetPointIndex(int index)
    {
        // Example with 3 points: taps 0, 1, 2 complete the event, while tapping 2 right after 0
        // fails it.
        if (index - 1 == PrevIndexTapped)
        {
            PrevIndexTapped = index;

            if (PrevIndexTapped == SingletonScriptableObject<GameConfig>.Instance.eventPointAmount - 1)
            {
                IsComplete = true;
            }
        }
        else
        {
            IsFail = true;
        }
    }
}
