/*
 * Developer screen that lists every entry of the item database. It builds its rows only on the
 * first Enter and reuses them on later entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScreen_DevLoot : UIScreen
{
	public DevLootItemListEntry	m_ListEntryTemplate;

	private List<DevLootItemListEntry> m_ListEntries = new List<DevLootItemListEntry>();
		
	public override void BeginEnter()
	{
		FrontEnd.GetInstance().ChangeCamera("Default", false);
	}

    public override void Enter()
    {
		// A non-empty list means the rows were already built on an earlier entry.
		if (m_ListEntries.Count == 0)
			InitItemList();
    }
	
	public void DevMenuButtonPressed()
	{
		PTUIScreenManager.ActivateScreen("DevMenu");
	}
		
	/// <summary>
	/// Each row is a clone of the hidden template, placed beside it and given the item's key; rows
	/// are switched on only after all of them have been created.
	/// </summary>
	private void InitItemList()
	{
		GameData data = GameData.GetInstance();
		ItemDatabase itemDb = data.GetItemGenerator().GetItemDatabase();
		Dictionary<string, ItemDatabaseItem> items = itemDb.GetItems();
		
		m_ListEntryTemplate.gameObject.SetActive(false);
		
		foreach (KeyValuePair<string, ItemDatabaseItem> item in items)
		{
			GameObject listEntry = GameObject.Instantiate(m_ListEntryTemplate.gameObject) as GameObject;
			listEntry.transform.SetParent(m_ListEntryTemplate.transform.parent);
			listEntry.transform.localScale = m_ListEntryTemplate.transform.localScale;
			listEntry.transform.localPosition = Vector3.zero;
			
			DevLootItemListEntry entry = listEntry.GetComponent<DevLootItemListEntry>();
			m_ListEntries.Add(entry);
			entry.Init(item.Key);
		}

		for (int i = 0; i < m_ListEntries.Count; i++)
		{
			m_ListEntries[i].gameObject.SetActive(true);
		}
	}
}
