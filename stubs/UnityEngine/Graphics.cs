// Stand-in for the Unity engine's Graphics: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public static partial class Graphics
	{
	}
}
