// Stand-in for the Unity engine's MeshCollider: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial class MeshCollider : Collider
	{
	}
}
