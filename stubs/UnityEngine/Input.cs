// Stand-in for the Unity engine's Input: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public static partial class Input
	{
	}
}
