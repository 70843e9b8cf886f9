// Stand-in for the Unity engine's Transform: members the Camera's projections need. For the owner of
// Transform to fold in: world position and rotation, and the parent (Canvas.isRootCanvas walks it).
namespace UnityEngine
{
	public partial class Transform : Component
	{
		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public Transform parent { get; set; }
	}
}
