/*
 * Each frame finds the first marker whose world x, or y when vertical, is at least zero, and
 * pushes that index to every index-based text and sprite toggler. Refresh pushes only when the
 * index changes. Reset sets the index to -1 so the next Update pushes again, and if no marker
 * qualifies nothing changes.
 */
using UnityEngine;

public class PTUIScrollBasedUpdater : MonoBehaviour 
{
	[SerializeField] private bool m_vertical;
	[SerializeField] private GameObject[] m_markers;
	[SerializeField] private PTUIIndexBasedTextBase[] m_texts;
	[SerializeField] private PTUIIndexBasedSpriteToggler[] m_spriteTogglers;
	private int m_index;

	public void Reset()
	{
		m_index = -1;
	}


	void Update()
	{
		for(int i=0; i<m_markers.Length; i++)
		{
			float p = 0f;
			if(m_vertical)
			{
				p = m_markers[i].transform.position.y;
			}
			else
			{
				p = m_markers[i].transform.position.x;
			}
			if(p >= 0f)
			{
				Refresh( i );
				break;
			}
		}
	}

	public void Refresh( int index )
	{
		if(m_index != index)
		{
			m_index = index;
			for(int i=0; i<m_texts.Length; i++)
			{
				m_texts[i].TriggerRefresh( index );
			}
			
			for(int i=0; i<m_spriteTogglers.Length; i++)
			{
				m_spriteTogglers[i].TriggerRefresh( index );
			}
		}
	}

	public void SetMarkersManually(GameObject[] objectArray)
	{
		m_markers = objectArray;
	}

	public int GetIndex()
	{
		return m_index;
	}
}
