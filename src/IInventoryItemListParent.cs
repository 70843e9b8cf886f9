public interface IInventoryItemListParent
{
}
