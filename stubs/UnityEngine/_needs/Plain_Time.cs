// Stand-in for the Unity engine's Time: members the plain stand-ins (animations, particles, audio)
// need to tell how long they have played. For the owner of Time to fold in: time is the scaled game
// time of this frame, unscaledTime the same without timeScale, frameCount the frame's number (Input
// tells a button's down and up frames by it).
namespace UnityEngine
{
	public static partial class Time
	{
		public static float time { get; set; }
		public static float unscaledTime { get; set; }
		public static int frameCount { get; set; }
	}
}
