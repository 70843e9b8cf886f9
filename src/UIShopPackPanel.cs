using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Shop pack UI class
/// </summary>
public class UIShopPackPanel : UIShopPanel
{
	[SerializeField]
	private PTTextMeshPro	m_oldPriceText;

	[SerializeField]
	private PTTextMeshPro	m_currency;

	[SerializeField]
	private PTTextMeshPro	m_revives;

	[SerializeField]
	private GameObject	m_revivesPanel;

	[SerializeField]
	private GameObject	m_softCurrencyIcon;

	[SerializeField]
	private GameObject	m_hardCurrencyIcon;

	[SerializeField]
	private GameObject	m_currencyPanel;

	[SerializeField]
	private PTTextMeshPro	m_itemsCount;

	[SerializeField]
	private GridLayoutGroup m_itemsGrid;

	[SerializeField]
	private UINavButtonTimer m_timer;

	[SerializeField]
	private PTTextMeshPro	m_descriptionText;

	//The layout group has a single cell size, so we need to change this instead of changing individual elements' size when changing resolution.
	private Vector2			m_originalGridCellSize = Vector2.zero;


	//--------------------------------------------------------------------------
	public override void	SetUp( FB_IAPItem item )
	{
		base.SetUp( item );

		if( m_oldPriceText != null )
		{
			// The expired-pack connect ID names the undiscounted product, so its formatted price
			// is shown as the struck-through old price; if it is not found the text is left as set
			// in the inspector.
			FB_IAPItem org_item = PTIAPs.GetInstance().GetItem( item.StoreConnectIDExpired ) as FB_IAPItem;
			if( org_item != null )
			{
				m_oldPriceText.text = org_item.GetProductFormattedPrice();
			}
		}

		if( m_descriptionText != null )
		{
			string description = GameText.Get( m_IAPItem.Description );
			// Only the text before the first literal backslash-n sequence is shown, so a
			// multi-line description is cut to its first line on this card.
			int index = description.IndexOf("\\n");
			if( index >= 0 )
			{
				description = description.Substring( 0, index );
			}

			m_descriptionText.text = description;
		}

		// Only expiring packs show the timer and the save percentage, overwriting whatever the
		// base class put in the percentage panel.
		if( m_IAPItem.Expires )
		{
			if( m_timer != null )
			{
				m_timer.gameObject.SetActive( true );

				m_timer.SetState( true, m_IAPItem.GetLeftExpiryTime(), false, false );
			}

			m_percentagePanel.SetActive( true );

			m_percentageText.text = string.Format( GameText.Get(m_percentageStringID), item.GetSavePercentage() );
		}

		if( m_vipTokens != null )
		{
			m_vipTokens.text = string.Format( GameText.Get( "STR_SHOP_PACK_VIP_TOKENS" ), item.VIPTokens );
		}

		// Hard currency wins when a pack has both kinds, so only one amount and one icon are
		// shown.
		if( m_IAPItem.HardCurrency > 0 )
		{
			if( m_currency != null )
			{
				if( m_softCurrencyIcon != null )
				{
					m_softCurrencyIcon.SetActive( false );
				}

				if( m_hardCurrencyIcon != null )
				{
					m_hardCurrencyIcon.SetActive( true );
				}

				m_currency.text = GameText.GetHardCurrencyColorString() + string.Format( GameText.Get( "STR_SHOP_PACK_HARD_CURRENCY" ), m_IAPItem.HardCurrency );
			}
		}
		else if( m_IAPItem.SoftCurrency > 0 )
		{
			if( m_currency != null )
			{
				if( m_softCurrencyIcon != null )
				{
					m_softCurrencyIcon.SetActive( true );
				}

				if( m_hardCurrencyIcon != null )
				{
					m_hardCurrencyIcon.SetActive( false );
				}

				m_currency.text = GameText.GetSoftCurrencyColorString() + string.Format( GameText.Get( "STR_SHOP_PACK_SOFT_CURRENCY" ), m_IAPItem.SoftCurrency );
			}
		}
		else
		{
			// With no currency at all the whole panel is hidden; it is never re-enabled here, so a
			// reused panel stays hidden.
			if( m_currencyPanel != null )
			{
				m_currencyPanel.SetActive( false );
			}
		}

		// This one pack hides its revives even when it has some.
		if( m_IAPItem.Revives > 0 && m_IAPItem.StoreConnectID != "W40kFreeBlade_Blessings_Pack" )
		{
			if( m_revives != null )
			{
				m_revives.text = string.Format( GameText.Get( "STR_SHOP_PACK_REVIVES" ), item.Revives );
			}
		}
		else
		{
			if( m_revivesPanel != null )
			{
				m_revivesPanel.SetActive( false );
			}
		}

		if( m_itemsCount != null )
		{
			// A special item description counts as contents even with an empty item list.
			if( m_IAPItem.Items.Count > 0 || !string.IsNullOrEmpty( m_IAPItem.SpecialItemDesc ) )
			{
				m_itemsCount.gameObject.SetActive( true );

				if( string.IsNullOrEmpty( m_IAPItem.PackName ) )
				{
					m_itemsCount.text = GetItemsCountString( m_IAPItem );
				}
				else
				{
					m_itemsCount.text = GameText.Get( m_IAPItem.PackName );
				}
			}
			else
			{
				m_itemsCount.gameObject.SetActive( false );
			}
		}

		if( m_itemsGrid != null )
		{
			//Take the original size from the inspector size, with accompanying spacing along the x axis.  This is all we should ever need.
			if( m_originalGridCellSize == Vector2.zero )
			{
				m_originalGridCellSize = m_itemsGrid.cellSize;
			}
			Vector2 grid_cellSize = m_originalGridCellSize;
			//Make the item about 1.25x as big when we're in Silver resolution so it should be about as big as it is in Retina.
			grid_cellSize.x = grid_cellSize.x + ((grid_cellSize.x + m_itemsGrid.spacing.x - grid_cellSize.y)*(1f - FrontEnd.GetAspectModifier()));
			m_itemsGrid.cellSize = grid_cellSize;
		}
	}


