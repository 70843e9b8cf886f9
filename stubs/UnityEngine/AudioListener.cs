// Stand-in for the Unity engine's AudioListener: plain, it keeps the master volume and pause; hears nothing.
namespace UnityEngine
{
	public partial class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
