// Stand-in for uGUI's ScrollRect: keeps its content, scroll axes, normalised position and velocity, and fires onValueChanged
// when the position changes. Nothing is dragged or laid out here, so the content does not move.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		private Vector2 m_NormalizedPosition;
		private Vector2 m_Velocity;

		protected ScrollRect()
		{
		}

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public bool horizontal
		{
			get { return m_Horizontal; }
			set { m_Horizontal = value; }
		}

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		public ScrollRectEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public Vector2 normalizedPosition
		{
			// Gives the last value set, (0, 0) at first, whereas uGUI works it out from the
			// content's bounds against the viewport.
			get { return m_NormalizedPosition; }
			set { SetNormalizedPosition(value.x, value.y); }
		}

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { SetNormalizedPosition(value, m_NormalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { SetNormalizedPosition(m_NormalizedPosition.x, value); }
		}

		public virtual void StopMovement()
		{
			m_Velocity = new Vector2(0f, 0f);
		}

		private void SetNormalizedPosition(float x, float y)
		{
			if (m_NormalizedPosition.x == x && m_NormalizedPosition.y == y)
			{
				return;
			}
			m_NormalizedPosition = new Vector2(x, y);
			// Fires at once, inside the setter; uGUI raises onValueChanged later, from LateUpdate.
			m_OnValueChanged.Invoke(m_NormalizedPosition);
		}
	}
}
