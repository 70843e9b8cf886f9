/*
 * Fills one pooled inventory row from an InventoryItem and forwards the row's UI events to its
 * owning InventoryItemList. ShowItem must run first: it stores the item that the press, scrap and
 * drag handlers and GetItem later read. From bit flags in the list mode it then sets the name,
 * icon and gear-score colours, the new-item badge, the comparison arrows, the upgrade dots, the
 * scrap button and the equipped marker. The press, drag-start and scrap-start handlers each clear
 * the item's new flag and hide the badge before notifying the list. Drag start disables the main
 * button until drag end re-enables it.
 */
using UnityEngine;

using UnityEngine.UI;

public class InventoryItemListEntry : PTPoolable
{
	public PTTextMeshPro 		NameLabel;
	public PTTextMeshPro 		GearScoreLabel;
	public Image 				SelectedFrame;
	public Image 				IconBackground;
	public Image 				Icon;
	public PTUIScreenButton 	MainButton;
	public PTUIHoldableScreenButton 	ScrapButton;
	public InventoryItemList 	InventoryItemList;
	public Image[] 				ComparisonArrows;
	public ItemUpgradeDots      UpgradeDots;
	public GameObject 			EquippedObject;

	/// <summary>
	/// Badge shown for items flagged as new; it is optional, and every use is null-checked.
	/// </summary>
	[SerializeField]		private WargearSlotNotification	m_notification;

	/// <summary>
	/// ShowItem resets this to false, so a reused pooled row does not carry the flag over from its
	/// previous item.
	/// </summary>
	private bool m_wasSeen 		= false;
	private InventoryItem m_Item;

	/// <summary>
	/// A null item only stores null and leaves every widget as it was, so whatever the row showed
	/// last stays visible.
	/// </summary>
	public virtual void ShowItem( InventoryItem itm, InventoryItem equippedItem, InventoryItemListMode mode, bool selected = false )
	{
		m_Item = itm;

		if ( itm != null )
		{
			Color itemNameColour;
			Color textColour = Color.white;

			// With the warning flag set and the entry conditions unmet, the name, icon, gear
			// score, button tint and arrows all take the warning colour. Otherwise only the name
			// and icon use the quality colour, and the rest stay white.
			if ( CheckModeFlag( mode, InventoryItemListMode.RequirementsWarning ) && false == itm.GetSatisfiesMissionEntryConditions() )
			{
				itemNameColour = InventoryItem.GetWarningColor();
				textColour = itemNameColour;
			}
			else
			{
				itemNameColour = itm.GetQualityColor();
			}

			NameLabel.text		= itm.GetNameText_NoColour();
			NameLabel.color 	= itemNameColour;

			if ( GearScoreLabel != null )
			{
				GearScoreLabel.text = GameText.GetGearScoreString( itm.CalcGearScore() );
				GearScoreLabel.color = textColour;
			}

			if ( IconBackground != null )
			{
				IconBackground.color = UnityEngine.Color.white;
				IconBackground.sprite = UIIcons.GetInstance().GetWargearIconSmall( itm.GetSubType(), true );
			}

			if ( Icon != null )
			{
				Icon.color 	= itemNameColour;
				Icon.sprite = UIIcons.GetInstance().GetWargearIconSmall( itm.GetSubType(), false );
			}

			if ( MainButton != null )
			{
				MainButton.image.color	= textColour;
			}

			// Hides the frame first; the selected argument is applied near the end, so the final
			// frame state equals selected.
			SetSelected( false, false );

			m_wasSeen	= false;

			UpdateNewFlag( mode );

			// Without the comparison flag, the arrows are still reset, and passing null keeps them
			// hidden.
			if ( CheckModeFlag( mode, InventoryItemListMode.ShowComparisonArrows ) )
			{
				UpdateComparisonArrows( equippedItem, itm, textColour );
			}
			else
			{
				UpdateComparisonArrows( null, itm, textColour );
			}	

			if ( UpgradeDots != null )
			{
				if ( CheckModeFlag( mode, InventoryItemListMode.ShowUpgradeDots ) )
				{
					UpgradeDots.SetUp( itm.GetMaxNumUpgrades(), itm.GetNumUpgrades() );
				}
				else
				{
					// Zero maximum and zero current, so a reused row does not keep the previous
					// item's dot counts.
					UpgradeDots.SetUp( 0, 0 );
				}
			}

			UpdateScrapButton( itm, mode );

			if ( SelectedFrame != null )
			{
				SelectedFrame.gameObject.SetActive( selected );
			}

			if ( EquippedObject != null )
			{
				EquippedObject.SetActive( itm.IsEquipped() );
			}
		}
	}

	/// <summary>
	/// True when any bit of modeFlag is set in mode. For example, mode 0b0110 with flag 0b0100
	/// gives 4, which is not 0, so true; a combined flag matches if either of its bits is present.
	/// </summary>
	public static bool CheckModeFlag( InventoryItemListMode mode, InventoryItemListMode modeFlag )
	{
		return ( ((int) mode & (int) modeFlag) != 0);
	}

