// Stand-in for the Unity engine's LineRenderer: plain, a Renderer that keeps its points and draws nothing.
using System;

namespace UnityEngine
{
	public partial class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];

		public int positionCount
		{
			get { return m_Positions.Length; }
			set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
		}

		public void SetVertexCount(int count)
		{
			positionCount = count;
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			m_Positions[index] = position;
		}
	}
}
