public enum InventoryItemListMode
{
}
