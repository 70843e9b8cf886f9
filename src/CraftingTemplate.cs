/*
 * Shows one craftable wargear type as a template button and, when pressed, sets it as the target
 * of the current crafting pipeline. Refresh decides visibility and interactivity from the item
 * definition and a slot filter, and marks when the player already has an item of this type
 * equipped. OnPressed relies on the state from the last Refresh, records the choice, then
 * refreshes the crafting screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftingTemplate : MonoBehaviour
{
    [SerializeField] private ItemSubType m_wargearDefIndex = ItemSubType.None; // Reference to WargearItemDef
	[SerializeField] private Image m_iconImageBG = null;
	[SerializeField] private Image m_iconImage = null;
	[SerializeField] private GameObject m_lockedImage = null;
    [SerializeField] private PTUIScreenButton m_button = null;
	[SerializeField] private PTTextMeshPro m_typeText = null;
    [SerializeField] private Image m_equippedItemIconBG = null;
    [SerializeField] private Image m_equippedItemIcon = null;
    [SerializeField] private PTTextMeshPro m_gearScoreText = null;

    private bool m_locked;
    private bool m_available;
	
    public void Refresh(ItemSlot filter)
    {
        WargearItemDef itemDef = WargearDatabase.GetInstance().GetItemDef(m_wargearDefIndex);
        
        m_available = itemDef.availableForCrafting;
        // A template is locked only when its definition is neither unlocked nor available for
        // crafting, and a locked template hides its whole GameObject.
        m_locked = !itemDef.unlocked && !m_available;
        
        gameObject.SetActive(!m_locked);
        m_iconImageBG.gameObject.SetActive(!m_locked);
        m_typeText.gameObject.SetActive(!m_locked);
        m_lockedImage.SetActive(m_locked);

		m_typeText.text = GameText.Get(itemDef.GetStringID());
        m_iconImageBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(itemDef.subType, true);
		m_iconImage.sprite = UIIcons.GetInstance().GetWargearIconSmall(itemDef.subType, false);

		// ItemSlot.None as the filter accepts every slot; otherwise only templates for the
		// filtered slot are clickable.
		if (m_available && (filter == ItemSlot.None || filter == itemDef.slot))
		{
			m_button.SetInteractable(true);
		}
		else
		{
			m_button.SetInteractable(false);
		}

        InventoryItem equippedItem = GameData.GetInstance().GetInventory().GetEquippedItem(itemDef.slot);

        // Marks the equipped item only when it sits in this template's slot and has the same
        // subtype.
        if (equippedItem != null && equippedItem.GetSubType() == itemDef.subType)
		{
			m_equippedItemIconBG.gameObject.SetActive(true);
			m_equippedItemIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(equippedItem.GetSubType(),true);
			m_equippedItemIconBG.color = equippedItem.GetQualityColor();
			m_equippedItemIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(equippedItem.GetSubType(),false);
			m_equippedItemIcon.color = equippedItem.GetQualityColor();
			m_gearScoreText.text = GameText.GetGearScoreString(equippedItem.CalcGearScore());
        }
		else
		{
			m_equippedItemIconBG.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Returns the local x position of an available template and 0 for any other.
    /// </summary>
    public float GetCentreIfUnlocked()
    {
        float returnVal = 0.0f;
        if (!m_locked && m_button.interactable)
        {
            returnVal = gameObject.transform.localPosition.x;
        }

        return returnVal;
    }
    
    public bool IsAvailable()
    {
        return !m_locked && m_button.interactable;
    }
    
    public void OnPressed()
    {
        // The target is set on the currently selected pipeline, then the crafting screen and
        // intervention system refresh to match.
        if (!m_locked && m_available)
        {
            GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
            int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();

            craftingData.SetTargetSubType(pipelineIndex, m_wargearDefIndex);

            UIScreen_Crafting.GetInstance().RefreshAll();
            PTInterventionSystem.Refresh();
        }
    }

    public ItemSubType GetWargearDefIndex()
    {
        return m_wargearDefIndex;
    }

    public void SetWargearDefIndex(ItemSubType subtype)
    {
        m_wargearDefIndex = subtype;
    }
}
