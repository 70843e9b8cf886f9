/// <summary>
/// Notification data that only passes the notification to the base constructor.
/// </summary>
public class UIServerSettingsNotificationData : PTUINotificationData
{
	public UIServerSettingsNotificationData(PTUINotification notification) : base(notification)
	{
	}

	public override void SetUpNotification()
	{
	}
}
