// Stand-in for the Unity engine's VideoPlayer (UnityEngine.Video): plain, plays nothing. The game names
// the namespace; nothing of it is called yet.
namespace UnityEngine.Video
{
	public partial class VideoPlayer : Behaviour
	{
	}
}
