// Stand-in for the Unity engine's Rect: the members the uGUI stand-in needs (a constructor and the edges).
// (Needed until the engine's math lands; the lead folds this in.)
namespace UnityEngine
{
	public partial struct Rect
	{
		private float m_UIX, m_UIY, m_UIWidth, m_UIHeight;

		public Rect(float x, float y, float width, float height)
		{
			m_UIX = x;
			m_UIY = y;
			m_UIWidth = width;
			m_UIHeight = height;
		}

		public float width { get { return m_UIWidth; } }
		public float xMin { get { return m_UIX; } }
		public float yMin { get { return m_UIY; } }
		public float xMax { get { return m_UIX + m_UIWidth; } }
		public float yMax { get { return m_UIY + m_UIHeight; } }
	}
}
