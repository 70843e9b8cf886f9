/*
 * Keeps two local reminders scheduled relative to the latest pause or resume. On each change it
 * cancels both. If local notifications are registered, it recreates them 2 and 7 days from device
 * UTC time, each with random body text and analytics data, and then clears received notifications.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class NotificationsManager : MonoBehaviour
{
	private void Start()
	{
		UnityEngine.Object.DontDestroyOnLoad(this);
	}

	/// <summary>
	/// Unity calls this with true on pause and false on resume. Both reschedule, so the reminders
	/// always count from the latest change.
	/// </summary>
	private void OnApplicationPause(bool bPaused)
	{
		if (PTNotifications.GetInstance() == null)
		{
			return;
		}
		UpdateTimedNotifications();
		PTNotifications.GetInstance().ClearReceivedLocalNotifications();
	}

	private void UpdateTimedNotifications()
	{
		// Cancelling before creating keeps repeated pauses from stacking duplicate reminders.
		PTNotifications.GetInstance().CancelNotification("48HR_Callback", null);
		PTNotifications.GetInstance().CancelNotification("1Week_Callback", null);
		// Without registration both reminders stay cancelled.
		if (OpenAppStoreLinkBindings.IsRegisteredForLocalNotifications())
		{
			Create48hNotification();
			Create1WeekNotification();
		}
	}

	private void Create48hNotification()
	{
		DateTime deviceDateTimeUTC = PTAntiCheatTime.GetDeviceDateTimeUTC();
		deviceDateTimeUTC = deviceDateTimeUTC.AddDays(2.0);
		string analyticsId = Analytics.GenerateID();
		string noun = "48H Callback";
		Dictionary<string, string> notificationInfo = new Dictionary<string, string>();
		// This key matches the name given to CancelNotification, and its value is the scheduled
		// time as text.
		notificationInfo["48HR_Callback"] = deviceDateTimeUTC.ToString();
		notificationInfo["AnalyticsID"] = "GameOpenedWith_48HRNotif";
		PTAnalytics.GetInstance().AddAnalyticsToInfoDict(notificationInfo, noun);
		// The int Range excludes its upper bound, so this picks variants 1 to 3.
		int textNumber = UnityEngine.Random.Range(1, 4);
		string key = string.Format("STR_NOTIFICATION_48HRS_{0}", textNumber);
		PTNotifications.GetInstance().CreateNotification("hour48", PTText.Get("TextBlock_Main", "STR_NOTIF_TITLE_48HRS"), PTText.Get("TextBlock_Main", key), PTText.Get("TextBlock_Main", "STR_NOTIFICATION_SLIDETO"), deviceDateTimeUTC, notificationInfo);
		PTAnalytics.GetInstance().RecordEvent_NotificationSentLocal(noun, analyticsId);
	}

	private void Create1WeekNotification()
	{
		DateTime deviceDateTimeUTC = PTAntiCheatTime.GetDeviceDateTimeUTC();
		deviceDateTimeUTC = deviceDateTimeUTC.AddDays(7.0);
		string analyticsId = Analytics.GenerateID();
		string noun = "1 Week Callback";
		Dictionary<string, string> notificationInfo = new Dictionary<string, string>();
		notificationInfo["1Week_Callback"] = deviceDateTimeUTC.ToString();
		notificationInfo["AnalyticsID"] = "GameOpenedWith_1WeekNotif";
		PTAnalytics.GetInstance().AddAnalyticsToInfoDict(notificationInfo, noun);
		// Picks variant 1 or 2, since the upper bound 3 is excluded.
		int textNumber = UnityEngine.Random.Range(1, 3);
		string key = string.Format("STR_NOTIFICATION_1WEEK_{0}", textNumber);
		PTNotifications.GetInstance().CreateNotification("oneweek", PTText.Get("TextBlock_Main", "STR_NOTIF_TITLE_ONEWEEK"), PTText.Get("TextBlock_Main", key), PTText.Get("TextBlock_Main", "STR_NOTIFICATION_SLIDETO"), deviceDateTimeUTC, notificationInfo);
		PTAnalytics.GetInstance().RecordEvent_NotificationSentLocal(noun, analyticsId);
	}
}
