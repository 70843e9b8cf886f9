using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scrolling list of inventory items, one pooled InventoryItemListEntry a row, that passes what
/// happens to its rows on to its receiver. The pools live between CreateObjectPools and
/// DestroyObjectPools. Scrolling stops while a row is dragged or scrapped.
/// </summary>
public class InventoryItemList : MonoBehaviour
{
	[SerializeField] private InventoryItemListEntry m_entryPrefab;
	[SerializeField] private Transform m_content;
	[SerializeField] private ScrollRect m_scrollRect;
	[SerializeField] private int m_initialPoolSize = 10;

	private IInventoryItemListParent m_receiver;
	private InventoryItemListMode m_mode = InventoryItemListMode.Wargear_Normal;
	private bool m_dragAndDropEnabled = true;
	private List<InventoryItemListEntry> m_entries = new List<InventoryItemListEntry>();
	private InventoryItem m_selectedItem;
	private Vector3 m_lastSelectedWorldPos;

	/// <summary>
	/// Where the row last selected was, in world space.
	/// </summary>
	public Vector3 LastSelectedWorldPos
	{
		get { return m_lastSelectedWorldPos; }
	}

	public void SetReceiver( IInventoryItemListParent receiver )
	{
		m_receiver = receiver;
	}

	/// <summary>
	/// Applies to the rows shown from the next PopulateItemList on.
	/// </summary>
	public void SetMode( InventoryItemListMode mode )
	{
		m_mode = mode;
	}

	public void EnableDragAndDrop( bool enable )
	{
		m_dragAndDropEnabled = enable;
	}

	public void EnableListScrolling()
	{
		SetScrolling( true );
	}

	public void CreateObjectPools()
	{
		PTPoolManager.InitPool( m_entryPrefab.gameObject, m_initialPoolSize );
	}

	public void DestroyObjectPools()
	{
		ClearItemList();
		PTPoolManager.RemovePool( m_entryPrefab.gameObject );
	}

	/// <summary>
	/// Shows the items, in their order. The selected item stays selected if it is among them and
	/// keepSelection is set; resetScroll goes back to the start of the list.
	/// </summary>
	public void PopulateItemList( List<InventoryItem> items, bool keepSelection = true, bool resetScroll = false )
	{
		ClearItemList();

		if ( !keepSelection || ( m_selectedItem != null && !items.Contains( m_selectedItem ) ) )
		{
			m_selectedItem = null;
		}

		Inventory inventory = GameData.GetInstance().GetInventory();
		for ( int i = 0; i < items.Count; ++i )
		{
			InventoryItem item = items[i];
			GameObject obj = PTPoolManager.AllocFromPool( m_entryPrefab.gameObject );
			obj.transform.SetParent( m_content, false );
			obj.transform.SetAsLastSibling();

			InventoryItemListEntry entry = obj.GetComponent<InventoryItemListEntry>();
			entry.InventoryItemList = this;
			entry.ShowItem( item, inventory.GetEquippedItem( item.GetSlot() ), m_mode, item == m_selectedItem );
			entry.SetWasSeen();
			m_entries.Add( entry );
		}

		if ( resetScroll )
		{
			m_scrollRect.horizontalNormalizedPosition = 0f;
			m_scrollRect.verticalNormalizedPosition = 1f;
		}
		SetScrolling( true );
	}

	public void ClearItemList()
	{
		for ( int i = 0; i < m_entries.Count; ++i )
		{
			m_entries[i].InventoryItemList = null;
			PTPoolManager.ReturnToPool( m_entries[i].gameObject );
		}
		m_entries.Clear();
	}

	/// <summary>
	/// The items the list has shown are no longer new.
	/// </summary>
	public void ClearNewFlags()
	{
		for ( int i = 0; i < m_entries.Count; ++i )
		{
			if ( m_entries[i].GetWasSeen() )
			{
				m_entries[i].GetItem().SetNew( false );
			}
		}
	}

	/// <summary>
	/// Selects the item's row (none for null or an item not listed).
	/// </summary>
	public void Select( InventoryItem item )
	{
		SelectByItem( item );
	}

	/// <summary>
	/// Selects the item's row; false when no row holds it, and then nothing is selected.
	/// </summary>
	public bool SelectByItem( InventoryItem item )
	{
		InventoryItemListEntry found = null;
		for ( int i = 0; i < m_entries.Count; ++i )
		{
			bool isItem = item != null && m_entries[i].GetItem() == item;
			m_entries[i].SetSelected( isItem, true );
			if ( isItem )
			{
				found = m_entries[i];
			}
		}

		if ( found == null )
		{
			m_selectedItem = null;
			return false;
		}

		m_selectedItem = item;
		m_lastSelectedWorldPos = found.transform.position;
		return true;
	}

	public bool IsItemSelected( InventoryItem item )
	{
		return item != null && item == m_selectedItem;
	}

	public void OnItemSelected( InventoryItemListEntry entry )
	{
		SelectByItem( entry.GetItem() );
		m_receiver.OnItemSelected( entry );
	}

	public void OnItemDeselected( InventoryItemListEntry entry )
	{
		SelectByItem( null );
		m_receiver.OnItemDeselected( entry );
	}

	public void OnItemEquipped( InventoryItemListEntry entry )
	{
		m_receiver.OnItemDragEquipped( entry );
	}

	public void OnItemScrapStart( InventoryItemListEntry entry )
	{
		SetScrolling( false );
		m_receiver.OnItemScrapStart( entry );
	}

	public void OnItemScrapped( InventoryItemListEntry entry )
	{
		m_receiver.OnItemScrapped( entry );
	}

	/// <summary>
	/// Ends a scrap on the row (finished or called off) and lets the list scroll again.
	/// </summary>
	public void EndScrapItem( InventoryItemListEntry entry )
	{
		entry.EndScrap();
		SetScrolling( true );
	}

	/// <summary>
	/// A drag starts only while drag and drop is on; otherwise the row is left as it was.
	/// </summary>
	public void OnItemDragStart( InventoryItemListEntry entry )
	{
		if ( !m_dragAndDropEnabled )
		{
			if ( entry.MainButton != null )
			{
				entry.MainButton.SetInteractable( true );
			}
			return;
		}

		SetScrolling( false );
		m_receiver.OnItemDragStart( entry );
	}

	public void OnItemDragEnd( InventoryItemListEntry entry )
	{
		SetScrolling( true );
		m_receiver.OnItemDragEnd( entry );
	}

	private void SetScrolling( bool enable )
	{
		m_scrollRect.enabled = enable;
	}
}
