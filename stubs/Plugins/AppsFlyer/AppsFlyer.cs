// Stand-in for AppsFlyer (install attribution): keeps the key it is given; nothing is tracked or sent.
public static class AppsFlyer
{
	private static string s_appsFlyerKey;

	public static void setAppsFlyerKey(string key)
	{
		s_appsFlyerKey = key;
	}
}
