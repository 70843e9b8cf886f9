/*
 * Shows one item database entry as a row of name, slot and template labels, with the name tinted
 * by the entry's default quality. Init looks the entry up by id and must run before Refresh or
 * Pressed, which both read m_entry. Pressing the row builds a supply crate that carries this item
 * id at the player's current level, adds it to the inventory and opens the salvage screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class DevLootItemListEntry : MonoBehaviour
{
    public TextMeshProUGUI m_NameLabel;
    public TextMeshProUGUI m_SlotLabel;
    public TextMeshProUGUI m_TemplateLabel;

    string m_id;
    private ItemDatabase m_db;
    private ItemDatabaseItem m_entry;

    public void Init(string id)
    {
        m_id = id;

        m_db = GameData.GetInstance().GetItemGenerator().GetItemDatabase();
        m_entry = m_db.FindItem( m_id );
        Refresh();
    }

    private void Refresh()
    {
        m_NameLabel.text = GameText.Get( m_entry.m_name );
        m_NameLabel.color = InventoryItem.GetQualityColor( m_entry.GetDefaultQuality() );
        m_SlotLabel.text = m_entry.m_slot.ToString();
        m_TemplateLabel.text = m_entry.m_template.ToString();
    }

    public void Pressed()
    {
        InventoryItem itm = new InventoryItem(ItemSlot.None, m_entry.GetDefaultQuality(), GameData.GetInstance().GetPlayerData().GetCurrentLevel() );
        itm.SetAsCrate( ItemCrateType.Supply );
        itm.SetSlot( ItemSlot.None );
        itm.SetItemId( m_id );

        GameData.GetInstance().GetInventory().AddItem( itm );

        UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(null, null, null);
    }
}
