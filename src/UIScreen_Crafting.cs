/*
 * Runs the forge screen, which switches between a crafting layout built around pipelines and an
 * upgrading layout built around a source item list and an upgrades area. Entry state lives in
 * statics set before the screen opens: SetEntryMode chooses the starting mode and asks Enter to
 * run SetUpMode, which picks a pipeline and the display mode once. RefreshAll then turns panels on
 * and off from the mode and the selected pipeline. Most actions, such as mode toggles, drops into
 * crafting slots and scrapping, change game data and call RefreshAll again. Dragging and scrapping
 * pass through a destroy-item checker, which calls back into this screen to finish or cancel.
 */
using UnityEngine;

public class UIScreen_Crafting : UIFrontEndScreen
{
    // ----------------------------------------------
    //  PRIVATE MEMBER FIELDS
    // ----------------------------------------------

    [SerializeField]
    private Crafting_MessageArea m_messageArea;

    [SerializeField]
    private GameObject m_forgingRightPanel;

    [SerializeField]
    private GameObject m_pipesRoot;

    [SerializeField]
    private GameObject m_castRoot;

    [SerializeField]
    private Crafting_LockedPipeline m_lockedPipeline;

    [SerializeField]
    private Crafting_UnlockedPipeline m_unlockedPipeline;

    [SerializeField]
    private Crafting_PipelineSelectionArea m_pipelineSelectionArea;

    [SerializeField]
    private Crafting_SourceArea m_sourceItemsArea;

    [SerializeField]
    private Crafting_UpgradesArea m_upgradesArea;

    [SerializeField]
    private GameObject m_upgradesRoot;

    [SerializeField]
    private PTUIScreenButton m_upgradesToggleButton;

    [SerializeField]
    private UINavButton m_supplyDropButton;

    [SerializeField]
    private PTUIScreenButton m_doneButton;

    [SerializeField]
    private PTTextMeshPro m_upgradesToggleButtonText;

    [SerializeField]
    private PTUIDialogDefinition m_unlockSlotDialogDef;

    [SerializeField]
    private PTUIDialogDefinition m_unlockVIPSlotDialogDef;

    [SerializeField]
    private DestroyItemChecker m_destroyItemChecker;

    [SerializeField]
    private DraggableInventoryItem m_draggableItem;

    [SerializeField]
    private GameObject m_itemDropArea;

    [SerializeField]
    private GameObject m_itemDropAreaTutorialObject;

    [SerializeField]
    private GameObject m_tutorialDragAnimation;


    [SerializeField]
    private PTTextMeshPro m_titleText;

    [SerializeField]
    private PTTextMeshPro m_subtitleText;

    /// <summary>
    /// Mode requested by whoever opened the screen; it is kept across screen instances and is reset
    /// to Normal only when leaving through ClearAndGoBackToPreviousScreen.
    /// </summary>
    static private CraftingScreenMode s_entryMode = CraftingScreenMode.Normal;

    /// <summary>
    /// Set by SetEntryMode; any value other than None makes items of that slot subject to the
    /// mission check in ItemHotlinkedAndMeetsRequirement.
    /// </summary>
    static private ItemSlot s_hotlinkedSlot = ItemSlot.None;

    /// <summary>
    /// Mode currently displayed. SetUpMode derives it from the entry mode, the toggle and go-to
    /// methods change it afterwards, and RefreshAll reads it to choose the layout.
    /// </summary>
    static private CraftingScreenMode s_mode = CraftingScreenMode.Normal;

    /// <summary>
    /// When set, the next Enter runs SetUpMode once and clears the flag; otherwise returning to the
    /// screen keeps the previous pipeline and mode.
    /// </summary>
    static private bool s_restartFlowOnReentry;

    /// <summary>
    /// Crafting quest being pursued, if any; Enter uses its remaining item count for the template
    /// selector counter, and leaving the screen clears it.
    /// </summary>
    static private QuestTypeCrafting s_selectedCraftingQuest;

    /// <summary>
    /// Set in Enter and cleared in Exit, so GetInstance returns null and IsInstanced returns false
    /// whenever the screen is not active.
    /// </summary>
    static private UIScreen_Crafting s_instance = null;

