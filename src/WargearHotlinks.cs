/*
 * Fills the hotlinks shown for a selected slot: a forge link to craft a new item, a workshop link
 * to upgrade an existing one, and an advisor link. Each optional link's data comes from the
 * WargearAdvisor, and the link is shown only if that data was found. The advisor link is always
 * shown.
 */
using UnityEngine;
using UnityEngine.UI;

//=================================================================================
// Hotlinks to the forge, the workshop and the advisor for the selected slot
//=================================================================================
public class WargearHotlinks : WargearHotlinksBase
{
	//-------------------------------------------------------------
	// Private members
	//-------------------------------------------------------------
	[SerializeField]
	GameObject		m_doOneOfTheseText = null;
	[SerializeField]
	GameObject		m_forgeHotLink = null;
	[SerializeField]
	GameObject		m_upgradeHotLink = null;
	[SerializeField]
	GameObject		m_advisorHotLink = null;

	[SerializeField]
	PTTextMeshPro	m_upgradeHotLinkText = null;
	[SerializeField]
	Image			m_upgradeHotLinkIconBG = null;
	[SerializeField]
	Image			m_upgradeHotLinkIcon = null;
	[SerializeField]
	PTTextMeshPro	m_upgradeHotLinkGearScoreText = null;

	[SerializeField]
	PTTextMeshPro	m_forgeHotLinkText = null;
	[SerializeField]
	Image			m_forgeHotLinkIconBG = null;
	[SerializeField]
	Image			m_forgeHotLinkIcon = null;
	[SerializeField]
	PTTextMeshPro	m_forgeHotLinkGearScoreText = null;

	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------

	public override void Refresh(ItemSlot selectedSlot)
	{
		bool bHasForgeHotLink = false;
		bool bHasWorkshopHotLink = false;
		// Always true here, so the advisor link is shown on every refresh.
		bool bHasAdvisorHotLink = true;

		m_doOneOfTheseText.SetActive(true);
		WargearAdvisor WGA = FrontEnd.GetInstance().GetWargearAdvisor();

		// Check if we can craft something for this slot
		if (WGA.IsItPossibleToCraftItems())
		{
			// Whether the forge link appears depends only on crafting being possible at all; its
			// content comes from the lowest slot condition for the selected slot.
			bHasForgeHotLink = true;
			ItemSlotCondition bestSlotData = WGA.GetLowestSlotCondition(selectedSlot);
			ItemSubType subType = bestSlotData.m_subType;
			WargearItemDef itemDef = WargearDatabase.GetInstance().GetItemDef(subType);
			m_forgeHotLinkText.text = string.Format(GameText.Get("STR_CRAFT_A_NEW_X"), GameText.Get(itemDef.GetStringID()));
			m_forgeHotLinkIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, true);
			m_forgeHotLinkIconBG.color = Color.white;
			m_forgeHotLinkIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, false);
			m_forgeHotLinkIcon.color = Color.white;
			// The "+" marks the condition's gear score as a minimum to reach.
			m_forgeHotLinkGearScoreText.text = GameText.GetGearScoreString(bestSlotData.m_gearScore) + "+";
		}
		// Check if we have an upgrade for this slot
		WGA.DetermineBestUpgradeOption(selectedSlot);
		InventoryItem bestUpgradeItem = WGA.GetBestUpgradeOption();
		if (bestUpgradeItem != null)
		{
			bHasWorkshopHotLink = true;
			ItemSubType subType = bestUpgradeItem.GetSubType();
			m_upgradeHotLinkText.text = string.Format(GameText.Get("STR_UPGRADE_A_X"), bestUpgradeItem.GetNameText());
			m_upgradeHotLinkIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, true);
			// Upgrade icons are tinted by the item's quality, whereas the forge icons stay white.
			m_upgradeHotLinkIconBG.color = bestUpgradeItem.GetQualityColor();
			m_upgradeHotLinkIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, false);
			m_upgradeHotLinkIcon.color = bestUpgradeItem.GetQualityColor();
			m_upgradeHotLinkGearScoreText.text = GameText.GetGearScoreString(WGA.GetBestUpgradeOptionGearScore());
		}

		// Links that were not filled in are hidden, so stale text from an earlier slot is never
		// visible.
		m_forgeHotLink.SetActive(bHasForgeHotLink);
		m_upgradeHotLink.SetActive(bHasWorkshopHotLink);
		m_advisorHotLink.SetActive(bHasAdvisorHotLink);
	}
}
