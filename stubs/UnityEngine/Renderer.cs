// Stand-in for the Unity engine's Renderer: plain, it keeps its materials and settings and draws nothing.
// isVisible says whether any enabled camera has the renderer's position in view.
namespace UnityEngine
{
	public partial class Renderer : Component
	{
		Material[] m_SharedMaterials = new Material[0];
		bool[] m_Instanced = new bool[0];
		readonly MaterialPropertyBlock m_PropertyBlock = new MaterialPropertyBlock();

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public int lightmapIndex { get; set; } = -1;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public bool useLightProbes { get; set; }
		public Transform lightProbeAnchor { get; set; }

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set
			{
				if (m_SharedMaterials.Length == 0)
				{
					sharedMaterials = new Material[] { value };
				}
				else
				{
					m_SharedMaterials[0] = value;
					m_Instanced[0] = false;
				}
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set
			{
				m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
				m_Instanced = new bool[m_SharedMaterials.Length];
			}
		}

		// The first material, copied for this renderer alone the first time it is asked for.
		public Material material
		{
			get { return m_SharedMaterials.Length > 0 ? Instance(0) : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_SharedMaterials.Length];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = Instance(i);
				}
				return result;
			}
			set { sharedMaterials = value; }
		}

		Material Instance(int index)
		{
			if (!m_Instanced[index] && m_SharedMaterials[index] != null)
			{
				Material copy = new Material(m_SharedMaterials[index]);
				copy.name = m_SharedMaterials[index].name + " (Instance)";
				m_SharedMaterials[index] = copy;
				m_Instanced[index] = true;
			}
			return m_SharedMaterials[index];
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			if (properties == null)
			{
				m_PropertyBlock.m_Values.Clear();
			}
			else
			{
				m_PropertyBlock.CopyFrom(properties);
			}
		}

		public bool isVisible
		{
			get
			{
				if (!enabled || gameObject == null || !gameObject.activeInHierarchy || transform == null)
				{
					return false;
				}
				// Only the transform's position is tested against each camera's viewport, while
				// Unity tests the renderer's bounds. A renderer partly in view with its position
				// outside therefore reads false here where Unity reports true.
				foreach (Camera camera in Camera.allCameras)
				{
					Vector3 v = camera.WorldToViewportPoint(transform.position);
					if (v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f)
					{
						return true;
					}
				}
				return false;
			}
		}
	}
}
