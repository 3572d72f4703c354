/*
 * Persistent wrapper that schedules and cancels local notifications through the
 * SimpleAndroidNotifications NotificationManager.
 */
using System;
using UnityEngine;
using NotificationManager = Assets.SimpleAndroidNotifications.NotificationManager;
using NotificationIcon = Assets.SimpleAndroidNotifications.NotificationIcon;

public class NotificationHandler : SingletonMonoBehaviour<NotificationHandler> {

    protected override void Awake() {
        base.Awake();
        DontDestroyOnLoad(gameObject);
        NotificationHandler.Instance.Init();
    }

    private void Init() {

    }


    public void RegisterForPushNotifications() {

    }

    public void UnregisterForPushNotifications() {

    }

    /// <summary>
    /// Cancels every notification scheduled through NotificationManager.
    /// </summary>
    public void ClearLocalNotifications() {
        NotificationManager.CancelAll();
    }


    /// <summary>
    /// Fires after the given delay in seconds, titled with the application's product name, in white
    /// with the star icon.
    /// </summary>
    public void ScheduleLocalNotification(string message, int seconds) {
        NotificationManager.SendWithAppIcon(
            TimeSpan.FromSeconds(seconds),
            Application.productName,
            message,
            Color.white,
            NotificationIcon.Star);
    }
}
