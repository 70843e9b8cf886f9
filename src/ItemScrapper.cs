/*
 * Shows an overlay that follows a list entry and stretches a quad and a piston with the entry's
 * scrap button hold amount. Begin attaches it to an entry. Update tracks the entry and resizes the
 * parts each frame, and the overlay hides itself once the hold amount drops to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemScrapper : MonoBehaviour
{
	[SerializeField] RectTransform m_quadRT;
	[SerializeField] RectTransform m_pistonRT;
	InventoryItemListEntry m_listEntry;

	private float m_quadMaxSize;
	private float m_pistonMaxSize;

	void Awake()
	{
		// The widths set in the scene are the maximums, and UpdateSize scales each one by the hold
		// fraction.
		m_quadMaxSize = m_quadRT.sizeDelta.x;
		m_pistonMaxSize = m_pistonRT.sizeDelta.x;

		m_listEntry = null;
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (m_listEntry != null)
		{
			GameObject parent = m_listEntry.gameObject;
			gameObject.transform.position = parent.transform.position;
			
			float holdAmount = m_listEntry.ScrapButton.GetHoldAmount();
			UpdateSize(holdAmount, true);
		}
	}

	private void UpdateSize(float fraction, bool checkEnded)
	{
		Vector2 sd = m_quadRT.sizeDelta;
		sd.x = m_quadMaxSize * fraction;
		m_quadRT.sizeDelta = sd;

		sd = m_pistonRT.sizeDelta;
		sd.x = m_pistonMaxSize * fraction;
		m_pistonRT.sizeDelta = sd;

		if (checkEnded && fraction <= 0.0f)
		{
			End();
		}
	}

	public void Begin(InventoryItemListEntry listEntry)
	{
		m_listEntry = listEntry;
		GameObject parent = listEntry.gameObject;

		gameObject.SetActive(true);
		gameObject.transform.position = parent.transform.position;

		// The starting fraction is a small non-zero value, and the end check is skipped, so the
		// overlay does not close at once. The next Update reads the real hold amount and ends the
		// overlay if it is zero.
		UpdateSize(0.001f, false);
	}

	public void End()
	{
		gameObject.SetActive(false);
		m_listEntry = null;
	}
}
