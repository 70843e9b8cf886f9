// Stand-in for the Unity engine's AnimationBlendMode: plain values.
namespace UnityEngine
{
	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}
}
