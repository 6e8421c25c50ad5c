using UnityEngine;
using System;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;

namespace PeldeLix.Modules.Local.LocalNotifications
{
	/// <summary>
	/// Component to ask and  raise LocalNotifications
	/// </summary>
	public class LocalNotificationHandler : MonoBehaviour
	{

		/// <summary>
		/// The notif title.
		/// </summary>
		public string notifTitle;

		/// <summary>
		/// The notifs.
		/// </summary>
		public List<Notif> notifs;
		/// <summary>
		/// The actions registered for application closure.
		/// </summary>
		public List<Action> actions;
		/// <summary>
		/// The delay before asking for notifications.
		/// </summary>
		public float delayBeforeAskingForNotifications = 0.5f;

		/// <summary>
		/// Add a badge count when the local notification will be sent.
		/// </summary>
		public bool addBadgeCount = true;

		/// <summary>
		/// Initializes local notifications and ask for rights.
		/// </summary>
		public void Start()
		{
			// The request for notification rights can be delayed by a number of seconds;
			// OnValidate keeps this at zero or above.
			if (delayBeforeAskingForNotifications > 0f)
				Invoke("askForNotifications", delayBeforeAskingForNotifications);
			else
				askForNotifications();
			// Resets the close-time actions on every Start, dropping any registered earlier.
			actions = new List<Action>();
			// Starting the app clears any reminders still scheduled from an earlier session.
			cancelAllLocalNotifications();
		}

		/// <summary>
		/// Hook for asking local notifications rights.
		/// </summary>
		public void askForNotifications()
		{
			NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
		}

		/// <summary>
		/// Raises the application pause event.
		/// </summary>
		/// <param name="pause">If set to <c>true</c> pause.</param>
		public void OnApplicationPause(bool pause)
		{
			// Going to background schedules reminders; coming back cancels them, so they only fire
			// while the app is not in use.
			if (pause)
			{
				sendLocalNotifications();
			}
			else
			{
				cancelAllLocalNotifications();
			}
		}

		/// <summary>
		/// Raises the application quit event.
		/// </summary>
		public void OnApplicationQuit()
		{
			// Quit also schedules, in case no pause or focus-loss event arrives first.
			sendLocalNotifications();
			foreach (Action a in actions)
				a();
		}

		/// <summary>
		/// Raises the application focus event.
		/// </summary>
		/// <param name="focus">If set to <c>true</c> focus.</param>
		public void OnApplicationFocus(bool focus)
		{
			// Focus loss and pause can both fire for the same transition, so sending and
			// cancelling are called more than once in a row and must tolerate repeats.
			if (!focus)
			{
				sendLocalNotifications();
			}
			else
			{
				cancelAllLocalNotifications();
			}
		}

		/// <summary>
		/// Clears all add notifications.
		/// </summary>
		public void clearAllNotifications()
		{
			// Throws if notifs was never assigned, which only the inspector does.
			notifs.Clear();
		}

		/// <summary>
		/// Adds a notification.
		/// </summary>
		/// <param name="n">Notif to add.</param>
		public void AddNotification(Notif n)
		{
			notifs.Add(n);
		}

		/// <summary>
		/// Adds a notification.
		/// </summary>
		/// <param name="duration">Duration.</param>
		/// <param name="timeunit">Timeunit.</param>
		/// <param name="message">Message of the notif.</param>
		public void AddNotification(int duration, LOCALNOTIFICATION_UNIT timeunit, string message)
		{
			notifs.Add(new Notif(duration, timeunit, message));
		}

		/// <summary>
		/// Hook for sending the local notifications.
		/// </summary>
		public void sendLocalNotifications()
		{
			// Those of an earlier call go first, so a repeated call schedules each notif once.
			cancelAllLocalNotifications();
			for (int i = 0; i < notifs.Count; i++)
			{
				CrossPlatformNotification notification = new CrossPlatformNotification();
				notification.AlertBody = notifs[i].message;
				notification.FireDate = getDate(i);
				notification.iOSProperties = new CrossPlatformNotification.iOSSpecificProperties();
				notification.iOSProperties.BadgeCount = addBadgeCount ? 1 : 0;
				notification.AndroidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
				notification.AndroidProperties.ContentTitle = notifTitle;
				NPBinding.NotificationService.ScheduleLocalNotification(notification);
			}
		}

		/// <summary>
		/// Hook for cancelling all the local notifications.
		/// </summary>
		public void cancelAllLocalNotifications()
		{
			NPBinding.NotificationService.CancelAllLocalNotifications();
		}

		/// <summary>
		/// Registers the given <see cref="System.Action"/> for applicationClosure.
		/// </summary>
		/// <param name="a">A.</param>
		public void ExecuteOnApplicationClose(Action a)
		{
			actions.Add(a);
		}

		/// <summary>
		/// Resets all actions on application closure.
		/// </summary>
		public void ResetAllActionsOnApplicationClose()
		{
			actions = new List<Action>();
		}

		/// <summary>
		/// Gets the date.
		/// </summary>
		/// <returns>The date.</returns>
		/// <param name="i">The index.</param>
		private DateTime getDate(int i)
		{
			if (i >= notifs.Count)
				return DateTime.Now;
			DateTime date = DateTime.Now;
			Notif notif = notifs[i];
			switch (notif.timeUnit)
			{
				case LOCALNOTIFICATION_UNIT.Years:
					return date.AddYears(notif.duration);
				case LOCALNOTIFICATION_UNIT.Months:
					return date.AddMonths(notif.duration);
				case LOCALNOTIFICATION_UNIT.Days:
					return date.AddDays(notif.duration);
				case LOCALNOTIFICATION_UNIT.Hours:
					return date.AddHours(notif.duration);
				case LOCALNOTIFICATION_UNIT.Minutes:
					return date.AddMinutes(notif.duration);
				default:
					// Any unit not listed, including seconds, is treated as seconds.
					return date.AddSeconds(notif.duration);
			}
		}

		/// <summary>
		/// OnValidate unity function.
		/// </summary>
		public void OnValidate()
		{
			// Clamps the inspector value so a negative delay never reaches Invoke.
			delayBeforeAskingForNotifications = Mathf.Max(0, delayBeforeAskingForNotifications);
		}
	}

	/// <summary>
	/// Local notification Serializable object.
	/// </summary>
	[Serializable]
	public class Notif
	{
		/// <summary>
		/// The duration.
		/// </summary>
		public int duration;

		/// <summary>
		/// The time unit.
		/// </summary>
		public LOCALNOTIFICATION_UNIT timeUnit;

		/// <summary>
		/// The message.
		/// </summary>
		public string message;

		/// <summary>
		/// Initializes a new instance of the <see cref="Notif"/> class.
		/// </summary>
		/// <param name="duration">Duration.</param>
		/// <param name="timeUnit">Time unit.</param>
		/// <param name="message">Message.</param>
		public Notif(int duration, LOCALNOTIFICATION_UNIT timeUnit, string message)
		{
			this.duration = duration;
			this.timeUnit = timeUnit;
			this.message = message;
		}
	}
}
