// Stand-in for the Unity engine's RectTransform: a Transform with a rectangle for UI layout; its values are
// stored, and rect, offsets and the local position follow from them and the parent's rect by Unity's rules.
namespace UnityEngine
{
	public sealed partial class RectTransform : Transform
	{
		Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_anchoredPosition = new Vector2(0f, 0f);
		Vector2 m_sizeDelta = new Vector2(100f, 100f);
		Vector2 m_pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform()
		{
		}

		internal void CopyRectValues(RectTransform other)
		{
			m_anchorMin = other.m_anchorMin;
			m_anchorMax = other.m_anchorMax;
			m_anchoredPosition = other.m_anchoredPosition;
			m_sizeDelta = other.m_sizeDelta;
			m_pivot = other.m_pivot;
		}

		public Vector2 anchorMin
		{
			get { return m_anchorMin; }
			set { m_anchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return m_anchorMax; }
			set { m_anchorMax = value; }
		}

		public Vector2 anchoredPosition
		{
			get { return m_anchoredPosition; }
			set { m_anchoredPosition = value; }
		}

		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(m_anchoredPosition.x, m_anchoredPosition.y, m_localPosition.z); }
			set
			{
				m_anchoredPosition = new Vector2(value.x, value.y);
				m_localPosition = new Vector3(m_localPosition.x, m_localPosition.y, value.z);
			}
		}

		public Vector2 sizeDelta
		{
			get { return m_sizeDelta; }
			set { m_sizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return m_pivot; }
			set { m_pivot = value; }
		}

		public Vector2 offsetMin
		{
			get
			{
				return new Vector2(m_anchoredPosition.x - m_sizeDelta.x * m_pivot.x, m_anchoredPosition.y - m_sizeDelta.y * m_pivot.y);
			}
			set
			{
				Vector2 current = offsetMin;
				float dx = value.x - current.x, dy = value.y - current.y;
				m_sizeDelta = new Vector2(m_sizeDelta.x - dx, m_sizeDelta.y - dy);
				m_anchoredPosition = new Vector2(m_anchoredPosition.x + dx * (1f - m_pivot.x), m_anchoredPosition.y + dy * (1f - m_pivot.y));
			}
		}

		public Vector2 offsetMax
		{
			get
			{
				return new Vector2(m_anchoredPosition.x + m_sizeDelta.x * (1f - m_pivot.x), m_anchoredPosition.y + m_sizeDelta.y * (1f - m_pivot.y));
			}
			set
			{
				Vector2 current = offsetMax;
				float dx = value.x - current.x, dy = value.y - current.y;
				m_sizeDelta = new Vector2(m_sizeDelta.x + dx, m_sizeDelta.y + dy);
				m_anchoredPosition = new Vector2(m_anchoredPosition.x + dx * m_pivot.x, m_anchoredPosition.y + dy * m_pivot.y);
			}
		}

		// The parent's rect as (min x, min y, width, height); empty when the parent is no RectTransform.
		void ParentRect(out float x, out float y, out float w, out float h)
		{
			RectTransform p = m_parent as RectTransform;
			if (ReferenceEquals(p, null))
			{
				x = y = w = h = 0f;
				return;
			}
			p.Size(out w, out h);
			x = -p.m_pivot.x * w;
			y = -p.m_pivot.y * h;
		}

		void Size(out float w, out float h)
		{
			float px, py, pw, ph;
			ParentRect(out px, out py, out pw, out ph);
			w = pw * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x;
			h = ph * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y;
		}

		public Rect rect
		{
			get
			{
				float w, h;
				Size(out w, out h);
				return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
			}
		}

		// Where the pivot sits in the parent's space with no anchored offset.
		Vector2 AnchorReference()
		{
			float px, py, pw, ph;
			ParentRect(out px, out py, out pw, out ph);
			return new Vector2(
				px + pw * (m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x),
				py + ph * (m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y));
		}

		internal override Vector3 GetLocalPosition()
		{
			Vector2 r = AnchorReference();
			return new Vector3(r.x + m_anchoredPosition.x, r.y + m_anchoredPosition.y, m_localPosition.z);
		}

		internal override void SetLocalPosition(Vector3 value)
		{
			Vector2 r = AnchorReference();
			m_anchoredPosition = new Vector2(value.x - r.x, value.y - r.y);
			m_localPosition = new Vector3(0f, 0f, value.z);
		}
	}
}
