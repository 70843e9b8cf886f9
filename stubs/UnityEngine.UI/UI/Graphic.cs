// Stand-in for uGUI's Graphic: a UI component with a colour, a material and a mesh. Plain: it keeps what is set, marks itself dirty and draws nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		protected static Texture2D s_WhiteTexture = null;
		static Material s_DefaultUI;

		[SerializeField] protected Material m_Material;
		[SerializeField] private Color m_Color = new Color(1f, 1f, 1f, 1f);

		private RectTransform m_RectTransform;
		private bool m_VertsDirty;
		private bool m_MaterialDirty;
		private float m_CrossFadeAlpha = 1f;

		protected Graphic()
		{
		}

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color.r == value.r && m_Color.g == value.g && m_Color.b == value.b && m_Color.a == value.a)
				{
					return;
				}
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public RectTransform rectTransform
		{
			get
			{
				if (m_RectTransform == null)
				{
					m_RectTransform = GetComponent<RectTransform>();
				}
				return m_RectTransform;
			}
		}

		// The UI's default material, which a graphic with none set answers (as uGUI does).
		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultUI == null)
				{
					s_DefaultUI = new Material((Shader)null);
					s_DefaultUI.name = "Default UI Material";
				}
				return s_DefaultUI;
			}
		}

		public virtual Material defaultMaterial
		{
			get { return defaultGraphicMaterial; }
		}

		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set
			{
				if (m_Material == value)
				{
					return;
				}
				m_Material = value;
				SetMaterialDirty();
			}
		}

		public virtual Texture mainTexture
		{
			get { return s_WhiteTexture; }
		}

		public virtual void SetAllDirty()
		{
			SetVerticesDirty();
			SetMaterialDirty();
		}

		public virtual void SetVerticesDirty()
		{
			m_VertsDirty = true;
		}

		public virtual void SetMaterialDirty()
		{
			m_MaterialDirty = true;
		}

		// Fills the mesh with the rect's quad in the graphic's colour; nothing draws it here.
		protected virtual void OnFillVBO(List<UIVertex> vbo)
		{
			RectTransform rt = rectTransform;
			if (rt == null)
			{
				return;
			}
			Rect r = rt.rect;
			Color32 color32 = color;
			vbo.Add(Vertex(r.xMin, r.yMin, 0f, 0f, color32));
			vbo.Add(Vertex(r.xMin, r.yMax, 0f, 1f, color32));
			vbo.Add(Vertex(r.xMax, r.yMax, 1f, 1f, color32));
			vbo.Add(Vertex(r.xMax, r.yMin, 1f, 0f, color32));
		}

		private static UIVertex Vertex(float x, float y, float u, float v, Color32 color32)
		{
			UIVertex vert = UIVertex.simpleVert;
			vert.position = new Vector3(x, y, 0f);
			vert.uv0 = new Vector2(u, v);
			vert.color = color32;
			return vert;
		}

		public virtual void SetNativeSize()
		{
		}

		// Nothing is drawn, so the fade ends at once at its target alpha.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			m_CrossFadeAlpha = alpha;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}
	}
}
