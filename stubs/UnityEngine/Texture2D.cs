// Stand-in for the Unity engine's Texture2D: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial class Texture2D : Texture
	{
	}
}
