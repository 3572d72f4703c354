/*
 * Counts down a duration by subscribing its private Update to TimeManager's per-frame event while
 * counting, so it advances only while TimeManager updates unpaused. Each counted frame either
 * finishes or reports progress. Finishing clamps passed time, restarts or stops, then calls
 * onComplete. Otherwise it reports remaining and total time and gives a once-per-second tick.
 * Start and Stop guard the subscription with isCounting, so the handler is never attached twice.
 */
using System;
using UnityEngine;

public class Timer
{
    private Action onComplete;
    private Action<float, float> onUpdate;
    private Action onEverySecondUpdate;

    private bool isCounting;
    private bool isLooped;
    /// <summary>
    /// Starts at 1, so the first counted frame that doesn't finish fires onEverySecondUpdate at
    /// once; Restart does not reset it.
    /// </summary>
    private float everySecondFactor = 1;
    private float passedTime;
    private float totalTime;

    public bool IsCounting
    {
        get
        {
            return isCounting;
        }
    }

    public bool IsLooped
    {
        get
        {
            return isLooped;
        }
    }

    public float TotalTime
    {
        get
        {
            return totalTime;
        }
    }

    public float PassedTime
    {
        get
        {
            return passedTime;
        }
    }

    public float RemainedTime
    {
        get
        {
			return totalTime - passedTime;
        }
    }

    public float Progress
    {
        get
        {
            return passedTime / totalTime;
        }
    }

    public Timer(float duration, Action onComplete = null, Action<float, float> onUpdate = null, Action onEverySecondUpdate = null, bool isLooped = false)
    {
        totalTime = duration;
        this.onComplete = onComplete;
        this.onUpdate = onUpdate;
        this.isLooped = isLooped;
        this.onEverySecondUpdate = onEverySecondUpdate;

        Restart();
    }

    private void Update(float deltaTime)
    {
        if (!isCounting)
        {
            return;
        }

        passedTime += deltaTime;

        if (passedTime >= totalTime)
        {
            passedTime = totalTime;

            // When looping, Restart keeps the existing subscription, because Start returns early
            // while already counting.
            if (isLooped)
            {
                Restart();
            }
            else
            {
                Stop();
            }

            onComplete?.Invoke();

            return;
        }

        onUpdate?.Invoke(RemainedTime, totalTime);

        everySecondFactor += deltaTime;

        if (everySecondFactor >= 1)
        {
            everySecondFactor = 0;
            onEverySecondUpdate?.Invoke();
        }
    }

	public void Restart()
	{
		passedTime = 0;
		Start();
	}

	public void Start()
	{
		if(isCounting)
		{
			return;
		}

		isCounting = true;
		TimeManager.onFarmeUpdate += Update;
	}
	
	public void Stop()
	{
		if(!isCounting)
		{
			return;
		}

		isCounting = false;
		TimeManager.onFarmeUpdate -= Update;
	}

	public void Fire()
	{
		// Only moves passed time to the end; completion happens on the next counted frame.
		passedTime = totalTime;
	}

	public void ChangeDuration(float time)
	{
		// Negative durations clamp to zero, so the next counted frame completes the timer.
		totalTime = Mathf.Max(0, time);
	}
}
