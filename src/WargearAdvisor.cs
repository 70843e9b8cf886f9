using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Advises on gear for the selected mission challenge: which equipped items fail its entry
/// conditions, whether the player can enter, and which actions to suggest. State is recomputed by
/// Activate and Refresh, and the getters only return what the last evaluation cached.
/// </summary>
public class WargearAdvisor
{
    //setup
    private List<WargearAdvisorEvaluation> m_evaluations;

    /// <summary>
    /// The slots that entry conditions are checked against. AssessItemsForMissionEntry sizes an
    /// array as this length plus one and indexes it by slot enum value, so each slot's value must
    /// stay at most this length.
    /// </summary>
    private static ItemSlot[] s_slotsToCheck = {ItemSlot.Weapon_Cannon, ItemSlot.Weapon_Gun, ItemSlot.Weapon_Carapace, ItemSlot.Weapon_Melee, ItemSlot.Helm, ItemSlot.Carapace, ItemSlot.Pauldrons, ItemSlot.Chest, ItemSlot.Legs, ItemSlot.Shield};

    /// <summary>
    /// One entry per ItemSubType, indexed by its enum value. A null entry means the mission has no
    /// condition for that sub type.
    /// </summary>
    ItemSlotCondition[] m_subTypeConditions;

    List<WargearAdvisorAction> m_suggestedActions;

    private ItemSubType m_templateSubType = ItemSubType.None;
	
	/// <summary>
	/// Set this to UIActions_Wargear.PIPELINE_TAB_* values.
	/// -1: Predefined pipeline not specified.
	/// </summary>
    private int m_preSelectedPipelineIndex = -1;

    //state vars
    private bool m_active;
    private bool m_conditionsExist;
    /// <summary>
    /// Index into m_evaluations for the requirement being shown, or -1 when none is selected.
    /// </summary>
    private int m_currentEvaluation;

    private InventoryItem m_bestUpgradeOption;
    private bool m_playerCanEnterMission;
    private bool m_craftingCostHighAdvised = false;

    /// <summary>
    /// m_cachedCost, m_cachedItem and m_cachedNumUpgrades are written together by
    /// DetermineBestUpgradeOption and reset together by ClearBestUpgradeOption.
    /// </summary>
    private int m_cachedCost;
    private InventoryItem m_cachedItem;
    private int m_cachedNumUpgrades;

    private ItemSlot m_templateSlotFilter;

    //tidy up
    private InventoryItem m_lowestGearScoreEquippedItem;
    /// <summary>
    /// Set by AssessItemsForMissionEntry to the first slot that has an upgradeable item and no item
    /// that already qualifies. It stays None when no such slot exists.
    /// </summary>
    private ItemSlot m_slotWhichCanBeUpgradedToUnlockMission;

    public WargearAdvisor()
    {
        // The array is sized by the NumSubTypes sentinel, so every real sub type can index it
        // directly.
        m_subTypeConditions = new ItemSlotCondition[(int)ItemSubType.NumSubTypes];
        m_evaluations = new List<WargearAdvisorEvaluation>();
        m_currentEvaluation = -1;
        m_suggestedActions = new List<WargearAdvisorAction>();
    }

    /// <summary>
    /// Activate the advisor. This will cause it to make its analysis based on the current mission and active items.
    /// </summary>
    public void Activate()
    {
        GameDataLevelEntryConditions missionEntryConditions = null;

        // A negative mission or challenge index means nothing is selected. In that case the
        // conditions are cleared, and the advisor behaves as if the mission has no requirements.
        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
        int challengeIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();

        if (missionIndex >= 0 && challengeIndex >= 0)
        {
            GameDataChallenge selectedChallenge = GameData.GetInstance().GetLevel(missionIndex).GetChallenge(challengeIndex);

            missionEntryConditions = selectedChallenge.GetEntryConditions();
        }

        // This sets m_conditionsExist, which decides whether Refresh assesses items against the
        // mission or clears the requirements.
        UpdateSubTypeConditions(missionEntryConditions);

        m_active = true;

        m_craftingCostHighAdvised = false;
    }

    /// <summary>
    /// Refresh the conditional substitution using the current wargear and/or mission entry conditions
    /// </summary>
    public void Refresh(bool evaluateActions=false)
    {
        if (m_conditionsExist)
        {
            // Order matters here. AssessItemsForMissionEntry stores the satisfies flag on each
            // item, and UpdateCanPlayerEnterMission reads that flag back from the equipped items.
            AssessItemsForMissionEntry();
            UpdateCanPlayerEnterMission();
            EvaluateRequirements();
        }
        else
        {
            // With no conditions, m_playerCanEnterMission and the per-item flags keep whatever
            // values the last assessment left.
            ClearRequirements();
        }

        DetermineLowestGearScoreEquippedItem();

        if (evaluateActions)
            EvaluatePossibleActions();
    }

    /// <summary>
    /// Deactivates the advisor. It is no longer maintaining knowledge of missions or active items.
    /// </summary>
    public void Deactivate()
    {
        // Passing null clears every sub type condition, so m_conditionsExist becomes false and the
        // next Refresh clears the requirements.
        UpdateSubTypeConditions(null);

        m_active = false;
		
		m_preSelectedPipelineIndex = -1;
    }

    /// <summary>
    /// Updates the sub type conditions of the advisor. These conditions represent the current requirements
    /// for a mission. It is an illegal state to have the advisor active but no mission selected!
    /// </summary>
    private void UpdateSubTypeConditions(GameDataLevelEntryConditions missionEntryConditions)
    {
        // m_conditionsExist is set inside the loop, so it becomes true only when NumSubTypes is
        // above zero. The entries that get copied may still be null.
        m_conditionsExist = false;

        //if there is a valid challenge selected.
        if (missionEntryConditions != null)
        {
            for (int i = 0; i < (int)ItemSubType.NumSubTypes; ++i)
            {
                m_subTypeConditions[i] = missionEntryConditions.GetSubTypeCondition((ItemSubType)i);
                m_conditionsExist = true;
            }
        }
        else //else clear down all the conditions.
        {
            for (int i = 0; i < (int)ItemSubType.NumSubTypes; ++i)
            {
                m_subTypeConditions[i] = null;
            }
        }
    }

