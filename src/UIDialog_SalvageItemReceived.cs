/*
 * Dialog that shows one received item, which must be set with SetItem before Open. It offers to
 * keep, equip or scrap the item. Each button acts on the item at most once, clears it and closes
 * the dialog. Equip and scrap also request a save.
 */
using UnityEngine;

public class UIDialog_SalvageItemReceived : PTUIDialogBase
{
	[SerializeField]
	private GameObject ItemViewRoot;

	[SerializeField]
	private WargearItemInfoPanel ItemDetails;

	private InventoryItem m_displayedItem;

	public void SetItem(InventoryItem item)
	{
		this.m_displayedItem = item;
	}

	public override void Open()
	{
		base.Open();
		this.ItemViewRoot.SetActive(true);
		this.ItemDetails.ShowItem(this.m_displayedItem, WargearItemInfoPanel.TitleModes.SlotName);
	}

	public override void Close()
	{
		base.Close();
	}

	public void KeepItemButton()
	{
		// Keeping only clears the reference; no inventory or save call is made.
		if (this.m_displayedItem != null)
		{
			this.m_displayedItem = null;
		}
		this.Close();
	}

	public void EquipItemButton()
	{
		if (this.m_displayedItem != null)
		{
			GameData.GetInstance().GetInventory().EquipItem(this.m_displayedItem);
			GameData.GetInstance().RequestSaveGame();
			this.m_displayedItem = null;
		}
		this.Close();
	}

	public void ScrapItemButton()
	{
		if (this.m_displayedItem != null)
		{
			UIActions.GetInstance().ScrapItem(this.m_displayedItem);
			this.m_displayedItem = null;
			GameData.GetInstance().RequestSaveGame();
		}
		this.Close();
	}
}
