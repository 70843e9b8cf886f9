// Stand-in for the Unity engine's MonoBehaviour: script components whose messages the player loop calls.
namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
	}
}
