// Stand-in for uGUI's Selectable: the base of the interactive controls. It follows the pointer (down, up, inside) and
// its selection state for real; a state transition only records the state, as nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		protected enum SelectionState
		{
			Normal,
			Highlighted,
			Pressed,
			Disabled
		}

		[SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;

		private bool m_IsPointerInside;
		private bool m_IsPointerDown;
		private SelectionState m_ShownState = SelectionState.Normal;

		protected Selectable()
		{
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set
			{
				m_Colors = value;
				OnSetProperty();
			}
		}

		public Image image
		{
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
				{
					return;
				}
				// Only records the flag; when it turns false, uGUI also clears the event system's
				// selection if that selection is this object.
				m_Interactable = value;
				OnSetProperty();
			}
		}

		public virtual bool IsInteractable()
		{
			// Reads only its own flag; uGUI's also gives false when a parent CanvasGroup disallows
			// interaction.
			return m_Interactable;
		}

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable())
				{
					return SelectionState.Disabled;
				}
				if (m_IsPointerDown)
				{
					return SelectionState.Pressed;
				}
				if (m_IsPointerInside)
				{
					return SelectionState.Highlighted;
				}
				return SelectionState.Normal;
			}
		}

		protected bool IsPressed()
		{
			if (!IsActive())
			{
				return false;
			}
			return m_IsPointerInside && m_IsPointerDown;
		}

		// Nothing is drawn: the state shown is kept.
		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
			m_ShownState = state;
		}

		protected virtual void InstantClearState()
		{
			m_IsPointerInside = false;
			m_IsPointerDown = false;
			DoStateTransition(SelectionState.Normal, true);
		}

		private void OnSetProperty()
		{
			DoStateTransition(currentSelectionState, false);
		}

		private void EvaluateAndTransitionToSelectionState()
		{
			if (!IsActive())
			{
				return;
			}
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			// Marks the press only; uGUI's handler first makes this object the event system's
			// selection when it is interactable.
			m_IsPointerDown = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			m_IsPointerDown = false;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			m_IsPointerInside = true;
			EvaluateAndTransitionToSelectionState();
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			m_IsPointerInside = false;
			EvaluateAndTransitionToSelectionState();
		}

		// The target graphic defaults to the Graphic on the same object.
		protected override void Awake()
		{
			if (m_TargetGraphic == null)
			{
				m_TargetGraphic = GetComponent<Graphic>();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			DoStateTransition(currentSelectionState, true);
		}

		protected override void OnDisable()
		{
			InstantClearState();
			base.OnDisable();
		}
	}
}
