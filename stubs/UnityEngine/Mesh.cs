// Stand-in for the Unity engine's Mesh: plain, it keeps its vertex data and submeshes and computes its
// bounds; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Mesh : Object
	{
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

		/// <summary>
		/// Unlike Unity's getter, which returns a copy, this one returns the stored array itself.
		/// </summary>
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Color32[] colors32 { get; set; } = new Color32[0];
		public Bounds bounds { get; set; }
		bool m_IsDynamic;

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count < value)
				{
					m_SubMeshes.Add(new int[0]);
				}
				if (value >= 0 && m_SubMeshes.Count > value)
				{
					m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
				}
			}
		}

		/// <summary>
		/// Unlike Unity, this stub does not recalculate bounds and does not check indices against
		/// the vertex count.
		/// </summary>
		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Count)
			{
				throw new ArgumentOutOfRangeException("submesh");
			}
			m_SubMeshes[submesh] = triangles != null ? (int[])triangles.Clone() : new int[0];
		}

		public void MarkDynamic()
		{
			m_IsDynamic = true;
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			uv2 = new Vector2[0];
			colors = new Color[0];
			colors32 = new Color32[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (vertices == null || vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			for (int i = 1; i < vertices.Length; i++)
			{
				b.Encapsulate(vertices[i]);
			}
			bounds = b;
		}

		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.name = name + " Instance";
			copy.vertices = (Vector3[])vertices.Clone();
			copy.uv = (Vector2[])uv.Clone();
			copy.uv2 = (Vector2[])uv2.Clone();
			copy.colors = (Color[])colors.Clone();
			copy.colors32 = (Color32[])colors32.Clone();
			copy.bounds = bounds;
			copy.m_SubMeshes = new List<int[]>(m_SubMeshes);
			return copy;
		}
	}
}
