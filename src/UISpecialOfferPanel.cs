/*
 * Chooses one offer for a panel and shows it. When online and a pack deal exists, that deal is
 * shown; otherwise a default currency pack or a supply-drop panel is shown, and the panel hides
 * itself when nothing fits. Refresh clears the remembered offer, checks for newly unlocked deals,
 * rebuilds the panel and sets up the ad buttons. Update rebuilds the panel whenever the shown IAP
 * offer has expired. The kind of default offer is kept in a static field, so every instance shares
 * it and it persists across refreshes until a deal replaces it or supply drops stop being
 * available.
 */
using UnityEngine;

/// <summary>
/// UI special offers panel - displays the current offer
///
/// This class is just for displaying offers. 
/// </summary>
public class UISpecialOfferPanel : MonoBehaviour
{
	//----------------------------------------------------------------------
	private enum EOffer
	{
		None = 0,
		Deal = 1,
		SoftCurrency = 2,
		HardCurrency = 3,
		SupplyDrops = 4,

		Count
	}

	[SerializeField]
	private UIShopPackPanel				m_valuePackPanel;
	[SerializeField]
	private UIShopCurrencyPanel			m_currencyPackPanel;
	[SerializeField]
	private GameObject					m_supplyDropsPanel;
	[SerializeField]
	private PTTextMeshPro				m_title;

	[SerializeField]
	private GameObject[]				m_softCurrencySparkles;
	[SerializeField]
	private GameObject[]				m_hardCurrencySparkles;
	
	private FB_IAPItem					m_currentIAPOffer;
	[SerializeField]
	private UIAdButton					m_videoAdButton;
	[SerializeField]
	private UIAdButton					m_offerwallAdButton;
	/// <summary>
	/// Shared default-offer choice. UpdateDeal keeps reusing a hard or soft currency choice, and
	/// rerolls only from Deal, None, or a supply-drop choice that is no longer available.
	/// </summary>
	private static EOffer				s_currentOfferType;


	//----------------------------------------------------------------------
	public void Refresh()
	{
		m_currentIAPOffer = null; // forces refresh

		IAPPackManager.CheckForUnlockedDeals();

		UpdateDeal();

		m_offerwallAdButton.SetText( GameText.Get( "STR_OFFERWALL_BUTTON_FREEGOLD" ) );
		m_offerwallAdButton.gameObject.SetActive( true );
		// The offerwall button is shown first and hidden again when no offerwall is available; the
		// video ad button is always hidden.
		if( !PTAdvertisingOfferwall.IsOfferwallAvailable() )
		{
			m_offerwallAdButton.gameObject.SetActive( false );
		}

		m_videoAdButton.gameObject.SetActive( false );
	}

	//----------------------------------------------------------------------
	void Update()
	{	
		// Only an IAP offer can expire here. While supply drops or nothing is shown,
		// m_currentIAPOffer is null and no rebuild happens.
		if( m_currentIAPOffer != null && m_currentIAPOffer.HasExpired() == true )
		{
			UpdateDeal();
		}
	}


