/*
 * Sets the normal colour of the PTUIScreenButton on the same object to one of two inspector
 * colours. If that object has no such button, Swap does nothing.
 */
using UnityEngine;

public class UIButtonColorSwapper : MonoBehaviour {

    private PTUIScreenButton	m_button;

    public Color				m_normalCol		= Color.white;
    public Color				m_swappedCol	= Color.red;

    private void Awake()
    {
		m_button					= GetComponent<PTUIScreenButton>();
    }

    public void Swap(bool useSwappedCol)
    {
        Color col					= ( useSwappedCol ) ? m_swappedCol : m_normalCol;

		if(m_button)
		{
			m_button.SetNormalColor(col);
		}
    }
}
