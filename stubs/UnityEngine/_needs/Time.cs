// Stand-in for the Unity engine's Time: the member Vector3.SmoothDamp needs. For the owner of Time
// to fold in: deltaTime is the scaled length of the last frame in seconds.
namespace UnityEngine
{
	public static partial class Time
	{
		public static float deltaTime { get; set; }
	}
}
