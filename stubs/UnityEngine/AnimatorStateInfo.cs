// Stand-in for the Unity engine's AnimatorStateInfo: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial struct AnimatorStateInfo
	{
	}
}
