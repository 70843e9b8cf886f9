/*
 * Maintains a row of page-indicator dots. Refresh grows a pool of template clones to numDots,
 * hides the extra clones and toggles on only the dot at selectedDot. Clones are reused across
 * calls and never destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PageNavigationDots : MonoBehaviour
{
	public PTSpriteToggle m_dotTemplate;
	protected List<PTSpriteToggle> m_dots = new List<PTSpriteToggle>();
	
	private void SetNumDots(int numDots)
	{
		// The template stays hidden and serves only as the source for clones, which go under the
		// same parent.
		m_dotTemplate.gameObject.SetActive(false);
		for (int i = 0; i < m_dots.Count; ++i)
		{
			m_dots[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < numDots; ++i)
		{
			if (i < m_dots.Count)
			{
				m_dots[i].gameObject.SetActive(true);
			}
			else
			{
				GameObject copy = GameObject.Instantiate(m_dotTemplate.gameObject) as GameObject;
				PTSpriteToggle spriteTOggle = copy.GetComponent<PTSpriteToggle>();
				spriteTOggle.transform.SetParent(m_dotTemplate.transform.parent, false);
				spriteTOggle.gameObject.SetActive(true);
				m_dots.Add(spriteTOggle);
			}
		}
	}
	
	public void Refresh(int selectedDot, int numDots)
	{
		SetNumDots(numDots);
		for (int i = 0; i < m_dots.Count; ++i)
		{
			// Hidden pooled dots are toggled as well. A selectedDot outside 0 to numDots-1 leaves
			// every visible dot off.
			m_dots[i].Toggle(i == selectedDot);
		}
	}
}
