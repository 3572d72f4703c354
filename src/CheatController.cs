/*
 * Counts cheat detections in obscured prefs and raises onCheatDetection after each one.
 * Obscured-value tampering is reported by a detector started in Start. Speed hacks are inferred
 * from server timestamps that arrive through ChatController.onTimeReceived: each one is checked
 * against the network clock and against game time elapsed since the previous timestamp. CheckTime
 * freezes the game and asks for a message, then waits until OnTimeReceived unpauses it. Any
 * recorded detection sets IsCheat and clears IsSync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Detectors;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CheatController : SingletonMonoBehaviour<CheatController>
{
    /// <summary>
    /// Zero in prevRealTime or prevReceivedTime means no earlier sample, so the next timestamp only
    /// seeds them.
    /// </summary>
    private float prevRealTime;
    private int prevReceivedTime;
    /// <summary>
    /// Number of suspicious timestamps in a row; any normal sample resets it.
    /// </summary>
    private int speedHackDetected = 0;
    private float deltaRealTime;
    private float deltaReceivedTime;
    public static event Action onCheatDetection;

    public static bool IsCheat
    {
        get { return ObscuredPrefs.GetBool("is_cheat"); }
        set { ObscuredPrefs.SetBool("is_cheat", value); }
    }

    public static bool IsSync
    {
        get { return ObscuredPrefs.GetBool("is_sync_cheat"); }
        set { ObscuredPrefs.SetBool("is_sync_cheat", value); }
    }

    public static int ObscuredCheatCount
    {
        get { return ObscuredPrefs.GetInt("obscured_cheat_count"); }
        set { ObscuredPrefs.SetInt("obscured_cheat_count", value); }
    }

    public static int InjectionCount
    {
        get { return ObscuredPrefs.GetInt("injection_count"); }
        set { ObscuredPrefs.SetInt("injection_count", value); }
    }

    public static int SpeedHackCount
    {
        get { return ObscuredPrefs.GetInt("speed_hack_count"); }
        set { ObscuredPrefs.SetInt("speed_hack_count", value); }
    }

    private void OnEnable()
    {
        ChatController.onTimeReceived += OnTimeReceived;
    }

    private void OnDisable()
    {
        ChatController.onTimeReceived -= OnTimeReceived;
        // Shuts down both detectors when the component is disabled.
        ObscuredCheatingDetector.Dispose();
        InjectionDetector.Dispose();
    }

    private void Start()
    {
        ObscuredCheatingDetector.StartDetection(OnObscuredDetected);
    }

    private void OnObscuredDetected()
    {
        Debug.LogError("!!! OnObscuredDetected");
        OnDetection(E_CheatType.ObscuredCheat);
    }

    private void OnInjectionDetected(string value)
    {
        Debug.LogError("!!! OnInjectionDetected: " + value);
        OnDetection(E_CheatType.Injection);
    }

    private void OnSpeedHackDetected()
    {
        Debug.LogError("!!! OnSpeedHackDetected");
        OnDetection(E_CheatType.SpeedHack);
    }

    /// <summary>
    /// Each detection bumps its own counter, so the three counts are tallied separately while
    /// IsCheat stays a single shared flag.
    /// </summary>
    private void OnDetection(E_CheatType cheatType)
    {
        switch (cheatType)
        {
            case E_CheatType.ObscuredCheat:
                ObscuredCheatCount++;
                break;
            case E_CheatType.Injection:
                InjectionCount++;
                break;
            case E_CheatType.SpeedHack:
                SpeedHackCount++;
                break;
        }

        CheatController.IsCheat = true;
        CheatController.IsSync = false;
        // Writes pending prefs to disk at once rather than waiting for quit.
        PlayerPrefs.Save();
        Debug.Log($"!!!!!!!!!!!" +
            $" IsCheat:{CheatController.IsCheat}," +
            $" O:{CheatController.ObscuredCheatCount}," +
            $" I:{CheatController.InjectionCount}," +
            $" S:{CheatController.SpeedHackCount}");
        onCheatDetection?.Invoke();
    }
    
    /// <summary>
    /// Meant to run as a coroutine. The loop ends only when IsPauseTime goes false: either a good
    /// timestamp arrives, or the player presses OK on the error window, which also reloads the
    /// loading scene.
    /// </summary>
    public IEnumerator CheckTime()
    {
        Debug.Log("CheckTime");

        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        loadingWindow.Show(false);

        TimeManager.Instance.IsPauseTime = true;
        Time.timeScale = 0f;
        ChatController.Instance.QueryMessage();
        
        while (TimeManager.Instance.IsPauseTime)
        {
            yield return null;
        }

        loadingWindow.Hide(false);
    }

    private void OnTimeReceived(int unixTime)
    {
        // Gap in seconds between the local network clock and the received unix time. If the limit
        // is 30 and the local clock is 100 s ahead, the game stays frozen and the error window is
        // shown.
        var elapsedSeconds = TimeManager.Instance.NetworkDateTime.Subtract(unixTime.UnixTimeToDateTime()).TotalSeconds;
        if (Math.Abs(elapsedSeconds) < (float) GameConfig.Instance.differenceNetworkTime)
        {
            TimeManager.Instance.IsPauseTime = false;
            Time.timeScale = 1f;
        }
        else
        {
            WindowManager.Instance.GetWindow<LoadingWindow>().Hide(false);
            
            TimeManager.Instance.IsPauseTime = true;
            Time.timeScale = 0f;

            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickOkButton = () =>
            {
                messageWindow.Hide(false);
                TimeManager.Instance.IsPauseTime = false;
                Time.timeScale = 1f;
                SceneController.Instance.LoadScene("Scenes/LoadingScene");
            };
            messageWindow.Show(Localization.Instance.Get("error_time"), false);
        }

        // Example: 10 s of fixedTime against 5 s between timestamps gives 5. Above
        // differenceRealTime, or with timeScale over maxTimeScale, the sample counts as
        // suspicious.
        if (prevRealTime != 0 && prevReceivedTime != 0)
        {
            deltaRealTime = Time.fixedTime - prevRealTime;
            deltaReceivedTime = unixTime - prevReceivedTime;

            if (deltaRealTime - deltaReceivedTime > (float) GameConfig.Instance.differenceRealTime
                || Time.timeScale > (float) GameConfig.Instance.maxTimeScale)
            {
                speedHackDetected++;
            }
            else
            {
                speedHackDetected = 0;
            }

            // With a limit of 3, three suspicious samples in a row record one SpeedHack, and the
            // count restarts from zero.
            if (speedHackDetected >= (int) GameConfig.Instance.maxSpeedHackDetected)
            {
                speedHackDetected = 0;
                OnDetection(E_CheatType.SpeedHack);
            }
        }
        else
        {
            speedHackDetected = 0;
        }

        // Stored in every branch, so the next timestamp is always compared with this one.
        prevRealTime = Time.fixedTime;
        prevReceivedTime = unixTime;
    }
}
