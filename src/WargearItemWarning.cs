using UnityEngine;
using UnityEngine.UI;

//=================================================================================
// Tells us which item isn't currently used that will affect the performance of the next mission
//=================================================================================
public class WargearItemWarning : MonoBehaviour
{
	//-------------------------------------------------------------
	// Protected members
	//-------------------------------------------------------------
	[SerializeField]
	protected Image				m_iconBackground	= null;
	[SerializeField]
	protected Image				m_icon				= null;
	[SerializeField]
	protected PTTextMeshPro		m_gearScore			= null;

	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------
	public bool 						Refresh(InventoryItem item)
	{
		// Now check the overall slot condition. That is the minimum requirements for this slot
		WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		// Returns false when no warning is needed; the panel fields are then left as they were.
		if (wargearAdvisor.DoesItemPassSlotRequirement(item))
		{
			return false;
		}

		// Now display the lowest slot condition item
		ItemSlotCondition lowestSlot = wargearAdvisor.GetLowestSlotCondition(item.GetSlot());
		m_iconBackground.gameObject.SetActive(true);
		m_iconBackground.sprite = UIIcons.GetInstance().GetWargearIconSmall(lowestSlot.m_subType, true);
		m_icon.sprite = UIIcons.GetInstance().GetWargearIconSmall(lowestSlot.m_subType, false);
		m_gearScore.text = GameText.GetGearScoreString(lowestSlot.m_gearScore);

		return true;
	}
}
