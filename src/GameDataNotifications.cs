/*
 * Tracks display counters for soft notification prompts and a cached push token, and wraps the
 * scheduling of notifications. The constructor sizes the state array from the Count member, fills
 * in per-message display schedules, and registers Load and Save with GameData. Those handlers
 * store the counters, the registration flag and the token under keys prefixed by the device ID.
 * CreateNotification checks remote-notification registration before optionally showing a prompt
 * dialog and requesting a save, then schedules a notification only when body text is given.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameDataNotifications
{
    public enum SoftNotificationMessage
    {
        Crafting,
        SupplyRun,
        Patrol,
        Repairs,
        /// <summary>
        /// Count sizes the state array and bounds the Load and Save loops; None comes after it and
        /// has no state entry.
        /// </summary>
        Count,
        None,
    };

    public class SoftNotificationState
    {
        public int[] aCallsBeforeNextDisplayed;
        public int numTimesDisplayed = 0;
        public int callsSinceLastDisplayed = 0;
    };

    public GameDataNotifications()
    {
        m_softNotificationState = new SoftNotificationState[(int)SoftNotificationMessage.Count];
        for( int i = 0; i < (int)SoftNotificationMessage.Count; ++i )
        {
            m_softNotificationState[i] = new SoftNotificationState();
        }
        m_softNotificationState[(int)SoftNotificationMessage.Crafting].aCallsBeforeNextDisplayed = new int[]{ 1, 5, 20, 50, 100, 200 };
        m_softNotificationState[(int)SoftNotificationMessage.SupplyRun].aCallsBeforeNextDisplayed = new int[]{ 1, 8, 32, 64 };
        m_softNotificationState[(int)SoftNotificationMessage.Patrol].aCallsBeforeNextDisplayed = new int[]{ 0, 3, 10, 50 };
        m_softNotificationState[(int)SoftNotificationMessage.Repairs].aCallsBeforeNextDisplayed = new int[]{ 0 };

        GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
        m_deviceID = string.Empty;
    }

    public void Load( PTKeyValueStore kvs )
    {
        // With m_deviceID empty as constructed, keys read like
        // "Notifications[].Crafting.numTimesDisplayed"; Save must build the same strings.
        string key = "Notifications[" + m_deviceID + "].";
        for( int i = 0; i < (int)SoftNotificationMessage.Count; ++i )
        {
            SoftNotificationState state = m_softNotificationState[i];
            SoftNotificationMessage type = (SoftNotificationMessage)i;
            state.numTimesDisplayed     = kvs.GetInt(key + type.ToString() + ".numTimesDisplayed", 0);
            state.callsSinceLastDisplayed = kvs.GetInt(key + type.ToString() + ".callsSinceLastDisplayed", 0);
        }
        m_hasAttemptedToRegister        = kvs.GetBool(key + "HasAttemptedToRegister", false);
        m_cachedPushToken               = kvs.GetString(key + "Token", string.Empty);

        // An empty stored token, the default, leaves PTNotifications untouched.
        if( m_cachedPushToken != string.Empty )
        {
            PTNotifications.GetInstance().SetCachedDeviceToken(m_cachedPushToken);
        }
    }

    public void Save( PTKeyValueStore kvs )
    {
        string key = "Notifications[" + m_deviceID + "].";
        for( int i = 0; i < (int)SoftNotificationMessage.Count; ++i )
        {
            SoftNotificationState state = m_softNotificationState[i];
            SoftNotificationMessage type = (SoftNotificationMessage)i;
            kvs.SetInt(key + type.ToString() + ".numTimesDisplayed", state.numTimesDisplayed);
            kvs.SetInt(key + type.ToString() + ".callsSinceLastDisplayed", state.callsSinceLastDisplayed);
        }
        kvs.SetBool(key + "HasAttemptedToRegister", m_hasAttemptedToRegister);
        // The token is refreshed from PTNotifications right before writing, so the saved value is
        // the current one rather than whatever Load read.
        RefreshCachedDeviceToken();
        kvs.SetString(key + "Token", m_cachedPushToken);
    }

    public bool CheckIfSoftNotificationIsNeeded( SoftNotificationMessage message )
    {
        // Returns false for every message, so CreateNotification below requests a save without
        // opening the soft-notification dialog.
        return false;
    }

    public void CreateNotification( string profileId, string androidTitle, string bodyText, string iosAction, DateTime fireDate, Dictionary<string, string> infoDict, SoftNotificationMessage message = SoftNotificationMessage.None )
    {
        PTNotifications notifications = PTNotifications.GetInstance();
        if (notifications != null)
        {
            // The prompt check and the save request happen only while the device is not registered
            // for remote notifications; the scheduling step below runs either way.
            if( !notifications.IsRegisteredForRemoteNotifications() ) //only prompt for permission on the first promise
            {
                if( CheckIfSoftNotificationIsNeeded(message) )
                {
                    UIDialog_SoftNotifications dialog = PTUIDialogManager.GetListedDialog("UIDialog_SoftNotifications") as UIDialog_SoftNotifications;
                    dialog.SetCategory(message);
                    UIActions.GetInstance().RequestDialog(dialog);
                }
                GameData.GetInstance().RequestSaveGame();
            }
            
            //create the notification only if bodyText has been set
            if( bodyText != null )
            {
                notifications.CreateNotification(profileId, androidTitle, bodyText, iosAction, fireDate, infoDict);
            }
        }
   }

    public void DoSoftNotificationRequest(SoftNotificationMessage msg)
    {
        // Passes a null body, so only the permission-prompt branch of CreateNotification runs and
        // nothing is scheduled.
        CreateNotification(null, null, null, null, DateTime.MinValue, null, msg);
    }

    public void RefreshCachedDeviceToken()
    {
        m_cachedPushToken = PTNotifications.GetInstance().GetCurrentDeviceToken();
    }

    public bool HasAttemptedToRegisterForNotifications()
    {
        return m_hasAttemptedToRegister;
    }

    public void SetHasAttemptedToRegisterForNotifications(bool hasAttempted)
    {
        m_hasAttemptedToRegister = hasAttempted;
    }

    /// <summary>
    /// One entry per message below Count, indexed by the enum's integer value; only the two
    /// counters are persisted, not the schedule arrays.
    /// </summary>
    public SoftNotificationState[] m_softNotificationState;
    public bool    m_hasAttemptedToRegister;
    
    private string m_deviceID = string.Empty;

    //this is a cache. Persist it so we can check changes ourselves.
    private string m_cachedPushToken = string.Empty;
}
