/*
 * Runs the front-end wargear screen: the player picks an equipment slot, browses the inventory
 * items for it, compares and equips them, and in deploy mode must meet loadout requirements before
 * a mission can start. Enter creates the list pools, the tweeners and the button bar, then calls
 * Refresh, which rebuilds the slot buttons, item panels, inventory list and gear score text from
 * game data. Refresh runs again after slot changes, equips, scraps and auto-equip. Two tweeners,
 * advanced each frame in UpdateSlidingPanels, slide the slot and inventory panels in when a slot
 * is chosen and shrink the inventory while the requirements panel shows. The selected slot and the
 * selected item are the shared state, and the inventory list calls back through the
 * IInventoryItemListParent methods for selection, dragging and scrapping.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Registers itself with the inventory list in Awake, so selection, drag and scrap events from that
/// list arrive at the interface methods below.
/// </summary>
public class UIScreen_Wargear : UIFrontEndScreen, IInventoryItemListParent
{
    /// <summary>
    /// Rich-text sprite tag placed before the score in the gear score label; Refresh wraps it in a
    /// larger size tag than the surrounding text.
    /// </summary>
    const string GEAR_ICON_CODE = "<sprite=8>";

    [SerializeField] private GameObject m_inventoryItemWindow;

    [SerializeField] private InventoryItemList m_inventoryItemList;

    [SerializeField] private Transform m_slotButtonHolder;
    [SerializeField] private RectTransform m_slotsPanelRect;

    [SerializeField] private PTTextMeshPro NoItemsMessage;

    [SerializeField] private WargearItemInfoPanel EquippedItemPanel;
    [SerializeField] private WargearItemInfoPanel ComparisonItemPanel;
    [SerializeField] private GameObject ComparisonCancelButton;
    [SerializeField] private ItemComparison m_itemComparison;
    [SerializeField] private GameObject m_comparisonPanel;

    [SerializeField] private GameObject m_hideOnComparison;

    [SerializeField] private DestroyItemChecker m_destroyItemChecker;

    [SerializeField] private WargearRequirements m_requirementsPanel;

    [SerializeField] private GameObject m_newCarapaceWeaponCallout;

    [SerializeField] private GameObject m_deploymentBar;
    [SerializeField] private PTUIScreenButton m_enterMissionButton;
    [SerializeField] private PTTextMeshPro m_enterMissionButtonText;
    [SerializeField] private PTUIScreenButton m_backButton;
    [SerializeField] private PTUIScreenButton m_customisationButton;
    [SerializeField] private UINavButton m_craftingButton;
    [SerializeField] private Crafting_ItemsToCollectNotification m_craftingNotification;
    [SerializeField] private Customise_NewItemsUnlocked m_customisingNotification;
    [SerializeField] private UINavButton m_autoEquipButton;

    [SerializeField] private PTTextMeshPro m_overallGearScoreText;

    /// <summary>
    /// Full width the slot panel grows to when the slot tweener reaches its end value, scaled by
    /// the aspect modifier clamped to at most 1.
    /// </summary>
    [SerializeField] private float m_slotPanelOffset;

    [SerializeField] private GameObject m_inventoryPanel;
    /// <summary>
    /// Local x position of the inventory panel while no slot is selected; it slides to x = 0 as a
    /// slot is selected.
    /// </summary>
    [SerializeField] private float m_inventoryPanelStart;
    /// <summary>
    /// Inventory panel height when the requirements panel is fully shown; heights between this and
    /// the original are interpolated.
    /// </summary>
    [SerializeField] private float m_inventoryPanelReducedHeight;
    [SerializeField] private float m_inventoryHeightChangeSpeed;
    [SerializeField] private PTTextMeshPro m_inventoryPanelTitleText;

    [SerializeField] private float m_slotPanelMoveSpeed;

    [SerializeField] private PTUIDialogDefinition m_warnLoadoutDialog;
    [SerializeField] private PTUIDialogDefinition m_warnLoadoutWithAutoEquipDialog;
    [SerializeField] private PTUIDialogDefinition m_warnLoadoutManualEquipDialog;
    [SerializeField] private PTUIDialogDefinition m_warnAlreadyEquippedDialog;

    [SerializeField] DraggableInventoryItem m_draggableItem;

    [SerializeField] GameObject m_itemDropArea;

    [SerializeField] GameObject m_itemDropTutorialBoundary;
    [SerializeField] GameObject m_itemDropTutorialFinger;

    [SerializeField] private WargearAdvisorHotlinks m_advisorWindow;

    [SerializeField] private GameObject m_repaintButton;

    /// <summary>
    /// Its value is the interpolation factor for both the slot panel width and the inventory panel
    /// x position, so the two always move together.
    /// </summary>
    private PTValueTweener m_slotPanelPositionTweener;
    /// <summary>
    /// Its value shrinks the inventory panel and sets the requirements panel y scale; Forward is
    /// called when an equipped item fails mission entry conditions.
    /// </summary>
    private PTValueTweener m_inventoryHeightTweener;

    /// <summary>
    /// Item picked in the list for comparison with the equipped one; null means no comparison is
    /// shown. It is cleared on slot changes, equips and scraps.
    /// </summary>
    InventoryItem m_selected;
    /// <summary>
    /// ItemSlot.None stands for the overview state, in which no inventory list, equipped panel or
    /// advisor window is shown.
    /// </summary>
    ItemSlot m_eSelectedSlot;

    private Transform      m_inventoryPanelTrans;

    private ItemCompareLayout m_itemCompareLayout;
    private UnityEngine.UI.Button m_cancelCompareBtnComponent;

    /// <summary>
    /// True from the moment a slot is selected until the screen returns to the overview; the drag
    /// tutorial hint reads it.
    /// </summary>
    private bool           m_inventoryShownOrShowing = false;
    /// <summary>
    /// Captured once in Awake, before any tween resizes the panel, so every height is computed
    /// against the layout's own height.
    /// </summary>
    private float m_inventoryPanelOriginalHeight;

    /// <summary>
    /// Set by UpdateAutoEquipButton in deploy mode; while true the mission button is not
    /// highlighted, so only the auto-equip button draws attention.
    /// </summary>
    private bool m_autoEquipHighlighted;

    [SerializeField] private GameObject m_cratesButton;
    [SerializeField] private PTTextMeshPro LootCratesButtonLabel;
    [SerializeField] private GameObject m_cheatButton;
    [SerializeField] private GameObject CheatPanel;

    /// <summary>
    /// True only if the callout was activated during the current visit; it decides whether leaving
    /// or clicking the slot saves the seen flag.
    /// </summary>
    private bool m_carapaceWeaponCalloutShownJustNow;

    /// <summary>
    /// The last constructed instance becomes the one GetInstance returns.
    /// </summary>
    public UIScreen_Wargear()
    {
        s_Instance = this;
    }
    public static UIScreen_Wargear s_Instance = null;

    /// <summary>
    /// Eleven offsets, one per camera position name in OnSlotButtonPressed, indexed by the integer
    /// value of the selected slot. Index 0 is 0, so the overview camera gets no sideways offset.
    /// </summary>
    static float[] s_aspectRatioOffsets = new float[] { 0.0f, 1.0f, 1.0f, 1.5f, 1.3f, 2.1f, 1.5f, 1.0f, 3.1f, 2.0f, 3.0f };


    // ========================================================================= 
    public static UIScreen_Wargear GetInstance()
    {
        return s_Instance;

    }

    // ========================================================================= 
    void Awake()
    {
        // Without this, list callbacks such as OnItemSelected would not reach this screen.
        m_inventoryItemList.SetReceiver(this);


        m_inventoryPanelTrans          = m_inventoryPanel.transform;
        // Stored before any tweening so UpdateSlidingPanels can always interpolate from this
        // original height.
        m_inventoryPanelOriginalHeight = m_inventoryPanel.GetComponent<RectTransform>().sizeDelta.y;

        m_itemCompareLayout = GetComponent<ItemCompareLayout>();
        // Cached so RefreshItemPanels can toggle whether the cancel button is interactable without
        // searching the hierarchy each time.
        m_cancelCompareBtnComponent = ComparisonCancelButton.GetComponentInChildren<UnityEngine.UI.Button>();

        // Hidden until RefreshInventoryItemList decides to show hotlinks for a slot in deploy
        // mode.
        m_advisorWindow.gameObject.SetActive(false);
    }
    // ========================================================================= 
    public override void Enter()
    {
        // Pools are created on each entry and destroyed in Exit, so the list only holds objects
        // while the screen is open.
        m_inventoryItemList.CreateObjectPools();

        // Deploy mode means the screen was opened before a mission; it turns on the advisor, the
        // mission requirement checks and the auto-equip button.
        bool deployMode = (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy);

        if (deployMode)
        {
            FrontEnd.GetInstance().GetWargearAdvisor().Activate();
        }

        // Tutorial flags are updated first because SetUpButtonBar, Refresh and the callout check
        // all read them.
        WargearTutorialsChecker.UpdateTutorialFlags();

        m_itemDropArea.SetActive(false);

        // Tweeners are rebuilt on each entry, so panel positions from an earlier visit do not
        // carry over.
        m_slotPanelPositionTweener = new PTValueTweener(m_slotPanelMoveSpeed, false, false);
        m_inventoryHeightTweener = new PTValueTweener(m_inventoryHeightChangeSpeed, false, false);

        SetUpButtonBar(deployMode);

        m_inventoryItemList.EnableDragAndDrop(true);
        m_inventoryItemWindow.gameObject.SetActive(false);
        m_inventoryItemList.SetMode(deployMode ? InventoryItemListMode.Wargear_Deploy : InventoryItemListMode.Wargear_Normal);

        // Selection is cleared so the screen always opens on the overview, with no comparison
        // showing.
        m_selected = null;

        // Stats are recalculated before Refresh reads the gear score for the label.
        GameData.GetInstance().GetPlayerData().RecalcStats();

        m_eSelectedSlot = ItemSlot.None;

        Refresh();
        m_slotPanelPositionTweener.Reset();

        m_inventoryShownOrShowing = false;

        // Applied at once, so the first frame's panel layout matches the reset tweeners before
        // Update runs.
        UpdateSlidingPanels();

        CarapaceWeaponCallout_OnScreenEnter();
    }

    // =========================================================================
    public override void Exit()
    {
        // Pairs with CreateObjectPools in Enter; the callout is also hidden and its seen flag
        // saved if it was shown.
        m_inventoryItemList.DestroyObjectPools();
        CarapaceWeaponCallout_OnScreenExit();

        base.Exit();
    }

    // ========================================================================= 
    void UpdateObjectsBasedOnTutorials()
    {
        // The drag-equip hint appears only when all four conditions hold: the drag tutorial is
        // unfinished, the inventory is shown, the shield slot is selected and the equipped shield
        // fails the mission entry conditions. OnItemDragEquipped calls this after equipping, so
        // equipping a qualifying shield hides the hint.
        bool showDropArea = false;

        bool dragTutorialActive = !WargearTutorialsChecker.IsWargearDragEquipTutorialComplete();
        bool shieldSlotSelected = (m_eSelectedSlot == ItemSlot.Shield);
        bool mandatoryShieldEquipped = GameData.GetInstance().GetInventory()
                                                            .GetEquippedItem(ItemSlot.Shield)
                                                            .GetSatisfiesMissionEntryConditions();

        showDropArea = dragTutorialActive && m_inventoryShownOrShowing && shieldSlotSelected && !mandatoryShieldEquipped;

        m_itemDropTutorialBoundary.SetActive(showDropArea);
        m_itemDropTutorialFinger.SetActive(showDropArea);
    }

    // ========================================================================= 
    void Update()
    {
        // Runs every frame, so the tweeners advance and the panels follow them continuously.
        UpdateSlidingPanels();

        // Reevaluated every frame, since advisor state and structural integrity can change without
        // a Refresh.
        UpdateBeginMissionButton(UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Normal);

#region Advisor Window Auto Updates
        // Only acts while the advisor window is visible; it keeps the hurry timer current.
        UpdateHotlinksIfRequired();
#endregion
        m_craftingNotification.Refresh();
        m_customisingNotification.Refresh();


        // Pulse any slots that have been equipped recently using a shop or such

        if (m_eScreenState == PTUIScreenState.Active)
        {
            // Slots equipped from elsewhere, such as a shop, are picked up here only while the
            // screen is active.
            List<ItemSlot> newlyEquipped = GameData.GetInstance().GetInventory().GetSlotsMarkedAsNewlyEquipped();
            
            if (newlyEquipped.Count > 0)
            {
                for (int s = 0; s < newlyEquipped.Count; s++)
                {
                    WargearManager.GetInstance().PulseSlot(newlyEquipped[s]);
                }

                // Every newly equipped slot pulses, but only one slot, chosen at random, plays the
                // equip animation.
                WargearManager.GetInstance().PlayEquippedAnim(newlyEquipped[UnityEngine.Random.Range(0,newlyEquipped.Count)]);

                // Cleared so the same slots are not pulsed again on the next frame.
                GameData.GetInstance().GetInventory().ClearSlotsMarkedAsNewlyEquipped();
            }
        }
    }

    // ============================================================================
    void UpdateSlidingPanels()
    {
        // Slide the Slot buttons along 
        m_slotPanelPositionTweener.Update(false);
        float fLerpValue = m_slotPanelPositionTweener.GetValue();
        Vector2 tempSize = m_slotsPanelRect.sizeDelta;
        // Width grows from 0 to offset times clamped aspect; with an offset of 200, an aspect
        // modifier of 1.4 gives the full 200, and 0.5 gives 100.
        tempSize.x = Mathf.SmoothStep(0.0f, m_slotPanelOffset * Mathf.Clamp01(FrontEnd.GetAspectModifier()), fLerpValue);
        m_slotsPanelRect.sizeDelta = tempSize;

        // Slide the Item panel in
        Vector3 temp = m_inventoryPanelTrans.localPosition;
        // Uses the same factor, so the panel moves from the start x to 0 while the slot panel
        // widens.
        temp.x = Mathf.SmoothStep(m_inventoryPanelStart, 0.0f, fLerpValue);
        m_inventoryPanelTrans.localPosition = temp;

        // Provide some vertical scaling for the requirements panel's presence
        fLerpValue = m_inventoryHeightTweener.GetValue();
        // This value is read before the height tweener is advanced below, so the visibility and y
        // scale use the value from before this frame's update, while the height uses the updated
        // one.
        if (fLerpValue <= 0.0f)
        {
            if (m_requirementsPanel.gameObject.activeSelf)
            {
                m_requirementsPanel.gameObject.SetActive(false);
            }
        }
        else
        {
            if (fLerpValue > 0.0f && !m_requirementsPanel.gameObject.activeSelf)
            {
                m_requirementsPanel.gameObject.SetActive(true);
            }
        }

        Vector2 tempDelta = m_inventoryPanel.GetComponent<RectTransform>().sizeDelta;

        m_inventoryHeightTweener.Update(false);
        // Height goes from the original toward the reduced height; with an original of 600, a
        // reduced height of 400 and a value of 0.5, it gives 600 - 200 * 0.5 = 500.
        tempDelta.y = m_inventoryPanelOriginalHeight - (m_inventoryPanelOriginalHeight - m_inventoryPanelReducedHeight) * m_inventoryHeightTweener.GetValue();
        m_inventoryPanel.GetComponent<RectTransform>().sizeDelta = tempDelta;

        Vector3 scale = m_requirementsPanel.transform.localScale;
        // The y scale follows the same value, so the requirements panel grows into the space the
        // inventory gives up.
        scale.y = fLerpValue;
        m_requirementsPanel.transform.localScale = scale;
    }

    // =========================================================================
    public void Refresh()
    {
        // In deploy mode the advisor is refreshed first, because the auto-equip button, the slot
        // buttons and the mission button all read its results.
        bool normalMode = false;
        if (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy)
        {
            FrontEnd.GetInstance().GetWargearAdvisor().Refresh(true);
            UpdateAutoEquipButton();
        }
        else
        {
            normalMode = true;
            // Normal mode has no auto-equip button, so its highlight is cleared and cannot
            // suppress the mission button highlight.
            m_autoEquipHighlighted = false;
        }

        UpdateBeginMissionButton(normalMode);

        RefreshItemPanels();

        // Refresh all of the slot buttons
        for(int i=0; i<m_slotButtonHolder.childCount; i++)
        {
            WargearItemSlotButton slotButton = m_slotButtonHolder.GetChild(i).GetComponent<WargearItemSlotButton>();

            if(slotButton != null)
            {
                slotButton.Refresh(m_eSelectedSlot, normalMode, m_autoEquipHighlighted);
            }
        }

        RefreshInventoryItemList(normalMode);

        int gearScore = GameData.GetInstance().GetPlayerData().GetGearScore();

        int oldFontSize = (int)m_overallGearScoreText.fontSize;
        // With a current font size of 40, the label text uses size 40 and the icon and score use
        // 50 (40 * 1.25, truncated to an int).
        int newFontSize = (int)((float)oldFontSize * 1.25f);

        string showSize = "<size=" + oldFontSize + ">";
        string showIconSize = "<size=" + newFontSize + ">";

        // The localized format receives the enlarged icon as its first argument and the score as
        // its second.
        m_overallGearScoreText.text = showSize + String.Format(GameText.Get("STR_TOTAL_GEAR_SCORE_X"), showIconSize + GEAR_ICON_CODE, gearScore);
    }

    // ========================================================================= 
    void RefreshInventoryItemList(bool normalMode)
    {
        // In the overview the list, message and advisor are hidden, the requirements panel is
        // retracted and only the repaint button is offered.
        if (m_eSelectedSlot == ItemSlot.None)
        {
            m_inventoryItemWindow.gameObject.SetActive(false);
            NoItemsMessage.gameObject.SetActive(false);
            m_advisorWindow.gameObject.SetActive(false);
            m_inventoryItemList.ClearItemList();
            m_repaintButton.SetActive(true);
            m_inventoryHeightTweener.Backward();
            m_inventoryPanelTitleText.text = GameText.Get("STR_INVENTORY");
        }
        else
        {
            List<InventoryItem> items = GameData.GetInstance().GetInventory().GetItemListForSlot(m_eSelectedSlot);


            InventoryItem mandatoryUnequippedItem = null;

            // Computed before the branches because it both hides the no-items message and later
            // replaces the list with the advisor window.
            bool showHotlinks = DisplayHotlinks(items);

            // An empty list always shows the no-items message, and the mission requirement check is
            // skipped, which avoids reading an equipped item that does not exist.
            if (items.Count == 0)
            {
                NoItemsMessage.gameObject.SetActive(true);
            }
            else
            {
                // A list with exactly one item still shows the no-items message unless hotlinks
                // are shown; only two or more items hide it.
                if (showHotlinks || items.Count > 1)
                {
                    NoItemsMessage.gameObject.SetActive(false);
                }
                else
                {
                    NoItemsMessage.gameObject.SetActive(true);
                }

                InventoryItem currentEquipped = items.Find(x => x.IsEquipped());

                // Only deploy mode checks requirements; an equipped item that fails the mission
                // entry conditions becomes the one the requirements panel explains.
                if (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy)
                {
                    if (!currentEquipped.GetSatisfiesMissionEntryConditions())
                    {
                        mandatoryUnequippedItem = currentEquipped;
                    }
                }
            }

            // Without a failing equipped item the requirements panel retracts; otherwise it is
            // refreshed and the height tweener shrinks the inventory to make room.
            if (mandatoryUnequippedItem == null)
            {
                m_inventoryHeightTweener.Backward();
            }
            else
            {
                m_requirementsPanel.Refresh(mandatoryUnequippedItem);
                m_inventoryHeightTweener.Forward();
            }

            // In deploy mode, hotlinks replace the item list with the advisor window and change
            // the panel title to match.
            if (showHotlinks && UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy)
            {
                m_inventoryItemWindow.gameObject.SetActive(false);
                m_inventoryItemList.ClearItemList();
                NoItemsMessage.gameObject.SetActive(false);
                m_advisorWindow.gameObject.SetActive(true);
                m_advisorWindow.Refresh();

                m_inventoryPanelTitleText.text = GameText.Get("STR_FORGE_ADVISOR");
            }
            else
            {
                m_inventoryItemWindow.gameObject.SetActive(true);
                m_inventoryItemList.PopulateItemList(items);
                m_advisorWindow.gameObject.SetActive(false);

                m_inventoryPanelTitleText.text = GameText.Get("STR_INVENTORY");
            }

            // The repaint button is only offered in the overview.
            m_repaintButton.SetActive(false);
        }
    }


    // =========================================================================
    public bool DisplayHotlinks(List<InventoryItem> list)
    {
        // Returns true only in deploy mode after the crafting tutorial, when the list holds an
        // equipped item that fails the conditions and no item in the list passes them. For
        // example, an equipped failing item plus one unequipped passing item gives false, since
        // the player can fix the loadout from the list.
        bool shown = true;

        bool normalMode = UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Normal;

        if(normalMode || !WargearTutorialsChecker.IsCraftingTutorialComplete())
        {
            shown = false;
        }
        else
        {
            InventoryItem currentEquipped = list.Find(x => x.IsEquipped());

            // Hotlinks are only shown when no item in the list meets the mission entry conditions
            if (currentEquipped == null || currentEquipped.GetSatisfiesMissionEntryConditions())
            {
                shown = false;
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if(list[i].GetSatisfiesMissionEntryConditions())
                    {
                        shown = false;
                        break;
                    }
                }
            }
        }

        return shown;
    }

    // =========================================================================
    void RefreshItemPanels()
    {
        // The overview hides the equipped panel and the comparison, re-enables dragging and shows
        // the deployment bar.
        if(m_eSelectedSlot == ItemSlot.None)
        {
            EquippedItemPanel.gameObject.SetActive(false);
            m_itemCompareLayout.HideComparison(m_inventoryItemList.LastSelectedWorldPos);
            ComparisonCancelButton.SetActive(false);
            m_inventoryItemList.EnableDragAndDrop(true);
            RefreshButtonBar(true);
        }
        else
        {
            InventoryItem equippedInCurrentSlot = GameData.GetInstance().GetInventory().GetEquippedItem(m_eSelectedSlot);

            // While the detailed equip tutorial is active, block the comparison cancel button and dragging

            var comparisonCancelWillBeClicked = WargearTutorialsChecker.IsDetailEquipTutorialActive;

            m_cancelCompareBtnComponent.interactable = !comparisonCancelWillBeClicked;
            m_inventoryItemList.EnableDragAndDrop(!comparisonCancelWillBeClicked);
			
            // A comparison needs both a selected item and the DetailedEquip feature; otherwise
            // only the equipped item is shown, titled with the slot name.
            if (m_selected == null || !GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.DetailedEquip))
            {
                EquippedItemPanel.gameObject.SetActive(true);

                EquippedItemPanel.ShowItem(equippedInCurrentSlot,WargearItemInfoPanel.TitleModes.SlotName);
                m_itemCompareLayout.RepositionEquippedStatPanel();
                m_itemCompareLayout.HideComparison(m_inventoryItemList.LastSelectedWorldPos); 
                ComparisonCancelButton.SetActive(false);
                RefreshButtonBar(true);
            }
            else
            {
                // This is now a scenario where we are comparing an item from the player's inventory
                // to the one which is currently equipped in the same slot.
                EquippedItemPanel.gameObject.SetActive(true);

                EquippedItemPanel.ShowItem(equippedInCurrentSlot, WargearItemInfoPanel.TitleModes.Equipped);
                ComparisonItemPanel.ShowItem(m_selected, WargearItemInfoPanel.TitleModes.Selected);
                m_itemCompareLayout.RevealComparison(m_inventoryItemList.LastSelectedWorldPos); 
                ComparisonCancelButton.SetActive(true);
                // Dragging is turned off during a comparison whatever the tutorial state, and the
                // deployment bar is hidden below.
                m_inventoryItemList.EnableDragAndDrop(false);
                RefreshButtonBar(false);
            }
        }
    }

    public void OverviewButtonPressed()
    {
        OnSlotButtonPressed(ItemSlot.None);
    }

    public void LootButtonPressed()
    {
    }

    public void CheatButtonPressed()
    {
    }

    public void OnSlotButtonPressed(ItemSlot eSlot)
    {
        // The order must match the integer values of ItemSlot, because both this array and
        // s_aspectRatioOffsets are indexed by (int)m_eSelectedSlot; index 0 is the overview
        // camera.
        string[]    cameraPositions = new string[11] {  "FEScreen_Wargear",
                                                        "Wargear_Helm",
                                                        "Wargear_Carapace",
                                                        "Wargear_Pauldrons",
                                                        "Wargear_Chest",
                                                        "Wargear_Legs",
                                                        "Wargear_Shield",
                                                        "Wargear_Gun",
                                                        "Wargear_Cannon",
                                                        "Wargear_CarapaceWeapon",
                                                        "Wargear_MeleeWeapon"
                                                      };

        // If the selected item has been pressed again, then reset to the defaults
        if (eSlot == m_eSelectedSlot && eSlot != ItemSlot.None)
        {
            // Pressing the selected slot again toggles back to the overview.
            eSlot = ItemSlot.None;
        }

        // Check to see if we are dealing with anything other than the current item. If we are
        // and the item is going to be deselected, then slide the slot buttons back
        if (eSlot != m_eSelectedSlot)
        {
            // If the chosen slot equals the current one, such as the overview while already on the
            // overview, nothing below runs and nothing is refreshed.
            m_eSelectedSlot = eSlot;
            m_selected = null;

            if (m_eSelectedSlot == ItemSlot.None)
            {
                m_slotPanelPositionTweener.Backward();
                m_inventoryShownOrShowing = false;                
            }
            else
            {
                m_slotPanelPositionTweener.Forward();
                m_inventoryShownOrShowing = true;
            }

            // The overview (index 0) gets an offset of 0 whatever the aspect modifier; other slots
            // shift the camera sideways by their table entry times the modifier.
            Vector3 cameraOffset = new Vector3(s_aspectRatioOffsets[(int)m_eSelectedSlot] * FrontEnd.GetAspectModifier(), 0.0f, 0.0f);

            FrontEnd.GetInstance().ChangeCameraWithOffset(cameraPositions[(int)m_eSelectedSlot], cameraOffset);
            
            // New flags are cleared before Refresh repopulates the list for the new slot.
            m_inventoryItemList.ClearNewFlags();

            // The advisor requirement follows the slot before Refresh, which reads the advisor in
            // deploy mode.
            FrontEnd.GetInstance().GetWargearAdvisor().ChangeCurrentRequirement(eSlot);

            Refresh();

            Intervention.SetWargearSlotSelected(eSlot);

            // Run after the slot and the inventory flag are updated, so the hint reflects the new
            // selection.
            UpdateObjectsBasedOnTutorials();

            if (eSlot == ItemSlot.Weapon_Carapace)
            {
                CarapaceWeaponCallout_OnClickCWSlot();
            }
        }        
    }

    /// <summary>
    /// Linear search through the holder's children; returns null when no button has that slot type.
    /// </summary>
    public WargearItemSlotButton GetSlotButton(ItemSlot slotType)
    {
        for (int i = 0; i < m_slotButtonHolder.childCount; i++)
        {
            WargearItemSlotButton slotButton = m_slotButtonHolder.GetChild(i).GetComponent<WargearItemSlotButton>();

            if (slotButton != null && slotButton.GetSlotType() == slotType)
            {
                return slotButton;
            }
        }

        return null;
    }

    // =========================================================================
    // IInventoryItemListParent functions

    public void OnItemSelected(InventoryItemListEntry entry)
    {
        // Selections in the overview are ignored; otherwise the item becomes the comparison item
        // and is reported to the intervention system when detailed equip is unlocked.
        if (m_eSelectedSlot != ItemSlot.None)
        {
            UpdateItemSelection(entry.GetItem());

            if (entry != null && GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.DetailedEquip))
            {
                Intervention.SetWargearItemSelected(entry.GetItem());
            }
        }
    }

    public void OnItemDeselected(InventoryItemListEntry entry)
    {
        // Clearing the selection through UpdateItemSelection also closes the comparison panels.
        UpdateItemSelection(null);
    }

    public void OnItemScrapStart(InventoryItemListEntry entry)
    {
        // Scrapping runs in two stages: this early check receives EndScrapItem as its cancel
        // callback, and OnItemScrapped runs the late check.
        m_destroyItemChecker.EarlyCheck(DestroyItemChecker.Mode.Scrapping, entry, EndScrapItem);
    }

    public void OnItemScrapped(InventoryItemListEntry entry)
    {
        // The late check receives ScrapItem to perform the scrap and EndScrapItem to end it; the
        // advisor, currency effect and Refresh below only run when it reports finished.
        bool finished = m_destroyItemChecker.LateCheck(DestroyItemChecker.Mode.Scrapping, entry, ScrapItem, EndScrapItem);

        if (finished)
        {
            FrontEnd.GetInstance().GetWargearAdvisor().ChangeCurrentRequirement(m_eSelectedSlot);
            
            UICurrencySpew.GetInstance().SpewAtMousePos(ECurrencyType.Soft, true, 15);

            Refresh();
        }
    }

    public void ScrapItem(InventoryItemListEntry entry)
    {
        InventoryItem item = entry.GetItem();

        // The selection is cleared before Refresh, so the panels never show the item that was just
        // scrapped.
        UIActions.GetInstance().ScrapItem(item);

        m_selected = null;

        FrontEnd.GetInstance().GetWargearAdvisor().ChangeCurrentRequirement(m_eSelectedSlot);
        Refresh();
        UpdateItemSelection(null);

        // Ensure that the item is scrapped before player & equipment state is saved.
        GameData.GetInstance().RequestSaveGame();
    }

    public void EndScrapItem(InventoryItemListEntry entry)
    {
        // Hands the end of the scrap interaction back to the list that started it.
        m_inventoryItemList.EndScrapItem(entry);
    }

    // =========================================================================
    public void OnItemDragStart(InventoryItemListEntry entry)
    {
        // The drop area is shown only while a drag is in progress and hidden again in
        // OnItemDragEnd.
        m_draggableItem.Show(entry, UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy);
		
		m_itemDropArea.SetActive(true);
    }

    // =========================================================================
    public void OnItemDragEnd(InventoryItemListEntry entry)
    {
		m_itemDropArea.SetActive(false);
    }

    // =========================================================================
    public void UI_EquipButtonPressed()
    {
        if (m_selected != null)
        {
            // Equipping through the button clears the selection inside EquipItem, so pressing it
            // again does nothing until a new item is picked.
            EquipItem(m_selected, false);
            // Knight state is rebuilt from the new inventory before the knight model is refreshed.
            GameData.GetInstance().GetMainKnightState().RefreshFromInventoryAndGameData();
            WargearManager.GetInstance().RefreshKnight();
        }
    }

    // =========================================================================
    public void OnItemDragEquipped(InventoryItemListEntry entry)
    {
        // Dragged items skip the comparison animation and finish at once.
        EquipItem(entry.GetItem(), true);

        UpdateObjectsBasedOnTutorials();
    }

    // =========================================================================
    private void EquipItem(InventoryItem item, bool wasDragged)
    {
        Analytics.GetCastedInstance().RecordEvent_WargearUpdated(item);

        // Analytics records the event before the inventory changes; achievements and the sound
        // follow the equip.
        GameData.GetInstance().GetInventory().EquipItem(item);

        AchievementManager.GetInstance().OnItemEquipped(item);

        PTAudio.GetInstance().Play("FrontEnd_Equip", Vector3.zero);
        // Cleared before the finish handler runs, so its Refresh shows no comparison.
        m_selected = null;

        // Call back when the equip anim finishes if we're comparing. If still dragged, don't play animation
        if (wasDragged == false)
        {
            // A button equip plays the comparison layout's equip animation and finishes through
            // the callback; a drag finishes immediately.
            m_itemCompareLayout.EquipComparedItem(ItemEquipFinishedHandler);
        }
        else
        {
            ItemEquipFinishedHandler();
        }
    }
    void ItemEquipFinishedHandler()
    {
        // Refresh rebuilds the list and panels for the new equipment before the knight model is
        // updated.
        Refresh();

        WargearManager.GetInstance().RefreshKnight();

        UpdateItemSelection(null);
        // Trigger any interventions which may have been waiting for the player to reach the Wargear screen
        PTInterventionSystem.Refresh();
    }

    // =========================================================================
    void UpdateItemSelection(InventoryItem selected = null)
    {
        // Reselecting the same item, including null again, returns early, so the list selection
        // and panels are not rebuilt needlessly.
        if (selected == m_selected)
        {
            return;
        }

        m_selected = selected;

        m_inventoryItemList.Select(m_selected);

        RefreshItemPanels();
    }

    // =========================================================================
    public void CloseComparisonPanel()
    {
        // Closing the comparison requests a save, then clears the selection so the panels show
        // only the equipped item.
        GameData.GetInstance().RequestSaveGame();
        m_selected = null;
        RefreshItemPanels();
    }

    // =========================================================================
    public void ReapplyLivery()
    {
        GameData.GetInstance().GetWargearData().ReapplyCurrentCustomisation();
        WargearManager.GetInstance().RefreshKnight();
    }

    // =========================================================================
    public void GoToCrafting(CraftingScreenMode mode)
    {
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
    
        // Without full crafting, the advisor requirement is forced to the melee weapon slot, so
        // crafting opens on that slot.
        if(!GameDataUnlocking.IsFullCraftingAvailable())
        {
            advisor.ChangeCurrentRequirement(ItemSlot.Weapon_Melee, false);
        }

        InventoryItem currentReq = advisor.GetCurrentRequirementItem();
        // With no requirement item, crafting opens with ItemSlot.None.
        ItemSlot currentSlot = currentReq != null ? currentReq.GetSlot() : ItemSlot.None;

        UIScreen_Crafting.SetEntryMode(mode, currentSlot);
        UIActions.GetInstance().GoToScreen("Crafting");
    }

    // =========================================================================
    // Enable crafting screen access via a clickable link with a string argument.
    public void     GoToCrafting(string modeName)
    {
        // The name must match a CraftingScreenMode member exactly; Enum.Parse throws
        // ArgumentException for an unknown name.
        CraftingScreenMode mode = (CraftingScreenMode)Enum.Parse(typeof(CraftingScreenMode), modeName);
        GoToCrafting(mode);
    }

    // =========================================================================
    void SetUpButtonBar(bool deployMode)
    {
        // Buttons start from feature unlocks, then tutorial rules narrow them; the supply-drop
        // tutorial overrides all earlier choices.
        bool craftingUnlocked      = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Crafting);
        bool customisationUnlocked = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Customisation);

        bool backEnabled           = true;
        bool craftingEnabled       = craftingUnlocked;
        bool customisationEnabled  = customisationUnlocked;
        bool beginMissionEnabled   = true;
        bool autoEquipEnabled      = true;

        if (backEnabled)
        {
            // During the first drag tutorial in deploy mode, back is disabled only when the
            // selected mission has one particular level ID.
            bool initialMicroTutorial = deployMode && (WargearTutorialsChecker.IsWargearDragEquipTutorialComplete() == false);

            if (initialMicroTutorial)
            {
                int selectedIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();

                // A negative index means no selected mission, which leaves back enabled.
                if (selectedIndex >= 0)
                {
                    backEnabled = GameData.GetInstance().GetLevel(selectedIndex).GetID() != "RS02";
                }
            }
        }
        
        if (craftingEnabled)
        {
            if (deployMode)
            {
                // In deploy mode before the crafting tutorial is done, crafting is enabled only
                // for one particular mission; outside deploy mode it needs that tutorial to be
                // complete.
                if (WargearTutorialsChecker.IsCraftingTutorialComplete() == false)
                {
                    int selectedIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();

                    if (selectedIndex >= 0)
                    {
                        craftingEnabled = GameData.GetInstance().GetLevel(selectedIndex).GetID() == "RS03";
                    }
                }
            }
            else
            {
                craftingEnabled = WargearTutorialsChecker.IsCraftingTutorialComplete();
            }
        }

        // The supply-drop tutorial leaves only back and crafting interactable, whatever was
        // decided above.
        if(WargearTutorialsChecker.IsSupplyDropTutorialActive)
        {
            backEnabled           = true;
            customisationEnabled  = false;
            beginMissionEnabled   = false;
            autoEquipEnabled      = false;

            craftingEnabled       = true;
        }
        
        m_backButton.SetInteractable(backEnabled);
        m_customisationButton.SetInteractable(customisationEnabled);
        m_craftingButton.SetInteractable(craftingEnabled);
        m_enterMissionButton.SetInteractable(beginMissionEnabled);
        m_autoEquipButton.SetInteractable(autoEquipEnabled);
    }

    // =========================================================================
    void RefreshButtonBar(bool on)
    {
        // The auto-equip button is visible only in deploy mode, and the main button reads deploy
        // or campaign to match what DeployButtonPressed does.
        bool deployMode = (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy);

        m_autoEquipButton.gameObject.SetActive(deployMode);
        if(deployMode)
        {
            m_enterMissionButtonText.text = GameText.Get("STR_DEPLOY");
        }
        else
        {
            m_enterMissionButtonText.text = GameText.Get("STR_CAMPAIGN");
        }

        // Hidden during comparisons, so the bar does not overlap the comparison panels.
        m_deploymentBar.SetActive(on);

        UpdateObjectsBasedOnTutorials();
    }

    // =========================================================================
    public void UpdateBeginMissionButton(bool normalMode)
    {
        // Called every frame; if the button has no UINavButton nothing changes.
        UINavButton navButton = m_enterMissionButton.GetComponent<UINavButton>();

        if (navButton != null)
        {
            if (normalMode)
            {
                navButton.SetSemiInteractible(false);
                navButton.SetHighlighted(false);
            }
            else
            {
                // In deploy mode the button is fully interactive only when the advisor allows
                // entry and structural integrity is above the minimum; otherwise it is
                // semi-interactable and unhighlighted.
                if (FrontEnd.GetInstance().GetWargearAdvisor().CanPlayerEnterMission()
                && GameData.GetInstance().GetPlayerData().IsStructuralIntegrityAboveMinimumAllowed())
                {
                    navButton.SetSemiInteractible(false);
                    // Not highlighted while auto-equip is highlighted, so only one button draws
                    // attention.
                    navButton.SetHighlighted(!m_autoEquipHighlighted);
                }
                else
                {
                    navButton.SetSemiInteractible(true);
                    navButton.SetHighlighted(false);
                }
            }
        }
    }

    // =========================================================================
    public void UpdateAutoEquipButton()
    {
        // Enabled only when OtherWargearButtons is unlocked, the crafting tutorial is complete or
        // the advisor can auto-equip, and the supply-drop tutorial is not active.
        bool enabled = false;

        if (GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.OtherWargearButtons))
        {
            if (WargearTutorialsChecker.IsCraftingTutorialComplete() || FrontEnd.GetInstance().GetWargearAdvisor().CanAutoEquip(true))
            {
                if (WargearTutorialsChecker.IsSupplyDropTutorialActive == false)
                {
                    enabled = true;

                    WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();

                    // The highlight is updated only on the enabled path; otherwise the field keeps
                    // its previous value.
                    m_autoEquipHighlighted = advisor.CanAutoEquipBetterItems();
                    m_autoEquipButton.SetHighlighted(m_autoEquipHighlighted);
                }
            }
        }

        m_autoEquipButton.SetInteractable(enabled);
    }
    // =========================================================================
    public void TryEnterMission()
    {
        // The integrity check receives TryEnterMissionIntegrityOK as its continuation.
        GameData.GetInstance().GetPlayerData().DoIntegrityCheckForMissionStart(TryEnterMissionIntegrityOK);
    }
    public void TryEnterMissionIntegrityOK()
    {
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();

        // If the loadout fails, a warning dialog is chosen: auto-equip can help and its button is
        // interactable, auto-equip can help but the button is locked, or auto-equip cannot help.
        if (!advisor.CanPlayerEnterMission())
        {
            if (advisor.CanAutoEquip(true))
            {
                if (m_autoEquipButton.IsInteractable())
                {
                    PTUIDialogManager.QueueDialog(m_warnLoadoutWithAutoEquipDialog, PTUIDialogManager.BackgroundMode.Blur);
                }
                else
                {
                    PTUIDialogManager.QueueDialog(m_warnLoadoutManualEquipDialog, PTUIDialogManager.BackgroundMode.Blur);
                }
            }
            else
            {
                PTUIDialogManager.QueueDialog(m_warnLoadoutDialog, PTUIDialogManager.BackgroundMode.Blur);
            }
        }
        else
        {
            UIActions_Missions.GetInstance().EnterMission();
        }
    }

    // =========================================================================
    public void DeployButtonPressed()
    {
        // In normal mode this button returns to the campaign map and sets that screen's back
        // target to Home.
        if (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Deploy)
        {
            TryEnterMission();
        }
        else
        {
            PTUIScreenManager.GoBackToScreen("CampaignMap");
            PTUIScreenManager.GetInstance().SetBackScreen("CampaignMap", "Home");
        }
    }

    // =========================================================================
    public void AutoEquipButtonPressed()
    {
        WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();
        // A true result leads to the already-equipped dialog; its message depends on whether the
        // advisor still reports auto-equip as possible.
        bool alreadyBestEquipped = advisor.AutoEquip();

        if (alreadyBestEquipped)
        {
            if(advisor.CanAutoEquip(true))
            {
                m_warnAlreadyEquippedDialog.SetExtendedMessage(GameText.Get("STRDLG_MISSION_WARNING_BEST_EQUIPPED"));
            }
            else
            {
                m_warnAlreadyEquippedDialog.SetExtendedMessage(GameText.Get("STRDLG_MISSION_WARNING_BEST_EQUIPPED_BUT_NOT_SUFFICIENT"));
            }

            PTUIDialogManager.QueueDialog(m_warnAlreadyEquippedDialog, PTUIDialogManager.BackgroundMode.Blur);
        }
        else
        {
            // Returns to the overview; the explicit Refresh is still needed because
            // OnSlotButtonPressed does nothing when the overview is already showing.
            OnSlotButtonPressed(ItemSlot.None);
            Refresh();
        }
    }

    // =========================================================================
    public void BackButtonPressed()
    {
        PTUIScreenManager.GoBackToPreviousScreen();
    }

    // =========================================================================
    void UpdateHotlinksIfRequired()
    {
        // Only runs while the advisor window is visible, and stops at the first HurryPipeline
        // action with a valid pipeline id.
        if(m_advisorWindow.gameObject.activeSelf)
        {
            WargearAdvisor advisor = FrontEnd.GetInstance().GetWargearAdvisor();

            int actionsCount = advisor.GetNumActions();

            for (int a = 0; a < actionsCount; a++)
            {
                WargearAdvisorAction action = advisor.GetAction(a);

                if (action.GetActionType() == WargearAdvisorActionType.HurryPipeline)
                {
                    int pipelineId = action.GetPipelineOrMission();

                    if (pipelineId >= 0)
                    {
                        // A completed pipeline refreshes the whole advisor and window; otherwise
                        // only the hurry timer text is refreshed.
                        if (GameData.GetInstance().GetCraftingData().GetPipelineCompleted(pipelineId))
                        {
                            advisor.Refresh(true);
                            m_advisorWindow.Refresh();
                        }
                        else
                        {
                            m_advisorWindow.RefreshHurryTimerOnly();
                        }

                        break;
                    }
                }
            }
        }
    }


    // =========================================================================
    /// Carapace Weapon Callout Notification
    // =========================================================================
    private void CarapaceWeaponCallout_OnScreenEnter()
    {
        // Checked on each entry, so the callout can reappear on later visits until its seen flag
        // is saved.
        bool calloutRequired = CarapaceWeaponCallout_CheckIfRequired();
        CarapaceWeaponCallout_SetActive(calloutRequired);
    }

    private void CarapaceWeaponCallout_OnScreenExit()
    {
        CarapaceWeaponCallout_HideAndSaveIfNeeded();
    }

    private void CarapaceWeaponCallout_OnClickCWSlot()
    {
        CarapaceWeaponCallout_HideAndSaveIfNeeded();
    }

    void CarapaceWeaponCallout_HideAndSaveIfNeeded()
    {
        CarapaceWeaponCallout_SetActive(false);

        // The seen flag is saved only if the callout was shown this visit, so leaving without ever
        // seeing it does not mark it seen.
        if(m_carapaceWeaponCalloutShownJustNow)
        {
            InterventionData.ExtraSavedFlags.NewCarapaceWeaponCalloutSeen = true;
        }

        m_carapaceWeaponCalloutShownJustNow = false;
    }

    private bool CarapaceWeaponCallout_CheckIfRequired()
    {
        // The callout is needed when it hasn't been seen yet, the player owns at least one
        // carapace weapon, and the earliest unlock level among the three subtypes is not
        // completed. For example, unlock values 5, 3 and 7 give a minimum of 3, and the callout
        // shows if level 3 is not completed.
        if(InterventionData.ExtraSavedFlags.NewCarapaceWeaponCalloutSeen == false
        && GameData.GetInstance().GetInventory().GetItemListForSlot(ItemSlot.Weapon_Carapace).Count > 0)
        {
            // New carapace weapons have unlocked, and we haven't seen callout yet.
            // ALSO: player has at least one carapace weapon, so we need to tell them about it.
            
            GameData gameData = GameData.GetInstance();

            int unlockRocket = gameData.GetItemSubTypeUnlocked(ItemSubType.RocketLauncher);
            int unlockMissile = gameData.GetItemSubTypeUnlocked(ItemSubType.MissileLauncher);
            int unlockCannon = gameData.GetItemSubTypeUnlocked(ItemSubType.AutoCannon);

            int minLevelReq = Mathf.Min(unlockRocket, unlockMissile, unlockCannon);

            int levelIndex = GameData.GetInstance().GetLevelIndexByID("HH01");
            
            Debug.Log(levelIndex);

            bool carapaceDoneOnce = GameDataUnlocking.GetLevelCompleted(minLevelReq);
            
            if(!carapaceDoneOnce)
            {
                return true;
            }
        }

        return false;
    }
 
    private void CarapaceWeaponCallout_SetActive(bool active)
    {
        // SetActive is called only when the state differs.
        if(m_newCarapaceWeaponCallout.activeSelf != active)
        {
            m_newCarapaceWeaponCallout.SetActive(active);
        }

        if(active)
        {
            // Only set to true here; it is cleared in CarapaceWeaponCallout_HideAndSaveIfNeeded
            // after the seen flag is saved.
            m_carapaceWeaponCalloutShownJustNow = true;
        }
    }
}
