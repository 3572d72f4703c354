/*
 * Drives per-frame timing for the game. Each unpaused Update passes scaled delta time to frame
 * listeners and adds it to counters that fire events every second, every 0.2 seconds and every 5
 * seconds. Once a value has been assigned, it also advances a network clock by unscaled time. The
 * object survives scene loads, and disabling it drops every listener, including Timer handlers.
 */
using System;
using System.Collections;
using UnityEngine;

public class TimeManager : SingletonMonoBehaviour<TimeManager>
{
	private const float timeHightDelta = 0.2f;
	private const float timeMidleDelta = 5;

	private float everySecondFactor;
	private DateTime networkDateTime;
	private bool isNetworkDateTimeLoaded;

	private float timeHightFactor;
	private float timeMidleFactor;

	public bool IsPauseTime { get; set; }

	public DateTime NetworkDateTime
	{ 
		get
		{
			return networkDateTime;
		}
		
		set
		{
			networkDateTime = value;
			isNetworkDateTimeLoaded = true;
		}
	}

	public static event Action<float> onFarmeUpdate;
	public static event Action onEverySecondUpdate;
	/// <summary>
	/// Unlike the fields around it, this is a plain delegate field, so outside code can also assign
	/// or invoke it directly.
	/// </summary>
	public static Action onTimeHightUpdate;
	public static event Action onTimeMidleUpdate;

	public static event Action onReturnFromPause;

	private void OnDisable()
	{
		ClearAllEvents();
	}

	private void OnApplicationPause(bool isPause)
	{
		if(isPause)
		{
			// onReturnFromPause is raised from a coroutine at the end of a frame, not inside this
			// callback.
			StartCoroutine(OnApplicationPauseCoroutine());
		}
	}

	private IEnumerator OnApplicationPauseCoroutine()
	{
		yield return new WaitForEndOfFrame();
		onReturnFromPause?.Invoke();
	}

	protected override void Awake()
    {
        base.Awake();

        DontDestroyOnLoad(gameObject);
    }

	public void ClearAllEvents()
	{
		onFarmeUpdate = null;
		onEverySecondUpdate = null;
		onTimeHightUpdate = null;
		onTimeMidleUpdate = null;
	}

#region Update

	private void Update()
	{
		// While IsPauseTime is set, nothing advances, including the network clock.
		if(IsPauseTime)
		{
			return;
		}

		UpdateTime(Time.deltaTime);
	}

    private void UpdateTime(float deltaTime)
    {
		if(isNetworkDateTimeLoaded)
		{
			networkDateTime = networkDateTime.AddSeconds(Time.unscaledDeltaTime);
		}

        onFarmeUpdate?.Invoke(deltaTime);
		
		everySecondFactor += deltaTime;
		timeHightFactor += deltaTime;
		timeMidleFactor += deltaTime;

		if (everySecondFactor >= 1)
		{
			// Counters reset to zero instead of subtracting the threshold, so overshoot is lost:
			// at 0.3 seconds per frame the 0.2-second event fires once per frame rather than about
			// 1.5 times.
			everySecondFactor = 0;
			onEverySecondUpdate?.Invoke();
		}

		if(timeHightFactor >= timeHightDelta)
		{
			timeHightFactor = 0;
			onTimeHightUpdate?.Invoke();
		}

		if (timeMidleFactor >= timeMidleDelta)
        {
			timeMidleFactor = 0;
			onTimeMidleUpdate?.Invoke();
		}
    }

	#endregion
}
