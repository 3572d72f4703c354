/*
 * Schedules local notifications when the app goes to the background. Start registers for push
 * notifications. Every pause and every resume first clears the pending local notifications, and
 * only a pause rebuilds them from the current game state. SetupNotification stamps the offline
 * start time, then, if notifications are enabled in settings, schedules reminders in turn: offline
 * gold, supporter recovery, come-back messages, the current event and the joined siege. Each
 * reminder's timing is computed as an int from config values, supporter data or the gap between
 * network time and a stored DateTime. An exception anywhere in the try block is logged and stops
 * the remaining groups.
 */
using System;
using UnityEngine;

public class NotificationController : MonoBehaviour
{
    private void Start()
    {
        SingletonMonoBehaviour<NotificationHandler>.Instance.RegisterForPushNotifications();
    }

    private void OnApplicationPause(bool isPause)
    {
        // Clearing on both pause and resume keeps a second pause from stacking duplicates and
        // drops reminders once the player is back.
        SingletonMonoBehaviour<NotificationHandler>.Instance.ClearLocalNotifications();

        if (isPause)
        {
            SetupNotification();
            // Writes PlayerPrefs to disk now, since the process may be terminated while paused.
            PlayerPrefs.Save();
        }
    }

    private void SetupNotification()
    {
        // Save last time offline bonus nontification was open
        if (DataCenter.OfflineBonusGold == 0)
            SingletonResources<DataCenter>.Instance.OfflineTime = SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime.Ticks;

        // The offline time stamp above is written before the Notification setting is checked, so
        // it is saved even when notifications are off. It is only written when no offline bonus
        // gold is pending.
        try
        {
            if (!GameSettings.Notification)
                return;

            #region Collect Gold

            if (DataCenter.OfflineBonusGold == 0)
            {
                // Each configured delay is added to this offline time, and the same sum both sizes
                // the gold amount in the text and is passed as the schedule time. Example:
                // offlineTime 120 with delays {3600, 7200} gives two notifications at 3720 and
                // 7320, each quoting CalculateOfflineBonus for that value.
                int offlineTime = SingletonResources<DataCenter>.Instance.GetOfflineTimeSeconds();

                for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.notificationOfflineBonusTimes.Length; i++)
                {
                    int time = offlineTime + SingletonScriptableObject<GameConfig>.Instance.notificationOfflineBonusTimes[i];
                    string text = string.Format(Localization.Instance.Get("notification_collect_gold"), SystemExtensions.ToDecimalDisplay(SingletonResources<DataCenter>.Instance.CalculateOfflineBonus(time)));

                    SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(text, time);
                }
            }

            #endregion

            #region Supporter Recovered

            // One notification per supporter that is available but not alive, timed by its
            // DeadTime truncated to an int.
            foreach (var supporter in SingletonResources<DataCenter>.Instance.SupporterManager.SupporterData)
            {
                if (supporter.IsAvaliable && !supporter.IsAlive)
                {
                    int time = (int)supporter.DeadTime;
                    // The name key is built from the id; supporter id 3 reads "supporter_name_3".
                    string text = string.Format(Localization.Instance.Get("notification_recovered"), Localization.Instance.Get("supporter_name_" + supporter.id));

                    SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(text, time);
                }
            }

            #endregion

            #region Come Back

            // Delay i is paired with localization key "notification_come_back_" + i, so each
            // config entry needs a matching key.
            for (int i = 0; i < SingletonScriptableObject<GameConfig>.Instance.notificationComeBackTimes.Length; i++)
            {
                int time = SingletonScriptableObject<GameConfig>.Instance.notificationComeBackTimes[i];
                string text = Localization.Instance.Get("notification_come_back_" + i);

                SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(text, time);
            }

            #endregion

            #region Event

            if (SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent != null)
            {
                MyEvent eventData = SingletonResources<DataCenter>.Instance.EventManager.CurrentEvent;

                // Only the Wait and Start statuses schedule anything; any other status adds no
                // event notification.
                switch (eventData.EventStatus)
                {
                    // Event wait
                    case E_EventStatus.Wait:
                        {
                            // Seconds from the current network time to the event start; the int
                            // cast drops the fraction, so 90.7 becomes 90.
                            int time = (int)eventData.StartTime.Subtract(SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime).TotalSeconds;
                            string text = Localization.Instance.Get("notification_event_start");

                            SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(text, time);
                        }
                        break;

                    // Event start and member
                    case E_EventStatus.Start:
                        // The end reminder is only for players who are members of the running
                        // event.
                        if (eventData.IsMemeber)
                        {
                            int time = (int)eventData.EndTime.Subtract(SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime).TotalSeconds;
                            string text = Localization.Instance.Get("notification_event_end");

                            SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(text, time);
                        }
                        break;
                }
            }

            #endregion

            #region Siege

            // Siege reminders are scheduled only when CheckIsJoin reports that the player has
            // joined.
            if (SingletonResources<DataCenter>.Instance.SiegeManager.CheckIsJoin())
            {
                var siege = SingletonResources<DataCenter>.Instance.SiegeManager.Siege;

                switch (siege.Status)
                {
                    case E_SiegeStatus.Wait:
                        {
                            int time = (int)siege.StartTime.Subtract(SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime).TotalSeconds;
                            string text = Localization.Instance.Get("notification_siege_start");

                            SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(text, time);
                        }
                        break;

                    case E_SiegeStatus.Start:
                        {
                            int time = (int)siege.EndTime.Subtract(SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime).TotalSeconds;
                            string text = Localization.Instance.Get("notification_siege_end");

                            SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(text, time);

                            // A third reminder is scheduled only while attacks remain and the
                            // attack cooldown has not yet passed. It reuses time and text, timed
                            // to when the cooldown ends.
                            if (siege.RemainsAttack > 0 && SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime < siege.AttackCooldown)
                            {
                                time = (int)siege.AttackCooldown.Subtract(SingletonMonoBehaviour<TimeManager>.Instance.NetworkDateTime).TotalSeconds;
                                text = Localization.Instance.Get("notification_siege_attack");

                                SingletonMonoBehaviour<NotificationHandler>.Instance.ScheduleLocalNotification(text, time);
                            }
                        }
                        break;
                }
            }

            #endregion
        }
        catch (Exception)
        {
            // Any exception in the block is swallowed here; notifications scheduled before it stay
            // scheduled and the later groups are skipped.
            Debug.Log("Notifications: Requried object may destroy when call!");
        }
    }
}
