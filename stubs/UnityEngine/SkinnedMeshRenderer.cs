// Stand-in for the Unity engine's SkinnedMeshRenderer: plain, a Renderer that keeps its mesh and draws nothing.
namespace UnityEngine
{
	public partial class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}
}