	//--------------------------------------------------------------------------
	//Experimental method to clean up code that creates the names of the items.
	public static string GetItemsCountString( FB_IAPItem item )
	{
		// A special description replaces the generated text entirely, so Items may be empty only
		// in that case.
		if( !string.IsNullOrEmpty( item.SpecialItemDesc ) )
		{
			return GameText.Get( item.SpecialItemDesc );
		}

		ItemDatabase itemDatabase = GameData.GetInstance().GetItemGenerator().GetItemDatabase();
		// Only the first item's quality colours the whole string, so mixed-quality packs show one
		// quality.
		ItemDatabaseItem firstItem = itemDatabase.FindItem( item.Items[0].ID );
		ItemQuality itemQuality = firstItem.GetDefaultQuality();

		string tmproColor = InventoryItem.GetTMProColor( InventoryItem.GetQualityColor( itemQuality ));

		string adjectiveID = "STRI_QUALITY_ADJECTIVE_Q" + (int) itemQuality;

		int itemCount = item.Items.Count;

		//Genders aren't done yet, so just default for now.
		EGrammaticalGender itemOwnerGender = EGrammaticalGender.Masculine;
		string adjectiveStr = GameText.Get( adjectiveID );

		//We have to do this because you can't pass a paramater to a STRI string.  You can only pass it within the string itself.
		//This is because we need to know if the adjective needs to go after the noun, because in French it's not necessarilly in front.
		bool adjectiveNeedsToGoAfterNoun = GrammarHelper.IsAfterNounFromAdjectiveString( GrammarHelper.GetGrammarTag( adjectiveStr ));

		// The plural form is chosen when the pack holds more than one item.
		adjectiveStr = GrammarHelper.GetAdjective( adjectiveStr, itemCount > 1, itemOwnerGender, true );

		string ItemQualityOpenTag = tmproColor + adjectiveStr.ToUpper();
		string ItemNameTag = GrammarHelper.GetCountedNoun( "STR_SHOP_PACK_ITEMS", itemCount );

		string finalString = null;
		if( adjectiveNeedsToGoAfterNoun )
		{
			finalString = ItemNameTag + " " + ItemQualityOpenTag + " </color>";
		}
		else
		{
			finalString = ItemQualityOpenTag + " </color>" + ItemNameTag;
		}

		// Example result: "3 " followed by the coloured adjective and the counted noun, in the
		// order the language needs.
		return itemCount + " " + finalString;
	}


	//--------------------------------------------------------------------------
	void Update()
	{
		if( m_IAPItem == null )
		{
			return;
		}

		if( m_timer != null )
		{
			// The timer is refreshed every frame so the countdown keeps running after SetUp.
			m_timer.SetState( true, m_IAPItem.GetLeftExpiryTime(), false, false );
		}
	}


	//--------------------------------------------------------------------------
	public void ViewDetails()
	{
		// open dialog
		UIDialog_ShopPackDetails dialog = PTUIDialogManager.GetListedDialog( "UIDialog_ShopPackDetails" ) as UIDialog_ShopPackDetails;
		// The dialog is queued before SetUp, so it must be set up before the queue shows it.
		PTUIDialogManager.QueueDialog( dialog, PTUIDialogManager.BackgroundMode.Blur );
		dialog.SetUp( m_IAPItem );
		dialog.SetPurchaseFunction( m_purchaseFunction );
	}

	//--------------------------------------------------------------------------
	void SetUpPackContent()
	{
	}
}
