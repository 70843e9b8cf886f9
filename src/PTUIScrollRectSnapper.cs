/*
 * Snaps a scroll view whose content is a GridLayoutGroup to one child. OnDrag clears the selection
 * and records the index nearest the current position. DragEnd turns the normalized position and
 * the velocity along the scroll axis into a target child index and selects that child.
 */
using UnityEngine;
using UnityEngine.UI;


public class PTUIScrollRectSnapper : UIScrollRectFocus
{
	[SerializeField] private GridLayoutGroup m_gridLayout;
	[SerializeField] private float m_minimumSpeed;

	private int m_targetIndex;
	private int m_startIndex;


	protected override void Awake()
	{
		base.Awake();
		m_targetIndex = -1;
		m_startIndex = -1;
	}

	///
	/// Public
	///

	public void DragEnd()
	{
		// Determine the item to select based on its position and velocity
		if (m_scrollRect.horizontal)
		{
			m_targetIndex = DetermineTargetSnapIndex(m_scrollRect.horizontalNormalizedPosition, m_scrollRect.velocity.x);
		}
		else
		{
			m_targetIndex = DetermineTargetSnapIndex(m_scrollRect.verticalNormalizedPosition, m_scrollRect.velocity.y);
		}
		print("Target: " + m_targetIndex);

		// Raise the selection
		GameObject newSelection = m_gridLayout.gameObject.transform.GetChild(m_targetIndex).gameObject;
		SetSelectedItem(newSelection, false);
	}

	public void OnDrag()
	{
		m_targetIndex = -1;
		if (m_scrollRect.horizontal)
		{
			m_startIndex = FindNearestSnapIndex(m_scrollRect.horizontalNormalizedPosition);
		}
		else
		{
			m_startIndex = FindNearestSnapIndex(m_scrollRect.verticalNormalizedPosition);
		}

		// Unselect anything in focus
		SetSelectedItem(null, false);
	}

	///
	/// Private
	///

	private int FindNearestSnapIndex(float normalisedPosition)
	{
		float childCount = m_gridLayout.gameObject.transform.childCount;
		// Adding half a slot rounds to the nearest slot. With 4 children, position 0.3 becomes
		// 0.425, and times 4 gives 1.7, so index 1; the Min keeps position 1 on the last index.
		normalisedPosition += 0.5f / childCount;

		return Mathf.Min((int)childCount - 1, (int)(normalisedPosition * childCount));
	}

	private int DetermineTargetSnapIndex(float normalisedPosition, float speed)
	{
		int childCount = m_gridLayout.gameObject.transform.childCount;
		// A single child is the only possible target.
		if (childCount <= 1)
		{
			return 0;
		}
		// Here slots are spaced 1/(count-1) apart, so 0 and 1 map to the first and last child.
		// With 5 children, 0.3 becomes 0.425, and times 4 gives index 1, whose centre is 1.5/4 =
		// 0.375.
		normalisedPosition += 0.5f / (childCount - 1);

		int index = Mathf.Min(childCount - 1, (int)(normalisedPosition * (childCount - 1)));

		float center = (index + 0.5f) / (float)(childCount - 1);
		// Past the centre, a velocity below -m_minimumSpeed moves to the next index; otherwise a
		// velocity above m_minimumSpeed moves back one. Both are clamped to the child range. In
		// the example above 0.425 > 0.375, so a fast negative velocity gives index 2.
		if (normalisedPosition > center)
		{
			if (speed < -m_minimumSpeed)
			{
				index++;
				if (index >= childCount)
				{
					index = childCount - 1;
				}

				if (index == m_startIndex + 100)
				{
					index = m_startIndex;
				}
			}
		}
		else
		{
			if (speed > m_minimumSpeed)
			{
				index--;
				if (index < 0)
				{
					index = 0;
				}

				if (index == m_startIndex + 100)
				{
					index = m_startIndex;
				}
			}
		}

		return index;
	}
}
