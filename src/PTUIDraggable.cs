/*
 * Item that follows the pointer while it is dragged. ActivateAndBeginDrag shows it, turns off
 * raycast blocking so that receivers underneath still get pointer enter and exit, and makes it the
 * static current draggable. When the left button is released it becomes the dropped draggable
 * until its own next Update, which calls End, clears both statics and deactivates it. Begin, End,
 * RespondToDrop and Highlight are empty virtual hooks.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PTUIDraggable : MonoBehaviour
{
	[SerializeField] private PTUIScreenGroup	m_screenGroup;
	[SerializeField] private CanvasGroup		m_canvasGroup; //used to handle raycast blocking...
	[SerializeField] private Vector2			m_offsetFromTouchPosition = new Vector2(0,0);
	[SerializeField] private GameObject			m_offsetObject;
	
	private bool		m_beingDragged;
	private static PTUIDraggable	s_lastDroppedObject;
	private static PTUIDraggable	s_currentObject;
	
	public void ActivateAndBeginDrag()
	{
		gameObject.SetActive(true);
		m_canvasGroup.blocksRaycasts = false;
		m_beingDragged = true;
		
		s_lastDroppedObject = null;
		s_currentObject = this;
		
		Begin();
		UpdatePosition();
	}
	
	void Update()
	{
		if(m_beingDragged)
		{
			UpdatePosition();
			
			if(Input.GetMouseButtonUp(0))
			{
				//drop the draggable...
				s_lastDroppedObject = this;
				m_canvasGroup.blocksRaycasts = true;
				m_beingDragged = false;
			}
		}
		else if(s_lastDroppedObject == this)
		{
			End();
			s_lastDroppedObject = null;
			gameObject.SetActive( false );
			s_currentObject = null;
		}
	}
	public void UpdatePosition()
	{
		Vector2 position =  Input.mousePosition;
		// Converts the mouse screen position through the screen group, so the item sits under the
		// pointer in canvas space.
		transform.GetComponent<RectTransform>().localPosition = m_screenGroup.ScreenCoordsToCanvasCoords( position );
		if( m_offsetObject != null )
		{
			Vector2 offset = m_offsetFromTouchPosition;
			// The offset object is placed at the configured local offset every update.
			m_offsetObject.transform.localPosition = offset;
		}
	}

	public static PTUIDraggable GetDroppedDraggable()
	{
		return s_lastDroppedObject;
	}
	
	public static PTUIDraggable GetCurrentDraggable()
	{
		return s_currentObject;
	}
	
	public virtual void Begin()
	{
	}
	
	public virtual void End()
	{
	}
	
	public virtual void RespondToDrop(PTUIDragReceiver receiver)
	{
	}
	
	public virtual void Highlight(bool highlight)
	{
	}
}