    /// <summary>
    /// Fixes the starting visibility once (drop area hidden, cast root and unlocked pipeline shown)
    /// before RefreshAll adjusts it.
    /// </summary>
    private void Awake()
    {
        m_sourceItemsArea.SetUpReceiver();

        m_itemDropArea.SetActive(false);
        m_castRoot.SetActive(true);
        m_unlockedPipeline.gameObject.SetActive(true);
    }

    static public UIScreen_Crafting GetInstance()
    {
        return s_instance;
    }

    static public bool IsInstanced()
    {
        return s_instance != null;
    }

    /// <summary>
    /// hotlinkedSlot defaults to None, so calling this without a slot also clears any earlier
    /// hotlink.
    /// </summary>
    static public void SetEntryMode(CraftingScreenMode mode, ItemSlot hotlinkedSlot = ItemSlot.None)
    {
        s_entryMode = mode;
        s_restartFlowOnReentry = true;
        s_hotlinkedSlot = hotlinkedSlot;
    }

    /// <summary>
    /// The instance is published first, so GetInstance already returns this screen while the
    /// refreshes below run.
    /// </summary>
    public override void Enter()
    {
        s_instance = this;

        m_sourceItemsArea.Enter();

        WargearTutorialsChecker.UpdateTutorialFlags();

        FrontEnd.GetInstance().GetWargearAdvisor().Activate();

        // Without a quest the counter is 1.
        if (s_selectedCraftingQuest != null)
            m_unlockedPipeline.SetInitiateTemplateSelectorCounter(s_selectedCraftingQuest.GetRemainingItems());
        else
            m_unlockedPipeline.SetInitiateTemplateSelectorCounter(1);

        // SetUpMode must run before RefreshAll, because RefreshAll lays out panels from the mode
        // and pipeline selection that SetUpMode sets.
        if ((s_restartFlowOnReentry))
        {
            SetUpMode();
            s_restartFlowOnReentry = false;
        }

        RefreshAll();

        // Acts only in upgrading mode, after RefreshAll has filled the source list.
        SelectBestUpgradeItemInSourceList();

        m_unlockedPipeline.ClearCraftingCostIsHighFlag();

        // Lets the scrap-worst-items action rerun the intervention checks on this screen.
        UIActions.SetScrapWorstItemsCallback(this.HandleInterventions);
    }

    /// <summary>
    /// Clears the instance and the scrap callback that Enter installed before the base exit runs.
    /// </summary>
    public override void Exit()
    {
        m_sourceItemsArea.Exit();

        s_instance = null;

        UIActions.SetScrapWorstItemsCallback(null);

        base.Exit();
    }

    public static void RestartFlowOnReentry()
    {
        s_restartFlowOnReentry = true;
    }

    /// <summary>
    /// Maps the entry mode to a display mode and a pipeline choice. Normal and Crafting both end in
    /// crafting mode, Upgrading ends in upgrading mode, and any other entry mode leaves s_mode as
    /// it was. For Crafting entry, a pipeline preselected by the wargear advisor wins, with its
    /// target subtype cleared. Failing that, the first free pipeline is aimed at the advisor's
    /// template subtype if crafting is possible; otherwise the first pipeline is selected.
    /// </summary>
    private void SetUpMode()
    {
        if (s_entryMode == CraftingScreenMode.Normal)
        {
            s_mode = CraftingScreenMode.Crafting;
            m_pipelineSelectionArea.SelectAppropriatePipeline();
        }
        else if (s_entryMode == CraftingScreenMode.Crafting)
        {
            var craftingData = GameData.GetInstance().GetCraftingData();
            var wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();

            int preSelectedPipelineIndex = wargearAdvisor.GetPreSelectedPipelineIndex();
            // A negative index means the advisor has no preselection.
            if (preSelectedPipelineIndex >= 0)
            {
                craftingData.SetTargetSubType(preSelectedPipelineIndex, ItemSubType.None);
                craftingData.SetCurrentlySelectedPipeline(preSelectedPipelineIndex);
            }
            else
            {
                var craftingRequired = wargearAdvisor.IsItPossibleToCraftItems();
                if (craftingRequired)
                {
                    var firstFreePipeline = craftingData.GetFirstFreePipeline();
                    craftingData.SetCurrentlySelectedPipeline(firstFreePipeline);
                    craftingData.SetTargetSubType(firstFreePipeline, wargearAdvisor.GetTemplateSubType());

                }
                else
                {
                    m_pipelineSelectionArea.SelectFirstPipeline();
                }
            }

            s_mode = CraftingScreenMode.Crafting;
        }
        else if (s_entryMode == CraftingScreenMode.Upgrading)
        {
            m_pipelineSelectionArea.SelectAppropriatePipeline();
            s_mode = CraftingScreenMode.Upgrading;
        }

        m_pipelineSelectionArea.Refresh();
    }

