// Stand-in for the Unity engine's MeshFilter: plain, it keeps its mesh.
namespace UnityEngine
{
	public partial class MeshFilter : Component
	{
		Mesh m_SharedMesh;
		bool m_Instanced;

		public Mesh sharedMesh
		{
			get { return m_SharedMesh; }
			set { m_SharedMesh = value; m_Instanced = false; }
		}

		// The mesh, copied for this filter alone the first time it is asked for.
		public Mesh mesh
		{
			get
			{
				if (!m_Instanced && m_SharedMesh != null)
				{
					m_SharedMesh = m_SharedMesh.Copy();
					m_Instanced = true;
				}
				return m_SharedMesh;
			}
			set { m_SharedMesh = value; m_Instanced = value != null; }
		}
	}
}
