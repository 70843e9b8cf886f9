// Stand-in for the Unity engine's GameObject: members Camera.main needs. For the owner of GameObject
// to fold in: the tag, and whether the object and all its parents are active.
namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		public string tag { get; set; }
		public bool activeInHierarchy { get; set; } = true;
	}
}
