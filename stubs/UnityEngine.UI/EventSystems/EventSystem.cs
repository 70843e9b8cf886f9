// Stand-in for uGUI's EventSystem: the current one, its drag threshold and selection. Nothing is drawn, so a UI raycast hits nothing.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

		private int m_DragThreshold = 5;
		private GameObject m_CurrentSelected;

		protected EventSystem()
		{
		}

		// The one enabled first stays current until it is disabled.
		public static EventSystem current
		{
			get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
			set
			{
				int index = s_EventSystems.IndexOf(value);
				if (index > 0)
				{
					s_EventSystems.RemoveAt(index);
					s_EventSystems.Insert(0, value);
				}
			}
		}

		public int pixelDragThreshold
		{
			get { return m_DragThreshold; }
			set { m_DragThreshold = value; }
		}

		public GameObject currentSelectedGameObject
		{
			get { return m_CurrentSelected; }
		}

		public void SetSelectedGameObject(GameObject selected)
		{
			m_CurrentSelected = selected;
		}

		// No graphic is laid out on a screen here, so nothing is under the pointer.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_EventSystems.Add(this);
		}

		protected override void OnDisable()
		{
			s_EventSystems.Remove(this);
			base.OnDisable();
		}
	}
}
