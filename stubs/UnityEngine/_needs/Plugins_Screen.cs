// Stand-in for the Unity engine's Screen: the size the TouchKit stand-in scales by (stubs/Plugins), until eng-plain's lands.
namespace UnityEngine
{
	public static partial class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}
}
