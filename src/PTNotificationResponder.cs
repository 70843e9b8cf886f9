using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;



public class PTNotificationResponder : MonoBehaviour
{
    /// <summary>
    /// The last component to wake replaces the instance. It survives scene loads and is named so
    /// native code can find it.
    /// </summary>
    private static PTNotificationResponder s_instance = null;
    static Queue<string> m_logs = new Queue<string>();

	void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        this.gameObject.name = "PTNotificationResponder";
        s_instance = this; 
    }


    public static PTNotificationResponder GetInstance()
    {
        return s_instance;
    }
    
	/// <summary>
	/// Called by a Native plugin scheduling a local notification.
	/// </summary>
    public void OnLocalNotification(string userInfoString)
    {
        var userInfoDictionary = ParseUserInfoString(userInfoString);
        OnLocalNotification(userInfoDictionary);
    }

    /// <summary>
    /// Called by above  which is called and sent by a native plugin scheduling a local notification. Can also be called from the app to log a non-scheduled local notificaiton.
    /// This is an alternative version of the event above which accepts an objective-c-style NSDictionary.
    /// </summary>
    public void OnLocalNotification(IDictionary<string, string> userInfoDictionary)
    {
        string analyticsName = string.Empty;
        // ParseUserInfoString returns null for an empty string, so there is nothing to handle.
        if (userInfoDictionary == null)
            return;
        if (userInfoDictionary.ContainsKey("AnalyticsName"))
        {
            var dictionaryEntry = userInfoDictionary["AnalyticsName"];
            if(dictionaryEntry != null)
                analyticsName = dictionaryEntry;
        }
        
        PTAnalytics.GetInstance()?.AddAnalyticsToInfoDict(userInfoDictionary, analyticsName);
        if (userInfoDictionary != null)
        {
            // Waits in a coroutine because PTAnalytics may not exist yet when the notification
            // arrives.
            StartCoroutine(SendAnalyticsCoroutine(userInfoDictionary)); // send analytics event, using coroutine to get round any possible order of initialisation issues
        }
    }

    /// <summary>
    /// Displays the debug message.
    /// Gets hooked up to a custom event called OnDisplayDebugMessage
    /// </summary>
    /// <param name="message">Message.</param>
    public static void OnDisplayDebugMessage(string message)
    {
        m_logs.Enqueue(message);
    }
    
    IEnumerator SendAnalyticsCoroutine(IDictionary<string,string> userInfoDictionary)
    {
        PTAnalytics analytics = PTAnalytics.GetInstance();
        // Polls every 0.1 seconds with no limit, until an analytics instance appears.
        while (analytics == null)
        {
            analytics = PTAnalytics.GetInstance();
            yield return new WaitForSeconds(0.1f);
        }   
        if (analytics != null)
            analytics.OnLocalNotificationOpened(userInfoDictionary);
    }

    Dictionary<string, string> ParseUserInfoString(string userInfoString)
    {
		// A null or empty string returns null instead of an empty dictionary.
		if (!string.IsNullOrEmpty(userInfoString))
		{
			string[] usageParams = userInfoString.Split('&');

			var dict = new Dictionary<string, string>();
            foreach (string s in usageParams)
			{
				string [] usageListVal = s.Split('=');
				// Pairs with no '=' or with more than one are skipped. A duplicate key makes Add
				// throw.
				if (usageListVal.Length == 2)
				{
					print(string.Format("PTNotificationResponder: ParseUserInfoString: {0} = {1}", usageListVal[0], usageListVal[1]));
                    dict.Add(usageListVal[0], usageListVal[1]);						
				}
			}
			return dict;
		}
		return null;
    }
}