    /// <summary>
    /// Chooses one of three layouts. Upgrading shows the source list and the upgrades area.
    /// Otherwise, with no crafting possible and no pipeline selected (index -1), only the pipeline
    /// selection and a message show. In every other case a pipeline is selected if needed and shown
    /// as locked or unlocked. HandleInterventions runs first, so the source list's exclusions are
    /// already set when the list is refreshed at the end.
    /// </summary>
    public void RefreshAll()
    {
        var wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
        wargearAdvisor.Refresh(true);

        HandleInterventions();

        //gets complicated
        if (s_mode == CraftingScreenMode.Upgrading)
        {
            m_titleText.text = GameText.Get("STR_UPGRADES");
            m_subtitleText.text = GameText.Get("STR_UPGRADE_DESC");

            m_sourceItemsArea.gameObject.SetActive(true);
            m_pipelineSelectionArea.gameObject.SetActive(false);
            m_forgingRightPanel.SetActive(false);
            m_messageArea.gameObject.SetActive(false);
            m_unlockedPipeline.gameObject.SetActive(false);
            m_lockedPipeline.gameObject.SetActive(false);
            m_pipesRoot.SetActive(false);
            m_castRoot.SetActive(false);
            m_upgradesRoot.gameObject.SetActive(true);
            m_upgradesArea.gameObject.SetActive(true);

            m_upgradesArea.Refresh();

            m_upgradesToggleButtonText.text = GameText.Get("STR_CRAFTING");
        }
        else
        {
            m_titleText.text = GameText.Get("STR_FORGE");
            m_subtitleText.text = GameText.Get("STR_FORGE_DESC");

            m_upgradesRoot.gameObject.SetActive(false);
            m_upgradesArea.gameObject.SetActive(false);
            m_forgingRightPanel.SetActive(true);

            bool craftingRequired = FrontEnd.GetInstance().GetWargearAdvisor().IsItPossibleToCraftItems();

            var craftingData = GameData.GetInstance().GetCraftingData();
            int currentlySelectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();

            if (!craftingRequired && currentlySelectedPipelineIndex == -1)
            {
                // mission requires no crafting, show the pipeline selection and message

                m_sourceItemsArea.gameObject.SetActive(false);
                m_pipelineSelectionArea.gameObject.SetActive(true);
                m_messageArea.gameObject.SetActive(true);
                m_unlockedPipeline.gameObject.SetActive(false);
                m_lockedPipeline.gameObject.SetActive(false);
                m_pipesRoot.SetActive(false);
                m_castRoot.SetActive(false);

                m_messageArea.Refresh();

                m_upgradesToggleButtonText.text = GameText.Get("STR_UPGRADES");

                m_pipelineSelectionArea.Refresh();

            }
            else
            {
                // Reached when crafting is possible but nothing is selected; the index is read
                // again because the selection area changes it.
                if (currentlySelectedPipelineIndex == -1)
                {
                    m_pipelineSelectionArea.SelectAppropriatePipeline();
                    currentlySelectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
                }
                var subType = craftingData.GetTargetSubType(currentlySelectedPipelineIndex);
                // The source list appears only for an idle pipeline that has a target subtype.
                // With no target, or a pipeline already running or finished, the pipeline
                // selection is shown instead.
                if (subType == ItemSubType.None || craftingData.GetCurrentlySelectedPipeline().IsInProgress() || craftingData.GetCurrentlySelectedPipeline().Completed())
                {
                    m_pipelineSelectionArea.gameObject.SetActive(true);
                    m_sourceItemsArea.gameObject.SetActive(false);
                    m_pipelineSelectionArea.Refresh();
                }
                else
                {
                    m_pipelineSelectionArea.gameObject.SetActive(false);
                    m_sourceItemsArea.gameObject.SetActive(true);
                }

                m_messageArea.gameObject.SetActive(false);
                m_castRoot.SetActive(true);

                if (craftingData.IsPipelineUnlocked(currentlySelectedPipelineIndex))
                {
                    m_lockedPipeline.gameObject.SetActive(false);
                    m_unlockedPipeline.gameObject.SetActive(true);
                    m_unlockedPipeline.Refresh();
                }
                else
                {
                    m_pipesRoot.SetActive(true);
                    m_unlockedPipeline.gameObject.SetActive(false);
                    m_lockedPipeline.gameObject.SetActive(true);
                    m_lockedPipeline.Refresh();
                }

                m_upgradesToggleButtonText.text = GameText.Get("STR_UPGRADES");
            }
        }

        // activeSelf reflects the layout just chosen above, so a hidden list is not refreshed.
        if (m_sourceItemsArea.gameObject.activeSelf)
        {
            m_sourceItemsArea.Refresh(s_mode);
        }

        PTInterventionSystem.Refresh();
    }


