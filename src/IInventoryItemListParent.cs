/// <summary>
/// What an InventoryItemList tells the screen that owns it about its entries.
/// </summary>
public interface IInventoryItemListParent
{
	void OnItemSelected( InventoryItemListEntry entry );
	void OnItemDeselected( InventoryItemListEntry entry );
	void OnItemDragStart( InventoryItemListEntry entry );
	void OnItemDragEnd( InventoryItemListEntry entry );
	void OnItemDragEquipped( InventoryItemListEntry entry );
	void OnItemScrapStart( InventoryItemListEntry entry );
	void OnItemScrapped( InventoryItemListEntry entry );
	void EndScrapItem( InventoryItemListEntry entry );
}
