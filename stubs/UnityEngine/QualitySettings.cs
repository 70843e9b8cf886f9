// Stand-in for the Unity engine's QualitySettings: plain, it keeps what is set.
namespace UnityEngine
{
	public static partial class QualitySettings
	{
		public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int vSyncCount { get; set; } = 1;
		public static float shadowDistance { get; set; } = 150f;
		public static int antiAliasing { get; set; }

		static int s_Level = 3;

		public static int GetQualityLevel()
		{
			return s_Level;
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = Mathf.Clamp(index, 0, names.Length - 1);
		}
	}
}