	private void UpdateNewFlag( InventoryItemListMode mode )
	{
		if ( m_notification != null )
		{
			if ( CheckModeFlag( mode, InventoryItemListMode.DisplayNew ) && m_Item.IsNew() )
			{
				m_notification.gameObject.SetActive( true );
				m_notification.OverrideGlowColor( m_Item.GetQualityColor() );
				m_notification.SetState( true, -1, false );
			}
			else
			{
				m_notification.gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Hides arrows 0 to 2, then shows one arrow per step of the stat comparison and sets each
	/// arrow's y scale to its sign. For example, Compare returning -2 shows arrows 0 and 1 with y
	/// scale -1, and 0 shows none. A non-empty array must hold at least three arrows, and no more
	/// than its length may be shown.
	/// </summary>
	private void UpdateComparisonArrows( InventoryItem equippedItem, InventoryItem itm, Color neutralColour )
	{
		if ( ComparisonArrows.Length > 0 )
		{
			ComparisonArrows[0].gameObject.SetActive( false );
			ComparisonArrows[1].gameObject.SetActive( false );
			ComparisonArrows[2].gameObject.SetActive( false );

			if ( equippedItem != null )
			{
				int statCompare 	= itm.GetStats().Compare( equippedItem.GetStats() );
				int arrowsToShow 	= Mathf.Abs( statCompare );
				float upOrDown		= Mathf.Sign( statCompare );

				for ( int a=0; a<arrowsToShow; ++a )
				{
					ComparisonArrows[a].gameObject.SetActive( true );
					ComparisonArrows[a].color = neutralColour;
					Vector3 normalScale = ComparisonArrows[a].gameObject.transform.localScale;
					normalScale.y = upOrDown;
					ComparisonArrows[a].gameObject.transform.localScale = normalScale;
				}
			}
		}
	}

	/// <summary>
	/// The button appears only when scrapping is unlocked, the mode allows scrapping and the item
	/// is not equipped. Its reset value comes from ScrappingRates, indexed by the item's quality
	/// cast to int.
	/// </summary>
	private void UpdateScrapButton( InventoryItem itm, InventoryItemListMode mode )
	{
		if ( ScrapButton != null )
		{
			bool isFeatureScrappingUnlocked = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Scrapping);

			if ( false == CheckModeFlag( mode, InventoryItemListMode.ScrappingAllowed )
			     || itm.IsEquipped() )
			{
			    isFeatureScrappingUnlocked = false;
			}

			if ( isFeatureScrappingUnlocked )
			{
				ScrapButton.gameObject.SetActive( true );
				ScrapButton.Reset( CoreValues.Get().ScrappingRates[(int)itm.GetQuality()] );
			}
			else
			{
				ScrapButton.gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// The frame shows only when both arguments are true; ShowItem passes false, false to hide it.
	/// </summary>
	public virtual void SetSelected( bool bSel, bool highlight )
	{
		if ( SelectedFrame != null )
		{
			SelectedFrame.gameObject.SetActive( bSel && highlight );
		}
	}

	/// <summary>
	/// Needs a prior ShowItem with a non-null item, since m_Item is dereferenced without a check.
	/// </summary>
	public void OnPressed()
	{
		m_Item.SetNew( false );

		if ( m_notification != null )
		{
			m_notification.gameObject.SetActive( false );
		}

		if ( InventoryItemList != null )
		{
			InventoryItemList.OnItemSelected( this );
		}
	}

	public void OnCancel()
	{
		if ( InventoryItemList != null )
		{
			InventoryItemList.OnItemDeselected( this );
		}
	}

	/// <summary>
	/// PTInterventionSystem.Refresh runs even when no list is attached, unlike the callout close.
	/// </summary>
	public void OnDragEquip()
	{
		if ( InventoryItemList != null )
		{
			InventoryItemList.OnItemEquipped( this );
			TutorialCallOut.CloseCurrent();
		}

		PTInterventionSystem.Refresh();
	}

	public void OnScrapStarted()
	{
		m_Item.SetNew( false );

		if ( m_notification != null )
		{
			m_notification.gameObject.SetActive( false );
		}

		if ( InventoryItemList != null )
		{
			InventoryItemList.OnItemScrapStart( this );
		}
	}

	public void OnScrap()
	{
		if ( InventoryItemList != null )
		{
			InventoryItemList.OnItemScrapped( this );
		}
	}

	/// <summary>
	/// ScrapButton must be assigned here, as this path does not null-check it.
	/// </summary>
	public void EndScrap()
	{
		ScrapButton.Reset( 0.0f );
	}

	/// <summary>
	/// The main button stays non-interactable until OnDragEnd, which re-enables it after notifying
	/// the list.
	/// </summary>
	public void OnDragStart()
	{
		if ( MainButton != null )
		{
			MainButton.SetInteractable( false );
		}

		m_Item.SetNew( false );

		if ( m_notification != null )
		{
			m_notification.gameObject.SetActive( false );
		}

		if ( InventoryItemList != null )
		{
			InventoryItemList.OnItemDragStart( this );
		}
	}

	public void OnDragEnd()
	{
		if ( InventoryItemList != null )
		{
			InventoryItemList.OnItemDragEnd( this );
		}

		if ( MainButton != null )
		{
			MainButton.SetInteractable( true );
		}
	}
	
	public InventoryItem GetItem()
	{
		return m_Item;
	}

	/// <summary>
	/// Only sets the flag; ShowItem is what clears it.
	/// </summary>
	public void SetWasSeen()
	{
		m_wasSeen = true;
	}
	
	public bool GetWasSeen()
	{
		return m_wasSeen;
	}
}
