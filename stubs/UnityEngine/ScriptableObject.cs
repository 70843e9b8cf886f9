// Stand-in for the Unity engine's ScriptableObject: a data object not attached to a GameObject.
namespace UnityEngine
{
	public partial class ScriptableObject : Object
	{
	}
}
