// Stand-in for the Unity engine's Touch: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial struct Touch
	{
	}
}
