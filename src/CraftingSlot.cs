/*
 * Drives one crafting slot on the crafting screen: its lock state, assigned item icon, remove
 * button, progress fill, and the lid and valve animation. Every method looks up the currently
 * selected pipeline from the crafting data each time it runs instead of caching it, so the slot
 * shows whatever pipeline the screen has selected. Refresh sets visibility and interactivity,
 * removal triggers the parent screen's RefreshAll, and the Update methods take progress values to
 * position the animated parts. Awake must run before UpdateLid because it records the lid parts'
 * resting x positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftingSlot : MonoBehaviour 
{
	/// <summary>
	/// Index of this slot within the pipeline, used in every crafting data lookup.
	/// </summary>
	[SerializeField] private int m_slotIndex = 0;

	[SerializeField] private GameObject m_lockIcon = null;
    [SerializeField] private GameObject m_lid = null;
    [SerializeField] private GameObject m_leftLid = null;
    [SerializeField] private GameObject m_rightLid = null;
    [SerializeField] private GameObject m_lidLock = null;
    [SerializeField] private GameObject m_valve = null;

    [SerializeField] private GameObject m_arrowIcon = null;
	[SerializeField] private Image m_inProgressIcon = null;

    [SerializeField] private PTUIScreenButton m_removeButton = null;

    [SerializeField] private GameObject m_vipIndicator = null;
    [SerializeField] private Image m_iconBG = null;
	[SerializeField] private Image m_icon = null;
    [SerializeField] private PTTextMeshPro m_gearScore = null;

	[SerializeField] private UIScreen_Crafting m_parentScreen = null;

    [SerializeField] private Sprite m_fillingUpSprite = null;
    [SerializeField] private PTAnimatingSprite m_animatedSprite = null;

    /// <summary>
    /// Set by Refresh and read by OnPressed to choose between the unlock dialog and removal.
    /// </summary>
    private bool m_locked = false;

    /// <summary>
    /// Resting x positions captured in Awake; UpdateLid offsets from them while crafting and
    /// restores them when idle.
    /// </summary>
    private float m_leftLidXStart;
    private float m_rightLidXStart;
    private float m_lidLockXStart;

    private void Awake()
    {
        m_leftLidXStart = m_leftLid.transform.localPosition.x;
        m_rightLidXStart = m_rightLid.transform.localPosition.x;
        m_lidLockXStart = m_lidLock.transform.localPosition.x;
    }

    public void Init()
    {
        Refresh(false);
    }
    
    /// <summary>
    /// The remove button's visibility doubles as the test for whether removal is allowed, so this
    /// relies on Refresh having run.
    /// </summary>
    public void OnPressed()
    {
        if (m_locked)
        {
            m_parentScreen.ShowSlotUnlockDialog(m_slotIndex);
        }
        else if (m_removeButton.gameObject.activeSelf)
        {
            OnRemoveItemPressed();
        }
    }

    public void OnRemoveItemPressed()
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();

        // Items in a slot that is crafting cannot be removed; after unassigning, the whole screen
        // is redrawn.
        if (!craftingData.IsSlotInProgress(pipelineIndex, m_slotIndex))
        {
            craftingData.GetSlot(pipelineIndex, m_slotIndex).UnassignItem();
            m_parentScreen.RefreshAll();
        }
    }

    public void Refresh(bool pipelineInProgress, bool forceLocked = false)
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();

        // forceLocked locks the slot regardless of crafting data and also disables the button,
        // while a slot locked by the data stays clickable so OnPressed can open the unlock dialog.
        m_locked = forceLocked || craftingData.IsSlotLocked(pipelineIndex, m_slotIndex);

        if (m_locked)
        {
            gameObject.GetComponent<PTUIScreenButton>().SetInteractable(!forceLocked);

            m_lockIcon.SetActive(true);
            m_inProgressIcon.gameObject.SetActive(false);

            if (m_vipIndicator != null)
            {
                // The VIP hint shows only for VIP levels below 2.
                m_vipIndicator.gameObject.SetActive(GameData.GetInstance().GetPlayerData().GetVIPLevel() < 2);
            }
            m_iconBG.gameObject.SetActive(false);
            m_icon.gameObject.SetActive(false);
            m_removeButton.gameObject.SetActive(false);
            m_arrowIcon.SetActive(false);
        }
        else
        {
            gameObject.GetComponent<PTUIScreenButton>().SetInteractable(true);

            bool inProgress = craftingData.IsSlotInProgress(pipelineIndex, m_slotIndex);
            m_inProgressIcon.gameObject.SetActive(inProgress);
            
			m_lockIcon.SetActive(false);

            GameDataCraftingSlot slot = craftingData.GetSlot(pipelineIndex, m_slotIndex);
            ItemSubType subType = slot.GetSubType();
            // An empty slot shows the arrow prompt unless the whole pipeline is already crafting.
            if (slot.GetSubType() == ItemSubType.None)
            {
                m_iconBG.gameObject.SetActive(false);
                m_icon.gameObject.SetActive(false);
                m_removeButton.gameObject.SetActive(false);

                m_arrowIcon.SetActive(!pipelineInProgress);
            }
            else
            {
                m_iconBG.gameObject.SetActive(true);
                m_icon.gameObject.SetActive(true);
                m_iconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, true);
                m_icon.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, false);
                m_icon.color = InventoryItem.GetQualityColor(slot.GetQuality());

                // Removal is offered only when the slot is not crafting and the crafting tutorial
                // is complete.
                bool removeButtonVisible = !inProgress && WargearTutorialsChecker.IsCraftingTutorialComplete();
                m_removeButton.gameObject.SetActive(removeButtonVisible);

                // Without an item, the gear score text keeps whatever it showed before.
                if (slot.GetItem() != null)
                {
                    m_gearScore.text = GameText.GetGearScoreString(slot.GetItem().CalcGearScore());
                }

                m_arrowIcon.SetActive(false);
            }

            // The gear score is hidden while the slot crafts and fully shown otherwise.
            UpdateGearScoreFade(!inProgress ? 1 : 0);

            if (m_vipIndicator != null)
            {
                m_vipIndicator.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateFillAmount(float fillAmount)
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();

        // Only a crafting slot shows fill progress.
        if (craftingData.IsSlotInProgress(pipelineIndex, m_slotIndex))
        {
            m_inProgressIcon.fillAmount = fillAmount;
        }
        else
        {
            // As the animated sprite's material will be assigned to this, we need to reset it to 0
            m_inProgressIcon.fillAmount = 0;
        }
    }

    /// <summary>
    /// Changes only the alpha, keeping the text's colour.
    /// </summary>
    public void UpdateGearScoreFade(float alpha)
    {
        Color fadeColor = m_gearScore.color;
        fadeColor.a = alpha;
        m_gearScore.color = fadeColor;
    }

    public void UpdateLid(float lidProgress, float lidAngleProgress, float lidLockProgress)
    {
        // update the lid
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
        bool inProgress = craftingData.IsSlotInProgress(pipelineIndex, m_slotIndex);

        if (inProgress)
        {
            // While crafting, the lid rises by up to 64 units, the two halves rotate from 90
            // degrees toward 0 as lidAngleProgress goes from 0 to 1 (0.5 gives 45), the halves
            // spread apart by up to 3 units each and the lock slides up to 10 units left.
            Vector3 newLidPosition = m_lid.transform.localPosition;
            newLidPosition.y = lidProgress * 64;

            m_lid.transform.localPosition = newLidPosition;

            float lidAngle = (1 - lidAngleProgress) * 90;
            m_leftLid.transform.rotation = Quaternion.Euler(0, 0, lidAngle);
            m_rightLid.transform.rotation = Quaternion.Euler(0, 0, - lidAngle);

            newLidPosition = m_leftLid.transform.localPosition;
            newLidPosition.x = m_leftLidXStart + lidProgress * -3;

            m_leftLid.transform.localPosition = newLidPosition;

            newLidPosition = m_rightLid.transform.localPosition;
            newLidPosition.x = m_rightLidXStart - lidProgress * -3;

            m_rightLid.transform.localPosition = newLidPosition;

            newLidPosition = m_lidLock.transform.localPosition;
            newLidPosition.x = m_lidLockXStart + lidLockProgress * -10;

            m_lidLock.transform.localPosition = newLidPosition;
        }
        else
        {
            // When idle, every part returns to its rest pose: lid at the origin, halves at plus
            // and minus 90 degrees, and the recorded start x positions.
            Vector3 newLidPosition = new Vector3(0, 0, 0);
            m_lid.transform.localPosition = newLidPosition;
            
            m_leftLid.transform.rotation = Quaternion.Euler(0, 0, 90);
            m_rightLid.transform.rotation = Quaternion.Euler(0, 0, -90);

            newLidPosition = m_leftLid.transform.localPosition;
            newLidPosition.x = m_leftLidXStart;

            m_leftLid.transform.localPosition = newLidPosition;

            newLidPosition = m_rightLid.transform.localPosition;
            newLidPosition.x = m_rightLidXStart;

            m_rightLid.transform.localPosition = newLidPosition;

            newLidPosition = m_lidLock.transform.localPosition;
            newLidPosition.x = m_lidLockXStart;

            m_lidLock.transform.localPosition = newLidPosition;
        }
    }

    public void UpdateValve(float valveProgress)
    {
        bool inProgress = false;

        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
        inProgress = craftingData.IsSlotInProgress(pipelineIndex, m_slotIndex);

        // Once progress reaches 1 the valve hides for a crafting slot and the sprite animation
        // runs; below 1 the valve stays visible and the animation is stopped.
        if(valveProgress >= 1)
        {
            m_valve.SetActive(!inProgress);
            if (!m_animatedSprite.enabled)
            {
                m_animatedSprite.enabled = true;
            }
        }
        else
        {
            m_valve.SetActive(true);
            if (m_animatedSprite.enabled)
            {
                m_animatedSprite.enabled = false;

                // Fix for fill up missing on Android: assigning another mat due to animated sprite being disabled
                // will clear its fillAmount, so we assign it clean mat here
                m_inProgressIcon.sprite = m_fillingUpSprite;
            }

            // The valve slides up to 14 units right with progress only while crafting; otherwise
            // it sits at x 0.
            float newValveX = 0;

            if(inProgress)
            {
                newValveX = valveProgress * 14;
            }

            Vector3 newPosition = m_valve.transform.localPosition;
            newPosition.x = newValveX;

            m_valve.transform.localPosition = newPosition;
        }
    }
}
