// Stand-in for the native app-store-link and notification-permission binding: as on an Android device by
// default, the game is allowed local notifications.
public static class OpenAppStoreLinkBindings
{
	public static bool IsRegisteredForLocalNotifications()
	{
		return true;
	}
}
