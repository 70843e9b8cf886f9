/*
 * Scrolls the ScrollRect on the same object so a chosen child stays centred or fully visible along
 * one axis. SetSelectedItem stores the target, and every Update measures it in content space
 * against a window built from the current scroll offset, then eases or jumps the normalized
 * position toward it. Outside instant frames, a scroll change this component did not make clears
 * the target, handing control back to the user.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScrollRectFocus : MonoBehaviour
{
	public enum Mode
	{
		CentreSelected,
		ContainSelected,
	}
	
public Mode m_mode = Mode.ContainSelected;
	public bool m_vertical;
	public float m_lerpSpeed = 5.0f;
	
	protected ScrollRect m_scrollRect;
	
	private const float centeringThreshold = 10.0f;
	private RectTransform m_rectTransform;
	private RectTransform m_contentRectTransform;
	private RectTransform m_selectedRectTransform = null;
	/// <summary>
	/// Normalized position last set or seen by this component; any other value in UpdateScrolling
	/// means something else scrolled.
	/// </summary>
	private Vector2 m_prevNormalizedPosition;
	private int m_instant = 0;
	private bool m_initialised = false;
	
	protected virtual void Awake()
	{
		Initialise();
	}
	
	private void Initialise()
	{
		if (!m_initialised)
		{
			m_scrollRect = GetComponent<ScrollRect>();
			m_rectTransform = GetComponent<RectTransform>();
			m_contentRectTransform = m_scrollRect.content;
			m_selectedRectTransform = null;
			
			m_initialised = true;
		}
	}
	
	public void SetSelectedItem( GameObject obj, bool instant = false )
	{
		// Lazy, so SetSelectedItem works even when called before Awake.
		if (!m_initialised)
		{
			Initialise();
		}

		if (obj != null)
		{
			m_selectedRectTransform = obj.GetComponent<RectTransform>();
		}
		else
		{
			m_selectedRectTransform = null;
		}

		// Baseline for the user-scroll check, so the new selection is not dropped at once.
		m_prevNormalizedPosition = m_scrollRect.normalizedPosition;

		if (instant)
		{
			m_instant = 2; // need to do twice due to different renders doing update in different order
			UpdateScrolling(true);
		}
	}
	
	protected virtual void Update()
	{
		UpdateScrolling(m_instant > 0);
		
		if (m_instant > 0)
		{
			m_instant -= 1;
		}
	}
	
	private void UpdateScrolling( bool instant )
	{
		if (m_selectedRectTransform != null)
		{
			if (m_instant <= 0)
			{
				// If they try to scroll themselves, don't do our thing
				Vector2 delta = m_scrollRect.normalizedPosition - m_prevNormalizedPosition;
				if (delta.magnitude > 0.001f)
				{
					m_selectedRectTransform = null; // so that we don't start trying to scroll back to our previously selected element
				}
			}
		}
		
		if (m_selectedRectTransform != null)
		{
			float selectedItemPos	= 0.0f;
			float difference		= 0.0f;
			float currentPos		= 0.0f;
			float upperThreshold	= 0.0f;
			float lowerThreshold	= 0.0f;
			float dimHalfContent	= 0.0f;
			float dimHalfSelected	= 0.0f;

			if (!m_vertical)
			{
				// Horizontal: the item's left edge measured from the content's left, using the
				// pivot to go from local position to edge; difference is the scrollable range.
				selectedItemPos  = m_selectedRectTransform.localPosition.x - m_contentRectTransform.rect.xMin;
				selectedItemPos -= m_selectedRectTransform.rect.width * m_selectedRectTransform.pivot.x;
				difference 		 = m_contentRectTransform.rect.width - m_rectTransform.rect.width;
				currentPos 		 = m_scrollRect.normalizedPosition.x * difference;
				dimHalfContent 	 = m_rectTransform.rect.width * 0.5f;
				dimHalfSelected  = m_selectedRectTransform.rect.width * 0.5f; 
			}
			else
			{
				// Vertical uses the item's position relative to content yMin with no pivot
				// adjustment.
				selectedItemPos  = m_selectedRectTransform.localPosition.y - m_contentRectTransform.rect.yMin;
				difference 		 = m_contentRectTransform.rect.height - m_rectTransform.rect.height;
				currentPos 		 = m_scrollRect.normalizedPosition.y * difference;
				dimHalfContent   = m_rectTransform.rect.height * 0.5f;
				dimHalfSelected  = m_selectedRectTransform.rect.height * 0.5f;
			}

			if ( m_mode == Mode.CentreSelected )
			{
				// Centre mode: the item must sit within plus or minus centeringThreshold of where
				// it would be centred in the viewport.
				upperThreshold = currentPos + dimHalfContent - dimHalfSelected + centeringThreshold;
				lowerThreshold = currentPos + dimHalfContent - dimHalfSelected - centeringThreshold;
			}
			else
			{
				// Contain mode: window from half an item past the viewport start to half an item
				// before its end. Example: viewport 400, content 1000, item 100, scrolled to 0:
				// lower 50, upper 350; an item at 500 scrolls by 150, to normalized 0.25.
				upperThreshold = currentPos - dimHalfSelected + 2.0f * dimHalfContent;
				lowerThreshold = currentPos + dimHalfSelected;
			}
			
			if (selectedItemPos > upperThreshold)
			{
				UpdateLerp( upperThreshold, selectedItemPos, currentPos, difference, instant );
			}
			else if (selectedItemPos < lowerThreshold)
			{
				UpdateLerp( lowerThreshold, selectedItemPos, currentPos, difference, instant );
			}
		}
	}
	
	private void UpdateLerp( float comparePos, float selectedItemPos, float currentPos, float contentDifference, bool instant )
	{
		// Scroll just far enough to bring the item onto the threshold it crossed.
		float distance = selectedItemPos - comparePos;
		float target   = currentPos + distance;
		// Nothing can scroll when the content is no bigger than the viewport.
		if (contentDifference <= 0.0f)
		{
			return;
		}
		float lerpTo   = target / contentDifference;

		if ( m_mode == Mode.CentreSelected )
		{
			// Only centre mode clamps; contain mode passes target / difference through unchanged.
			lerpTo = Mathf.Clamp01( lerpTo );
		}

		if (!m_vertical)
		{
			if (instant)
			{
				m_scrollRect.horizontalNormalizedPosition = lerpTo;
			}
			else
			{
				// Exponential ease: each frame closes m_lerpSpeed * deltaTime of the gap, e.g. 5 *
				// 0.02 = 10%.
				m_scrollRect.horizontalNormalizedPosition += (lerpTo - m_scrollRect.horizontalNormalizedPosition) * m_lerpSpeed * RealTime.deltaTime;
			}
		}
		else
		{
			if (instant)
			{
				m_scrollRect.verticalNormalizedPosition = lerpTo;
			}
			else
			{
				m_scrollRect.verticalNormalizedPosition += (lerpTo - m_scrollRect.verticalNormalizedPosition) * m_lerpSpeed * RealTime.deltaTime;
			}
		}
		
		// Record this change so the next user-scroll check ignores it.
		m_prevNormalizedPosition = m_scrollRect.normalizedPosition;
	}
}
