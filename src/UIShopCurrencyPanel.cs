/*
 * Extends the shop panel for currency packs. After the base setup it tints the name with the hard
 * or soft currency colour, fills the VIP token line, and shows or hides the description panel.
 */
using UnityEngine;

public class UIShopCurrencyPanel : UIShopPanel 
{
	[SerializeField]
	private GameObject m_contentPanel;

	[SerializeField]
	private PTTextMeshPro m_contentText;

	[SerializeField]
	private Transform m_sparklesPosition;

	public override void SetUp (FB_IAPItem item)
	{
		base.SetUp (item);

		// Hard currency wins when both amounts are positive; with neither, m_nameText keeps what
		// the base setup left.
		if(item.HardCurrency > 0)
		{
			m_nameText.text = GameText.GetHardCurrencyColorString() + item.GetProductTitle();
		}
			else if(item.SoftCurrency > 0)
			{
				m_nameText.text = GameText.GetSoftCurrencyColorString() + item.GetProductTitle();
			}

		if(m_vipTokens != null)
		{
			m_vipTokens.text = string.Format(GameText.Get("STR_SHOP_PLUS_X_VIP"), item.VIPTokens);
		}

		if(item.Description != null)
		{
			if(m_contentPanel != null)
			{
				m_contentPanel.SetActive(true);
			}
			
			if(m_contentText != null)
			{
				m_contentText.text = GameText.Get(item.Description);
			}
		}
		else
		{
			if(m_contentPanel != null)
			{
				m_contentPanel.SetActive(false);
			}
		}
	}

	public Transform GetSparklesPosition()
	{
		return m_sparklesPosition;
	}
}
