// Stand-in for the Unity engine's Collision: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial class Collision
	{
	}
}
