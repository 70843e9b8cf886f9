/*
 * Fills the inventory list beside the crafting screen with items usable in the current mode, and
 * relays list events to the crafting screen. Refresh chooses the source items by mode and by
 * tutorial or advisor state. It then applies the exclusions given to SetListExclusions, drops
 * items already in crafting slots and records the final count. SetUpReceiver registers this object
 * for the list's callbacks. Enter creates the list's object pools and Exit destroys them.
 */
using System.Collections.Generic;
using UnityEngine;

public class Crafting_SourceArea : MonoBehaviour, IInventoryItemListParent
{
    [SerializeField] private GameObject m_sourceItemsPanel;

    [SerializeField] private PTTextMeshPro m_noItemsText;

    [SerializeField] private UIScreen_Crafting m_parentScreen;

    [SerializeField] private InventoryItemList m_inventoryItemList;

    /// <summary>
    /// Passed to the inventory queries; zero until SetListExclusions is called.
    /// </summary>
    private int m_gearScoreLimit;
    private bool m_excludeEquippedItems;

    /// <summary>
    /// -1 means Refresh has not run yet.
    /// </summary>
    private int m_lastItemCount = -1;

    public int LastItemCount
    {
        get { return m_lastItemCount; }
    }


    public void SetUpReceiver()
    {
        m_inventoryItemList.SetReceiver(this);
    }


    public void Refresh(CraftingScreenMode mode)
    {
        m_sourceItemsPanel.SetActive(true);

        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        Inventory inventory = GameData.GetInstance().GetInventory();
        List<InventoryItem> items = null;

        if (mode == CraftingScreenMode.Crafting)
        {
            // Before the crafting tutorial is complete, only the two worst items are offered.
            if (WargearTutorialsChecker.IsCraftingTutorialComplete())
            {
                items = inventory.GetItemListForCrafting(true, m_gearScoreLimit);
            }
            else
            {
                items = inventory.GetWorstItems(2);
            }

            m_inventoryItemList.SetMode(InventoryItemListMode.Crafting);
            // Drag and drop is enabled only in crafting mode, where dropping an item in a slot
            // arrives through OnItemDragEquipped.
            m_inventoryItemList.EnableDragAndDrop(true);

            m_noItemsText.text = GameText.Get("STRDLG_NOT_ENOUGH_ITEMS_AVAILABLE_FOR_CRAFTING");
        }
        else // upgrading mode
        {
            WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
            int numRequirementsRemaining = wargearAdvisor.GetNumRequirementsRemaining();
            // Remaining advisor requirements choose both the query variant and the list mode.
            if (numRequirementsRemaining > 0)
            {
                items = inventory.GetItemListForUpgrading(true, m_gearScoreLimit, true);
                m_inventoryItemList.SetMode(InventoryItemListMode.UpgradingForRequirements);
            }
            else
            {
                items = inventory.GetItemListForUpgrading(true, m_gearScoreLimit, false);
                m_inventoryItemList.SetMode(InventoryItemListMode.UpgradingNoRequirements);
            }

            m_inventoryItemList.EnableDragAndDrop(false);

            m_noItemsText.text = GameText.Get("STR_NO_ITEMS_FOR_UPGRADING");
        }

        // Each Remove deletes the first matching entry, and items that are not in the list are
        // ignored.
        if (m_excludeEquippedItems)
        {
            List<InventoryItem> equippedItems = inventory.GetEquippedItems();
            for (int i = 0; i < equippedItems.Count; ++i)
            {
                items.Remove(equippedItems[i]);
            }
        }

        // The empty-list text is decided here, on the count before slot items are removed below.
        m_noItemsText.gameObject.SetActive(items.Count == 0);

        // Items already placed in a crafting slot are dropped so they do not also appear in the
        // list.
        List<InventoryItem> craftingSlotItems = craftingData.GetAllSlotItems();
        for (int i = 0; i < craftingSlotItems.Count; ++i)
        {
            items.Remove(craftingSlotItems[i]);
        }

        m_inventoryItemList.PopulateItemList(items, false, true);

        // Holds the count after every removal, exposed through LastItemCount.
        m_lastItemCount = items.Count;
    }


    public bool SelectItem(InventoryItem itemToSelect)
    {
        return m_inventoryItemList.SelectByItem(itemToSelect);
    }


    public bool IsItemSelected(InventoryItem item)
    {
        return m_inventoryItemList.IsItemSelected(item);
    }


	/// <summary>
	/// The list reports a drop as equipping, and this forwards it as placing the item into a
	/// crafting slot.
	/// </summary>
	public void OnItemDragEquipped(InventoryItemListEntry entry)
    {
        m_parentScreen.OnItemPutInCraftingSlot(entry);
    }


    public void OnItemSelected(InventoryItemListEntry entry)
    {
        m_parentScreen.OnItemSelected(entry);
    }


    public void OnItemDeselected(InventoryItemListEntry entry)
    {
        
    }


    public void OnItemDragStart(InventoryItemListEntry entry)
    {
        m_parentScreen.OnItemDragStart(entry);
    }


    public void OnItemDragEnd(InventoryItemListEntry entry)
    {
        m_parentScreen.OnItemDragEnd(entry);
    }


    public void OnItemScrapStart(InventoryItemListEntry entry)
    {
        m_parentScreen.OnItemScrapStart(entry);
    }


    public void OnItemScrapped(InventoryItemListEntry entry)
    {
        m_parentScreen.OnItemScrapped(entry);
    }


    /// <summary>
    /// Scrolling is re-enabled after the list ends the scrap.
    /// </summary>
    public void EndScrapItem(InventoryItemListEntry entry)
    {
        m_inventoryItemList.EndScrapItem(entry);
        RestoreItemListScrolling();
    }


    public void RestoreItemListScrolling()
    {
        m_inventoryItemList.EnableListScrolling();
    }


    /// <summary>
    /// Only stores the values; they take effect at the next Refresh.
    /// </summary>
    public void SetListExclusions(int gearScoreLimit, bool excludeEquippedItems)
    {
        m_gearScoreLimit = gearScoreLimit;
        m_excludeEquippedItems = excludeEquippedItems;
    }


    public void Enter()
    {
        m_inventoryItemList.CreateObjectPools();
    }


    public void Exit()
    {
        m_inventoryItemList.DestroyObjectPools();
    }
}
