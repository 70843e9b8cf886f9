/*
 * Animates two item info panels, the equipped one and the one being compared, together with a
 * background fade and an equip button, all driven by one progress value from 0 to 1 that Update
 * recomputes each frame. Sliding in raises the progress from 0 to 1 and sliding out lowers it from
 * 1 to 0, which moves both panels between their default and destination positions. Equipping runs
 * the progress from 1 down to 0 with a different set of endpoints. A request that arrives while
 * another animation is running is stored in the queued flags and started by Update when the
 * current animation ends. Only one queued position is kept, so a later request overwrites an
 * earlier one.
 */
using UnityEngine;

public class ItemCompareLayout : MonoBehaviour
{
	[SerializeField] private WargearItemInfoPanel m_equippedInfoPanel;
	[SerializeField] private WargearItemInfoPanel m_comparingInfoPanel;
	[SerializeField] private CanvasGroup m_background_fade;
	[SerializeField] private CanvasGroup m_equipButton;

	private RectTransform m_equippedPanelTransform;
	private RectTransform m_comparingPanelTransform;

	private RectTransform m_panelParentTransform;

	private Vector2 m_equippedPanelDefaultPos_Bottom;
	private Vector2 m_comparingPanelDefaultPos_Top;

	private Vector2 m_equippedPanelDefaultPos_Top;