	//----------------------------------------------------------------------
	private void UpdateDeal()
	{
		// reset all sparkles
		for ( int index = 0; index < m_softCurrencySparkles.Length; ++index )
		{
			m_softCurrencySparkles[index].SetActive( false );
		}
		for (int index = 0; index < m_hardCurrencySparkles.Length; ++index)
		{
			m_hardCurrencySparkles[index].SetActive( false );
		}

		bool offlineOnly = false;
		if ( PTInternet.IsConnected() == false )
		{
			offlineOnly = true;
		}

		// Offline, no purchasable pack is offered: only the supply-drop panel can appear, and when
		// no drop is available the whole panel is hidden.
		if( offlineOnly == true )
		{
			m_currentIAPOffer = null;

			if( SupplyDrop.IsSupplyDropAvailable() == true )
			{
				s_currentOfferType = EOffer.SupplyDrops;
				m_currencyPackPanel.gameObject.SetActive( false );
				m_valuePackPanel.gameObject.SetActive( false );
				m_supplyDropsPanel.SetActive( true );
				
				gameObject.SetActive( true );

				m_title.text = GameText.Get( "STR_RECOMMENDED" );
			}
			else
			{
				gameObject.SetActive( false );
			}
		}
		else
		{
			gameObject.SetActive( true );

			FB_IAPItem deal = IAPPackManager.GetCurrentPackDeal(); //invokes deals check
			if( deal != null )
			{
				m_supplyDropsPanel.SetActive( false );

				if (m_currencyPackPanel != null)
				{
					m_currencyPackPanel.gameObject.SetActive( false );
				}

				m_valuePackPanel.gameObject.SetActive( true );
				
				// After this step m_currentIAPOffer always equals deal, and the value pack panel
				// is set up again on every call.
				if( m_currentIAPOffer != deal || false == m_valuePackPanel.gameObject.activeInHierarchy )
				{
					m_currentIAPOffer = deal;
				}

				m_valuePackPanel.SetUp( m_currentIAPOffer );

				// An expiring deal gets the special-offers title; a permanent one gets the
				// recommended title.
				if ( m_currentIAPOffer.Expires )
					m_title.text = GameText.Get( "STR_SHOP_SPECIAL_OFFERS" );
				else
					m_title.text = GameText.Get( "STR_RECOMMENDED" );

				// Showing a deal sets the remembered default to hard currency, so when the deal
				// ends the next default offer is a hard currency pack, without a reroll.
				s_currentOfferType = EOffer.HardCurrency;
			}
			else
			{
				// need a default offer when there are no unlocked deals available

				m_valuePackPanel.gameObject.SetActive( false );
				
				FB_IAPItem item = null;
				if( s_currentOfferType == EOffer.HardCurrency )
				{
					item = (FB_IAPItem)IAPPackManager.GetDefaultDeal( FB_IAPItem.IAPType.HardCurrency );
				}
				else if( s_currentOfferType == EOffer.SoftCurrency )
				{
					item = (FB_IAPItem)IAPPackManager.GetDefaultDeal( FB_IAPItem.IAPType.SoftCurrency );
				}
				else if( ( s_currentOfferType == EOffer.Deal ) || ( s_currentOfferType == EOffer.None ) ||
					( ( s_currentOfferType == EOffer.SupplyDrops ) && ( SupplyDrop.IsSupplyDropAvailable() == false ) ) )
				{
					// A reroll can pick SupplyDrops (which loads no item), a currency kind (which
					// loads its default deal) or None.
					s_currentOfferType = GetRandomOffer();
					if( ( s_currentOfferType == EOffer.HardCurrency ) || ( s_currentOfferType == EOffer.SoftCurrency ) )
					{
						if( s_currentOfferType == EOffer.HardCurrency )
						{
							item = (FB_IAPItem)IAPPackManager.GetDefaultDeal( FB_IAPItem.IAPType.HardCurrency );
						}
						else
						{
							item = (FB_IAPItem)IAPPackManager.GetDefaultDeal( FB_IAPItem.IAPType.SoftCurrency );
						}
					}
				}

				// A currency pack is shown only when a default deal was found; its product id also
				// selects which sparkle to light.
				if( ( s_currentOfferType == EOffer.HardCurrency ) || ( s_currentOfferType == EOffer.SoftCurrency ) )
				{
					if( item != null )
					{
						m_supplyDropsPanel.SetActive( false );
						m_currencyPackPanel.gameObject.SetActive( true );
						m_currencyPackPanel.SetUp( item );

						DisplaySparkles( item.StoreConnectID );
					}
				}

				if( s_currentOfferType == EOffer.SupplyDrops )
				{
					m_currencyPackPanel.gameObject.SetActive( false );
					m_supplyDropsPanel.SetActive( true );
				}
				else if ( item == null )
				{
					// With no supply drops and no default deal, for example after a None roll, the
					// whole panel hides.
					gameObject.SetActive( false );
				}

				m_currentIAPOffer = item;
				m_title.text = GameText.Get( "STR_RECOMMENDED" );
			}
		}
	}


	//----------------------------------------------------------------------
	public void GoToShop()
	{
		// Opens the shop details screen filtered to hard currency when the shown offer grants any
		// hard currency, and otherwise to soft currency.
		if( m_currentIAPOffer.HardCurrency > 0 )
		{
			UIScreen_ShopPackDetails.SetFilter( FB_IAPItem.IAPType.HardCurrency );
		}
		else
		{
			UIScreen_ShopPackDetails.SetFilter( FB_IAPItem.IAPType.SoftCurrency );
		}

		UIActions.GetInstance().GoToScreen( "ShopPackDetails" );
	}


