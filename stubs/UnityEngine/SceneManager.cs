// Stand-in for the Unity engine's SceneManagement (SceneManager) and Assertions (Assert): a load goes
// through the player loop like Application.LoadLevel; Assert is only named by the game (a using alias), so
// it has no checks.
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
	}
}
