// Stand-in for the Unity engine's SceneManagement (SceneManager, Scene) and Assertions (Assert): loads go
// through the player loop like Application.LoadLevel; Assert logs a failed check.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1,
	}

	public struct Scene
	{
		internal string m_name;

		public string name
		{
			get { return m_name; }
		}
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			EnginePlayer.QueueLoad(sceneName, mode == LoadSceneMode.Additive, null);
		}

		public static Scene GetActiveScene()
		{
			Scene s = new Scene();
			s.m_name = Application.loadedLevelName;
			return s;
		}
	}
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
		public static void IsTrue(bool condition)
		{
			IsTrue(condition, null);
		}

		public static void IsTrue(bool condition, string message)
		{
			if (!condition)
			{
				Debug.LogError("Assertion failed. " + (message ?? "Value was False"));
			}
		}
	}
}
