/*
 * Drop target for PTUIDraggable. A pointer that enters with the left button down makes it Active,
 * and exiting turns Active into Deactivating, which leaves one more Update to catch a release.
 * While it is not Inactive, each Update highlights the current draggable (true only when Active),
 * and if a draggable has been dropped it calls that draggable's RespondToDrop and returns to
 * Inactive.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class PTUIDragReceiver :MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	private enum PointerCondition
	{
		Inactive,
		Active,
		Deactivating,
	}
	
	private PointerCondition m_pointerCondition;
	private bool m_pointerInside;

	public void OnPointerEnter( PointerEventData eventData )
	{
		if(Input.GetMouseButton(0))
		{
			m_pointerCondition = PointerCondition.Active;
		}
	}
	
	public void OnPointerExit( PointerEventData eventData )
	{
		if(m_pointerCondition == PointerCondition.Active)
		{
			m_pointerCondition = PointerCondition.Deactivating;
		}
		else
		{
			m_pointerCondition = PointerCondition.Inactive;
		}
	}
	
	void Update()
	{
		PTUIDraggable draggable = PTUIDraggable.GetCurrentDraggable();
		if(draggable != null && m_pointerCondition != PointerCondition.Inactive)
		{
			draggable.Highlight( m_pointerCondition == PointerCondition.Active );
		}
		
		if(m_pointerCondition != PointerCondition.Inactive)
		{
			draggable = PTUIDraggable.GetDroppedDraggable();
			if(draggable != null)
			{
				draggable.RespondToDrop(this);
				m_pointerCondition = PointerCondition.Inactive;
			}
			
			if(m_pointerCondition == PointerCondition.Deactivating)
			{
				//so pointer was active the frame before. Allow one more update to deal with input release, then revert condition to inactive.
				m_pointerCondition = PointerCondition.Inactive;
			}
		}
	}
}
