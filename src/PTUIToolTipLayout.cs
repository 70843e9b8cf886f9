/*
 * Lays out and animates a tooltip that opens when its trigger button is clicked. Init_Internal,
 * run from Initialise or Start, resets the tweener, hides the object and subscribes Show to the
 * button. Show hides whichever tooltip sits in the shared static, plays the tween, and has Update
 * lay everything out on the next frame. Any mouse press starts Hide, and the object deactivates
 * once the tween stops.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(PTTweenScale))]
public class PTUIToolTipLayout : MonoBehaviour
{
	#region Defs
	public enum ExpansionTypes
	{
		Left,
		Right,
		Up,
		Down
	}

	public enum AnchorTypes
	{
		Left,
		Right,
		Top,
		Bottom,
		Center
	}
	#endregion

	#region Exposed Members & Init
	public const float DEFAULT_TOOLTIP_WIDTH = 500f;

	/// <summary>
	/// Text width for the layout element; values of 10 or less fall back to DEFAULT_TOOLTIP_WIDTH.
	/// </summary>
	[SerializeField] private float m_width = -1f;
	[SerializeField] private RectTransform m_tooltipContent;

	[SerializeField] private ExpansionTypes m_expansion;
	[SerializeField] private AnchorTypes m_anchor;
	[SerializeField] private float m_slide = 0.5f;
	[SerializeField] private PTTextMeshPro m_text;
	[SerializeField] private UnityEngine.UI.Button m_triggerButton;

	[SerializeField] private float m_padding;
	[SerializeField] private GameObject m_arrow_left;
	[SerializeField] private GameObject m_arrow_right;
	[SerializeField] private GameObject m_arrow_top;
	[SerializeField] private GameObject m_arrow_bottom;

	[SerializeField] private Vector2 m_extraOffset;
	[SerializeField] private bool m_DEV_updateEveryFrame;

	public void Initialise(ExpansionTypes direction, AnchorTypes anchor, float slide, Vector2 positionalOffset, UnityEngine.UI.Button triggerButton, float textWidth)
	{
		m_expansion = direction;
		m_anchor = anchor;
		m_slide = slide;
		m_extraOffset = positionalOffset;
		m_triggerButton = triggerButton;
		m_width = textWidth;
		m_DEV_updateEveryFrame = false;

		Init_Internal();
	}

	private bool m_enabled = true;

	private RectTransform m_myTransform;
	private PTTweenerExtended m_tweener;

	private bool m_initialised;
	private bool m_currentlyShown;
	private bool m_hiding;
	private bool m_layoutNextFrame;

	private UnityEngine.Events.UnityAction m_showAction;

	/// <summary>
	/// The tooltip of this type that is shown or hiding. Show hides it first, and Update clears it
	/// when this one finishes hiding.
	/// </summary>
	private static PTUIToolTipLayout s_currentlyOpen;

	public void SetText(string text)
	{
		m_text.text = text;
	}

	public void Disable()
	{
		m_enabled = false;
	}

	public void Enable()
	{
		m_enabled = true;
	}

	private void Start()
	{
		if(!m_initialised)
		{
			Init_Internal();
		}
	}

	private void Update()
	{
		if(m_layoutNextFrame)
		{
			m_layoutNextFrame = false;
			SetupAnchorsAndPositions();
			// Layout runs on the frame after Show, and returning here skips the click check on
			// that frame.
			return;
		}

		if(Input.GetMouseButtonDown(0))
		{
			Hide();
		}

		if(m_hiding && !m_tweener.IsTweening())
		{
			m_hiding = false;
			gameObject.SetActive(false);

			if(s_currentlyOpen == this)
			{
				s_currentlyOpen = null;
			}
		}
	}

	private void OnDestroy()
	{
		if(m_initialised)
		{
			// The listener was added only when initialisation succeeded, so its removal depends on
			// the same flag.
			m_triggerButton.onClick.RemoveListener(m_showAction);
		}
	}
	#endregion

	#region Internal Logic
	private void Init_Internal()
	{
		bool allChecksOK = true;

		m_myTransform = GetComponent<RectTransform>();
		m_tweener = GetComponent<PTTweenerExtended>();

		m_tweener.Reset();

		// Start disabled
		gameObject.SetActive(false);

		// Null Checks
		if(m_triggerButton == null)
		{
			// Without a trigger button, m_initialised stays false, no listener is added and
			// OnDestroy skips removal. If Start has not run yet, it calls Init_Internal again.
			allChecksOK = false;
		}

		if(allChecksOK)
		{
			m_initialised = true;

			m_showAction = () => { Show(); };
			m_triggerButton.onClick.AddListener(m_showAction);
		}
	}

	private void SetupAnchorsAndPositions()
	{
		var layoutElement = m_text.GetComponent<UnityEngine.UI.LayoutElement>();
		if(layoutElement != null)
		{
			layoutElement.preferredWidth = m_width > 10f ? m_width : DEFAULT_TOOLTIP_WIDTH;
		}

		Vector2 parentAnchor = new Vector2(0.5f, 0.5f);
		// The anchor is one point on the parent: the midpoint of its bottom, top, left or right
		// edge, or the centre for Center.
		switch(m_anchor)
		{
			case AnchorTypes.Bottom:
				parentAnchor = new Vector2(0.5f, 0f);
				break;
			case AnchorTypes.Top:
				parentAnchor = new Vector2(0.5f, 1f);
				break;
			case AnchorTypes.Left:
				parentAnchor = new Vector2(0.0f, 0.5f);
				break;
			case AnchorTypes.Right:
				parentAnchor = new Vector2(1f, 0.5f);
				break;
		}

		m_myTransform.anchorMin = parentAnchor;
		m_myTransform.anchorMax = parentAnchor;

		Vector2 parentTransformPivot = new Vector2(0.5f, 0.5f);
		Vector2 myAnchorPosition = Vector2.zero;
		GameObject arrow = null;
		// The content's pivot sits on the edge facing the parent, so the content grows away from
		// it. Down uses y = 1 with a -m_padding offset, Up uses y = 0, Left uses x = 1 and Right
		// uses x = 0. The other axis comes from GetClampedLateralPivotValue, and the arrow on the
		// near side is anchored at the pivot.
		switch(m_expansion)
		{
			case ExpansionTypes.Down:
				parentTransformPivot = new Vector2(GetClampedLateralPivotValue(false), 1f);
				
				myAnchorPosition = new Vector2(0, -m_padding);
				
				arrow = m_arrow_top;
				PositionArrow(arrow, parentTransformPivot);

				break;
			case ExpansionTypes.Up:
				parentTransformPivot = new Vector2(GetClampedLateralPivotValue(false), 0f);

				myAnchorPosition = new Vector2(0, m_padding);
				
				arrow = m_arrow_bottom;
				PositionArrow(arrow, parentTransformPivot);

				break;
			case ExpansionTypes.Left:
				parentTransformPivot = new Vector2(1f, GetClampedLateralPivotValue(true));
                
				myAnchorPosition = new Vector2(-m_padding, 0);
                
				arrow = m_arrow_right;
                PositionArrow(arrow, parentTransformPivot);

				break;
			case ExpansionTypes.Right:
				parentTransformPivot = new Vector2(0f, GetClampedLateralPivotValue(true));

				myAnchorPosition = new Vector2(m_padding, 0);
                
				arrow = m_arrow_left;
                PositionArrow(arrow, parentTransformPivot);

				break;
		}
		m_tooltipContent.pivot = parentTransformPivot;

		m_myTransform.anchoredPosition = myAnchorPosition + m_extraOffset;

		foreach(GameObject arrowGO in new[] { m_arrow_left, m_arrow_right, m_arrow_bottom, m_arrow_top } )
		{
			arrowGO.SetActive(arrowGO == arrow);
		}
	}

	private float GetClampedLateralPivotValue(bool horizontalExpansion)
	{
		var backingImage = m_tooltipContent.GetComponent<UnityEngine.UI.Image>();
		if(backingImage != null && backingImage.type == UnityEngine.UI.Image.Type.Sliced)
		{
			// Sprite.border is (left, bottom, right, top), so this takes the bottom inset for
			// sideways expansion and the left inset otherwise. The half arrow size always comes
			// from m_arrow_left's rect.
			float clampValue = backingImage.sprite.border[horizontalExpansion ? 1 : 0];
			var arrowTransform = m_arrow_left.GetComponent<RectTransform>();
			if(arrowTransform != null)
			{
				float arrowSize = (horizontalExpansion ? arrowTransform.rect.height : arrowTransform.rect.width) / 2;
				float imageSize = horizontalExpansion ? m_tooltipContent.rect.height : m_tooltipContent.rect.width;

				if(imageSize != 0)
				{
					float clampAmountByValue = (clampValue + arrowSize) / imageSize;
					// Maps slide 0..1 onto pivots from 1-c to c, where c = (border + half arrow) /
					// content size. Example: border 20, an arrow 30 wide and content 350 give c =
					// 0.1, so slide 0 gives 0.9, 0.5 gives 0.5 and 1 gives 0.1.
					return 1.0f - (Mathf.Clamp01(m_slide) * (1 - 2 * clampAmountByValue) + clampAmountByValue);
				}
			}
		}

		// Without a sliced image, an arrow transform or a nonzero content size, the slide is used
		// unclamped.
		return 1.0f - m_slide;
	}

	private void PositionArrow(GameObject arrow, Vector2 parentPivot)
	{
		var arrowRectTransform = arrow.GetComponent<RectTransform>();
		arrowRectTransform.anchorMin = parentPivot;
		arrowRectTransform.anchorMax = parentPivot;

		arrowRectTransform.anchoredPosition = Vector2.zero;
	}
	#endregion

	#region Animation
	private void Show()
	{
		// Confirm we are not already showing us or another tooltip
		if(!m_enabled || m_currentlyShown || m_tweener.IsTweening() || m_text.text == string.Empty || m_hiding)
		{
			return;
		}

		// Close anyone else currently open
		if(s_currentlyOpen != null)
		{
			s_currentlyOpen.Hide();
		}

		// Open us
		s_currentlyOpen = this;
		gameObject.SetActive(true);
		m_tweener.Play(true);

		m_currentlyShown = true;
		// m_currentlyShown blocks a second Show until Hide runs.
		m_layoutNextFrame = true;
	}

	private void Hide()
	{
		// Confirm we are currently show
		if(!m_currentlyShown)
		{
			return;
		}

		m_tweener.Play(false);
		m_currentlyShown = false;
		// Deactivation waits in Update for the tween to stop, and m_hiding keeps Show from
		// reopening the tooltip meanwhile.
		m_hiding = true;
	}
	#endregion
}
