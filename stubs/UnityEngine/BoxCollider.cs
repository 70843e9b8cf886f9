// Stand-in for the Unity engine's BoxCollider: plain, it keeps its box.
namespace UnityEngine
{
	public partial class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}
}
