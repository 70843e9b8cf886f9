// Stand-in for the Unity engine's MeshRenderer: plain, a Renderer that draws nothing.
namespace UnityEngine
{
	public partial class MeshRenderer : Renderer
	{
	}
}
