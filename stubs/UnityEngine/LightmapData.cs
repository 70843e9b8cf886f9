// Stand-in for the Unity engine's LightmapData: plain, the lightmap textures of one lightmap index.
namespace UnityEngine
{
	public sealed partial class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
	}
}
