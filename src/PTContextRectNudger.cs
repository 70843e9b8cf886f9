/*
 * Shifts this RectTransform's anchored position by a configured offset while the context flags
 * report the iPad Pro pencil in use, and restores it otherwise; Init records the starting position
 * that every offset is added to.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class PTContextRectNudger : PTContextDependentObject
{
	RectTransform	m_myRectT;
	Vector2 		m_defaultPosition;
	[SerializeField] Vector2 	m_offset_ipadProPencilInUse	= new Vector2(0,0);
		
	protected override void Init()
	{
		m_myRectT = GetComponent< RectTransform >();
		if ( m_myRectT == null )
			return;
		
		m_defaultPosition	= m_myRectT.anchoredPosition;
		
		m_initialised = true;		
	}

	protected override void Refresh(PTContextDependentObject.ContextFlags contextFlags)
	{
		if(contextFlags.iPadProPencilInUse)
		{
			OffsetRect(m_offset_ipadProPencilInUse);
		}
		else
		{
			ResetPosition();
		}
	}
	
	private void OffsetRect(Vector2 offset)
	{
		m_myRectT.anchoredPosition = m_defaultPosition + offset;
	}
	
	private void ResetPosition()
	{
		OffsetRect(Vector2.zero);
	}
}
