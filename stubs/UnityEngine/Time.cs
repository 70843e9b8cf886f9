// Stand-in for the Unity engine's Time: the player loop (EnginePlayer) advances it by a fixed step a frame.
// realtimeSinceStartup is that same simulated clock, unscaled (nothing here runs in real time).
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time;
		internal static double s_unscaledTime;
		internal static float s_deltaTime = 1f / 30f;
		internal static float s_unscaledDeltaTime = 1f / 30f;
		internal static float s_timeScale = 1f;
		internal static float s_fixedDeltaTime = 0.02f;
		internal static int s_frameCount;
		internal static double s_levelLoadTime;
		internal static bool s_inFixedUpdate;

		public static float time
		{
			// Unity gives fixedTime here when read inside FixedUpdate; this stub gives the frame
			// clock, s_time, there too, even though deltaTime switches to the fixed step.
			get { return (float)s_time; }
		}

		public static float deltaTime
		{
			get { return s_inFixedUpdate ? s_fixedDeltaTime : s_deltaTime; }
		}

		public static float unscaledTime
		{
			get { return (float)s_unscaledTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return s_unscaledDeltaTime; }
		}

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		public static int frameCount
		{
			get { return s_frameCount; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)s_unscaledTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(s_time - s_levelLoadTime); }
		}

		internal static void Reset(float frameTime)
		{
			s_time = 0f;
			s_unscaledTime = 0f;
			s_deltaTime = frameTime;
			s_unscaledDeltaTime = frameTime;
			s_timeScale = 1f;
			s_fixedDeltaTime = 0.02f;
			s_frameCount = 0;
			s_levelLoadTime = 0f;
			s_inFixedUpdate = false;
		}
	}
}
