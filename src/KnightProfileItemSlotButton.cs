/*
 * Shows one equipment slot on the knight profile. Refresh stores the item equipped there and draws
 * either that item's quality-tinted wargear icon and gear score, or grey locked-slot art when the
 * slot is empty. It then marks the button selected when this slot matches the selected slot.
 * OnPressed reports the tap to the knight profile screen singleton using the item that Refresh
 * stored, so Refresh must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class KnightProfileItemSlotButton : MonoBehaviour
{
    [SerializeField]
    private ItemSlot m_slot;

    [SerializeField]
    private Image m_icon;

    [SerializeField]
    private Image m_frame;

    [SerializeField]
    private PTTextMeshPro m_gearScore;

    [SerializeField]
    private UINavButton m_button;

    /// <summary>
    /// Set only by Refresh. Null means the slot is empty, and both OnPressed and the icon logic
    /// branch on that.
    /// </summary>
    private InventoryItem m_equippedItem;

	public ItemSlot GetSlotType()
	{
		return m_slot;
	}

	public void OnPressed()
	{		
		// An empty slot reports ItemSlot.None instead of its own slot type, so the screen gets
		// None for any tap on an empty slot.
		ItemSlot slot = (m_equippedItem == null) ? ItemSlot.None : m_slot;
		UIScreen_KnightProfile.GetInstance().OnSlotTapped(slot);
	}

    public void Refresh(InventoryItem item, ItemSlot slotSelected)
    {
        m_equippedItem = item;
		bool bThisSelected = (slotSelected == m_slot);
		
		Color scoreColor = Color.white;
		if(m_equippedItem != null)                
		{
			Color warning = InventoryItem.GetWarningColor();       
            Color tint = m_equippedItem.GetQualityColor();
			
            m_frame.color = Color.white;                       
			m_gearScore.gameObject.SetActive(true);			

			m_gearScore.text = GameText.GetGearScoreString( m_equippedItem.CalcGearScore() );
            m_gearScore.color = scoreColor;
            m_icon.color = tint;
            ItemSubType subType = m_equippedItem.GetSubType();
            // The same subtype picks both sprites: false gives the icon and true gives the frame
            // variant.
            m_icon.sprite = UIIcons.GetInstance().GetWargearIcon(subType, false);
            m_frame.sprite = UIIcons.GetInstance().GetWargearIcon(subType, true);
        }
		else
		{
			m_gearScore.gameObject.SetActive(false);
			m_icon.color = Color.gray;
			m_icon.sprite = UIIcons.GetInstance().GetItemSlotLockedIcon(EWargearLocked.Normal);
			m_frame.sprite = UIIcons.GetInstance().GetItemSlotLockedIcon(EWargearLocked.Cutout);
		}
		
		// Both branches clear the highlight first, so the selected flag is the only thing that
		// differs between them.
		if(bThisSelected)
		{			
			m_button.SetHighlighted(false);
			m_button.SetSelected(true);
		}
		else
		{			
			m_button.SetHighlighted(false);
			m_button.SetSelected(false);
		}
	}
}
