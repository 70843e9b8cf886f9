using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class PTNotificationsAndroid : PTNotifications
{
    protected override void Init_Internal()
	{
		base.Init_Internal();
	}

	protected override void Update_Internal()
	{
		base.Update_Internal();
		ProcessLocalNotifications();
	}

	/// <summary>
	/// Returns this fixed text, never the cached token.
	/// </summary>
	public override string GetCurrentDeviceToken()						{ return "Android device token not supported yet";			}
	public override void  RegisterForRemoteNotifications(Action succeededToRegister, Action failedToRegister, bool forceRequest = false )	{ }
	protected override void OnRemoteRegistrationSucceeded(string deviceToken)	{ base.OnRemoteRegistrationSucceeded(deviceToken); }
	protected override void OnRemoteRegistrationFailed(string error)			{ base.OnRemoteRegistrationFailed(error); }
	public override string GetDeviceTokenInfo()							{ return "None :( commented out on android";				}
	/// <summary>
	/// Always reporting registered means the base never holds a notification back on this class.
	/// </summary>
	public override bool   IsRegisteredForRemoteNotifications()			{ return true;													}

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
	    string strNotificationKey = infoEnum.Current;

		// If DeliveryID is being passed in as the user data, don't use it for the hash. We should change this if the code 
		// is ever used for other notification systems mainly because it assumes that we're directly discarding and returning this value
		if (strNotificationKey == "DeliveryID" && infoDict[strNotificationKey] != null )
			strNotificationKey = infoDict[strNotificationKey];

		// The request code must match the one CancelNotification derives from the same key or
		// value, or a cancel misses.
		int requestCode = (strNotificationKey ?? string.Empty).GetHashCode();
	    TimeSpan diff = fireDate - DateTime.Now;

	    // Notifications due within a second or in the past are dropped, not shown.
	    if (diff.TotalSeconds > 1)
	    {
	        // Rounds to the nearest second.
	        int seconds = Convert.ToInt32(diff.TotalSeconds);
			AndroidNotificationConfiguration notification = new AndroidNotificationConfiguration(seconds, androidTitle, bodyText, bodyText);
			notification.requestCode = requestCode;

			EtceteraAndroid.scheduleNotification(notification);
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
		EtceteraAndroid.cancelNotification(requestCode);
	}
	#endregion
}