    /// <summary>
    /// Assessing the players inventory vs. the mission entry conditions allows us to determine what equipment
    /// slots we need to upgrade/replace to enter the mission. Call this when either the inventory or the mission
    /// conditions change (including logging in).
    /// </summary>
    private void EvaluateRequirements()
    {
        WargearAdvisorEvaluation evaluation = null;
        InventoryItem previouslySelectedItem = null;

        // cache off the previously selected one so can restore later, to stop
        // one being selected after Refresh called
        if ((m_currentEvaluation >= 0) && (m_currentEvaluation < m_evaluations.Count))
        {
            evaluation = m_evaluations[m_currentEvaluation];
            if (evaluation != null )
            {
                previouslySelectedItem = evaluation.GetItem();
            }
        }

        //reset the evaluation
        m_evaluations.Clear();

        List<InventoryItem> equippedItems = GameData.GetInstance().GetInventory().GetEquippedItems();
        for(int i=0; i<equippedItems.Count; ++i)
        {
            InventoryItem item = equippedItems[i];

            // Only equipped items that fail their sub type's gear score become evaluations. Null
            // entries are skipped because the equipped list may hold empty slots.
            if (item != null && !DoesItemPassSlotRequirement(item))
            {
                evaluation = new WargearAdvisorEvaluation(item, GetLowestSlotCondition(item.GetSlot()));
                m_evaluations.Add(evaluation);
            }
        }

        // restore the previously selected item if it is still there after evaluation
        if (m_currentEvaluation >= 0)
        {
            m_currentEvaluation = m_evaluations.FindIndex(x => x.GetItem() == previouslySelectedItem);
        }
    }

    /// <summary>
    /// Clear the evaluations so that the advisor knows it has met all requirements.
    /// </summary>
    private void ClearRequirements()
    {
        m_evaluations.Clear();
    }

    /// <summary>
    /// Change the current requirement being displayed by the advisor.
    /// </summary>
    /// <param name="requirementIndex">The index of the evaluation requirement.</param>
    public void ChangeCurrentRequirement(int requirementIndex, bool evaluateActions=true)
    {
        // requirementIndex is not range checked, so an index outside m_evaluations throws.
        m_currentEvaluation = requirementIndex;
        m_templateSubType = m_evaluations[requirementIndex].GetCondition().m_subType;
        m_templateSlotFilter = m_evaluations[requirementIndex].GetCondition().m_slot;
        if(evaluateActions)
            EvaluatePossibleActions();
    }

    /// <summary>
    /// Change the current requirement being displayed by the advisor.
    /// </summary>
    /// <param name="slot">The slot the requirement is for. If some items exist for that slot they will also be factored into the possible player actions.</param>
    public void ChangeCurrentRequirement(ItemSlot slot, bool evaluateActions=true)
    {
        if (slot == ItemSlot.None)
        {
            m_currentEvaluation = -1;
        }
        else
        {
            // Evaluations are matched on the equipped item's slot, not on the condition's slot.
            m_currentEvaluation = m_evaluations.FindIndex(x => x.GetItem().GetSlot()==slot);
        }

        // When the slot has no failing item, the template falls back to the equipped item's sub
        // type and the slot filter is cleared.
        if (m_currentEvaluation < 0)
        {
            m_currentEvaluation = -1;
            m_templateSubType = ItemSubType.None;
            if (slot != ItemSlot.None)
            {
                InventoryItem item = GameData.GetInstance().GetInventory().GetEquippedItem(slot);
                if (item != null)
                    m_templateSubType = item.GetSubType();
            }
            m_templateSlotFilter = ItemSlot.None;
        }
        else
        {
            m_templateSubType = m_evaluations[m_currentEvaluation].GetCondition().m_subType;
            m_templateSlotFilter = m_evaluations[m_currentEvaluation].GetCondition().m_slot;
        }

        if (evaluateActions)
            EvaluatePossibleActions();
    }

    /// <summary>
    /// Determines the lowest gear score item amongst those that are currently equipped. For efficiency.
    /// </summary>
    private void DetermineLowestGearScoreEquippedItem()
    {
        m_lowestGearScoreEquippedItem = GameData.GetInstance().GetInventory().GetWorstEquippedItem();
    }

    /// <summary>
    /// Determine the actions which can be performed to meet the entry requirements for the mission.
    /// In the event there are no actions, we should tell the player that the mission cannot be entered.
    /// In all cases we should calculate the best action to perform.
    /// </summary>
    private void EvaluatePossibleActions_WargearScreen()
    {
        GameData gameData = GameData.GetInstance();
        GameDataCrafting craftingData = gameData.GetCraftingData();

        //If this gets changed to false - subsequent checks are no longer done
        bool addMoreActions = true;

        m_suggestedActions.Clear();

        // Actions are built only while a requirement is selected. Otherwise the cached upgrade
        // option is cleared so that stale values are not shown.
        if (m_conditionsExist && m_evaluations.Count > 0 && m_currentEvaluation >= 0)
        {
            MonoBehaviour.print("Advisor redoing actions!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");

            ItemSlot targetSlot = m_evaluations[m_currentEvaluation].GetItem().GetSlot();
            ItemSlotCondition reqItem = m_evaluations[m_currentEvaluation].GetCondition();
            ItemSubType targetSubType = reqItem.m_subType;
            int targetGearScore = reqItem.m_gearScore;

            //We do the upgrade check first because its likely the cheapest way
            //that the player can enter the mission.

            // determine the best upgrade option for this evaluation for use by multiple actions
            DetermineBestUpgradeOption(targetSlot);

            // The checks run in priority order: collect a finished item, then hurry one in
            // progress, then upgrade, then craft. A check that adds an action clears
            // addMoreActions, which skips the ones after it.
            CheckAndAddCompletedPipelineAction(craftingData, targetSlot, ref addMoreActions);

            if (addMoreActions)
                CheckAndAddHurryAction(craftingData, targetSlot, ref addMoreActions);

            if (addMoreActions)
            {
                CheckAndAddUpgradeAction(targetSlot, ref addMoreActions);

                //Squash the check of whether more actions can be added as the
                //player will be given the crafting option no matter what, they
                //just might not be able to craft yet.
                CheckAndAddCraftingAction(craftingData, targetSubType, targetGearScore, ref addMoreActions, true);
            }
        }
        else
        {
            ClearBestUpgradeOption();
        }
    }

