// Stand-in for the Unity engine's QualitySettings: plain, it keeps what is set.
namespace UnityEngine
{
	public static partial class QualitySettings
	{
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int vSyncCount { get; set; } = 1;
		public static float shadowDistance { get; set; } = 150f;

		static int s_Level = 3;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
		}
	}
}
