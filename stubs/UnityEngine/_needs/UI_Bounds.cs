// Stand-in for the Unity engine's Bounds: an axis-aligned box given by its centre and size.
// (Needed by the TextMeshPro stand-in until the engine's math lands; the lead folds this in.)
namespace UnityEngine
{
	public partial struct Bounds
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = new Vector3(size.x * 0.5f, size.y * 0.5f, size.z * 0.5f);
		}

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 extents
		{
			get { return m_Extents; }
			set { m_Extents = value; }
		}

		public Vector3 size
		{
			get { return new Vector3(m_Extents.x * 2f, m_Extents.y * 2f, m_Extents.z * 2f); }
		}

		public Vector3 min
		{
			get { return new Vector3(m_Center.x - m_Extents.x, m_Center.y - m_Extents.y, m_Center.z - m_Extents.z); }
		}

		public Vector3 max
		{
			get { return new Vector3(m_Center.x + m_Extents.x, m_Center.y + m_Extents.y, m_Center.z + m_Extents.z); }
		}
	}
}
