// Stand-in for the Unity engine's SceneManagement (SceneManager) and Assertions (Assert): a load goes
// through the player loop like Application.LoadLevel; Assert logs a failed check.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			EnginePlayer.QueueLoad(sceneName, false, null);
		}
	}
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition)
		{
			if (!condition)
			{
				Debug.LogError("Assertion failed. Value was False");
			}
		}
	}
}
