/*
 * A requirement entry in the advisor list: shows its item and slot name, marks selection, and on
 * press asks the advisor area to select its index.
 */
using UnityEngine;

public class Crafting_AdvisorRequirement : WargearRequirements
{
	[SerializeField]
	private UINavButton m_button;
	[SerializeField]
	private Crafting_AdvisorArea m_advisorArea;
	private int m_requirementIndex;
	private void Awake()
	{
	}
	public void Refresh(InventoryItem item, int requirementIndex, bool selected)
	{
		Refresh(item);
		m_button.SetSelected(selected);
		m_requirementIndex = requirementIndex;
		Refresh(item);
		m_requiresText.text = InventoryItem.GetSlotName(item.GetSlot());
	}
	public void Pressed()
	{
		m_advisorArea.SelectRequirement(m_requirementIndex);
	}
}
