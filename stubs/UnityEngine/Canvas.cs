// Stand-in for the Unity engine's Canvas: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial class Canvas : Behaviour
	{
	}
}
