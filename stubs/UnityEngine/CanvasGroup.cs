// Stand-in for the Unity engine's CanvasGroup: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial class CanvasGroup : Behaviour
	{
	}
}
