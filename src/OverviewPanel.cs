/*
 * Builds the mission entry requirements as two text columns, labels and values, whose lines must
 * stay aligned one to one. It does nothing in Normal wargear mode. It first shows the required
 * gear score, then goes through the fixed slot list. Each weapon slot with conditions gets its own
 * heading, and the other slots share one heading. For each slot it shows either the condition the
 * equipped item meets, with a tick, or every option, with a cross.
 */
using UnityEngine;
using System.Collections.Generic;

public class OverviewPanel : MonoBehaviour
{
	[SerializeField] PTTextMeshPro OverviewTitle;
	[SerializeField] PTTextMeshPro OverviewLabels;
	[SerializeField] PTTextMeshPro OverviewStatValues;

	public void Refresh()
	{
		if(UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Normal)
		{
			return;
		}

		OverviewTitle.text = GameText.Get("STR_MISSION_REQUIREMENTS");

		int challengeID = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();
		int levelID = UIActions_Missions.GetInstance().GetSelectedMissionIndex();

		GameDataChallenge challenge = GameData.GetInstance().GetLevel(levelID).GetChallenge(challengeID);
		GameDataLevelEntryConditions entryConditions = challenge.GetEntryConditions();

		int requiredGS = entryConditions.GetRequiredGearScore();
		int playerGS = GameData.GetInstance().GetPlayerData().GetGearScore();

		string labels = "<u>" + GameText.Get("STR_OVERALL_GEAR_SCORE") + "</u>\n";
		// The values column starts with an empty line so it lines up with the underlined heading
		// in the labels column.
		string statValues = "\n";

		labels += GameText.Get("STR_REQUIRED_COLON") + "\n";
		labels += GameText.Get("STR_RECOMMENDED_COLON") + "\n\n";

		statValues += requiredGS;
		// A tick is shown when the player's gear score is at least the required score.
		ECheckBoxState opTechState = playerGS < requiredGS ? ECheckBoxState.Cross : ECheckBoxState.Tick;
		// The three newlines fill the required line, the empty recommended line and the blank line
		// below them.
		statValues += GameText.GetCheckBoxString(opTechState) + "\n\n\n";

		List<InventoryItem> equippedItems = GameData.GetInstance().GetInventory().GetEquippedItems();

		bool otherHeadingCalled = false;
		ItemSlot[] slots = {ItemSlot.Weapon_Cannon, ItemSlot.Weapon_Gun, ItemSlot.Weapon_Carapace, ItemSlot.Weapon_Melee, ItemSlot.Helm,
			ItemSlot.Carapace, ItemSlot.Pauldrons, ItemSlot.Chest, ItemSlot.Legs, ItemSlot.Shield};

		for (int i = 0; i < slots.Length; i++)
		{
			ItemSlot slot = slots[i];

			List<ItemSlotCondition> slotConditions = entryConditions.GetSlotConditions(slot);
			if (slotConditions.Count > 0)
			{
				if (slot == ItemSlot.Weapon_Cannon)
				{
					labels += "<u>" + GameText.Get("STR_PRIMARY_WEAPON") + "</u>\n";
					statValues += "\n";
				}
				else if (slot == ItemSlot.Weapon_Gun)
				{
					labels += "<u>" + GameText.Get("STR_SECONDARY_WEAPON") + "</u>\n";
					statValues += "\n";
				}
				else if (slot == ItemSlot.Weapon_Carapace)
				{
					labels += "<u>" + GameText.Get("STR_CARAPACE_WEAPON") + "</u>\n";
					statValues += "\n";
				}
				else if (slot == ItemSlot.Weapon_Melee)
				{
					labels += "<u>" + GameText.Get("STR_MELEE_WEAPON") + "</u>\n";
					statValues += "\n";
				}
				else if (!otherHeadingCalled)
				{
					labels += "<u>" + GameText.Get("STR_OTHER") + "</u>\n";
					statValues += "\n";
					otherHeadingCalled = true;
				}

				// This is the equipped item in this slot, or null when the slot is empty.
				InventoryItem currentItem = equippedItems.Find(x => x.GetSlot() == slot);

				ItemSlotCondition fulfiller = null;
				// The first condition the equipped item meets is chosen: same subtype and a gear
				// score of at least the condition's.
				for (int j = 0; j < slotConditions.Count; j++)
				{
					ItemSlotCondition cond = slotConditions[j];

					// Item is fulfilled if it is the same subtype as the required condition (eg ranged/AP sword) and meets the gear score
					if (currentItem != null && currentItem.GetSubType() == cond.m_subType && currentItem.CalcGearScore() >= cond.m_gearScore)
					{
						fulfiller = cond;
						break;
					}
				}

				if (fulfiller == null)
				{
					// When nothing is met, every option is listed with a cross. Weapon slots
					// separate the options with "OR" and end with a blank line. Under the shared
					// heading each option takes one line.
					for (int j = 0; j < slotConditions.Count; j++)
					{
						ItemSlotCondition cond = slotConditions[j];
						string stringID = WargearDatabase.GetInstance().GetItemDef(cond.m_subType).GetStringID();
						labels += GameText.Get(stringID);
						statValues += cond.m_gearScore;
						statValues += GameText.GetCheckBoxString(ECheckBoxState.Cross);

						if (otherHeadingCalled)
						{
							labels += "\n";
							statValues += "\n";
						}
						else
						{
							if (j == slotConditions.Count-1)
							{
								labels += "\n\n";
							}
							else
							{
								labels += "\nOR\n";
							}
							// Two value lines match the two label lines added above, either the OR
							// separator or the closing blank line.
							statValues += "\n\n";

						}
					}
				}
				else
				{
					string stringID = WargearDatabase.GetInstance().GetItemDef(fulfiller.m_subType).GetStringID();
					labels += GameText.Get(stringID);
					statValues += fulfiller.m_gearScore;
					statValues += GameText.GetCheckBoxString(ECheckBoxState.Tick);

					// This flag is set only by the shared heading, and the weapon slots come first
					// in the list, so weapon slots always use the spaced two-line layout.
					if (otherHeadingCalled)
					{
						labels += "\n";
						statValues += "\n";
					}
					else
					{
						labels += "\n\n";
						statValues += "\n\n";
					}
				}
			}
		}

		OverviewLabels.text = labels;
		OverviewStatValues.text = statValues;
	}
}
