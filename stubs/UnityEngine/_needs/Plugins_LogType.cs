// Stand-in for the Unity engine's LogType: needed by the HockeyApp stand-in (stubs/Plugins), until eng-core's lands.
namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}
}
