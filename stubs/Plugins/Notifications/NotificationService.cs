// Stand-in for the maker's local-notification plug-in (Alsanor.Notifications): keeps the scheduled notifications in memory and logs each call; no device notification is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Notifications
{
	public class NotificationSettings
	{
		public class Android
		{
			public string Title;
			public string TickerText;
		}

		public int Id;
		public DateTime FireDate;
		public string Body;
		public string UserInfo;
		public Android AndroidSettings = new Android();
	}

	public static class NotificationService
	{
		/// <summary>The notifications waiting to fire, by id.</summary>
		public static readonly Dictionary<int, NotificationSettings> Scheduled = new Dictionary<int, NotificationSettings>();

		public static void Schedule(NotificationSettings settings)
		{
			Scheduled[settings.Id] = settings;
			Debug.Log("NotificationService: schedule " + settings.Id + " at " + settings.FireDate.ToString("o") + ": " + settings.Body);
		}

		public static void Cancel(int id)
		{
			Scheduled.Remove(id);
			Debug.Log("NotificationService: cancel " + id);
		}

		public static void CancelAll()
		{
			Scheduled.Clear();
			Debug.Log("NotificationService: cancel all");
		}

		public static void ClearAll()
		{
			Debug.Log("NotificationService: clear all");
		}

		public static bool CheckForLaunchFromNotification(out string userInfo)
		{
			userInfo = null;
			return false;
		}
	}
}
