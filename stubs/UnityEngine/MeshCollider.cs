// Stand-in for the Unity engine's MeshCollider: plain, it keeps its mesh.
namespace UnityEngine
{
	public partial class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
	}
}
