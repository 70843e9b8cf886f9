// Stand-in for the Unity engine's Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
	public partial class Behaviour : Component
	{
	}
}
