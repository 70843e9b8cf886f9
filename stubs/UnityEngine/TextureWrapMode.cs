// Stand-in for the Unity engine's TextureWrapMode: plain values.
namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
		Mirror = 2,
		MirrorOnce = 3
	}
}
