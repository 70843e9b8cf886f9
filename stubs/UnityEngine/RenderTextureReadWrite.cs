// Stand-in for the Unity engine's RenderTextureReadWrite: plain values.
namespace UnityEngine
{
	public enum RenderTextureReadWrite
	{
		Default = 0,
		Linear = 1,
		sRGB = 2
	}
}
