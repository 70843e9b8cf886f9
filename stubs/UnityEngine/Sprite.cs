// Stand-in for the Unity engine's Sprite: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial class Sprite : Object
	{
	}
}
