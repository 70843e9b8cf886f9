// Stand-in for the Unity engine's GameObject: the old shortcut properties to its components the game
// still uses (each the GetComponent of that type). For the owner of GameObject to fold in.
namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
	}
}
