// Stand-in for Simple Android Notifications (Assets.SimpleAndroidNotifications): keeps and logs scheduled and cancelled notifications.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon { Bell, Clock, Event, Heart, Message, Star }

	public class Notification
	{
		public TimeSpan Delay;
		public string Title, Message;
	}

	public static class NotificationManager
	{
		// For tests: the notifications scheduled and not cancelled.
		public static readonly List<Notification> Scheduled = new List<Notification>();

		public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
		{
			Debug.Log($"Notifications stand-in: scheduled in {delay}: {title}: {message}");
			Scheduled.Add(new Notification { Delay = delay, Title = title, Message = message });
			return Scheduled.Count;
		}

		public static void CancelAll()
		{
			Debug.Log($"Notifications stand-in: cancelled {Scheduled.Count}");
			Scheduled.Clear();
		}
	}
}
