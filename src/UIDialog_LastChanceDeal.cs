/*
 * Fills a deal dialog from one in-app purchase item and removes its item icons on close. SetUp
 * writes the title, banner, saving percentage and prices, and builds the icons through
 * UIScreen_Deal. It then shows at most one pack image, chosen by the item's store ID. Close
 * destroys the icons SetUp created, so SetUp must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIDialog_LastChanceDeal : PTUIDefaultDialog
{
	[SerializeField]
	private PTTextMeshPro m_dealPackText;

	[SerializeField]
	private RawImage m_bannerImage;
	
	[SerializeField]
	protected PTTextMeshPro m_percentageText;
	
	[SerializeField]
	protected PTTextMeshPro m_newPriceText;
	
	[SerializeField]
	private PTTextMeshPro m_oldPriceText;

	[SerializeField]
	private GameObject m_pricePanel;
	
	[SerializeField]
	private GameObject m_itemTemplate;

	[SerializeField]
	private GameObject[] m_packImages;

	private GameObject[] m_itemIcons;

	/// <summary>
	/// Maps store connect IDs to indices in m_packImages, so m_packImages needs at least ten
	/// entries; an ID that is not listed shows no pack image.
	/// </summary>
	private static Dictionary<string, int> mImageMap = new Dictionary<string, int>(10)
	{
		{ "W40kFreeBlade_Pack_Starter", 0 },
		{ "W40kFreeBlade_Pack_TarnisianHero", 1 },
		{ "W40kFreeBlade_Pack_HeroicKnight", 2 },
		{ "W40kFreeBlade_Pack_LegendaryKnight", 3 },
		{ "W40kFreeBlade_Pack_ReadyForWar", 4 },
		{ "W40kFreeBlade_Pack_Warpbane", 5 },
		{ "W40kFreeBlade_Pack_Warpspite", 6 },
		{ "W40kFreeBlade_Pack_Thunderstrike", 7 },
		{ "W40kFreeBlade_Pack_Daemonslayers_Hoard", 8 },
		{ "W40kFreeBlade_Pack_Heavenly_Lightning", 9 }
	};

	public void SetUp(FB_IAPItem item)
	{
		m_dealPackText.text = item.GetProductTitle();
		m_bannerImage.texture = UIScreen_Deal.GetBannerTexture(item);
		
		string price = item.GetProductFormattedPrice();
		
		// A null formatted price hides the whole price panel.
		if(price != null)
		{
			m_pricePanel.SetActive(true);
			
			m_percentageText.text = string.Format(GameText.Get("STR_SHOP_PERCENTAGE_SAVE"), item.GetSavePercentage());
			m_newPriceText.text   = price;
			
			// The crossed-out price comes from the item under StoreConnectIDExpired; if that
			// lookup finds nothing, m_oldPriceText keeps whatever text it already had.
			FB_IAPItem oldItem    = (FB_IAPItem)(PTIAPs.GetInstance().GetItem(item.StoreConnectIDExpired));
			
			if(oldItem != null)
			{
				m_oldPriceText.text = oldItem.GetProductFormattedPrice();
			}
		}
		else
		{
			m_pricePanel.SetActive(false);
		}

		m_itemIcons = UIScreen_Deal.CreateItemIcons(item, m_itemTemplate);
			
		//Set all off
		for (int i = 0; i < m_packImages.Length; ++i)
		{
			m_packImages[i].SetActive(false);
		}

		string storeCoreID = item.StoreConnectID;

		if(storeCoreID != null)
		{
			int image = -1;
			
			if(mImageMap.TryGetValue(storeCoreID, out image))
			{
				switch (image)
				{		
				case 0 :
					m_packImages[0].SetActive(true);
					break;
					
				case 1 :
					m_packImages[1].SetActive(true);
					break;
					
				case 2 :
					m_packImages[2].SetActive(true);
					break;
					
				case 3 :
					m_packImages[3].SetActive(true);
					break;
					
				case 4 :
					m_packImages[4].SetActive(true);
					break;
					
				case 5 :
					m_packImages[5].SetActive(true);
					break;
					
				case 6 :
					m_packImages[6].SetActive(true);
					break;
					
				case 7 :
					m_packImages[7].SetActive(true);
					break;
					
				case 8 :
					m_packImages[8].SetActive(true);
					break;
					
				case 9 :
					m_packImages[9].SetActive(true);
					break;
				}
				
			}
		}
	}

	public override void Close ()
	{
		for (int i = 0; i < m_itemIcons.Length; ++i)
		{
			Destroy(m_itemIcons[i]);
			m_itemIcons[i] = null;
		}

		base.Close ();
	}
}
