/*
 * A debug panel that changes the player level and sets the quality and tier used to generate a
 * full replacement equipment set. Each Adjust method clamps its value and calls Refresh, which
 * recalculates stats, refreshes the wargear screen and rewrites the labels. GenerateEquipmentSet
 * loops over slots 1 to 10, rolls a level and a quality for each slot, and uses the subtype chosen
 * with CycleWeaponTemplate for weapon slots. It tags set IDs when tier is above zero and then
 * replaces the item in the inventory. The template arrays assume the slots from Weapon_Gun to
 * Weapon_Melee are consecutive in ItemSlot.
 */
using UnityEngine;
using TMPro;

public class WargearCheatPanel : MonoBehaviour
{
	public TextMeshProUGUI			LevelLabel;
	public TextMeshProUGUI			QualityLabel;
	public TextMeshProUGUI			TierLabel;
	public TextMeshProUGUI[]		WeaponTemplateNames;


	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------

	void					Start()
	{
		m_iLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		Refresh();
	}

	void					Update()
	{	
	}
		
	public void				AdjustLevel(int iAdjust)
	{
		m_iLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		// The level is re-read from player data first, then clamped to 1 to 50; for example, 50
		// plus 1 stays 50.
		m_iLevel = Mathf.Clamp(m_iLevel + iAdjust, 1, 50);
		GameData.GetInstance().GetPlayerData().SetCurrentLevel(m_iLevel);
		Refresh();
	}

	public void				AdjustQuality(int iAdjust)
	{
		// Quality stays local to the panel and only affects generation, within -10 to 10.
		m_iQuality = Mathf.Clamp(m_iQuality + iAdjust, -10, 10);
		Refresh();
	}

	public void				AdjustTier(int iAdjust)
	{
		m_iTier = Mathf.Clamp(m_iTier + iAdjust, 0, 10);
		Refresh();
	}

	public void				Close()
	{
		gameObject.SetActive(false);
	}

	public void				GenerateEquipmentSet()
	{
		// Build defensive gear
		ItemGenerator iGen = GameData.GetInstance().GetItemGenerator();
		int iKnightLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		for (int nSlot = 1; nSlot <= 10; ++nSlot)
		{
			ItemSlot slot = (ItemSlot)nSlot;
			// A negative quality lowers the floor below the knight level, while a positive one
			// leaves it unchanged; for example, level 20 with quality -5 gives 15, then 14 after
			// the minus one.
			int iMinLevel = Mathf.Min(iKnightLevel + m_iQuality, iKnightLevel);
			iMinLevel = Mathf.Clamp(iMinLevel - 1, 1, 50);
			int iMaxLevel = iKnightLevel;
			// Random.Range with ints excludes the upper bound, so the +1 lets the roll reach the
			// knight level.
			int iLevel = Random.Range(iMinLevel, iMaxLevel + 1);
			// The roll is 0 to 19 shifted by quality. Later checks override earlier ones, giving
			// these results: -4 or lower is Common, 11 to 16 Superior, 17 to 22 Masterwork, 23 or
			// more Artifact, and anything else Reinforced.
			int iRandNum = Random.Range(0, 20) + m_iQuality;
			ItemQuality quality = ItemQuality.Reinforced;
			if (iRandNum < -3)
			{
				quality = ItemQuality.Common;
			}
			if (iRandNum > 10)
			{
				quality = ItemQuality.Superior;
			}
			if (iRandNum > 16)
			{
				quality = ItemQuality.Masterwork;
			}
			if (iRandNum > 22)
			{
				quality = ItemQuality.Artifact;
			}
			ItemSubType weaponSubtype = ItemSubType.None;
			if (slot == ItemSlot.Weapon_Gun || 
				slot == ItemSlot.Weapon_Cannon || 
				slot == ItemSlot.Weapon_Carapace || 
				slot == ItemSlot.Weapon_Melee)
			{
				ItemSubType[] types = GameData.GetInstance().GetItemGenerator().GetWeaponSubtypes(slot);
				// The chosen template index is stored per weapon slot, counted from Weapon_Gun.
				weaponSubtype = types[m_weaponTemplateIdx[(int)slot - (int)ItemSlot.Weapon_Gun]];
			}
			InventoryItem newItem = iGen.GenerateItem(slot, quality, iLevel, weaponSubtype, null, '\0', true);

			// Create super uber items, if there is a tier configured
			if (m_iTier > 0)
			{
				if (slot == ItemSlot.Helm)
				{
					// The helm gets an "AT" set ID and weapons a "WT" one, each followed by the
					// tier; for example, tier 3 gives "AT3".
					newItem.SetSetID("AT" + m_iTier.ToString());
				}
				else if (slot == ItemSlot.Weapon_Gun ||
						 slot == ItemSlot.Weapon_Cannon ||
						 slot == ItemSlot.Weapon_Carapace ||
						 slot == ItemSlot.Weapon_Melee)
				{
					newItem.SetSetID("WT" + m_iTier.ToString());
				}
			}

			if (newItem != null)
			{
				// Overwrites whatever is in the slot; stats are recalculated once after the loop.
				GameData.GetInstance().GetInventory().ReplaceItem(slot, newItem);
			}
		}
		GameData.GetInstance().GetPlayerData().RecalcStats();
		WargearManager.GetInstance().RefreshKnight();
		Refresh();
	}

	public void				Refresh()
	{
		// Process stats
		// Refresh
		GameData.GetInstance().GetPlayerData().RecalcStats();
		UIScreen_Wargear.GetInstance().Refresh();

		LevelLabel.text		= m_iLevel.ToString();
		QualityLabel.text	= m_iQuality.ToString();
		TierLabel.text		= m_iTier.ToString();
		RefreshWeaponTemplates();
	}

	public void				CycleWeaponTemplate(int iWeaponSlot)
	{
		ItemSlot slot = (ItemSlot)((int)ItemSlot.Weapon_Gun + iWeaponSlot);
		ItemSubType[] types = GameData.GetInstance().GetItemGenerator().GetWeaponSubtypes(slot);
		// Wraps back to the first subtype after the last one.
		m_weaponTemplateIdx[iWeaponSlot]++;
		if (m_weaponTemplateIdx[iWeaponSlot] >= types.Length)
		{
			m_weaponTemplateIdx[iWeaponSlot] = 0;
		}
		RefreshWeaponTemplates();
	}

	public void				RefreshWeaponTemplates()
	{
		for (int i = 0; i < (int)ItemSlot.Weapon_Melee - (int)ItemSlot.Weapon_Gun + 1; ++i)
		{
			ItemSlot slot = (ItemSlot)((int)ItemSlot.Weapon_Gun + i);
			ItemSubType[] types = GameData.GetInstance().GetItemGenerator().GetWeaponSubtypes(slot);
			WeaponTemplateNames[i].text = types[m_weaponTemplateIdx[i]].ToString();
		}
	}

	//-------------------------------------------------------------
	// Private members
	//-------------------------------------------------------------

	int						m_iQuality = 0;
	int						m_iTier = 0;
	int[]					m_weaponTemplateIdx = new int[(int)ItemSlot.Weapon_Melee - (int)ItemSlot.Weapon_Gun + 1];
	int						m_iLevel = 1;
}
