// Stand-in for the Unity engine's Component: the old shortcut properties to the components beside it
// the game still uses (each the GetComponent of that type). For the owner of Component to fold in.
namespace UnityEngine
{
	public partial class Component : Object
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}
}
