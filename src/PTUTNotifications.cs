using System;
using System.Collections.Generic;
using UnityEngine;
using UTNotifications;

/// <summary>
/// UTNotifications backend; this is the class Init always creates.
/// </summary>
public class PTUTNotifications : PTNotifications
{
	string m_deviceToken;

	public PTUTNotifications()
	{
	}

	protected override void Init_Internal()
	{
		base.Init_Internal();

		// This used to be done outside of the PTNotifications API, now it's been moved within.
		// In case of any issues, check that this is all still happening as expected.
		Manager.Instance.OnNotificationClicked += OnOpenedFromNotification;
		// Handlers are added on every Init call, so calling Init again subscribes them again.
		Manager.Instance.OnSendRegistrationId += OnSentRegistrationId;

		bool success = Manager.Instance.Initialize();
		Manager.Instance.SetNotificationsEnabled(true);
	}

	protected override void Update_Internal()
	{
		base.Update_Internal();
		ProcessLocalNotifications();
	}

	public override string GetCurrentDeviceToken()
	{
		if (!string.IsNullOrEmpty(m_deviceToken))
		{
			// A live token overrides the cached one, which may come from SetCachedDeviceToken
			// before registration.
			m_cachedDeviceToken = m_deviceToken;
		}

		return m_cachedDeviceToken;
	}

	/// <summary>
	/// Registers for push notifications, if it hasn't been done already.
	/// </summary>
	public override void RegisterForRemoteNotifications(Action succeededToRegister, Action failedToRegister, bool forceRequest = false)
	{
	}

	public void OnSentRegistrationId(string provider, string deviceToken)
	{
		// Empty tokens are ignored, so no success callback fires for them.
		if (!string.IsNullOrEmpty(deviceToken))
		{
			OnRemoteRegistrationSucceeded(deviceToken);
		}
	}

	protected override void OnRemoteRegistrationSucceeded(string deviceToken)
	{
		m_cachedDeviceToken = m_deviceToken = deviceToken;
		base.OnRemoteRegistrationSucceeded(deviceToken);
	}

	public override string GetDeviceTokenInfo()
	{
		if (!string.IsNullOrEmpty(m_deviceToken))	{ return " Live: " + m_deviceToken;		}
		if (!string.IsNullOrEmpty(m_cachedDeviceToken)) { return " Cached: " + m_cachedDeviceToken; }
		return "None";
	}

	/// <summary>
	/// Returns whether or not the app has already been registered for push notifications.
	/// </summary>
	public override bool IsRegisteredForRemoteNotifications()
	{
		// Always true, so the base class never holds a notification back.
		return true; //<UTNotifications> Always send to UTNotifications true/false is handled in their system
	}

	public override bool IsRegisteredForLocalNotifications()
	{
		return true; //<UTNotifications> Always send to UTNotifications true/false is handled in their system
	}

	#region LocalNotification
	protected override void ProcessLocalNotifications()
	{
		base.ProcessLocalNotifications();
	}

	public override void ClearReceivedLocalNotifications()
	{
		base.ClearReceivedLocalNotifications();
	}

	public override void CreateNotification(string                       profileId,
											string                       androidTitle,
											string                       bodyText,
											string                       iosAction,
											DateTime                     fireDate,
											Dictionary<string, string> infoDict)
	{
		base.CreateNotification(profileId, androidTitle, bodyText, iosAction, fireDate, infoDict);

		// Since Android doesn't have a userInfo dict for notifications, just pass the first value in the dictionary
		//		as the request code, if we ever add some way to reply to notifications then we will need to change this
		var infoEnum = infoDict.Keys.GetEnumerator();
		infoEnum.MoveNext();
		string strNotificationKey = infoEnum.Current ?? string.Empty;
		
		// If DeliveryID is being passed in as the user data, don't use it for the hash. We should change this if the code 
		// is ever used for other notification systems mainly because it assumes that we're directly discarding and returning this value
		if (strNotificationKey == "DeliveryID" && infoDict[strNotificationKey] != null )
			strNotificationKey = infoDict[strNotificationKey];

		// Must match the code derived in CancelNotification from the same key or DeliveryID value.
		int requestCode = strNotificationKey.GetHashCode();
		TimeSpan diff = fireDate.ToUniversalTime() - DateTime.UtcNow;

		if (diff.TotalSeconds > 1)
		{
			// Truncates toward zero, unlike the rounding Convert.ToInt32 used in the Android
			// class.
			int seconds = (int) diff.TotalSeconds;

			Manager.Instance.ScheduleNotification(seconds, androidTitle, bodyText, requestCode, infoDict, profileId);
		}
	}

	public override void CancelNotification(string strKey = null, string strValue = null)
	{
		base.CancelNotification(strKey, strValue);

		// If DeliveryID is being passed in as the user data, don't use it for the hash. We should change this if the code 
		// is ever used for other notification systems mainly because it assumes that we're directly discarding and returning this value
		string strNotificationKey =  strKey;
		if (strNotificationKey == "DeliveryID" && strValue != null )
			strNotificationKey = strValue;

		// A null strKey, the default argument, hashes as an empty key, as in CreateNotification.
		int requestCode = (strNotificationKey ?? string.Empty).GetHashCode();
		Manager.Instance.CancelNotification(requestCode);
	}
	#endregion

	#region Incoming Local Notification
	public void OnOpenedFromNotification(ReceivedNotification notification)
	{
		foreach (KeyValuePair<string, string> kvp in notification.userData) {
		}

		// Hands the notification's userData to the responder singleton.
		PTNotificationResponder.GetInstance ().OnLocalNotification (notification.userData);
	}
	#endregion
}