	//----------------------
	public void DisplayAdvertDialog()
	{
	}


	//----------------------
	public void DisplayOfferwall()
	{
		PTAdvertisingOfferwall.DisplayOfferwall();

		GameData gameData = GameData.GetInstance();
		GameDataAdvertising adsData = gameData.GetAdvertisingData();

		//We increment after the screen was shown, so this number will be one higher then the actual amount of times the whole is up. 
		//That is what we need.
		adsData.IncrementOfferwallVisitsCount();

		int visitsCount = adsData.GetOfferwallVisitsCount();
		int successCount = adsData.GetOfferwallSuccessCount();

		// The view event carries the visit count after the increment, together with the success
		// count.
		Analytics.GetCastedInstance().RecordEvent_OfferwallState( Analytics.EOfferwallType.View, "offerwall_home", 0, visitsCount, successCount );
	}


	//----------------------------------------------------------------------
	private void GoToSalvageScreen()
	{
		UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen( null, null, null );
	}


	//----------------------------------------------------------------------
	private EOffer GetRandomOffer()
	{
		// Index 0 holds the supply-drop weight, which is forced to 0 when no drop is available.
		// Indices 1 and 2 take the hard and soft weights from the core values. Any other returned
		// index maps to None.
		float[] weights = new float[3];
		if (SupplyDrop.IsSupplyDropAvailable())
		{
			weights[0] = CoreValues.Get().OfferPanelWeights[0];
		}
		else
		{
			weights[0] = 0;
		}
		weights[1] = CoreValues.Get().OfferPanelWeights[1];
		weights[2] = CoreValues.Get().OfferPanelWeights[2];

		int probabilityIndex = PTProbability.Random(weights);
		switch( probabilityIndex )
		{
			case 0: return EOffer.SupplyDrops;
			case 1: return EOffer.HardCurrency;
			case 2: return EOffer.SoftCurrency;
			default: return EOffer.None;
		}
	}


	//----------------------------------------------------------------------
	private void DisplaySparkles( string storeConnectID )
	{
		//Special Offers sparkles
		switch( storeConnectID )
		{
			// Each of the six soft and six hard product ids lights the sparkle at the matching
			// index 0 to 5, so both arrays need at least six entries. UpdateDeal turns all
			// sparkles off first, so at most one is lit, and an unknown id lights none.
			case "W40kFreeBlade_Soft_Smallest":
			{
				m_softCurrencySparkles[0].SetActive(true);
				break;
			}
			case "W40kFreeBlade_Soft_Small":
			{
				m_softCurrencySparkles[1].SetActive(true);
				break;
			}
			case "W40kFreeBlade_Soft_Medium":
			{
				m_softCurrencySparkles[2].SetActive(true);
				break;
			}
			case "W40kFreeBlade_Soft_Large":
			{
				m_softCurrencySparkles[3].SetActive(true);
				break;
			}
			case "W40kFreeBlade_Soft_VeryLarge":
			{
				m_softCurrencySparkles[4].SetActive(true);
				break;
			}
			case "W40kFreeBlade_Soft_Largest":
			{
				m_softCurrencySparkles[5].SetActive(true);
				break;
			}
			case "W40kFreeBlade_Hard_Smallest":
			{
				m_hardCurrencySparkles[0].SetActive(true);
				break;
			}
			case "W40kFreeBlade_Hard_Small":
			{
				m_hardCurrencySparkles[1].SetActive(true);
				break;
			}
			case "W40kFreeBlade_Hard_Medium":
			{
				m_hardCurrencySparkles[2].SetActive(true);
				break;
			}
			case "W40kFreeBlade_Hard_Large":
			{
				m_hardCurrencySparkles[3].SetActive(true);
				break;
			}
			case "W40kFreeBlade_Hard_VeryLarge":
			{
				m_hardCurrencySparkles[4].SetActive(true);
				break;
			}
			case "W40kFreeBlade_Hard_Largest":
			{
				m_hardCurrencySparkles[5].SetActive(true);
				break;
			}
			default:
			{
				break;
			}
		}
	}
}
