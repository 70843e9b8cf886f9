/*
 * Provides a singleton notification service whose base class only stores requests, while platform
 * subclasses add scheduling, device tokens and remote registration. Init builds a persistent
 * GameObject holding a PTUTNotifications component, and every Init call runs the subclass's
 * Init_Internal. CreateNotification keeps one pending request while remote registration is absent,
 * and Update sends it once IsRegisteredForRemoteNotifications returns true, then lets subclasses
 * run Update_Internal. Registration outcomes reach callers through the two callbacks set by
 * InitRemoteCallbacks, and device tokens are normalized and cached here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PTNotifications : MonoBehaviour
{
	// Events
	public Action<string> RemoteRegistrationSucceededCallback{ get{ return m_onRemoteRegistrationSucceededCallback; }   set { m_onRemoteRegistrationSucceededCallback = value; } }	
	public Action<string> RemoteRegistrationFailedCallback	 { get{ return m_onRemoteRegistrationFailedCallback;  }   set { m_onRemoteRegistrationFailedCallback  = value; } }	

	/// <summary>
	/// The single shared instance; its runtime type is the component that Init adds.
	/// </summary>
	protected static PTNotifications 				s_instance;
	private 		 Action<string> 					m_onRemoteRegistrationSucceededCallback;
	private 		 Action<string> 					m_onRemoteRegistrationFailedCallback;
	/// <summary>
	/// Holds at most one request; a newer CreateNotification call made while unregistered replaces
	/// it.
	/// </summary>
	private 		 NotificationStore 				m_unsentNotification;
	protected 		 string 						m_cachedDeviceToken = string.Empty;
	
	public static PTNotifications GetInstance()
	{		
		if (s_instance == null)
		{
			PTNotifications.Init();
		}
		return PTNotifications.s_instance;
	}

	public static PTNotifications Init()
	{
		if (s_instance == null)
		{
			var go = new GameObject("[PTNotifications]");
			DontDestroyOnLoad(go);
			go.AddComponent<PTUTNotifications>();
			s_instance = go.GetComponent<PTUTNotifications>();
		}

		// Runs on every Init call, including when the instance already exists, so subclass setup
		// is repeated each time.
		s_instance.Init_Internal();
		return s_instance;
	}

	public void InitRemoteCallbacks(Action<string> onRemoteRegistrationSucceededCallback = null, Action<string> onRemoteRegistrationFailedCallback = null)
	{
		// Assigns on the shared instance rather than on this one, and null arguments clear any
		// earlier callbacks.
		s_instance.RemoteRegistrationSucceededCallback = onRemoteRegistrationSucceededCallback;
		s_instance.RemoteRegistrationFailedCallback    = onRemoteRegistrationFailedCallback;
	}

	protected virtual void Init_Internal()
	{
	}

	private void Update()
	{
		// Retries the stored request through the virtual CreateNotification once registered, then
		// drops it so that it is sent only once.
		if (m_unsentNotification != null && IsRegisteredForRemoteNotifications())
		{
			s_instance.CreateNotification(m_unsentNotification.m_profileId,
										  m_unsentNotification.m_androidTitle,
										  m_unsentNotification.m_bodyText,
										  m_unsentNotification.m_iosAction,
										  m_unsentNotification.m_time,
										  m_unsentNotification.m_info);
			m_unsentNotification = null;
		}
		Update_Internal();

	}

	protected virtual void Update_Internal()
	{

	}

	public virtual void RegisterForRemoteNotifications(Action succeededToRegister, Action failedToRegister, bool forceRequest = false )
	{
		// The default, with no remote support, reports failure at once and never calls the success
		// callback.
		if (failedToRegister != null)
		{
			failedToRegister();
		}
	}

	public virtual bool IsRegisteredForRemoteNotifications()
	{
		return false;
	}

	public virtual bool IsRegisteredForLocalNotifications()
	{
		return false;
	}

	class NotificationStore
	{
		public NotificationStore(string profileId,
			string androidTitle,
			string bodyText,
			string iosAction,
			DateTime fireTime,
			Dictionary<string, string> infoDict)
		{
			m_profileId  = profileId;
			m_androidTitle = androidTitle;
			m_bodyText   = bodyText;
			m_iosAction  = iosAction;
			m_time       = fireTime;
			m_info       = infoDict;
		}

		public string                  m_profileId;
		public string                  m_androidTitle;
		public string                  m_bodyText;
		public string                  m_iosAction;
		public DateTime                m_time;
		public Dictionary<string, string> m_info;
	}

	protected virtual void ProcessLocalNotifications()
	{
	}

	public virtual void ClearReceivedLocalNotifications()
	{
		m_unsentNotification = null;
	}

	public virtual void CreateNotification(string                       profileId,
											string                       androidTitle,
											string                       bodyText,
											string                       iosAction,
											DateTime                     fireDate,
											Dictionary<string, string> infoDict)
	{
		if( !IsRegisteredForRemoteNotifications() ) {
			m_unsentNotification = new NotificationStore (   profileId
				                                          , androidTitle
				                                          , bodyText
				                                          , iosAction
				                                          , fireDate
				                                          , infoDict );
		}
	}

	public virtual void CancelNotification(string strKey = null, string strValue = null)
	{
		if (m_unsentNotification != null)
		{
			// Dictionary<string, string> implements IDictionary, whose Contains method and indexer
			// take object keys.
			var info = m_unsentNotification.m_info as IDictionary;
			// A null strKey, the default argument, matches no key; IDictionary.Contains rejects it.
			if (strKey != null && info.Contains(strKey))
			{
				// A null strValue cancels on the key alone; otherwise the stored value's text must
				// match exactly.
				if (strValue == null || info[strKey].ToString() == strValue)
				{
					m_unsentNotification = null;
				}
			}
		}
	}

	protected virtual void OnRemoteRegistrationSucceeded(string deviceToken)
	{
		if (m_onRemoteRegistrationSucceededCallback != null)
		{
			m_onRemoteRegistrationSucceededCallback(deviceToken);
		}
	}

	protected virtual void OnRemoteRegistrationFailed(string error)
	{
		if (m_onRemoteRegistrationFailedCallback != null)
		{
			m_onRemoteRegistrationFailedCallback(error);
		}		
	}

	public string CleanDeviceToken(byte[] deviceToken)
	{
		string strCleanDeviceToken = string.Empty;

		if (deviceToken != null)
		{			
			// BitConverter gives uppercase hex pairs joined by dashes, and the string overload
			// then lowercases them and removes the dashes. So the bytes 0xAB, 0x01 become "AB-01"
			// and then "ab01".
			strCleanDeviceToken = System.BitConverter.ToString(deviceToken);
			strCleanDeviceToken = CleanDeviceToken(strCleanDeviceToken);
		}
		
		return strCleanDeviceToken;
	}

	public string CleanDeviceToken(string deviceToken)
	{
		string strCleanDeviceToken = string.Empty;

		// Null or empty input yields an empty string.
		if (!string.IsNullOrEmpty(deviceToken))
		{			
			strCleanDeviceToken = deviceToken.ToLower().Replace("-", string.Empty);
		}
		
		return strCleanDeviceToken;
	}

	public virtual string GetDeviceTokenInfo()
	{
		return "NotSupported";
	}

	/// <summary>
	/// Virtual so that subclasses can return a live token; GetCachedDeviceToken always returns the
	/// stored value.
	/// </summary>
	public virtual string GetCurrentDeviceToken()
	{
		return m_cachedDeviceToken;
	}

	public string GetCachedDeviceToken()
	{
		return m_cachedDeviceToken;
	}

	public void SetCachedDeviceToken(string token)
	{
		m_cachedDeviceToken = token;
	}

	public bool NewerThanIOS8()
	{
		bool bVersionNewerThanIOS8 = false;
		string operatingSystem = SystemInfo.operatingSystem;
		operatingSystem = operatingSystem.ToLower();
		if (!string.IsNullOrEmpty(operatingSystem))
		{
			if (operatingSystem.Contains("iphone os"))
			{
				PTVersionNumber iOS8 = new PTVersionNumber(8, 0, 0, 0);
				PTVersionNumber deviceOS = PTVersionNumber.ConvertFromString(operatingSystem);
				if (deviceOS > iOS8 || deviceOS == iOS8)
				{
					bVersionNewerThanIOS8 = true;
				}
			}
		}
		return bVersionNewerThanIOS8;
	}
}