    /// <summary>
    /// Sets button availability and list exclusions from tutorial progress. After the tutorial, the
    /// supply drop depends on full crafting, its semi-interactive state depends on the inventory
    /// not reaching the super-hard limit, and upgrades depend on the feature unlock. During the
    /// tutorial all four buttons are disabled and the exclusions become 3 with the flag set. The
    /// supply drop availability check near the end overrides both cases.
    /// </summary>
    private void HandleInterventions()
    {
        bool tutorialComplete = WargearTutorialsChecker.IsCraftingTutorialComplete();

        if (tutorialComplete)
        {
            bool fullCraftingAvailable = GameDataUnlocking.IsFullCraftingAvailable();

            m_supplyDropButton.SetInteractable(fullCraftingAvailable);
            m_doneButton.SetInteractable(true);

            m_sourceItemsArea.SetListExclusions(fullCraftingAvailable ? int.MaxValue : 0, false);

            bool hardLimit = GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus(Inventory.LimitStatus.SuperHard);
            m_supplyDropButton.SetSemiInteractible(!hardLimit);

            bool upgradingUnlocked = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.CraftingUpgrade);
            m_upgradesToggleButton.SetInteractable(upgradingUnlocked);
        }
        else
        {
            m_sourceItemsArea.SetListExclusions(3, true);
            m_supplyDropButton.SetInteractable(false);
            m_supplyDropButton.SetSemiInteractible(false);
            m_upgradesToggleButton.SetInteractable(false);
            m_doneButton.SetInteractable(false);
        }


        // The drag hint is always hidden first and shown again below only when it still applies.
        if (m_tutorialDragAnimation.activeSelf)
            m_tutorialDragAnimation.SetActive(false);

        // show drag animation for first helm only
        if (!tutorialComplete)
        { 
            var craftingData = GameData.GetInstance().GetCraftingData();
            int currentlySelectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
            if (currentlySelectedPipelineIndex != -1)
            { 
                // Example: with 0 or 1 filled slots in the selected pipeline the hint shows, and
                // from 2 on it stays hidden. No selected pipeline (-1) also keeps it hidden.
                if(craftingData.GetNumFilledCraftingSlots(currentlySelectedPipelineIndex)<2)
                    m_tutorialDragAnimation.SetActive(true);
            } 
        }

        if (!SupplyDrop.IsSupplyDropAvailable())
        {
            m_supplyDropButton.SetInteractable(false);
            m_supplyDropButton.SetSemiInteractible(false);
        }

