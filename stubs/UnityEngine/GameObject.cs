// Stand-in for the Unity engine's GameObject: a named holder of components in the scene.
namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
	}
}
