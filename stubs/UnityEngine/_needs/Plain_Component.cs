// Stand-in for the Unity engine's Component: members the plain stand-ins (Camera, renderers) need.
// For the owner of Component to fold in: the GameObject the component is on, and its Transform.
namespace UnityEngine
{
	public partial class Component : Object
	{
		public GameObject gameObject { get; set; }
		public Transform transform { get; set; }
	}
}
