// Stand-in for the Unity engine's Component: a part attached to a GameObject.
namespace UnityEngine
{
	public partial class Component : Object
	{
	}
}
