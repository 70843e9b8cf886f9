/*
 * A notification shows for m_duration seconds from Open, then calls OnExpiry, marks itself closed
 * and deactivates its GameObject, which also stops its Update. PTUINotificationData pairs a
 * notification with a setup hook that subclasses override.
 */
using UnityEngine;

public class PTUINotification : MonoBehaviour
{
    public virtual void Open()
    {
        m_open = true;
        m_timer = 0;
        this.gameObject.SetActive(true);
    }

    public bool IsOpen()
    {
        return m_open;
    }

    public bool IsExpired()
    {
        // A duration of zero or less expires on the first Update after Open.
        return (m_timer >= m_duration);
    }

    public virtual void Update()
    {
        m_timer += RealTime.deltaTime;
        if (IsExpired())
        {
            OnExpiry();
            m_open = false;
            this.gameObject.SetActive(false);
        }
    }

    public virtual void OnExpiry()
    {
    }

    protected bool m_open = false;

    protected float m_timer;
    [SerializeField] protected float m_duration = 2.0f;
}

public class PTUINotificationData
{
    public PTUINotificationData(PTUINotification notification)
    {
        m_notification = notification;
    }

    public PTUINotification GetNotification()
    {
        return m_notification;
    }

    public virtual void SetUpNotification()
    {

    }

    private PTUINotification m_notification;
}
