// Stand-in for the Unity engine's AnimationClip: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial class AnimationClip : Object
	{
	}
}
