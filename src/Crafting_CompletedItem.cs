/*
 * Shows a finished crafted item in the item info panel.
 */
using UnityEngine;

public class Crafting_CompletedItem : MonoBehaviour
{
	[SerializeField]
	private ItemInfoPanel m_itemInfo;

	public void Refresh(InventoryItem item)
	{
		m_itemInfo.ShowItem(item);
	}
}
