// Stand-in for the Unity engine's LightmapSettings: plain, it keeps the scene's lightmaps.
namespace UnityEngine
{
	public static partial class LightmapSettings
	{
		static LightmapData[] s_Lightmaps = new LightmapData[0];

		public static LightmapData[] lightmaps
		{
			get { return (LightmapData[])s_Lightmaps.Clone(); }
			set { s_Lightmaps = value != null ? (LightmapData[])value.Clone() : new LightmapData[0]; }
		}
	}
}
