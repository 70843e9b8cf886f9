using UnityEngine;
using UnityEngine.UI;

//=================================================================================
// Tells us which item isn't currently used that will affect the performance of the next mission
//=================================================================================
public class WargearRequirements : MonoBehaviour
{
	//-------------------------------------------------------------
	// Private members
	//-------------------------------------------------------------
	[SerializeField]
	Image						[]m_iconBackgrounds	= null;
	[SerializeField]
	Image						[]m_icons			= null;
	[SerializeField]
	GameObject					[]m_orSeparators	= null;
	[SerializeField]
	PTTextMeshPro				[]m_gearScores		= null;
	[SerializeField]
	protected PTTextMeshPro		m_requiresText		= null;

	/// <summary>
	/// TextMeshPro inline sprite tag placed in front of each required gear score.
	/// </summary>
	const string				GEAR_ICON_CODE		= "<sprite=8>";

	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------
	public bool 						Refresh(InventoryItem item)
	{
		int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
		// A negative mission index means no mission is selected, and no requirement is shown.
		if (missionIndex >= 0 && item != null)
		{
			// Get challenge
			int selectedChallenge = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();
			GameDataChallenge gameDataChallenge = GameData.GetInstance().GetLevel(missionIndex).GetChallenge(selectedChallenge);
			GameDataLevelEntryConditions entryConditions = gameDataChallenge.GetEntryConditions();
	
			// Now see if we meet any of the criteria for this slot.
			ItemSlot slot = item.GetSlot();
			System.Collections.Generic.List<ItemSlotCondition> slotData = entryConditions.GetSlotConditions(slot);
			// A slot with no conditions has nothing to meet, so it returns false.
			if (slotData.Count > 0)
			{
				// We only need to meet one of these criteria. Check to see if this item meets any of them.
				int count = 0;
				for (int i = 0; i < slotData.Count; ++i)
				{
					ItemSlotCondition iter = slotData[i];
					// The item passes on matching any one condition's subtype with at least its
					// gear score.
					if (item != null &&
						item.GetSubType() == iter.m_subType && 
						item.CalcGearScore() >= iter.m_gearScore)
					{
						// It does! No warning needed.
						return false;
					}
				}
		
				// It didn't meet any. Let's display what we need now! Iterate and display in order 
				for (; count < slotData.Count; ++count)
				{
					ItemSlotCondition iter = slotData[count];
					m_iconBackgrounds[count].gameObject.SetActive(true);
					m_iconBackgrounds[count].sprite = UIIcons.GetInstance().GetWargearIconSmall(iter.m_subType, true);
					m_icons[count].sprite = UIIcons.GetInstance().GetWargearIconSmall(iter.m_subType, false);
					m_gearScores[count].text = GEAR_ICON_CODE + iter.m_gearScore.ToString();

					if (count > 0)
					{
						m_orSeparators[count - 1].SetActive(true);
					}
				}

				// Hide the rest
				for (; count < m_iconBackgrounds.Length; ++count)
				{
					m_iconBackgrounds[count].gameObject.SetActive(false);
					if (count > 0)
					{
						m_orSeparators[count - 1].SetActive(false);
					}
				}

				// And finally, the text
				m_requiresText.text = GameText.Get("STR_REQUIRES_GS");

				return true;
			}
		}

		// Nothing
		return false;
	}
}
