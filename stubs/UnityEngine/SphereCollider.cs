// Stand-in for the Unity engine's SphereCollider: plain, it keeps its sphere.
namespace UnityEngine
{
	public partial class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
	}
}