	[SerializeField] private float m_duration = 0.3f;
	[SerializeField] private AnimationCurve m_curveX = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
	[SerializeField] private AnimationCurve m_curveY = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);

	[SerializeField] private Vector2 m_equippedPanelDestinationPos = Vector3.zero;
	[SerializeField] private Vector2 m_comparingPanelDestinationPos = Vector3.zero;

	[SerializeField] private Vector2 m_listItemOffset = Vector2.zero;

	[SerializeField] private float m_equipDuration = 0.3f;

	private CanvasGroup m_comparisonCanvasGroup;

	public delegate void VoidCallback();
	VoidCallback onEquipAnimComplete;

	private float m_direction = 1.0f;
	private float m_animStartTime = -float.MaxValue;

	private bool m_sliding = false;
	private bool m_equipping = false;
	private float m_progressValue = 0.0f;

	private bool m_queuedShow = false;
	private bool m_queuedHide = false;
	private Vector2 m_queuedDefaultPos = Vector3.zero;

	private bool m_queuedEquip = false;


	// Public interface

	public void RevealComparison(Vector3 comparisonStartWorldPos)
	{
		StartSlideIn(WorldListEntryPosToLocalPos(comparisonStartWorldPos));
	}

	public void HideComparison(Vector3 comparisonReturnWorldPos)
	{
		StartSlideOut(WorldListEntryPosToLocalPos(comparisonReturnWorldPos));
	}

	public void EquipComparedItem(VoidCallback callback)
	{
		onEquipAnimComplete = callback;
		StartEquip();
	}

	public void RepositionEquippedStatPanel()
	{
		// Awake stored the bottom as the starting position minus the height, so this returns the
		// starting position while the height is unchanged. For example, a panel starting at
		// (0,100) with height 200 has a bottom of (0,-100); if the panel grows to 250, the top
		// becomes (0,150).
		m_equippedPanelDefaultPos_Top = m_equippedPanelDefaultPos_Bottom + new Vector2(0.0f, m_equippedPanelTransform.rect.height);
		m_equippedPanelTransform.anchoredPosition = m_equippedPanelDefaultPos_Top;
	}


	// Private

	private void Awake()
	{
		m_equippedPanelTransform = m_equippedInfoPanel.GetComponent<RectTransform>();
		m_comparingPanelTransform = m_comparingInfoPanel.GetComponent<RectTransform>();

		m_panelParentTransform = m_equippedPanelTransform.parent.GetComponent<RectTransform>();

		m_equippedPanelDefaultPos_Bottom = m_equippedPanelTransform.anchoredPosition - new Vector2(0.0f, m_equippedPanelTransform.rect.height);
		m_comparingPanelDefaultPos_Top = m_comparingPanelTransform.anchoredPosition;

		m_comparisonCanvasGroup = m_comparingInfoPanel.GetComponent<CanvasGroup>();
	}

	private void Start()
	{
		UpdateSlideVisuals();
	}

	private void Update()
	{
		if (m_equipping)
		{
			// Progress counts down from 1 to 0 over the equip duration. For example, 0.15 s into a
			// 0.3 s equip gives 1 - 0.5 = 0.5.
			m_progressValue = 1.0f - (Time.time - m_animStartTime) / m_equipDuration;

			if (m_progressValue <= 0.0f)
			{
				EndEquip();

				// A show requested while equipping runs once the equip finishes.
				if (m_queuedShow)
				{
					m_queuedShow = false;
					StartSlideIn(m_queuedDefaultPos);
				}
			}
			else
			{
				UpdateEquipVisuals();
			}
		}
		else if (m_sliding)
		{
			// With direction 1 the first term is 0 and progress is elapsed/duration. With
			// direction -1 the first term is 1 and progress is 1 - elapsed/duration, so 0.1 s into
			// a 0.3 s slide-out gives about 0.667. The value is not clamped here; the End methods
			// below snap it to 1 or 0.
			m_progressValue = (m_direction - 1.0f) / -2.0f + m_direction * ((Time.time - m_animStartTime) / m_duration);

			if (m_direction == 1.0f && m_progressValue >= 1.0f)
			{
				// EndSlideIn snaps progress to exactly 1 before UpdateSlideVisuals runs below, so
				// the last frame is drawn at the destination. A queued hide takes priority over a
				// queued equip.
				EndSlideIn();

				if (m_queuedHide)
				{
					m_queuedHide = false;
					StartSlideOut(m_queuedDefaultPos);
				}
				else if (m_queuedEquip)
				{
					m_queuedEquip = false;
					StartEquip();
				}
			}
			else if (m_direction == -1.0f && m_progressValue <= 0.0f)
			{
				EndSlideOut();

				if (m_queuedShow)
				{
					m_queuedShow = false;
					StartSlideIn(m_queuedDefaultPos);
				}
				else if (m_queuedEquip)
				{
					m_queuedEquip = false;
					StartEquip();
				}
			}

			// Also runs on the frame where a slide ended, so the panels are drawn at the snapped
			// end value.
			UpdateSlideVisuals();
		}
	}

	private void StartSlideIn(Vector2 comparisonStartPos)
	{
		// During an equip the show is queued, and it also cancels any queued hide. When idle it
		// starts only from the hidden state. During a slide-out it is queued. During a slide-in,
		// or when the panels are already fully shown and idle, it is ignored.
		if (m_equipping)
		{
			m_queuedShow = true;
			m_queuedDefaultPos = comparisonStartPos;
			m_queuedHide = false;
		}
		else if (!m_sliding)
		{
			if (m_progressValue <= 0.0f)
			{
				if (m_background_fade != null)
				{
					m_background_fade.alpha = 0.0f;
					m_background_fade.gameObject.SetActive(true);
				}

				// The comparing panel's start point becomes the list entry's position, so the
				// panel appears to slide out of the list row and back into it.
				m_comparingPanelDefaultPos_Top = comparisonStartPos;

				m_animStartTime = Time.time;
				m_sliding = true;
				m_direction = 1.0f;

				SetComparePanelInteractable();
			}
		}
		else if (m_direction == -1.0f)
		{
			m_queuedShow = true;
			m_queuedDefaultPos = comparisonStartPos;
			m_queuedHide = false;
		}
	}

	private void EndSlideIn()
	{
		m_progressValue = 1.0f;
		m_sliding = false;

		if (m_background_fade != null)
		{
			m_background_fade.alpha = 1.0f;
		}
	}

	private void StartSlideOut(Vector2 comparisonReturnPos)
	{
		if (!m_sliding)
		{
			// A slide-out starts only from the fully shown state. During a slide-in the hide is
			// queued and replaces any queued show.
			if (m_progressValue >= 1.0f)
			{
				if (m_background_fade != null)
				{
					m_background_fade.alpha = 1.0f;
					m_background_fade.gameObject.SetActive(true);
				}

				m_comparingPanelDefaultPos_Top = comparisonReturnPos;

				// The top is recomputed from the current height, because the equipped panel's
				// content may have changed height since Awake.
				m_equippedPanelDefaultPos_Top = m_equippedPanelDefaultPos_Bottom + new Vector2(0.0f, m_equippedPanelTransform.rect.height);

				m_animStartTime = Time.time;
				m_sliding = true;
				m_direction = -1.0f;

				SetComparePanelNonInteractable();
			}
		}
		else if (m_direction == 1.0f)
		{
			m_queuedShow = false;
			m_queuedHide = true;
			m_queuedDefaultPos = comparisonReturnPos;
		}
	}

	private void EndSlideOut()
	{
		m_progressValue = 0.0f;

		if (m_background_fade != null)
		{
			m_background_fade.gameObject.SetActive(false);
		}

		m_sliding = false;
	}

	private void StartEquip()
	{
		// An equip requested during a slide waits until Update ends that slide. Otherwise it
		// starts at once, whatever the current progress.
		if (m_sliding)
		{
			m_queuedEquip = true;
		}
		else
		{
			if (m_background_fade != null)
			{
				m_background_fade.alpha = 1.0f;
				m_background_fade.gameObject.SetActive(true);
			}

			m_equipping = true;
			m_animStartTime = Time.time;

			// The comparing panel's height is used here because UpdateEquipVisuals moves the
			// comparing panel into this slot.
			m_equippedPanelDefaultPos_Top = m_equippedPanelDefaultPos_Bottom + new Vector2(0.0f, m_comparingPanelTransform.rect.height);

			SetComparePanelNonInteractable();
		}
	}

	/// <summary>
	/// The callback runs once and is then cleared. Progress is left at 0, so a later
	/// RevealComparison can start a slide-in from the hidden state.
	/// </summary>
	private void EndEquip()
	{
		m_progressValue = 0.0f;
		m_equipping = false;

		if (onEquipAnimComplete != null)
		{
			onEquipAnimComplete();
			onEquipAnimComplete = null;
		}

		m_equippedPanelTransform.anchoredPosition = m_equippedPanelDefaultPos_Top;
		m_comparingPanelTransform.anchoredPosition = m_comparingPanelDefaultPos_Top;
		m_comparisonCanvasGroup.alpha = 0.0f;

		if (m_background_fade != null)
		{
			m_background_fade.gameObject.SetActive(false);
		}
	}

	private void SetComparePanelInteractable()
	{
		m_comparisonCanvasGroup.interactable = true;
		m_comparisonCanvasGroup.blocksRaycasts = true;
	}

	private void SetComparePanelNonInteractable()
	{
		m_comparisonCanvasGroup.interactable = false;
		m_comparisonCanvasGroup.blocksRaycasts = false;
	}

	private void UpdateSlideVisuals()
	{
		// The same progress value is mapped through separate curves for each axis. At 0 both
		// panels sit at their default positions and at 1 at their destinations. The alphas follow
		// the progress linearly.
		float xFraction = m_curveX.Evaluate(m_progressValue);
		float yFraction = m_curveY.Evaluate(m_progressValue);

		m_equippedPanelTransform.anchoredPosition = SkewedV2Lerp(m_equippedPanelDefaultPos_Top, m_equippedPanelDestinationPos, xFraction, yFraction);
		m_comparingPanelTransform.anchoredPosition = SkewedV2Lerp(m_comparingPanelDefaultPos_Top, m_comparingPanelDestinationPos, xFraction, yFraction);

		if (m_background_fade != null)
		{
			m_background_fade.alpha = m_progressValue;
		}
		m_equipButton.alpha = m_progressValue;

		m_comparisonCanvasGroup.alpha = m_progressValue;
	}

	private void UpdateEquipVisuals()
	{
		float xFraction = m_curveX.Evaluate(m_progressValue);
		float yFraction = m_curveY.Evaluate(m_progressValue);

		// As progress falls from 1 to 0, the equipped panel moves from its destination to this
		// fixed point. At the same time the comparing panel moves from its destination into the
		// equipped panel's top slot.
		m_equippedPanelTransform.anchoredPosition = SkewedV2Lerp(new Vector2(-1500.0f, 280.0f), m_equippedPanelDestinationPos, xFraction, yFraction);
		m_comparingPanelTransform.anchoredPosition = SkewedV2Lerp(m_equippedPanelDefaultPos_Top, m_comparingPanelDestinationPos, xFraction, yFraction);

		if (m_background_fade != null)
		{
			m_background_fade.alpha = m_progressValue;
		}
		m_equipButton.alpha = m_progressValue;
	}

	private Vector2 SkewedV2Lerp(Vector2 from, Vector2 to, float xFraction, float yFraction)
	{
		// The two axes are interpolated with separate fractions, so m_curveX and m_curveY can
		// shape horizontal and vertical motion differently.
		return new Vector2(Mathf.Lerp(from.x, to.x, xFraction), Mathf.Lerp(from.y, to.y, yFraction));
	}

	private Vector2 WorldListEntryPosToLocalPos(Vector3 worldPosOfListItem)
	{
		// Passing a null camera to both conversions treats the canvas as screen-space overlay. If
		// the point cannot be mapped onto the parent's plane, the result is Vector2.zero with no
		// list offset added.
		Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(null, worldPosOfListItem);
		Vector2 localPos;

		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_panelParentTransform, screenPos, null, out localPos))
		{
			return localPos + m_listItemOffset;
		}
		else
		{
			return Vector2.zero;
		}
	}
}
