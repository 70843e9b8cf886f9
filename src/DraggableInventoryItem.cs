/*
 * Shows a dragged inventory item as an icon with its gear score, tinted by the item's quality
 * colour or a warning colour, and starts the drag as soon as Show is called. The list entry passed
 * to Show is kept, and it is told when the drag ends and when the item is dropped on a receiver,
 * which counts as an equip.
 */
using UnityEngine;
using UnityEngine.UI;

public class DraggableInventoryItem : PTUIDraggable 
{
    [SerializeField]
    Image m_border;
	[SerializeField]
	PTTextMeshPro m_gearScoreLabel;
    [SerializeField]
    Image m_iconBackground;
	[SerializeField]
	Image m_icon;

	InventoryItemListEntry m_itemListEntry;
	
	public void Show(InventoryItemListEntry entry, bool showRequirementsWarning)
	{
		m_itemListEntry = entry;

        InventoryItem inventoryItem = entry.GetItem();
        
        Color warningColor;

        // The warning colour is used only when the caller asks for warnings and the item fails the
        // mission entry conditions. Otherwise the icon takes the quality colour and the score
        // label stays white.
        if (inventoryItem.GetSatisfiesMissionEntryConditions() || !showRequirementsWarning)
		{
			warningColor = inventoryItem.GetQualityColor();
            m_gearScoreLabel.color = Color.white;
        }
        else
        {
            warningColor = InventoryItem.GetWarningColor();
            m_gearScoreLabel.color = warningColor;
        }

        m_gearScoreLabel.text = GameText.GetGearScoreString(inventoryItem.CalcGearScore());

        m_iconBackground.color = Color.white;
        m_iconBackground.sprite = UIIcons.GetInstance().GetWargearIconSmall(inventoryItem.GetSubType(), true);

        m_icon.color = warningColor;
        m_icon.sprite = UIIcons.GetInstance().GetWargearIconSmall(inventoryItem.GetSubType(), false);

        if(!WargearTutorialsChecker.IsWargearDragEquipTutorialComplete())
        {
            PTInterventionSystem.Refresh();
        }

		ActivateAndBeginDrag();
	}

	public InventoryItem GetItem()
	{
		return m_itemListEntry.GetItem();
	}

	public override void End()
	{
		m_itemListEntry.OnDragEnd();
		base.End();
	}

	public override void RespondToDrop(PTUIDragReceiver receiver)
	{
		m_itemListEntry.OnDragEquip();
		base.RespondToDrop(receiver);
	}

    public override void Highlight(bool highlight)
    {
        if (highlight)
        {
            m_border.color = Color.white;
        }
        else
        {
            m_border.color = Color.grey;
        }
    }
}
