/*
 * Lays out the active child RectTransforms side by side as anchor fractions of this rect's width,
 * recomputing in every LateUpdate and also in the editor. Each button gets an equal share of the
 * width after the margins, capped at a third unless two buttons use Stretch. When the cap applies,
 * the leftover space is placed according to the one- or two-button alignment. Sizes come only from
 * the anchors, because the offsets are zeroed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIButtonBarLayout : MonoBehaviour
{
	private const float k_margin = 16f;
	private const float k_maxButtonSize = 0.333333f;

	public enum OneButtonAlignment { Left, Right, Center };
	public enum TwoButtonAlignment { Left, Right, Center, Split, Stretch };

	public OneButtonAlignment m_oneButtonAlign = OneButtonAlignment.Center;
	public TwoButtonAlignment m_twoButtonAlign = TwoButtonAlignment.Center;

	private List<RectTransform> m_rects = new List<RectTransform>();
	
	public void LateUpdate ()
	{
		Refresh();
	}

	private void Refresh()
	{
		RectTransform RT = GetComponent<RectTransform>();
		if (RT != null)
		{
			float width = RT.rect.width;
			// A zero or negative width would break the divisions, so the children are left
			// unchanged.
			if (width <= 0)
			{
				return;
			}

			m_rects.Clear();

			for(int i = 0; i < transform.childCount; ++i)
			{
				RectTransform childRT = transform.GetChild(i).GetComponent<RectTransform>();
				if(childRT != null && childRT.gameObject.activeInHierarchy)
				{
					m_rects.Add(childRT);
				}
			}

			int count = m_rects.Count;

			if(m_rects.Count > 0)
			{
				// 32 is twice k_margin, one margin on each side. For example, width 400 gives an
				// available width of 368, heightPercent 0.92 and margin 0.04.
				float availableWidth = width - 32f;
				float heightPercent = availableWidth/width;
				float margin = k_margin/width;
				float buttonSpanPercent = heightPercent / m_rects.Count;
				float x = margin;
				float shouldHave = 0.5f;
				bool add = false;

				float remainingWhiteSpace = 0f;
				float maxButtonSpanPercent = heightPercent * k_maxButtonSize;
				if (count == 2 && m_twoButtonAlign == TwoButtonAlignment.Stretch)
				{
					maxButtonSpanPercent = heightPercent;
				}
				
				if(buttonSpanPercent > maxButtonSpanPercent)
				{
					buttonSpanPercent = maxButtonSpanPercent;
					
					float percentCovered = buttonSpanPercent * m_rects.Count;
					remainingWhiteSpace = heightPercent - percentCovered;
					
					if(count == 1)
					{
						if(m_oneButtonAlign == OneButtonAlignment.Left)
						{
							shouldHave = 0f;
						}
						if(m_oneButtonAlign == OneButtonAlignment.Right)
						{
							shouldHave = 1f;
						}
					}
					else if(count == 2)
					{
						if(m_twoButtonAlign == TwoButtonAlignment.Split)
						{
							shouldHave = 0f;
							add = true;						
						}
						if(m_twoButtonAlign == TwoButtonAlignment.Left)
						{
							shouldHave = 0f;
						}
						if(m_twoButtonAlign == TwoButtonAlignment.Right)
						{
							shouldHave = 1f;
						}
					}					

					// shouldHave is 0 for left, 0.5 for centre and 1 for right. With one centred
					// button at width 400, the span is capped to about 0.3067 and the leftover is
					// 0.6133, so the button spans about 0.3467 to 0.6533. With three or more
					// buttons, only the centre position applies.
					x += remainingWhiteSpace * shouldHave;
				}
				
				for(int i = 0; i < m_rects.Count; ++i)
				{
					Vector2 min = Vector2.zero;
					Vector2 max = Vector2.one;
					
					min.x = x;
					max.x = x + buttonSpanPercent;
					x += buttonSpanPercent;
					
					m_rects[i].anchoredPosition = Vector2.zero;
					m_rects[i].pivot = 0.5f * Vector2.one;
					m_rects[i].anchorMin = min;
					m_rects[i].anchorMax = max;
					m_rects[i].offsetMin = Vector2.zero;
					m_rects[i].offsetMax = Vector2.zero;
					
					if(i == 0)
					{
						// Split starts at the left and puts all of the leftover space after the
						// first button. At width 400, this places the buttons at 0.04–0.3467 and
						// 0.6533–0.96.
						if(add)
						{
							x += remainingWhiteSpace;
						}
					}
				}
			}
		}
	}
}
