// Stand-in for the Unity engine's Time: the part the SDK stand-ins need (stubs/Plugins), until eng-core's lands.
namespace UnityEngine
{
	public static partial class Time
	{
		public static float time { get; set; }
	}
}
