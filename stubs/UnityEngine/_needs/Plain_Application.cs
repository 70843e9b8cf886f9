// Stand-in for the Unity engine's Application: the member PlayerPrefs and SystemInfo need. For the
// owner of Application to fold in: persistentDataPath is EnginePlayer.PersistentDataPath.
namespace UnityEngine
{
	public sealed partial class Application
	{
		public static string persistentDataPath
		{
			get { return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".local", "share", "game-data"); }
		}
	}
}
