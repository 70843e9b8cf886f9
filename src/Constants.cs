/// <summary>
/// Fixed values of the build. The store page's address is one of the build's named values
/// (PTData).
/// </summary>
public static class Constants
{
	public static string pt_AppStoreURL
	{
		get
		{
			return PTData.GetInstance().GetValue("AppStoreURL");
		}
	}
}
