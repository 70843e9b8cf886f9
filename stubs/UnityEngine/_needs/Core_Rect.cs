// Stand-in for the Unity engine's Rect: the constructor RectTransform.rect uses (eng-core's need; the math
// helper's Rect replaces this).
namespace UnityEngine
{
	public partial struct Rect
	{
		float m_XMin, m_YMin, m_Width, m_Height;

		public Rect(float x, float y, float width, float height)
		{
			m_XMin = x;
			m_YMin = y;
			m_Width = width;
			m_Height = height;
		}
	}
}
