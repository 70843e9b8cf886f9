/*
 * Draws one wargear slot button: the equipped item's icon, frame and gear score, its selected and
 * highlighted state, and a notification badge. Refresh takes the currently selected slot, where
 * ItemSlot.None means no single slot is selected. An equipped item that fails the mission entry
 * conditions, unless suppressed, gets a warning-coloured frame and icon and an exclamation badge.
 * The warning badge takes precedence over the new-item count badge.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//=================================================================================
// WargearItemSlotButton macros and definitions
//=================================================================================
public class WargearItemSlotButton : MonoBehaviour
{
	//-------------------------------------------------------------
	// Private members
	//-------------------------------------------------------------

	[SerializeField]
	ItemSlot		m_slot = ItemSlot.None;
	[SerializeField]
	Image			m_icon = null;
	[SerializeField]
	Image			m_frame = null;
	[SerializeField]
	PTTextMeshPro	m_gearScore	= null;
	[SerializeField]
	UINavButton		m_button = null;
	[SerializeField]
	Image			m_locked = null;
	[SerializeField]
	WargearSlotNotification	m_notification = null;

	//  State variables
	InventoryItem	m_equippedItem;

	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------
	public ItemSlot GetSlotType()
	{
		return m_slot;
	}

	public void OnPressed()
	{
		UIScreen_Wargear.GetInstance().OnSlotButtonPressed(m_slot);
	}
	
	public void Refresh(ItemSlot slotSelected, bool suppressWarnings, bool autoEquipHighlighted)
	{
		bool bIsSelected = (slotSelected == m_slot);
		// None means the overall view is selected rather than any single slot.
		bool bAnySlotSelected = slotSelected == ItemSlot.None;
		bool bHasWarning = false;
		Inventory inventory = GameData.GetInstance().GetInventory();

		Color GearScorecolor = Color.white;
		m_equippedItem = inventory.GetEquippedItem(m_slot);
		if (m_equippedItem != null)
		{
			// Yes... check it should be satifying the current mission entry conditions.
			Color color;
			// suppressWarnings makes every equipped item use its quality colour, whatever the
			// mission conditions.
			if (m_equippedItem.GetSatisfiesMissionEntryConditions() || suppressWarnings)
			{
				// Satisfies the current mission conditions (or, we don't care for the current mission).
				// Show Quality color...
				// But only if there isn't a new item in here
				color = m_equippedItem.GetQualityColor();
				m_frame.color = Color.white;
			}
			else
			{
				// No - Not good.
				color = InventoryItem.GetWarningColor();
				GearScorecolor = Color.white;
				m_frame.color = color;
				bHasWarning = true;
			}

			m_gearScore.gameObject.SetActive(true);
			m_gearScore.text = GameText.GetGearScoreString(m_equippedItem.CalcGearScore());
			m_gearScore.color = GearScorecolor;

			m_icon.color = color;
			
			ItemSubType eSub = m_equippedItem.GetSubType();
			m_icon.sprite = UIIcons.GetInstance().GetWargearIcon(eSub, false);
			m_frame.sprite = UIIcons.GetInstance().GetWargearIcon(eSub, true);
		}
		else
		{
			// An empty slot hides the gear score and shows grey locked-slot sprites.
			m_gearScore.gameObject.SetActive(false);
			m_icon.color = Color.gray;

			m_icon.sprite	= UIIcons.GetInstance().GetItemSlotLockedIcon(EWargearLocked.Normal);
			m_frame.sprite	= UIIcons.GetInstance().GetItemSlotLockedIcon(EWargearLocked.Cutout);
		}
		
		// Now process button highlight states and accessory notifications
		int			itemCount = 0;
		ItemQuality itemQuality = ItemQuality.Common;
		if (bIsSelected)
		{
			m_button.SetHighlighted(false);
			m_button.SetSelected(true);
		}
		else
		{
			// New items are counted only for unselected buttons, so a selected button never shows
			// a count badge.
			List<InventoryItem> newItems = inventory.GetNewItemListForSlot(m_slot, out itemQuality);
			itemCount = newItems.Count;
			// This parses as (!bHasWarning || autoEquipHighlighted) ? false : bAnySlotSelected, so
			// a button glows only when it has a warning, auto-equip is not highlighted and no
			// specific slot is selected.
			bool doHighlight = !bHasWarning || autoEquipHighlighted ? false : bAnySlotSelected;
			m_button.SetHighlighted(doHighlight);
			m_button.SetSelected(false);
		}

		// Now do notifications
		if (bHasWarning)
		{
			// The warning badge shows an exclamation mark at full scale in the warning colour.
			m_notification.SetState(true, 1, false);
			m_notification.OverrideGlowColor(InventoryItem.GetWarningColor());
			m_notification.SetScale(1.0f);
			m_notification.SetText(GameText.Get("STR_EXCLAMATION_MARK"));
		}
		else if (itemCount > 0)
		{
			m_notification.OverrideGlowColor(InventoryItem.GetQualityColor(itemQuality));
			m_notification.SetScale(0.75f);
			// The new-item badge is drawn at 0.75 scale, glows in the colour of the reported
			// quality and shows the count.
			m_notification.SetState(true, itemCount, false);
		}
		else
		{
			m_notification.SetState(false, 1, false);
		}
	}
}
