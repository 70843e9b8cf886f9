/*
 * Adds an optional button to a custom layout. SetButtonActive shows or hides it, and when showing
 * it sets both the button and its first child, the label, to the given width.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTUICustomLayoutWithButton : PTUICustomLayout
{
	[SerializeField] private GameObject m_button;

	public void SetButtonActive(bool active, float width)
	{
		if(m_button != null)
		{
			m_button.SetActive( active );
			if(active)
			{
				RectTransform t = m_button.GetComponent<RectTransform>();
				Vector2 sd = t.sizeDelta;
				sd.x = width;
				t.sizeDelta = sd;
				t = m_button.transform.GetChild(0).GetComponent<RectTransform>();//child=0 = text
				sd = t.sizeDelta;
				sd.x = width;
				t.sizeDelta = sd;
			}
		}
	}
}
