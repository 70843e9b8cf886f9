/*
 * Scrolls credits by moving m_scrollArea up each LateUpdate and jumping back to the top
 * (normalized 1) once the vertical normalized position falls below m_threshold divided by the area
 * height, e.g. 20 / 2000 = 0.01.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class PTUICreditsScroll : MonoBehaviour
{
	[SerializeField] RectTransform	m_scrollArea;
	[SerializeField] float			m_threshold		= 20.0f;
	[SerializeField] float			m_scrollSpeed	= 5;
	
	
	private ScrollRect	m_scrollRect;
	private float		m_maxLimit;
	
	
	private void Awake()
	{
		m_scrollRect		= GetComponent< ScrollRect >();
		m_maxLimit			= m_threshold / m_scrollArea.sizeDelta.y;

		m_scrollRect.verticalNormalizedPosition = 1.0f;
	}
	
	public void Reset()
	{
		m_scrollRect.verticalNormalizedPosition = 1.0f;
	}


	private void LateUpdate()
	{
		m_scrollArea.Translate( Vector3.up * m_scrollSpeed * Time.deltaTime );
		if(m_scrollRect.verticalNormalizedPosition < m_maxLimit)
		{
			m_scrollRect.verticalNormalizedPosition = 1.0f;
		}
	}
}
