// Stand-in for the Unity engine's LightmapData: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial class LightmapData
	{
	}
}
