// Stand-in for the Unity engine's CanvasRenderer: plain, it keeps its alpha, colour and material.
namespace UnityEngine
{
	public partial class CanvasRenderer : Component
	{
		float m_Alpha = 1f;
		Material m_Material;
		Texture m_Texture;

		public void SetAlpha(float alpha) { m_Alpha = alpha; }

		public void SetMaterial(Material material, Texture texture)
		{
			m_Material = material;
			m_Texture = texture;
		}
	}
}
