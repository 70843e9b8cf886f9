/*
 * Holds a title and message and passes them to the UINotificationSimple given at construction when
 * the manager sets the notification up.
 */
using UnityEngine;

public class UISimpleNotificationData : PTUINotificationData
{
    public UISimpleNotificationData(UINotificationSimple notification, string title, string message) : base(notification)
    {
        m_title = title;
        m_message = message;
    }

    public override void SetUpNotification()
    {
        UINotificationSimple notification = GetNotification() as UINotificationSimple;
        notification.SetUp(m_title, m_message);
    }

    private string m_title;
    private string m_message;

}
