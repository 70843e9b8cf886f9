/*
 * Shows queued notifications one at a time from a persistent single instance: Update dequeues an
 * entry, opens its notification, runs the entry's setup, and clears the active slot once the
 * notification reports it has expired. The lookup and count methods return null or zero when there
 * is no instance, while QueueEntry, IsNotificationActive and GetActiveNotification assume one
 * exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PTUINotificationManager : MonoBehaviour
{
    public void Awake()
    {
        print("Awaken PTUINotificationManager");
        if (s_instance == null)
        {
            s_instance = this;
            DontDestroyOnLoad(this);
        }
    }

    public static bool IsInitialised()
    {
        return (s_instance != null);
    }

    private void Update()
    {
        if (s_instance != null)
        {
            if (m_activeNotification == null && m_notificationQueue.Count > 0)
            {
                {
                    PTUINotificationData entry = m_notificationQueue.Dequeue();
                    // Null entries and entries without a notification are dropped; with no active
                    // notification, the next entry is tried on the following frame.
                    if (entry != null)
                    {
                        m_activeNotification = entry.GetNotification();
                        if (m_activeNotification != null)
                        {
                            m_activeNotification.Open();
                            // Setup runs after Open, so the notification's GameObject is already
                            // active when its content is filled in.
                            entry.SetUpNotification();
                        }
                    }
                }
            }

            // Expiry is checked after the opening step, so the next notification opens no earlier
            // than the Update after the active one is cleared.
            if(m_activeNotification != null && m_activeNotification.IsExpired())
            {
                m_activeNotification = null;
            }
        }
    }

    public static void QueueEntry(PTUINotificationData entry)
    {
        s_instance.m_notificationQueue.Enqueue(entry);
    }

    public static bool IsNotificationActive()
    {
        return (s_instance.m_activeNotification != null && s_instance.m_activeNotification.IsOpen());
    }

    public static PTUINotification GetActiveNotification()
    {
        return s_instance.m_activeNotification;
    }

    public static PTUINotification GetListedNotification(string notificationName)
    {
        PTUINotification result = null;
        if(s_instance != null)
        {
            result = s_instance.m_externallyReferencedNotifications.Find(x => x.name == notificationName);
        }
        return result;
    }

    public static int GetQueuedNotificationCount()
    {
        int count = 0;
        if(s_instance != null)
        {
            count = s_instance.m_notificationQueue.Count;
        }
        return count;
    }

    private static PTUINotificationManager s_instance = null;

    private PTUINotification m_activeNotification = null;

    private Queue<PTUINotificationData> m_notificationQueue = new Queue<PTUINotificationData>();
    [SerializeField] private List<PTUINotification> m_externallyReferencedNotifications = null;
}
