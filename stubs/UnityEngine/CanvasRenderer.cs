// Stand-in for the Unity engine's CanvasRenderer: plain, it keeps its alpha, colour and material.
namespace UnityEngine
{
	public partial class CanvasRenderer : Component
	{
		float m_Alpha = 1f;
		Color m_Color = Color.white;
		Material m_Material;
		Texture m_Texture;

		public void SetAlpha(float alpha) { m_Alpha = alpha; }
		public float GetAlpha() { return m_Alpha; }
		public void SetColor(Color color) { m_Color = color; }
		public Color GetColor() { return m_Color; }

		public void SetMaterial(Material material, Texture texture)
		{
			m_Material = material;
			m_Texture = texture;
		}

		public Material GetMaterial() { return m_Material; }
		public void SetTexture(Texture texture) { m_Texture = texture; }
		public void Clear() { m_Material = null; m_Texture = null; }
	}
}
