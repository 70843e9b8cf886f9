// Stand-in for the Unity engine's Transform: position, rotation and scale in a parent/child tree.
namespace UnityEngine
{
	public partial class Transform : Component
	{
	}
}
