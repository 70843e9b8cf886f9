// Stand-in for the Unity engine's SpriteRenderer: plain, a Renderer that keeps its sprite and colour.
namespace UnityEngine
{
	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
}