    private void EvaluatePossibleActions_CraftingVersion()
    {
        //If this gets changed to false - subsequent checks are no longer done
        bool addMoreActions = true;

        m_suggestedActions.Clear();

        // The supply drop is offered only while the inventory is under its SuperHard limit. It
        // does not change addMoreActions, so the chapter and map suggestions still follow it.
        bool inventoryCapSpace = CheckInventoryCapNotReached();

        if (inventoryCapSpace)
        {
            CheckAndAddSupplyDropAction();    
        }

        CheckAndAddViewNextLockedChapter(ref addMoreActions);

        if (addMoreActions)
        {
            CheckAndAddVisitCampaignMapActions(ref addMoreActions);
        }
    }

    private void EvaluatePossibleActions()
    {
        // The crafting screen gets its own set of suggestions. Every other context uses the
        // wargear flow.
        if (!UIScreen_Crafting.IsInstanced())
        {
            EvaluatePossibleActions_WargearScreen();
        }
        else
        {
            EvaluatePossibleActions_CraftingVersion();
        }
    }

    /// <summary>
    /// Actual suggestion: Equipping available item.
    /// </summary>
    /// <param name="targetSlot"></param>
    /// <param name="addMoreActions"></param>
    private void CheckItemCanBeEquipped(ItemSlot targetSlot, ItemSubType targetSubType, int targetGearScore, ref bool addMoreActions)
    {
        InventoryItem item = GetBestEquippableItemThatMeetsRequirements(targetSlot);

        if (item != null)
        {
            WargearAdvisorAction action = new WargearAdvisorAction();
            action.SetActionType(WargearAdvisorActionType.EquipItem);
            action.SetItem(item);
            m_suggestedActions.Add(action);

            addMoreActions = false;
        }
    }

    /// <summary>
    /// Actual suggestion: Collecting item from completed pipeline.
    /// </summary>
    /// <param name="targetSlot"></param>
    /// <param name="addMoreActions"></param>
    private void CheckAndAddCompletedPipelineAction(GameDataCrafting craftingData, ItemSlot targetSlot, ref bool addMoreActions)
    {
        List<ItemSlotCondition> conditions = new List<ItemSlotCondition>();
        for (int i = 0; i < m_subTypeConditions.Length; ++i)
        {
            if (m_subTypeConditions[i] != null)
            {
                if (m_subTypeConditions[i].m_slot == targetSlot)
                {
                    conditions.Add(m_subTypeConditions[i]);
                }
            }
        }
        // The conditions are sorted by gear score, highest first. For example, scores 30, 50 and
        // 40 are tried as 50, 40, 30, so the completed item with the highest qualifying score is
        // preferred. Integer subtraction is used as the comparer, which assumes the scores are far
        // from int limits.
        conditions.Sort((x, y) => y.m_gearScore - x.m_gearScore);

        for (int i = 0; i < conditions.Count; ++i)
        {
            ItemSubType targetSubType = conditions[i].m_subType;
            int targetGearScore = conditions[i].m_gearScore;

            WargearAdvisorAction action = null;

            // A return of -1 means no completed pipeline holds an item of this sub type that
            // reaches the score.
            int pipelineIndex = craftingData.FindPipelineWithCompletedItem(targetSubType, targetGearScore);

            if (pipelineIndex != -1)
            {
                InventoryItem item = craftingData.GetPipelineItem(pipelineIndex);

                action = new WargearAdvisorAction();
                action.SetItem(item);
                action.SetPipelineOrMission(pipelineIndex);
                action.SetActionType(WargearAdvisorActionType.CollectItem);
                m_suggestedActions.Add(action);

                addMoreActions = false;
                // At most one collect action is added.
                break;
            }
        }
    }

