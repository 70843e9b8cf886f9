// Stand-in for the Unity engine's AnimationClip: plain, a named clip with a length that moves nothing.
namespace UnityEngine
{
	public partial class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}
}