        WargearDatabase.GetInstance().UpdateItemSubTypeUnlocking(!tutorialComplete);
    }

    public void SkipCrafting(int pipelineIndex)
    {
        m_unlockedPipeline.SkipCrafting(pipelineIndex);
    }

    /// <summary>
    /// Forces crafting mode, then aims the pipeline at the subtype and selects it before RefreshAll
    /// lays out from that selection.
    /// </summary>
    public void GoToPipeline(int pipelineIndex, ItemSubType subType)
    {
        s_mode = CraftingScreenMode.Crafting;

        GameData.GetInstance().GetCraftingData().SetTargetSubType(pipelineIndex, subType);
        GameData.GetInstance().GetCraftingData().SetCurrentlySelectedPipeline(pipelineIndex);

        RefreshAll();
    }

    /// <summary>
    /// Switches to upgrading mode and rebuilds the layout.
    /// </summary>
    public void GoToUpgrading(ItemSubType subType, int gearScore)
    {
        s_mode = CraftingScreenMode.Upgrading;
        RefreshAll();
    }

    /// <summary>
    /// The selection is passed to the upgrades area only in upgrading mode.
    /// </summary>
    public void OnItemSelected(InventoryItemListEntry entry)
    {
        var item = entry.GetItem();
        if (s_mode == CraftingScreenMode.Upgrading)
        {
            m_upgradesArea.SelectItem(item);
        }
    }

    /// <summary>
    /// The early destroy-item check may refuse the drag, in which case the entry's button is made
    /// interactive again. The check also receives EndPutItemIntoCraftingSlot to call when its flow
    /// ends. On success the dragged copy and the drop area appear, with the tutorial marker shown
    /// only while the crafting tutorial is unfinished.
    /// </summary>
    public void OnItemDragStart(InventoryItemListEntry entry)
    {
        // destroy item checker
        bool draggingAllowed = m_destroyItemChecker.EarlyCheck(DestroyItemChecker.Mode.Crafting, entry, this.EndPutItemIntoCraftingSlot);
        if (draggingAllowed)
        {
            m_draggableItem.Show(entry, false);
            m_itemDropArea.SetActive(true);
            m_itemDropAreaTutorialObject.SetActive(!WargearTutorialsChecker.IsCraftingTutorialComplete());
        }
        else
        {
            entry.MainButton.SetInteractable(true);
        }
    }

    public void OnItemPutInCraftingSlot(InventoryItemListEntry entry)
    {
        // The late check gets PutItemIntoCraftingSlot to continue with and
        // EndPutItemIntoCraftingSlot to finish.
        m_destroyItemChecker.LateCheck(DestroyItemChecker.Mode.Crafting, entry, this.PutItemIntoCraftingSlot, this.EndPutItemIntoCraftingSlot);
    }

    public void OnItemDragEnd(InventoryItemListEntry entry)
    {
        m_itemDropArea.SetActive(false);
    }

    /// <summary>
    /// Does nothing unless the selected pipeline has a target subtype. An equipped item can be used
    /// only if the inventory finds a replacement, searched with the pipeline's slot items passed
    /// in. That replacement is equipped first, and if none exists the item stays where it is. After
    /// placement the layout is refreshed before the cost check runs.
    /// </summary>
    public void PutItemIntoCraftingSlot(InventoryItemListEntry entry)
    {
        var item = entry.GetItem();

        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int currentlySelectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();

        var targetSubType = GameData.GetInstance().GetCraftingData().GetTargetSubType(currentlySelectedPipelineIndex);
        if (targetSubType != ItemSubType.None)
        {
            // if dragging out of the equipped inventory, need to find a replacement that satisfies the new crafting selection
            bool successful = true;

            if (item.IsEquipped())
            {
                var replacementItem = GameData.GetInstance().GetInventory().FindBestReplacementItem(item, craftingData.GetAllSlotItems());
                if (replacementItem == null)
                {
                    successful = false;
                }
                else
                {
                    GameData.GetInstance().GetInventory().EquipItemAndRefreshKnight(replacementItem);
                }
            }

            if (successful)
            {
                m_unlockedPipeline.PutItemInNextAvailableCraftingSlot(item);

                RefreshAll();

                m_unlockedPipeline.CheckCraftingCostIsHigh();
            }
        }
    }

    /// <summary>
    /// Called at the end of the drag and late-check flows to restore the list's scrolling.
    /// </summary>
    public void EndPutItemIntoCraftingSlot(InventoryItemListEntry entry)
    {
        m_sourceItemsArea.RestoreItemListScrolling();
    }

    public void ShowSlotUnlockDialog(int slotIndex)
    {
        // The same FL value is used two ways. For a VIP slot it is appended to the title key (2
        // gives STR_VIP_TITLE_2) and that title is formatted into the message; otherwise it is
        // formatted straight into the message.
        if (CoreValues.Get().CrSlots[slotIndex].VIP)
        {
            var vipModeName = GameText.Get("STR_VIP_TITLE_" + CoreValues.Get().CrSlots[slotIndex].FL);
            var message = string.Format(GameText.Get("STRDLG_CRAFTING_SLOT_AT_VIP"), vipModeName);
            m_unlockVIPSlotDialogDef.SetExtendedMessage(message);
            PTUIDialogManager.QueueDialog(m_unlockVIPSlotDialogDef, PTUIDialogManager.BackgroundMode.Blur, 0f);
        }
        else
        {
            var numIngotsToUnlock = CoreValues.Get().CrSlots[slotIndex].FL;
            var message = string.Format(GameText.Get("STRDLG_CRAFTING_SLOT_AT_X"), numIngotsToUnlock);
            m_unlockSlotDialogDef.SetExtendedMessage(message);
            PTUIDialogManager.QueueDialog(m_unlockSlotDialogDef, PTUIDialogManager.BackgroundMode.Blur, 0f);
        }
    }

    private void AddSpecialItemForFirstVisit()
    {
        // The player flag makes this a one-time grant: the named helm is generated and added, then
        // the flag is set so later calls do nothing.
        if (!GameData.GetInstance().GetPlayerData().GetDoneCrafting())
        {
            InventoryItem firstHelm = GameData.GetInstance().GetItemGenerator().GenerateNamedItem("default_helm", 1, true);
            GameData.GetInstance().GetInventory().AddItem(firstHelm);

            GameData.GetInstance().GetPlayerData().SetDoneCrafting();
        }
    }

    //Clicked the buttons (UPGRADE/FORGE) in the top left
    public void ToggleMode()
    {
        // Flips between the two modes; any mode other than Upgrading, Normal included, becomes
        // Upgrading.
        if (s_mode == CraftingScreenMode.Upgrading)
        {
            s_mode = CraftingScreenMode.Crafting;
        }
        else
        {
            s_mode = CraftingScreenMode.Upgrading;
        }

        RefreshAll();
        // Runs after RefreshAll so the source list is current; it selects only in upgrading mode.
        SelectBestUpgradeItemInSourceList();
    }

    public void UpgradingChanged(bool selectDefaultItem)
    {
        // The default item is chosen before the refresh, so the refresh already shows it.
        if (selectDefaultItem)
        {
            SelectBestUpgradeItemInSourceList();
        }

        RefreshAll();
    }

    /// <summary>
    /// The advisor's choice is selected in the source list; nothing happens in crafting mode.
    /// </summary>
    private void SelectBestUpgradeItemInSourceList()
    {
        if (s_mode == CraftingScreenMode.Upgrading)
        {
            // select the lowest scored item so effects are displayed
            InventoryItem bestOption = FrontEnd.GetInstance().GetWargearAdvisor().GetBestUpgradeOption();
            m_sourceItemsArea.SelectItem(bestOption);
        }
    }

    // Go back from forging screen...
    public void GoBack()
    {
        // In crafting mode, a pipeline that has a target but has neither started nor finished is
        // cleared and the screen stays open, so the first back press undoes the target choice.
        // This is skipped when the screen was opened in Crafting entry mode. Every other case
        // leaves the screen.
        if (s_mode == CraftingScreenMode.Crafting) 
        {
            GameDataCraftingPipeline pipeline = GameData.GetInstance().GetCraftingData().GetCurrentlySelectedPipeline();
            if (pipeline != null && pipeline.GetTargetSubType() != ItemSubType.None &&
                pipeline.IsInProgress() == false && pipeline.Completed() == false &&
                s_entryMode != CraftingScreenMode.Crafting)

            {
                pipeline.Clear(true);
                RefreshAll();
            }
            else
            {
                ClearAndGoBackToPreviousScreen();
            }
        }
        else
            ClearAndGoBackToPreviousScreen();

    }

    public void ClearAndGoBackToPreviousScreen()
    {
        // Resets the static entry state, so a later open that skips SetEntryMode starts in Normal
        // with no hotlink.
        s_entryMode = CraftingScreenMode.Normal;
        s_hotlinkedSlot = ItemSlot.None;

        WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
        wargearAdvisor.ChangeCurrentRequirement(ItemSlot.None, false);

        // Pipelines not in use are cleared before navigating away.
        GameData.GetInstance().GetCraftingData().ClearInactivePipelines();
        UIActions.GetInstance().GoToPreviousScreen();

        s_selectedCraftingQuest = null;
    }

    public void SetMode(CraftingScreenMode mode)
    {
        s_mode = mode;
    }

    public CraftingScreenMode GetMode()
    {
        return s_mode;
    }

    public bool HasHotlinked() { return s_hotlinkedSlot != ItemSlot.None; }

    //Hotlinked items are assessed against mission requirements
    public bool ItemHotlinkedAndMeetsRequirement(InventoryItem item)
    {
        // Returns true only for a non-null item of the hotlinked slot that is either equipped or
        // covered by an advisor requirement for that slot. The advisor assesses the item and the
        // item's own result flag is returned; all other cases return false.
        if (item != null && HasHotlinked() && s_hotlinkedSlot == item.GetSlot())
        {
            WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
            if (item.IsEquipped() || wargearAdvisor.DoesRequirementExistForSlot(item.GetSlot()))
            {
                wargearAdvisor.AssessItemForMissionEntry(item);
                return item.GetSatisfiesMissionEntryConditions();
            }
        }
        return false;
    }

    /// <summary>
    /// If the early check refuses, the list's scrap state is ended at once; otherwise the checker's
    /// flow continues, with EndScrapItem as its finishing call.
    /// </summary>
    public void OnItemScrapStart(InventoryItemListEntry itemListEntry)
    {
        bool allowScrapping = m_destroyItemChecker.EarlyCheck(DestroyItemChecker.Mode.Scrapping, itemListEntry, this.EndScrapItem);
        if (!allowScrapping)
        {
            m_sourceItemsArea.EndScrapItem(itemListEntry);
        }
    }

    /// <summary>
    /// The late check runs ScrapItem when it goes ahead. In upgrading mode the default selection is
    /// chosen again and the layout refreshed. If the scrapped item was still the selected one, the
    /// upgrades area loses its selection; otherwise the source list and the upgrades area are
    /// refreshed here.
    /// </summary>
    public void OnItemScrapped(InventoryItemListEntry itemListEntry)
    {
        // do flow for scrapping equipped item

        bool allowScrapping = m_destroyItemChecker.LateCheck(DestroyItemChecker.Mode.Scrapping, itemListEntry, this.ScrapItem, this.EndScrapItem);

        if (allowScrapping)
        {
            if (s_mode == CraftingScreenMode.Upgrading)
            {
                UpgradingChanged(true);

                // selected item may be one we've just scrapped
                if (m_sourceItemsArea.IsItemSelected(itemListEntry.GetItem()))
                {
                    m_upgradesArea.SelectItem(null);
                    m_upgradesArea.Refresh();
                }
                else
                {
                    // source item refreshed when new item selected, else we do it here
                    m_sourceItemsArea.Refresh(CraftingScreenMode.Upgrading);
                    m_upgradesArea.Refresh();
                }
            }
        }
    }

    /// <summary>
    /// The save is requested straight after the scrap, before the list's scrap state ends, 15
    /// soft-currency pieces spew at the mouse and the layout is rebuilt.
    /// </summary>
    public void ScrapItem(InventoryItemListEntry itemListEntry)
    {
        var item = itemListEntry.GetItem();

        UIActions.GetInstance().ScrapItem(item);
        GameData.GetInstance().RequestSaveGame();

        m_sourceItemsArea.EndScrapItem(itemListEntry);

        UICurrencySpew.GetInstance().SpewAtMousePos(ECurrencyType.Soft, true, 15);

        RefreshAll();
    }

    public void EndScrapItem(InventoryItemListEntry entry)
    {
        m_sourceItemsArea.EndScrapItem(entry);
    }

    /// <summary>
    /// Read on the next Enter and cleared again by ClearAndGoBackToPreviousScreen.
    /// </summary>
    public static void SetDoingQuestCrafting(QuestTypeCrafting quest)
    {
        s_selectedCraftingQuest = quest;
    }

    public bool InventoryListContainsOneOrMoreItems()
    {
        return m_sourceItemsArea.LastItemCount > 0; 
    }
}