    /// <summary>
    /// Actual suggestion: Upgrading item.
    /// </summary>
    /// <param name="targetSlot"></param>
    /// <param name="addMoreActions"></param>
    private void CheckAndAddUpgradeAction(ItemSlot targetSlot, ref bool addMoreActions)
    {
        //Only add upgrade if this game supports it.
        bool craftingUpgradeFeatureUnlocked = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.CraftingUpgrade);
        if (craftingUpgradeFeatureUnlocked)
        {
            WargearAdvisorAction action = null;

            InventoryItem upgradeOption = GetBestUpgradeOption();

            if (upgradeOption != null)
            {
                action = new WargearAdvisorAction();
                action.SetActionType(WargearAdvisorActionType.UpgradeItem);
                action.SetItem(upgradeOption);
                // The target is the gear score after the cached number of upgrades, not the
                // condition's threshold.
                action.SetTargetGearScore(GetBestUpgradeOptionGearScore()); //This is the overriden Gear Score - used in UpgradeItem Strings
                m_suggestedActions.Add(action);

                addMoreActions = false;
            }
        }
    }

    /// <summary>
    /// Actual Suggestion: Crafting!
    /// </summary>
    /// <param name="targetSubType"></param>
    /// <param name="addMoreActions"></param>
    private void CheckAndAddCraftingAction(GameDataCrafting craftingData, ItemSubType targetSubType, int targetGearScore, ref bool addMoreActions, bool addEvenIfCraftingNotPossible)
    {
        if (IsItPossibleToCraftItems() || addEvenIfCraftingNotPossible)
        {
            // This can be negative when no pipeline is free, because the action is also added when
            // crafting is not possible.
            int freePipelineID = craftingData.GetFirstFreePipeline();

            WargearAdvisorAction action = new WargearAdvisorAction();
            action.SetTargetGearScore(targetGearScore);
            action.SetTargetSubType(targetSubType);
            action.SetPipelineOrMission(freePipelineID);
            action.SetActionType(WargearAdvisorActionType.CraftNewItem);
            m_suggestedActions.Add(action);

            addMoreActions = false;
        }
    }

    /// <summary>
    /// Actual Suggestion: Hurry a pipeline that is in progress.
    /// </summary>
    /// <param name="targetSubType"></param>
    /// <param name="addMoreActions"></param>
    private void CheckAndAddHurryAction(GameDataCrafting craftingData, ItemSlot targetSlot, ref bool addMoreActions)
    {
        List<int> availablePipelines = new List<int>();
        // The array is indexed by pipeline index, so it assumes pipeline indices 0 to 3. A larger
        // index throws.
        int[] hurryCosts = new int[4];
        for (int i = 0; i < m_subTypeConditions.Length; ++i)
        {
            if (m_subTypeConditions[i] != null)
            {
                if (m_subTypeConditions[i].m_slot == targetSlot)
                {
                    int pipelineIndex = craftingData.FindInProgressPipelineWithItem(m_subTypeConditions[i].m_subType, m_subTypeConditions[i].m_gearScore);
                    if (pipelineIndex != -1)
                    {
                        // If several conditions map to the same pipeline, that index is added more
                        // than once. This is harmless, because only the cheapest pipeline is used.
                        hurryCosts[pipelineIndex] = craftingData.GetHurryCost(pipelineIndex);
                        availablePipelines.Add(pipelineIndex);
                    }
                }
            }
        }

        if (availablePipelines.Count > 0)
        {
            // The pipelines are sorted by ascending hurry cost, and only the cheapest one is
            // suggested.
            availablePipelines.Sort((x, y) => hurryCosts[x] - hurryCosts[y]);

            WargearAdvisorAction action = null;

            int pipelineIndex = availablePipelines[0];
            InventoryItem item = craftingData.GetPipelineItem(pipelineIndex);

            action = new WargearAdvisorAction();
            action.SetItem(item);
            action.SetPipelineOrMission(pipelineIndex);
            action.SetActionType(WargearAdvisorActionType.HurryPipeline);
            m_suggestedActions.Add(action);

            addMoreActions = false;
        }
    }

    private void CheckAndAddSupplyDropAction()
    {
        bool supplyDropAvailable = (SupplyDrop.IsSupplyDropAvailable());

        if (supplyDropAvailable)
        {
            WargearAdvisorAction action = new WargearAdvisorAction();
            action.SetActionType(WargearAdvisorActionType.GoToSupplyDrop);
            m_suggestedActions.Add(action);
        }
    }

    private void CheckAndAddVisitCampaignMapActions(ref bool addMoreActions)
    {
        // Both the patrol and the chapter suggestion can be added. Neither one suppresses the
        // other.
        int suggestedPatrolMission = GameData.GetInstance().SuggestMission(true, false);
        
        if (suggestedPatrolMission != -1)
        {
            WargearAdvisorAction action = new WargearAdvisorAction();
            action.SetActionType(WargearAdvisorActionType.GoToPatrols);
            action.SetPipelineOrMission(suggestedPatrolMission);
            m_suggestedActions.Add(action);
            
            addMoreActions = false;
        }

        int suggestedMission = GameData.GetInstance().SuggestMission(false, true);
        
        if (suggestedMission != -1)
        {
            WargearAdvisorAction action = new WargearAdvisorAction();
            action.SetActionType(WargearAdvisorActionType.GoToChapter);
            action.SetPipelineOrMission(suggestedMission);
            m_suggestedActions.Add(action);
            
            addMoreActions = false;
        }
    }

    private void CheckAndAddViewNextLockedChapter(ref bool addMoreActions)
    {
        GameData gameData = GameData.GetInstance();

        int gearScore = gameData.GetPlayerData().GetGearScore();
        int craftingLevel = gameData.GetCraftingData().GetCraftingLevel();
        // FacilityGL is indexed by crafting level, so it must have an entry for every level the
        // crafting data can report.
        int facilityGL = CoreValues.Get().FacilityGL[craftingLevel];

        int heavyEquippedItemsCount = gameData.GetInventory().GetEquippedItems().Count;

        // The target is the per-item facility gear level multiplied by the equipped item count.
        // For example, 40 times 10 items gives 400, and a gear score of 380 leaves a shortfall of
        // 20, which is a ratio of 0.05.
        int totalGLToGetToNextLevel = facilityGL * heavyEquippedItemsCount;

        // A zero shortfall or a surplus means no chapter suggestion. That check also keeps the
        // division below from running with a zero total.
        int gearScoreShortfall = totalGLToGetToNextLevel - gearScore;

        if (gearScoreShortfall > 0)
        {
            float ratioOfDifference = ((float)gearScoreShortfall) / ((float)totalGLToGetToNextLevel);

            // The next chapter is suggested only when the player is within FacilityTestPerc of the
            // target.
            if (ratioOfDifference < CoreValues.Get().FacilityTestPerc)
            {
                int currentChapterInProgress = GameDataUnlocking.GetNextLockedChapter();
            
                // Chapter 0 is excluded, so currentChapterInProgress - 1 below is always a valid
                // previous chapter.
                if (currentChapterInProgress > 0 && currentChapterInProgress < GameData.GetInstance().GetNumAvailableChapters())
                {
                    GameDataChapter chapter = GameData.GetInstance().GetChapter(currentChapterInProgress);

                    // The suggestion requires every level of the previous chapter to be completed.
                    if (chapter != null && GameDataUnlocking.GetAllChapterLevelsCompleted(currentChapterInProgress-1, 0))
                    {
                        int firstLevelOfNextChapter = chapter.GetLevelIndex(0);
                        
                        WargearAdvisorAction action = new WargearAdvisorAction();
                        action.SetActionType(WargearAdvisorActionType.ViewNextLockedChapter);
                        action.SetPipelineOrMission(firstLevelOfNextChapter);
                        m_suggestedActions.Add(action);
                        
                        addMoreActions = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The check uses only the item's own sub type. An item whose sub type has no condition passes,
    /// even if its slot has conditions for other sub types.
    /// </summary>
    public bool DoesItemPassSlotRequirement(InventoryItem item)
    {
        ItemSlotCondition itemCondition = m_subTypeConditions[(int)item.GetSubType()];
        if (itemCondition == null)
            return true;

        return item.CalcGearScore() >= itemCondition.m_gearScore;
    }

    public int GetNumRequirementsRemaining()
    {
        return m_evaluations.Count;
    }

    public InventoryItem GetRequirementItem(int index)
    {
        return m_evaluations[index].GetItem();
    }

    public bool DoesRequirementExistForSlot(ItemSlot slot)
    {
        for (int i = 0; i < m_evaluations.Count; ++i)
        {
            if (m_evaluations[i].GetItem().GetSlot() == slot)
                return true;
        }

        return false;
    }

    public InventoryItem GetCurrentRequirementItem()
    {
        if (m_currentEvaluation >= 0)
            return m_evaluations[m_currentEvaluation].GetItem();
        return null;
    }

    public int GetNumActions()
    {
        return m_suggestedActions.Count;
    }

    /// <summary>
    /// This reads the slot cached by the last AssessItemsForMissionEntry, and it is also gated on
    /// the upgrade feature being unlocked.
    /// </summary>
    public bool WillAnUpgradeHelpUnblockThisMission(out ItemSlot slotContainingUpgrade)
    {
        slotContainingUpgrade = ItemSlot.None;

        if (!GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.CraftingUpgrade))
        {
            return false;
        }

        if (m_slotWhichCanBeUpgradedToUnlockMission != ItemSlot.None)
        {
            slotContainingUpgrade = m_slotWhichCanBeUpgradedToUnlockMission;
            return true;
        }
        return false;
    }

    public WargearAdvisorAction GetAction(int index)
    {
        return m_suggestedActions[index];
    }

    /// <summary>
    /// Checks that none of the inventory caps have been reached
    /// </summary>
    private bool CheckInventoryCapNotReached()
    {
        return GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus(Inventory.LimitStatus.SuperHard);
    }

	/// <summary>
	/// Returns the target gear score if a pipeline is going to be started for the given
	/// requirements.
	/// </summary>
	/// <returns>The target gear score.</returns>
	public int GetTargetGearScore(ItemSubType subType)
	{
		if (subType != ItemSubType.None)
		{
			ItemSlot slotForThisSubType = WargearDatabase.GetInstance().GetItemDef(subType).slot;
			
			WargearAdvisorEvaluation evaluation =
				m_evaluations.Find(x => x.GetCondition().m_slot == slotForThisSubType);
			
			if (evaluation != null)
			{
				// The gear score comes from this sub type's own condition, while the evaluation
				// lookup is by slot. This entry is not null-checked, so a sub type without a
				// condition throws when its slot has an evaluation.
				return m_subTypeConditions[(int)subType].m_gearScore;
			}
		}
			
		return 0;
	}

    /// <summary>
    /// Checks all the items in the players inventory against the mission entry conditions and determines if
    /// the item meets the gear score requirement, and if not then whether the item is upgradeable.
    /// </summary>
    private void AssessItemsForMissionEntry()
    {
        // The array length comes from the enum's name count. This assumes the ItemSlot values are
        // contiguous from zero.
        int numberOfSlots = System.Enum.GetNames(typeof(ItemSlot)).Length;
        bool[] slotsContainingUpgradeableItems = new bool[numberOfSlots];
        bool[] slotsContainingGoodItems = new bool[numberOfSlots];
        m_slotWhichCanBeUpgradedToUnlockMission = ItemSlot.None;

        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
        int challengeIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();
        
        List<InventoryItem> inventoryItems = GameData.GetInstance().GetInventory().GetAllItems();
        GameDataChallenge selectedChallenge = GameData.GetInstance().GetLevel(missionIndex).GetChallenge(challengeIndex);
        GameDataLevelEntryConditions missionEntryConditions = selectedChallenge.GetEntryConditions();

        // Holds the condition count per slot, indexed by slot enum value. Slots outside
        // s_slotsToCheck stay at 0.
        int[] satisfiedSlotSubTypeCount = new int[s_slotsToCheck.Length+1];
        for (int i = 0; i < s_slotsToCheck.Length; ++i)
        {
            var requirements = missionEntryConditions.GetSlotConditions(s_slotsToCheck[i]);
            satisfiedSlotSubTypeCount[(int)s_slotsToCheck[i]] = requirements.Count;
        }

        for (int i = 0; i < inventoryItems.Count; ++i)
        {
            InventoryItem item = inventoryItems[i];
            ItemSlotCondition itemCondition = m_subTypeConditions[(int)item.GetSubType()];

            bool validForMission = true;
            bool canBeUpgradedToGearScore = false;
            if (itemCondition == null)
            {
                // An item whose sub type has no condition is valid only if its slot has no
                // conditions at all. In other words, any condition on the slot excludes every
                // other sub type.
                validForMission = (satisfiedSlotSubTypeCount[(int)item.GetSlot()] == 0);
            }
            else
            {
                validForMission = (item.CalcGearScore() >= itemCondition.m_gearScore);
                if (!validForMission && item.CanBeUpgradedToGearScore(itemCondition.m_gearScore))
                {
                    canBeUpgradedToGearScore = true;
                    slotsContainingUpgradeableItems[(int)item.GetSlot()] = true;
                }
            }
            
            if (validForMission)
            {
                slotsContainingGoodItems[(int)item.GetSlot()] = true;
            }
            
            item.SetSatisfiesMissionEntryConditions(validForMission);
            item.SetCanBeUpgradedToSatisfyEntryConditions(canBeUpgradedToGearScore);
        }

        //Determine which slot if any can be upgraded to unlock the mission.
        for (int i=0; i < numberOfSlots; ++i)
        {
            // A slot with any qualifying item is skipped, because equipping that item unlocks the
            // mission without an upgrade.
            if (slotsContainingUpgradeableItems[i] && !slotsContainingGoodItems[i])
            {
                m_slotWhichCanBeUpgradedToUnlockMission = (ItemSlot)i;
                break;
            }
        }
    }

    /// <summary>
    /// Determines whether an item meets the gear score requirement, and if not then whether the item is upgradeable
    /// </summary>
    public void AssessItemForMissionEntry(InventoryItem item)
    {
        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
        int challengeIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();
        
        GameDataChallenge selectedChallenge = GameData.GetInstance().GetLevel(missionIndex).GetChallenge(challengeIndex);
        GameDataLevelEntryConditions missionEntryConditions = selectedChallenge.GetEntryConditions();
        
        List<ItemSlotCondition> requirements = missionEntryConditions.GetSlotConditions(item.GetSlot());
        ItemSlotCondition itemCondition = m_subTypeConditions[(int)item.GetSubType()];
        
        bool validForMission = true;
        bool canBeUpgradedToGearScore = false;
        if (itemCondition == null)
        {
            validForMission = (requirements.Count == 0);
        }
        else
        {
            validForMission = (item.CalcGearScore() >= itemCondition.m_gearScore);
            if (!validForMission && item.CanBeUpgradedToGearScore(itemCondition.m_gearScore))
            {
                canBeUpgradedToGearScore = true;
            }
        }
        
        item.SetSatisfiesMissionEntryConditions(validForMission);
        item.SetCanBeUpgradedToSatisfyEntryConditions(canBeUpgradedToGearScore);
    }

    /// <summary>
    /// Determines can enter mission.
    /// </summary>
    private void UpdateCanPlayerEnterMission()
    {
        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
        int challengeIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();

        GameDataChallenge selectedChallenge = GameData.GetInstance().GetLevel(missionIndex).GetChallenge(challengeIndex);
        GameDataLevelEntryConditions missionEntryConditions = selectedChallenge.GetEntryConditions();

        // The player's total gear score gates entry first. After that, each equipped item must
        // carry the satisfies flag set by the last assessment.
        if (GameData.GetInstance().GetPlayerData().GetGearScore() < missionEntryConditions.GetRequiredGearScore())
        {
            m_playerCanEnterMission = false;
            return;
        }

        Inventory inventory = GameData.GetInstance().GetInventory();
        List<InventoryItem> equippedItems = inventory.GetEquippedItems();

        for (int i = 0; i < equippedItems.Count; ++i)
        {
            InventoryItem item = equippedItems[i];

            // The items are not null-checked, unlike in EvaluateRequirements, so a null equipped
            // entry throws here.
            if (!item.GetSatisfiesMissionEntryConditions())
            {
                m_playerCanEnterMission = false;
                return;
            }
        }

        m_playerCanEnterMission = true;
    }

    /// <summary>
    /// Return whether the player meets all the criteria for the mission entry conditions.
    /// </summary>
    public bool CanPlayerEnterMission()
    {
        return m_playerCanEnterMission;
    }

    /// <summary>
    /// Gets the lowest slot condition, will be null if no condition for this slot.
    /// This used to be more involved, but since the conditions now clearly define
    /// the indexing based on the items per slot, it is now a simple lookup.
    /// </summary>
    /// <param name="slot">Slot.</param>
    public ItemSlotCondition GetLowestSlotCondition(ItemSlot slot)
    {
        // Determine the active mission, if any
        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
        int challengeIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();
        
        GameDataLevel level = GameData.GetInstance().GetLevel(missionIndex);
        GameDataChallenge selectedChallenge = level.GetChallenge(challengeIndex);
        GameDataLevelEntryConditions missionEntryConditions = selectedChallenge.GetEntryConditions();

        ItemSlotCondition condition = missionEntryConditions.GetLowestSlotCondition(slot);
        return condition;
    }

    /// <summary>
    /// Decides the most suitable sub type for slot.
    /// Returns None if no condition for this slot.
    /// </summary>
    /// <returns>The most suitable sub type for slot.</returns>
    /// <param name="slot">Condition slot.</param>
    public ItemSubType GetMostSuitableSubTypeForSlot(ItemSlot slot)
    {
		ItemSlotCondition condition = GetLowestSlotCondition(slot);

		if (condition == null)
		{
			return ItemSubType.None;
		}
		else
		{
			return condition.m_subType;
		}
	}

    /// <summary>
    /// Determines whether each item requirement can be satisfied using items in
    /// the inventory or more gear score (provided inventory space doesnt need to be
    /// increased to permit this function can return true, even if no more gear score or
    /// items can be obtained). Assumes the advisor has been activated.
    /// </summary>
    public bool CanAutoEquip(bool returnTrueIfNoConditions = true)
    {
        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
        int challengeIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();
        GameDataChallenge selectedChallenge = GameData.GetInstance().GetLevel(missionIndex).GetChallenge(challengeIndex);
        GameDataLevelEntryConditions levelEntryConditions = selectedChallenge.GetEntryConditions();

        return CanEquipItemsForCurrentChallenge(levelEntryConditions, returnTrueIfNoConditions);
    }

    /// <summary>
    /// See if a full set of items can be equipped given the conditions
    /// System can only add items that are available in inventory
    /// </summary>
    private bool CanEquipItemsForCurrentChallenge(GameDataLevelEntryConditions levelEntryConditions, bool returnTrueIfNoConditions)
    {
        Inventory inventory = GameData.GetInstance().GetInventory();
        bool satisfiedMissionRequirements = false;

        // Every slot that has conditions needs at least one item meeting one of them. The first
        // slot with none returns false immediately.
        for (int j = 0; j < s_slotsToCheck.Length; ++j)
        {
            List<ItemSlotCondition> conditions = levelEntryConditions.GetSlotConditions(s_slotsToCheck[j]);

            if(conditions.Count>0)
            {
                bool foundCanEquip = false;
                for (int k = 0; k < conditions.Count; k++)
                {
                    ItemSlotCondition condition = conditions[k];
                    // local variable for convenience
                    InventoryItem bestItem = inventory.FindCurrentBestItem(s_slotsToCheck[j], condition.m_subType, condition.m_gearScore);

                    if (bestItem != null)
                    {
                        satisfiedMissionRequirements = true;
                        foundCanEquip=true;
                        break;
                    }
                }

                if(!foundCanEquip)
                {
                    return false;
                }
            }
        }
        // If some requirements are there and passed, that is true.
        // Otherwise always return requested value.
        return satisfiedMissionRequirements ? true : returnTrueIfNoConditions;
    }

    /// <summary>
    /// Performs automated equipping of items. The algorithm selects the first
    /// item in the inventory that matches each item requirement and equips it.
    /// </summary>
	/// <returns>Whether the full conditions were already filled and nothing needed to be modified.</returns>
    public bool AutoEquip()
    {
        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
        int challengeIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();
        GameDataChallenge selectedChallenge = GameData.GetInstance().GetLevel(missionIndex).GetChallenge(challengeIndex);
        GameDataLevelEntryConditions levelEntryConditions = selectedChallenge.GetEntryConditions();

        return EquipItemsForCurrentChallenge(levelEntryConditions);
    }

    /// <summary>
    /// Passes irrespective of whether items are in the inventory
    /// </summary>
	/// <returns>Whether the full conditions were already filled and nothing needed to be modified.</returns>
    private bool EquipItemsForCurrentChallenge(GameDataLevelEntryConditions levelEntryConditions)
    {
        bool alreadyEquipped = true;
        Inventory inventory = GameData.GetInstance().GetInventory();

        for (int j = 0; j < s_slotsToCheck.Length; ++j)
        {
            // Each slot is equipped with the best item for its conditions. When no item qualifies,
            // the best item of any sub type is used instead.
            InventoryItem bestItem = GetBestEquippableItem(s_slotsToCheck[j], levelEntryConditions);

            if (bestItem != null)
            {
                if(!bestItem.IsEquipped())
                {
                    alreadyEquipped = false;
                    inventory.EquipItem(bestItem);
                    AchievementManager.GetInstance().OnItemEquipped(bestItem);
                }
            }
        }

        // This refresh runs even when nothing was equipped.
        WargearManager.GetInstance().RefreshKnight();

        return alreadyEquipped;
    }

    public bool CanAutoEquipBetterItems()
    {
        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
        int challengeIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();
        GameDataChallenge selectedChallenge = GameData.GetInstance().GetLevel(missionIndex).GetChallenge(challengeIndex);
        GameDataLevelEntryConditions levelEntryConditions = selectedChallenge.GetEntryConditions();
        
        return CanAutoEquipBetterItems(levelEntryConditions);
    }

    private bool CanAutoEquipBetterItems(GameDataLevelEntryConditions levelEntryConditions)
    {
        for (int j = 0; j < s_slotsToCheck.Length; ++j)
        {
            InventoryItem bestItem = GetBestEquippableItem(s_slotsToCheck[j], levelEntryConditions);

            if (bestItem != null && !bestItem.IsEquipped())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Determines whether there are sufficient items available for crafting, is there a pipeline free
    /// to enter an item.
    /// </summary>
    public bool IsItPossibleToCraftItems()
    {
        GameData gameData = GameData.GetInstance();
        GameDataCrafting craftingData = gameData.GetCraftingData();

        int pipelineIndex = craftingData.GetFirstFreePipeline();
        return (pipelineIndex >= 0 && AreThereSufficientItemsForCrafting());
    }

    public bool AreThereSufficientItemsForCrafting(bool excludeEquippedItems = true)
    {
        Inventory inventory = GameData.GetInstance().GetInventory();
        List<InventoryItem> validCraftingItems = inventory.GetItemListForCrafting(true, int.MaxValue);

        if (excludeEquippedItems)
        {
            List<InventoryItem> equippedItems = inventory.GetEquippedItems();
            for (int i = 0; i < equippedItems.Count; ++i)
            {
                validCraftingItems.Remove(equippedItems[i]);
            }
        }

        // More than one spare crafting item is required. Equipped items are removed first unless
        // excludeEquippedItems is false.
        return validCraftingItems.Count > 1;
    }

    /// <summary>
    /// Determines the option that costs the least grind to upgrade and meet the requirements.
    /// </summary>
    public void DetermineBestUpgradeOption(ItemSlot slot)
    {
        bool craftingUpgradeFeatureUnlocked = GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.CraftingUpgrade);
        if (craftingUpgradeFeatureUnlocked)
        {
            List<InventoryItem> upgradableItems = GameData.GetInstance().GetInventory().GetItemListForUpgrading(false, int.MaxValue, false);

            int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
            int challengeIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();

            GameDataChallenge selectedChallenge = GameData.GetInstance().GetLevel(missionIndex).GetChallenge(challengeIndex);
            GameDataLevelEntryConditions missionEntryConditions = selectedChallenge.GetEntryConditions();

            List<ItemSlotCondition> requiredConditions = missionEntryConditions.GetSlotConditions(slot);

            //Determine the best option amongst the upgradable items
            InventoryItem bestUpgradeOption = null;
            // Ties keep the first item found, because a candidate replaces it only when strictly
            // cheaper. When nothing qualifies, the cached cost stays at int.MaxValue and the item
            // stays null.
            int bestUpgradeOptionCost = int.MaxValue;
            int numUpgrades = 0;

            for (int i = 0; i < upgradableItems.Count; ++i)
            {
                InventoryItem item = upgradableItems[i];

                if (item.GetSlot() == slot)
                {
                    for (int j = 0; j < requiredConditions.Count; ++j)
                    {
                        if (requiredConditions[j].m_subType == item.GetSubType())
                        {
                            int targetGearScore = requiredConditions[j].m_gearScore;

                            if (item.CanBeUpgradedToGearScore(targetGearScore))
                            {
                                int numTempUpgrades = 0;
                                int upgradeOptionCost = item.GetCostOfUpgradingToGearScore(targetGearScore, out numTempUpgrades);
                                if (upgradeOptionCost < bestUpgradeOptionCost)
                                {
                                    bestUpgradeOption = item;
                                    numUpgrades = numTempUpgrades;
                                    bestUpgradeOptionCost = upgradeOptionCost;
                                }
                            }

                            //Only ever one condition per subtype, so break once found
                            break;
                        }
                    }
                }
            }

            m_cachedCost = bestUpgradeOptionCost;
            m_cachedItem = bestUpgradeOption;
            m_cachedNumUpgrades = numUpgrades;
        }
        else
        {
            ClearBestUpgradeOption();
        }
    }

    /// <summary>
    /// Nulls the best upgrade option.
    /// </summary>
    public void ClearBestUpgradeOption()
    {
        m_cachedCost = 0;
        m_cachedItem = null;
        m_cachedNumUpgrades = 0;
    }

    public InventoryItem GetBestUpgradeOption()
    {
        return m_cachedItem;
    }

    public int GetCostOfUpgradingItemToMeetRequirements()
    {
        return m_cachedCost;
    }

    public int GetNumUpgradesForItemToMeetRequirements()
    {
        return m_cachedNumUpgrades;
    }

    /// <summary>
    /// Determines the best crafting option for the current mission.
    /// </summary>
    public ItemSubType GetBestCraftingOptionSubType(ItemSlot slot)
    {
        ItemSlotCondition condition = GetLowestSlotCondition(slot);
        // This throws when the slot has no condition, because GetLowestSlotCondition then returns
        // null.
        return condition.m_subType;
    }

    public int GetBestUpgradeOptionGearScore()
    {
        // This requires a cached item, so calling it after a clear throws.
        return InventoryItem.CalcGearScore(m_cachedItem.GetLevel() + m_cachedNumUpgrades, m_cachedItem.GetQuality());
    }

    private InventoryItem GetBestEquippableItemThatMeetsRequirements(ItemSlot slot)
    {
        int missionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
        int challengeIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();
        GameDataChallenge selectedChallenge = GameData.GetInstance().GetLevel(missionIndex).GetChallenge(challengeIndex);
        GameDataLevelEntryConditions levelEntryConditions = selectedChallenge.GetEntryConditions();

        return GetBestEquippableItemForCondition(slot, levelEntryConditions);
    }

    private InventoryItem GetBestEquippableItemForCondition(ItemSlot slot, GameDataLevelEntryConditions levelEntryConditions)
    {
        Inventory inventory = GameData.GetInstance().GetInventory();

        List<ItemSlotCondition> conditions = levelEntryConditions.GetSlotConditions(slot);
        InventoryItem bestItem = null;
        if(conditions.Count>0)
        {
            // Starting at 0 means items with a gear score of 0 are never picked in this branch.
            float bestGearScore = 0;
            for (int j = 0; j < conditions.Count; ++j)
            {
                ItemSlotCondition condition = conditions[j];

                InventoryItem item = inventory.FindCurrentBestItem(slot, condition.m_subType, condition.m_gearScore);

                if (item != null)
                {
                    float itemGearScore = item.CalcGearScore();
                    if (itemGearScore > bestGearScore)
                    {
                        bestItem = item;
                        bestGearScore = itemGearScore;
                    }
                }
            }
        }
        else
        {
            // A slot with no conditions takes the best item of any sub type.
            bestItem = GameData.GetInstance().GetInventory().FindCurrentBestItem(slot, ItemSubType.None, 0);
        }

        return bestItem;
    }


    private InventoryItem GetBestEquippableItem(ItemSlot slot, GameDataLevelEntryConditions levelEntryConditions)
    {
        InventoryItem bestItem = GetBestEquippableItemForCondition(slot, levelEntryConditions);

        // If no items for the condition found, try to recommend anything in that slot
        if (bestItem == null)
        {
            bestItem = GameData.GetInstance().GetInventory().FindCurrentBestItem(slot, ItemSubType.None, 0);
        }

        InventoryItem equippedItem = GameData.GetInstance().GetInventory().GetEquippedItem(slot);

        // See if one of the higher gear score items (found or equipped) can be equipped
        // this prevents the system downgrading from a higher spec weapon that has been manually equipped
        if ((equippedItem != null) && (bestItem != null) && (equippedItem != bestItem))
        {
            // The equipped item is kept only when it has the same sub type and at least the found
            // item's gear score. An item of a different sub type is always replaced.
            if (equippedItem.GetSubType() == bestItem.GetSubType())
            {
                if (equippedItem.CalcGearScore() >= bestItem.CalcGearScore())
                {
                    bestItem = equippedItem;
                }
            }
        }

        return bestItem;
    }

	public ItemSubType GetTemplateSubType()
	{
		return m_templateSubType;
	}

    public ItemSlot GetTemplateSlotFilter()
    {
        return m_templateSlotFilter;
    }
	
	/// <summary>
	/// Return the pre-selected pipeline to start crafting with.
	/// If not preset, return -1.
	/// </summary>
	/// <returns>The pre selected pipeline index.</returns>
	public int GetPreSelectedPipelineIndex() {
		return m_preSelectedPipelineIndex;
	}

	/// <summary>
	/// Set a pre-selected pipeline to start crafting with.
	/// If not set, use -1.
	/// </summary>
	/// <param name="pipelineIndex">Pipeline index.</param>
	public void SetPreSelectedPipelineIndex(int pipelineIndex) {
		m_preSelectedPipelineIndex = pipelineIndex;
	}

    public InventoryItem GetLowestGearScoreEquippedItem()
    {
        return m_lowestGearScoreEquippedItem;
    }

    public void SetCraftingCostHighAdvised()
    {
        m_craftingCostHighAdvised = true;
    }
	
	/// <summary>
	/// Sets up the advisor for a quest unit.
	/// </summary>
	public void SetUpForQuest(ItemSubType subtype) {
		m_templateSubType = subtype;
		m_templateSlotFilter = ItemSlot.None;
		m_preSelectedPipelineIndex = -1;
	}
}
