// Stand-in for UTNotifications (local and push notifications): keeps the local notifications scheduled, by
// id, until cancelled; nothing is shown on this machine, so none is clicked, and with no push service no
// registration ID is ever sent.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
	public class Manager
	{
		private static readonly Manager s_instance = new Manager();
		private readonly Dictionary<int, ScheduledNotification> m_scheduled = new Dictionary<int, ScheduledNotification>();

		public static Manager Instance
		{
			get { return s_instance; }
		}

		public event Action<ReceivedNotification> OnNotificationClicked;
		public event Action<string, string> OnSendRegistrationId;

		private bool m_initialized;
		private bool m_notificationsEnabled;

		/// <summary>The notifications scheduled and not cancelled.</summary>
		public ICollection<ScheduledNotification> ScheduledNotifications
		{
			get { return m_scheduled.Values; }
		}

		public bool Initialize()
		{
			m_initialized = true;
			return true;
		}

		public void SetNotificationsEnabled(bool enabled)
		{
			m_notificationsEnabled = enabled;
		}

		/// <summary>Keeps the notification under its id, replacing one with the same id.</summary>
		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null)
		{
			m_scheduled[id] = new ScheduledNotification(DateTime.UtcNow.AddSeconds(triggerInSeconds), title, text, id, userData, notificationProfile);
		}

		public void CancelNotification(int id)
		{
			m_scheduled.Remove(id);
		}
	}

	/// <summary>A local notification kept scheduled.</summary>
	public class ScheduledNotification
	{
		public ScheduledNotification(DateTime fireTimeUtc, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile)
		{
			this.fireTimeUtc = fireTimeUtc;
			this.title = title;
			this.text = text;
			this.id = id;
			this.userData = userData == null ? new Dictionary<string, string>() : new Dictionary<string, string>(userData);
			this.notificationProfile = notificationProfile;
		}

		public readonly DateTime fireTimeUtc;
		public readonly string title;
		public readonly string text;
		public readonly int id;
		public readonly IDictionary<string, string> userData;
		public readonly string notificationProfile;
	}

	/// <summary>A notification the user opened. None is ever shown here, so the stand-in never makes one.</summary>
	public class ReceivedNotification
	{
		public ReceivedNotification(IDictionary<string, string> userData)
		{
			this.userData = userData;
		}

		public readonly IDictionary<string, string> userData;
	}
}
