// Stand-in for the Unity engine's SkinnedMeshRenderer: plain, a Renderer that draws nothing.
namespace UnityEngine
{
	public partial class SkinnedMeshRenderer : Renderer
	{
	}
}
