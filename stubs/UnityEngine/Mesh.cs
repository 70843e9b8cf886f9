// Stand-in for the Unity engine's Mesh: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial class Mesh : Object
	{
	}
}
