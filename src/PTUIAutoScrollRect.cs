/*
 * Moves this transform up and down at a fixed speed, pausing for m_timeToWaitWhenReachingEnd
 * seconds at each end. Scrolling up continues until anchoredPosition.y passes the max limit, and
 * scrolling down until it drops below zero. Start sets the max as height minus container size, so
 * sizeDelta.y 2000 with container 800 gives 1200. m_state starts at its default value,
 * ScrollingDown.
 */
using UnityEngine;

public class PTUIAutoScrollRect : MonoBehaviour
{
	enum EScrollState
	{
		ScrollingDown,
		ScrollingUp,
		PausedDown,
		PausedUp,
	}
	
	
	[SerializeField] float m_timeToWaitWhenReachingEnd	= 3.0f;
	[SerializeField] float m_containerSize				= 800;
	[SerializeField] float m_scrollSpeed				= 5;
	
	
	EScrollState 		m_state;
	float 				m_fTimerWaitingAtEnd;
	float				m_minLimit = 0.0f;
	float				m_maxLimit = 0.0f;
	RectTransform 		m_scrollRect;
	
	
	void Start()
	{
		m_scrollRect = GetComponent< RectTransform >();
		m_maxLimit = m_scrollRect.sizeDelta.y - m_containerSize;
        m_minLimit = 0;
	}
	
	
	void Update()
	{
		switch(m_state)
		{
			case EScrollState.ScrollingDown :
				Update_ScrollingDown();
				break;
			// Both paused states share one handler. The state itself records which direction
			// resumes after the wait.
			case EScrollState.PausedDown :
			case EScrollState.PausedUp :
				Update_Paused();
				break;
			case EScrollState.ScrollingUp :
				Update_ScrollingUp();
				break;
		}
	}
	
	
	void Update_ScrollingDown()
	{
		transform.Translate( Vector3.down * m_scrollSpeed * Time.deltaTime );

		if(m_scrollRect.anchoredPosition.y < m_minLimit)
		{
			m_state = EScrollState.PausedUp;
			m_fTimerWaitingAtEnd = m_timeToWaitWhenReachingEnd;
		}
	}
	
	
	void Update_ScrollingUp()
	{
		transform.Translate( Vector3.up * m_scrollSpeed * Time.deltaTime );

		if(m_scrollRect.anchoredPosition.y > m_maxLimit)
		{
			m_state = EScrollState.PausedDown;
			m_fTimerWaitingAtEnd = m_timeToWaitWhenReachingEnd;
		}	
	}
	
	
	void Update_Paused()
	{
		m_fTimerWaitingAtEnd -= Time.deltaTime;

		if(m_fTimerWaitingAtEnd	<= 0)
		{
			if(m_state == EScrollState.PausedDown)
			{
				m_state = EScrollState.ScrollingDown;
			}
			else if(m_state == EScrollState.PausedUp)
			{
				m_state = EScrollState.ScrollingUp;
			}
		}
	}
}
