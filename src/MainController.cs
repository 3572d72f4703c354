/*
 * Applies app-wide runtime settings on Awake, either keeps the scene that is already loaded or
 * loads LoadingScene, and forwards invite codes and server time to shared singletons.
 */
using System;
using UnityEngine;

public class MainController : MonoBehaviour
{
    private void Awake()
    {
        Application.targetFrameRate = GameSettings.UnlockFrameRate ? 60 : 30;
        Input.multiTouchEnabled = false;
        QualitySettings.vSyncCount = 0;
        Screen.sleepTimeout = (int) SleepTimeout.NeverSleep;
        Debug.unityLogger.logEnabled = false;
    }

    private void OnEnable()
    {
        DynamicLinkManager.onInviteCodeReceived += SetInviteCode;
        NetworkController.onLastRequestDateTimeChanged += ReceivingNetworkDateTime;
    }

    private void OnDisable()
    {
        DynamicLinkManager.onInviteCodeReceived -= SetInviteCode;
        NetworkController.onLastRequestDateTimeChanged -= ReceivingNetworkDateTime;
    }

    private void Start()
    {
        // With more than one scene loaded, the scene at index 0 becomes the current path instead
        // of LoadingScene being loaded.
        if (SceneController.Instance.LoadedSceneCount() > 1)
        {
            SceneController.Instance.CurrScenePath = SceneController.Instance.GetScenePath(0);
        }
        else
        {
            SceneController.Instance.LoadScene("Scenes/LoadingScene",false);
        }
    }

    private void SetInviteCode(string code)
    {
        Debug.Log("Invite Code = " + code);
        DataCenter.Instance.InviteCode = code;
        // Invite codes are stored for LoadingControlller to send during loading; while GameScene
        // is current, the code is sent at once.
        if (SceneController.Instance.CurrScenePath == "Scenes/GameScene")
        {
            StartCoroutine(GameController.Instance.QuerySendInviteCode());
        }
    }

    private void ReceivingNetworkDateTime(DateTime dateTime)
    {
        TimeManager.Instance.NetworkDateTime = dateTime;
    }
}
