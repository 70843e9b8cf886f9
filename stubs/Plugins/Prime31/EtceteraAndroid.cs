// Stand-in for Prime31's EtceteraAndroid (device extras): plain. Immersive mode is kept as set; local
// notifications are kept scheduled by request code until cancelled; there is no gallery, share sheet or
// store page, so saving to the gallery answers false and the others do nothing.
using System.Collections.Generic;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		private static readonly Dictionary<int, AndroidNotificationConfiguration> s_scheduled = new Dictionary<int, AndroidNotificationConfiguration>();
		private static int s_nextRequestCode = 1;

		private static bool s_immersiveMode;

		public static void enableImmersiveMode(bool shouldEnable)
		{
			s_immersiveMode = shouldEnable;
		}

		/// <summary>Keeps the notification under its request code (one is given when it has none) and returns that code.</summary>
		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			if (config.requestCode == -1)
			{
				config.requestCode = s_nextRequestCode++;
			}
			s_scheduled[config.requestCode] = config;
			return config.requestCode;
		}

		public static void cancelNotification(int notificationId)
		{
			s_scheduled.Remove(notificationId);
		}

		/// <summary>The notifications scheduled and not cancelled.</summary>
		public static ICollection<AndroidNotificationConfiguration> scheduledNotifications
		{
			get { return s_scheduled.Values; }
		}

		public static bool saveImageToGallery(string pathToPhoto, string title)
		{
			return false;
		}

		public static void shareImageWithNativeShareIntent(string pathToImage, string chooserText)
		{
		}
	}

	/// <summary>A local notification: when, what it says, and its request code.</summary>
	public class AndroidNotificationConfiguration
	{
		public int secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;
		public int requestCode = -1;

		public AndroidNotificationConfiguration(int secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}
	}
}
