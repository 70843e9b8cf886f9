/// <summary>
/// Holds an achievement and passes it to its notification on set-up; that notification must be a
/// UIAchievementNotification, or the as cast gives null.
/// </summary>
public class UIAchievementNotificationData : PTUINotificationData
{
	private Achievement m_achievement;

    public UIAchievementNotificationData(PTUINotification notification, Achievement achievement)
        : base(notification)
    {
        m_achievement = achievement;
    }

    public override void SetUpNotification()
	{
		UIAchievementNotification simpleNotification = GetNotification() as UIAchievementNotification;
		simpleNotification.SetUp(m_achievement);
	}
}
