// Stand-in for the Unity engine's CanvasRenderer: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial class CanvasRenderer : Component
	{
	}
}
