/*
 * Defines one data-driven intervention: a set of trigger conditions, an action (popup, dialog,
 * screen jump, mission or chapter selection) and a set of completion conditions. Checks and
 * actions are looked up in two static delegate tables, indexed by trigger type and action type,
 * and SetUpCheckAndActionFunctions must fill these tables before any check or trigger runs. The
 * usual path is CheckTriggerConditions, then TriggerActionNow, then either an immediate
 * TriggerCompletion or a later CheckCompletionConditions followed by TriggerCompletion. Completion
 * marks the intervention and its registered dependants done, clears a flag and requests a save.
 * Static setters record wargear selection events and call PTInterventionSystem.Refresh, and the
 * item and slot checks read that shared state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Intervention : PTUIIIntervention
{
	// Attributes
	public int SaveID;

	/// <summary>
	/// When true, LogMessageIfVerbose forwards the per-condition trace messages; other log calls in
	/// this class ignore it.
	/// </summary>
	public bool Log;
	/// <summary>
	/// Only acts for InterventionPopup actions: TriggerActionNow then asks the system to clear the
	/// arrow on the next screen transition.
	/// </summary>
	public bool FleetingArrow;

	/// <summary>
	/// Screen, When and Triggers drive whether the action fires; CheckConditionList evaluates the
	/// Triggers against AnyOrAll.
	/// </summary>
	public ConditionsData TriggerConditions;
	/// <summary>
	/// If its When is Immediate, TriggerActionNow completes the intervention as soon as the action
	/// runs; otherwise CheckCompletionConditions must pass first.
	/// </summary>
	public ConditionsData CompletionConditions;

	/// <summary>
	/// A repeating intervention is never marked Done by TriggerCompletion, and is also skipped when
	/// another intervention marks its dependants done.
	/// </summary>
	public bool Repeats;
	/// <summary>
	/// Combined with PreviouslyShownThisSession, blocks both triggering and acting a second time
	/// within one session.
	/// </summary>
	public bool OnlyShowOnce;

	/// <summary>
	/// An empty string means no flag; a non-empty name is set through WargearTutorialsChecker each
	/// time the action fires.
	/// </summary>
	public string SetFlagOnDisplay = string.Empty;
	public string ClearFlagOnComplete = string.Empty;

	/// <summary>
	/// Selects the entry in s_actions that TriggerActionNow calls, with ActionData as its string
	/// argument.
	/// </summary>
	public InterventionActionType ActionType = InterventionActionType.NoAction;
	public string ActionData = string.Empty;

	// InterventionStatusInfo
	[NonSerialized]
	public bool Done;
	/// <summary>
	/// Set to true right after the action runs in TriggerActionNow; excluded from serialization
	/// like Done.
	/// </summary>
	[NonSerialized]
	public bool PreviouslyShownThisSession;

	/// <summary>
	/// Shared by every instance and indexed by the integer value of InterventionTriggerType; the
	/// delegates are bound to whichever instance ran SetUpCheckAndActionFunctions.
	/// </summary>
	static PTInterventionSystem.CheckIntervention[] s_checks;
	/// <summary>
	/// Indexed by the integer value of InterventionActionType; each delegate receives ActionData,
	/// the system data object and whether the intervention was already shown this session.
	/// </summary>
	static PTInterventionSystem.DoIntervention[] s_actions;

	/// <summary>
	/// Interventions that are forced to Done when this one completes; filled by
	/// RegisterAsCompletionDependent.
	/// </summary>
	List<Intervention> m_completionDependants = new List<Intervention>();

	/// <summary>
	/// Only the two screen-jump actions count, since they navigate away from the current screen
	/// themselves.
	/// </summary>
	public bool InterruptsScreenTransition()
	{
		return ActionType == InterventionActionType.JumpToScreen || ActionType == InterventionActionType.JumpBackToScreen;
	}

	public string DebugName()
	{
		// A null ActionData is shown as "--" so that logging never fails on it.
		if(ActionData != null)
			return "[" + ActionType.ToString() + ":" + ActionData.ToString() + "]";
		else
			return "[" + ActionType.ToString() + ":--]";
	}


	public bool IsCompleted()
	{
		return Done;
	}

	public string GetUniqueIdentifier()
	{
		return SaveID.ToString ();
	}

	public string GetTriggerScreen()
	{
		return TriggerConditions.Screen;
	}

	public PTUIInterventionTriggerPoint GetTriggerPoint()
	{
		return TriggerConditions.When;
	}

	public string GetCompletionScreen()
	{
		return CompletionConditions.Screen;
	}

	public PTUIInterventionTriggerPoint GetCompletionPoint()
	{
		return CompletionConditions.When;
	}

	#region Conditions Checkers

	/// <summary>
	/// Checks run cheapest first: the global disable switch, then Done, then the once-per-session
	/// rule, and only after that the full condition list.
	/// </summary>
	public bool CheckTriggerConditions()
	{
		if(GameData.GetInstance().InterventionsDisabled)
		{
			return false;
		}

		if(Done)
		{
			return false;
		}

		if(PreviouslyShownThisSession && OnlyShowOnce)
		{
			return false;
		}

		LogMessageIfVerbose("----Checking Conditions for trigger of: " + DebugName());

		if(!CheckConditionList(TriggerConditions))
		{
			return false;
		}

		LogMessageIfVerbose("---CheckTriggerConditions() returning true for: " + DebugName());

		return true;
	}

	/// <summary>
	/// Evaluates every trigger without stopping early, so checks with side effects (ItemEquipped
	/// resets its flag, DealExpired stores the deal, InventoryNotFull updates limits) always run.
	/// Example: with triggers A passing and B failing, "any" returns true and "all" returns false.
	/// An empty Triggers array gives true for "all" and false for "any".
	/// </summary>
	bool CheckConditionList(ConditionsData conditionDataSet)
	{
		// ugh - bodge
		if(conditionDataSet == null || conditionDataSet.Triggers == null)
			return false;

		// The mode is compared case-insensitively; a value that is neither "any" nor "all" makes
		// the method return false whatever the triggers return.
		bool anyConditionSucceeded = conditionDataSet.AnyOrAll.ToLower() == "any";
		bool allConditionsSucceeded = conditionDataSet.AnyOrAll.ToLower() == "all";

		bool allConditionsPassed = true;
		bool anyConditionPassed = false;

		for(int i=0 ; i<conditionDataSet.Triggers.Length ; i++)
		{
			// Dispatches through the static table, so SetUpCheckAndActionFunctions must already
			// have run.
			if(!s_checks[(int)conditionDataSet.Triggers[i].TriggerType](conditionDataSet.Triggers[i].Data))
			{
				LogMessageIfVerbose("--- CONDITION CHECK: xFAILEDx: " +
				           conditionDataSet.Triggers[i].TriggerType.ToString() + ". " + DebugName());
				allConditionsPassed = false;
			}
			else
			{
				LogMessageIfVerbose("--- CONDITION CHECK: -PASSED-: " +
				           conditionDataSet.Triggers[i].TriggerType.ToString() + ". " + DebugName());
				anyConditionPassed = true;
			}
		}

		if((anyConditionSucceeded && anyConditionPassed) || (allConditionsSucceeded && allConditionsPassed))
			return true;
		else
			return false;
	}


	/// <summary>
	/// The once-per-session rule is checked again here because the caller may act without having
	/// just called CheckTriggerConditions.
	/// </summary>
	public bool TriggerActionNow(PTUIIInterventionData data)
	{
		if(PreviouslyShownThisSession && OnlyShowOnce)
		{
			PTInterventionSystem.Log("---TriggerActionNow(): Returning false as this was previously shown and is set to only show once per session: " + DebugName());
			return false;
		}

		PTInterventionSystem.Log ("---TriggerActionNow(): Triggering intervention: " + DebugName());

		if(SetFlagOnDisplay != string.Empty)
		{
			WargearTutorialsChecker.SetTutorialFlag(SetFlagOnDisplay);
		}

		// The action receives the old PreviouslyShownThisSession value before it is set, so a
		// popup can tell a first showing from a repeat.
		s_actions[(int)ActionType](ActionData, data, PreviouslyShownThisSession);
		PreviouslyShownThisSession = true;

		// Immediate completion lets fire-and-forget interventions finish without any completion
		// check.
		if(CompletionConditions.When == PTUIInterventionTriggerPoint.Immediate)
		{
			TriggerCompletion();
		}

		if(ActionType == InterventionActionType.InterventionPopup && FleetingArrow)
		{
			PTInterventionSystem.ClearArrowOnNextScreenTransition();
		}
		return true;

	}

	/// <summary>
	/// Unlike the trigger check, this ignores Done and the once-per-session rule; only the global
	/// switch and the condition list count.
	/// </summary>
	public bool CheckCompletionConditions()
	{
		if(GameData.GetInstance().InterventionsDisabled)
		{
			return false;
		}

		if(!CheckConditionList(CompletionConditions))
		{
			return false;
		}

		PTInterventionSystem.Log("---CheckCompletionConditions() returning true for intervention: " + DebugName());
		return true;
	}

	/// <summary>
	/// Dependants are only set to Done: their own ClearFlagOnComplete is not applied, and their own
	/// dependants are not visited. A save is requested even for repeating interventions, where
	/// nothing was marked.
	/// </summary>
	public void TriggerCompletion()
	{
		if(!Repeats)
		{
			Done = true;

			PTInterventionSystem.Log("Marking intervention done: " + DebugName());

			if(ClearFlagOnComplete != string.Empty)
			{
				WargearTutorialsChecker.ClearTutorialFlag(ClearFlagOnComplete);
			}

			// Null entries and repeating dependants are skipped.
			if(m_completionDependants != null && m_completionDependants.Count > 0)
			{
				foreach(Intervention item in m_completionDependants)
				{
					if(item != null && !item.Repeats)
					{
						item.Done = true;
						PTInterventionSystem.Log("Marking DEPENDENT intervention done: " + item.DebugName());
					}
				}
			}
		}

		GameData.GetInstance().RequestSaveGame();
	}


	/// <summary>
	/// Both arrays are sized by the number of enum values and indexed by casting the enum, so every
	/// enum value used must map to an integer below that count. Calling this again rebuilds both
	/// tables. The check methods use no per-instance fields, so it does not matter which instance
	/// built the tables.
	/// </summary>
	public void SetUpCheckAndActionFunctions()
	{
		s_checks = new PTInterventionSystem.CheckIntervention[Enum.GetValues(typeof(InterventionTriggerType)).Length];
		s_checks[(int)InterventionTriggerType.MissionSelected] = new PTInterventionSystem.CheckIntervention(Check_MissionSelected);
		s_checks[(int)InterventionTriggerType.MissionCompleted] = new PTInterventionSystem.CheckIntervention(Check_MissionCompleted);
		s_checks[(int)InterventionTriggerType.MissionUnlocked] = new PTInterventionSystem.CheckIntervention(Check_MissionUnlocked);

		s_checks[(int)InterventionTriggerType.ChapterSelected] = new PTInterventionSystem.CheckIntervention(Check_ChapterSelected);
		s_checks[(int)InterventionTriggerType.ChapterNotSelected] = new PTInterventionSystem.CheckIntervention(Check_ChapterNotSelected);
		s_checks[(int)InterventionTriggerType.ChapterCompleted] = new PTInterventionSystem.CheckIntervention(Check_ChapterCompleted);
		s_checks[(int)InterventionTriggerType.ChapterUnlocked] = new PTInterventionSystem.CheckIntervention(Check_ChapterUnlocked);
		s_checks[(int)InterventionTriggerType.ChapterGateLocked] = new PTInterventionSystem.CheckIntervention(Check_ChapterGateLocked);

		s_checks[(int)InterventionTriggerType.PlayerLevelLessThan] = new PTInterventionSystem.CheckIntervention(Check_PlayerLessThanRequiredLevel);

		s_checks[(int)InterventionTriggerType.VIP] = new PTInterventionSystem.CheckIntervention(Check_VIP);
		s_checks[(int)InterventionTriggerType.Facebook] = new PTInterventionSystem.CheckIntervention(Check_Facebook);
		s_checks[(int)InterventionTriggerType.Twitter] = new PTInterventionSystem.CheckIntervention(Check_Twitter);
		s_checks[(int)InterventionTriggerType.ReceiveUpdates] = new PTInterventionSystem.CheckIntervention(Check_ReceiveUpdates);


		s_checks[(int)InterventionTriggerType.CraftingItemsAvailable] = new PTInterventionSystem.CheckIntervention(Check_CraftingItemsAvailable);

		s_checks[(int)InterventionTriggerType.ItemSlotSelected] = new PTInterventionSystem.CheckIntervention(Check_ItemSlotSelected);
		s_checks[(int)InterventionTriggerType.ItemSlotNotSelected] = new PTInterventionSystem.CheckIntervention(Check_ItemSlotNotSelected);
		s_checks[(int)InterventionTriggerType.ItemSelected] = new PTInterventionSystem.CheckIntervention(Check_ItemSelected);
		s_checks[(int)InterventionTriggerType.ItemNotSelected] = new PTInterventionSystem.CheckIntervention(Check_ItemNotSelected);
		s_checks[(int)InterventionTriggerType.ItemEquipped] = new PTInterventionSystem.CheckIntervention(Check_ItemEquipped);

		s_checks[(int)InterventionTriggerType.CraftingSlotsFilled] = new PTInterventionSystem.CheckIntervention(Check_CraftingSlotsFilled);
		s_checks[(int)InterventionTriggerType.CraftingLevelBelowThreshold] = new PTInterventionSystem.CheckIntervention(Check_CraftingLevelBelowThreshold);

		s_checks[(int)InterventionTriggerType.StructuralIntegrityBelowThreshold] = new PTInterventionSystem.CheckIntervention(Check_StructuralIntegrityBelowThreshold);

		s_checks[(int)InterventionTriggerType.SupplyRunNotSeen] = new PTInterventionSystem.CheckIntervention(Check_SupplyRunNotSeen);
		s_checks[(int)InterventionTriggerType.SupplyRunFirstTime] = new PTInterventionSystem.CheckIntervention(Check_SupplyRunFirstTime);

		s_checks[(int)InterventionTriggerType.NameNotEntered] = new PTInterventionSystem.CheckIntervention(Check_NameNotEntered);

		s_checks[(int)InterventionTriggerType.GearScoreOKForMission] = new PTInterventionSystem.CheckIntervention(Check_GearScoreOKForMission);
		s_checks[(int)InterventionTriggerType.GearScoreNotOKForMission] = new PTInterventionSystem.CheckIntervention(Check_GearScoreNotOKForMission);
		s_checks[(int)InterventionTriggerType.CanAutoEquipFullyForMission] = new PTInterventionSystem.CheckIntervention(Check_CanAutoEquipFullyForMission);
		s_checks[(int)InterventionTriggerType.CannotAutoEquipFullyForMission] = new PTInterventionSystem.CheckIntervention(Check_CannotAutoEquipFullyForMission);

		s_checks[(int)InterventionTriggerType.SalvageTeamNotAvailable] = new PTInterventionSystem.CheckIntervention(Check_SalvageTeamNotAvailable);

		s_checks[(int)InterventionTriggerType.IsInterventionDone] = new PTInterventionSystem.CheckIntervention(Check_IsInterventionDone);
		s_checks[(int)InterventionTriggerType.IsInterventionNotDone] = new PTInterventionSystem.CheckIntervention(Check_IsInterventionNotDone);

		s_checks[(int)InterventionTriggerType.LowItems] = new PTInterventionSystem.CheckIntervention(Check_LowItems);
		s_checks[(int)InterventionTriggerType.LowMetalScraps] = new PTInterventionSystem.CheckIntervention(Check_LowOre);
		s_checks[(int)InterventionTriggerType.LowXP] = new PTInterventionSystem.CheckIntervention(Check_LowXP);

		s_checks[(int)InterventionTriggerType.ReviveAvailable] = new PTInterventionSystem.CheckIntervention(Check_ReviveAvailable);
		s_checks[(int)InterventionTriggerType.InventoryNotFull] = new PTInterventionSystem.CheckIntervention(Check_InventoryNotFull);

		s_checks[(int)InterventionTriggerType.CraftedItemReady] = new PTInterventionSystem.CheckIntervention(Check_CraftedItemReady);
		s_checks[(int)InterventionTriggerType.CraftedItemNotReady] = new PTInterventionSystem.CheckIntervention(Check_CraftedItemNotReady);
		s_checks[(int)InterventionTriggerType.CraftPipelineInProgress] = new PTInterventionSystem.CheckIntervention(Check_CraftPipelineInProgress);
		s_checks[(int)InterventionTriggerType.CraftPipelineNotInProgress] = new PTInterventionSystem.CheckIntervention(Check_CraftPipelineNotInProgress);

		s_checks[(int)InterventionTriggerType.IsCraftItemTypeSelected] = new PTInterventionSystem.CheckIntervention(Check_IsCraftItemTypeSelected);

		s_checks[(int)InterventionTriggerType.DealActive] = new PTInterventionSystem.CheckIntervention(Check_DealActive);
		s_checks[(int)InterventionTriggerType.DealExpired] = new PTInterventionSystem.CheckIntervention(Check_DealExpired);

		s_checks[(int)InterventionTriggerType.UpgradesUnlocked] = new PTInterventionSystem.CheckIntervention(Check_UpgradesUnlocked);
		s_checks[(int)InterventionTriggerType.UpgradeRequiredForMission] = new PTInterventionSystem.CheckIntervention(Check_UpgradeRequiredForMission);
		s_checks[(int)InterventionTriggerType.ForgeModeUpgrading] = new PTInterventionSystem.CheckIntervention(Check_ForgeModeUpgrading);
		s_checks[(int)InterventionTriggerType.ForgeModeForging] = new PTInterventionSystem.CheckIntervention(Check_ForgeModeForging);

		s_checks[(int)InterventionTriggerType.ScrappingUnlocked] = new PTInterventionSystem.CheckIntervention(Check_ScrappingUnlocked);
		
		s_checks[(int)InterventionTriggerType.EventsAvailable] = new PTInterventionSystem.CheckIntervention(Check_EventsAvailable);

		s_checks[(int)InterventionTriggerType.SupplyDropClaimed] = new PTInterventionSystem.CheckIntervention(Check_SupplyDropClaimed);

		s_checks[(int)InterventionTriggerType.InterventionFlagActive] = new PTInterventionSystem.CheckIntervention(Check_InterventionFlagActive);
		s_checks[(int)InterventionTriggerType.InterventionFlagNotActive] = new PTInterventionSystem.CheckIntervention(Check_InterventionFlagNotActive);

		// Lets a condition list pass unconditionally, for example a single trigger in "all" mode.
		s_checks[(int)InterventionTriggerType.ConditionAlwaysTrue] = new PTInterventionSystem.CheckIntervention ((x) => true);
		s_checks[(int)InterventionTriggerType.HoldLCtrl] = new PTInterventionSystem.CheckIntervention(Check_HoldLCtrl);	

		s_checks[(int)InterventionTriggerType.ExistingCustomer] = new PTInterventionSystem.CheckIntervention(Check_ExistingCustomer);
		s_checks[(int)InterventionTriggerType.NotExistingCustomer] = new PTInterventionSystem.CheckIntervention(Check_NotExistingCustomer);

		s_actions = new PTInterventionSystem.DoIntervention[System.Enum.GetValues(typeof(InterventionActionType)).Length];
		s_actions[(int)InterventionActionType.InterventionPopup] = new PTInterventionSystem.DoIntervention(DoAction_InterventionPopup);
		s_actions[(int)InterventionActionType.Dialog] = new PTInterventionSystem.DoIntervention(DoAction_Dialog);
		s_actions[(int)InterventionActionType.DialogByDefinition] = new PTInterventionSystem.DoIntervention(DoAction_DialogByDefinition);
		s_actions[(int)InterventionActionType.JumpToScreen] = new PTInterventionSystem.DoIntervention(DoAction_JumpToScreen);
		s_actions[(int)InterventionActionType.JumpBackToScreen] = new PTInterventionSystem.DoIntervention(DoAction_JumpBackToScreen);
		s_actions[(int)InterventionActionType.PlayMusic] = new PTInterventionSystem.DoIntervention(DoAction_PlayMusic);
		s_actions[(int)InterventionActionType.SetSelectedMission] = new PTInterventionSystem.DoIntervention(DoAction_SetSelectedMission);
		s_actions[(int)InterventionActionType.SetSelectedMissionAndForce] = new PTInterventionSystem.DoIntervention(DoAction_SetSelectedMissionAndForce);
		s_actions[(int)InterventionActionType.GoToNextLockedChapterGate] = new PTInterventionSystem.DoIntervention(DoAction_GoToNextLockedChapterGate);
		s_actions[(int)InterventionActionType.TriggerSalvage] = new PTInterventionSystem.DoIntervention((x, y, z) => {}); // no action, SupplyRun doesn't need it
	}
	

	/// <summary>
	/// Duplicates are allowed; the same dependant added twice is simply marked done twice.
	/// </summary>
	public void RegisterAsCompletionDependent(Intervention dependant)
	{
		m_completionDependants.Add(dependant);
	}

	#region Check Conditions

	/// <summary>
	/// Looks up the level by ID and compares its index with the mission currently selected on the
	/// missions screen.
	/// </summary>
	private bool Check_MissionSelected(string level)
	{
		int levelIndex = GameData.GetInstance ().GetLevelIndexByID (level);
		return levelIndex == UIActions_Missions.GetInstance().GetSelectedMissionIndex();
	}

	/// <summary>
	/// The first-time-unlocked output is discarded; only the unlocked state matters.
	/// </summary>
	private bool Check_MissionUnlocked(string level)
	{
		int levelIndex = GameData.GetInstance ().GetLevelIndexByID (level);
		bool firstTimeUnlocked = false;
		return GameDataUnlocking.GetLevelUnlocked(levelIndex, ref firstTimeUnlocked);
	}

	private bool Check_MissionCompleted(string level)
	{
		// completed or paid at least once
		int levelIndex = GameData.GetInstance ().GetLevelIndexByID (level);
		return GameDataUnlocking.GetLevelCompleted (levelIndex);
	}


	/// <summary>
	/// The chapter is found by ID, and its index minus one is compared with the displayed chapter.
	/// For example, index 3 matches when displayed chapter 2 is shown. An ID that does not resolve
	/// (-1) can still match the patrols entry, and only while the map shows patrols.
	/// </summary>
	private bool Check_ChapterSelected(string requestedChapterName)
	{
		UIScreen_CampaignMap campaignMap = UIScreen_CampaignMap.GetInstance();
		int requestedChapter = GameData.GetInstance ().GetChapterIndexByID (requestedChapterName);
		
		if(requestedChapter != -1)
		{
			return campaignMap.DisplayedChapter == requestedChapter - 1;
		}
		else
		{
			return requestedChapterName == GameData.GetInstance().GetPatrols().GetID() && campaignMap.DisplayedChapterIsPatrols;
		}
	}

	private bool Check_ChapterNotSelected(string chapter)
	{
		return !Check_ChapterSelected (chapter);
	}

	private bool Check_ChapterUnlocked(string chapter)
	{
		int chapterIndex = GameData.GetInstance ().GetChapterIndexByID (chapter);
		bool firstTimeUnlocked = false;
		return GameDataUnlocking.GetChapterUnlocked (chapterIndex, ref firstTimeUnlocked);
	}

	private bool Check_ChapterCompleted(string chapter)
	{
		int chapterIndex = GameData.GetInstance ().GetChapterIndexByID (chapter);
		return GameDataUnlocking.GetAllChapterLevelsCompleted (chapterIndex);
	}

	/// <summary>
	/// Ignores its argument and looks at the next locked chapter instead. Example: with 6 chapters
	/// and next locked chapter 4, it returns true only if every level of chapter 3 is completed and
	/// chapter 4 is still not unlocked. An index equal to or above the chapter count returns false.
	/// </summary>
	private bool Check_ChapterGateLocked(string chapter)
	{
		int chapterIndex = GameDataUnlocking.GetNextLockedChapter();

		if(chapterIndex < GameData.GetInstance().GetNumChapters() && GameDataUnlocking.GetAllChapterLevelsCompleted (chapterIndex - 1))
		{
			bool firstTimeUnlocked = false;
			bool chapterUnlocked = GameDataUnlocking.GetChapterUnlocked (chapterIndex, ref firstTimeUnlocked);
			
			return !chapterUnlocked;
		}
		
		return false;
	}
	
	/// <summary>
	/// The data must be a decimal integer, or int.Parse throws; it passes while the player's level
	/// is strictly below that value.
	/// </summary>
	private bool Check_PlayerLessThanRequiredLevel(string data)
	{
		int requiredLevel = int.Parse(data);

		return GameData.GetInstance().GetPlayerData().GetCurrentLevel() < requiredLevel;
	}

	/// <summary>
	/// Passes only when the player's VIP level is exactly zero; the data argument is ignored.
	/// </summary>
	private bool Check_VIP(string data)
	{
		return GameData.GetInstance().GetPlayerData().GetVIPLevel() == 0;
	}

	private bool Check_Facebook(string data)
	{
		return !GameData.GetInstance().GetSettings().FacebookLoginRewarded;
	}
	
	private bool Check_Twitter(string data)
	{
		return !GameData.GetInstance().GetSettings().TwitterLoginDone;
	}
	
	private bool Check_ReceiveUpdates(string data)
	{
		return !GameData.GetInstance().GetSettings().ReceiveUpdates;
	}

	private bool Check_CraftingItemsAvailable(string data)
	{
		// Passes when at least one inventory item qualifies for crafting, with no upper limit
		// passed to the query.
		return GameData.GetInstance().GetInventory().GetItemListForCrafting(true, int.MaxValue).Count > 0;
	}

	/// <summary>
	/// Compares the data with the enum name of the last slot given to SetWargearSlotSelected.
	/// </summary>
	private bool Check_ItemSlotSelected(string data)
	{
		return data == s_wargearSlotSelected.ToString();
	}

	private bool Check_ItemSlotNotSelected(string data)
	{
		return !Check_ItemSlotSelected(data);
	}

	/// <summary>
	/// False while no item has been recorded; otherwise compares the data with the item's subtype
	/// name.
	/// </summary>
	private bool Check_ItemSelected(string data)
	{
		bool itemIsSelected = false;
		if(s_wargearItemSelected != null)
		{
			itemIsSelected = data == s_wargearItemSelected.GetSubType().ToString();
		}
		return itemIsSelected;
	}

	private bool Check_ItemNotSelected(string data)
	{
		return !Check_ItemSelected(data);
	}

	/// <summary>
	/// Reading consumes the flag, so only the first evaluation after SetWargearItemEquipped returns
	/// true.
	/// </summary>
	private bool Check_ItemEquipped(string data)
	{
		bool equipped = s_wargearItemEquipped;
		s_wargearItemEquipped = false;
		return equipped;
	}

	/// <summary>
	/// False when no pipeline is selected (-1); otherwise the filled-slot count must equal the
	/// parsed number exactly, not just reach it.
	/// </summary>
	private bool Check_CraftingSlotsFilled(string data)
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int selectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
		
		if(selectedPipelineIndex == -1)
		{
			return false;
		}
		
		int neededSlots = int.Parse(data);
		return craftingData.GetNumFilledCraftingSlots(selectedPipelineIndex) == neededSlots;
	}

	/// <summary>
	/// Example: crafting level 5, threshold 3 and player level 10 give 8 &lt; 10, so it passes; at
	/// player level 8 it does not.
	/// </summary>
	private bool Check_CraftingLevelBelowThreshold(string data)
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int threshold = int.Parse(data);

		return craftingData.GetCraftingLevel() + threshold < GameData.GetInstance().GetPlayerData().GetCurrentLevel();
	}

	private bool Check_StructuralIntegrityBelowThreshold(string data)
	{
		return GameData.GetInstance().GetPlayerData().IsStructuralIntegrityBelowPenaltyThreshold();
	}
	
	private bool Check_SupplyRunNotSeen(string data)
	{
		return !UIScreen_SupplyRun.HasBeenSeen();
	}

	/// <summary>
	/// Passes only when the supply run screen has never been seen and the player has never used a
	/// supply run.
	/// </summary>
	public bool Check_SupplyRunFirstTime(string data)
	{
		if(Check_SupplyRunNotSeen(data) && !GameData.GetInstance().GetPlayerData().HasUsedSupplyRunBefore())
		{
			return true;
		}
		return false;
	}

	private bool Check_NameNotEntered(String data)
	{
		return !GameData.GetInstance().GetPlayerData().GetDoneNameEntry();
	}

	/// <summary>
	/// Each of the four gear checks returns false in the after-death wargear mode, so neither a
	/// check nor its opposite can fire on that screen.
	/// </summary>
	private bool Check_GearScoreOKForMission(String data)
	{
		if(UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.CachelessWargearAfterDeath)
		{
			return false;
		}
		
		return FrontEnd.GetInstance().GetWargearAdvisor().CanPlayerEnterMission();
	}
	
	private bool Check_GearScoreNotOKForMission(String data)
	{
		// also used for clachelesslose screen with autoequip - prevent interventions triggered there
		if(UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.CachelessWargearAfterDeath)
		{
			return false;
		}
		
		return !FrontEnd.GetInstance().GetWargearAdvisor().CanPlayerEnterMission();
	}
	
	private bool Check_CanAutoEquipFullyForMission(String data)
	{
		// also used for clachelesslose screen with autoequip - prevent interventions triggered there
		if(UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.CachelessWargearAfterDeath)
		{
			return false;
		}
		
		return FrontEnd.GetInstance().GetWargearAdvisor().CanAutoEquip(true);
	}
	
	private bool Check_CannotAutoEquipFullyForMission(String data)
	{
		// also used for clachelesslose screen with autoequip - prevent interventions triggered there
		if(UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.CachelessWargearAfterDeath)
		{
			return false;
		}
		
		return !FrontEnd.GetInstance().GetWargearAdvisor().CanAutoEquip(true);
	}

	private bool Check_SalvageTeamNotAvailable(string data)
	{
		return !SupplyRun.IsFreeSalvageAvailable();
	}

	/// <summary>
	/// Resolves another intervention by identifier; being shown this session counts as done, even
	/// before completion.
	/// </summary>
	private bool Check_IsInterventionDone(string data)
	{
		Intervention intervention = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention(data);
		
		return intervention.Done || intervention.PreviouslyShownThisSession;
	}
	
	/// <summary>
	/// The exact negation of Check_IsInterventionDone: not done and not shown this session.
	/// </summary>
	private bool Check_IsInterventionNotDone(string data)
	{
		Intervention intervention = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention(data);
		
		return !intervention.Done && !intervention.PreviouslyShownThisSession;
	}

	#region Low Resources/Upgrade Availability

	private bool Check_LowItems(string data)
	{
		return false;
	}

	private bool Check_LowOre(string data)
	{
		return false;
	}

	private bool Check_LowXP(string data)
	{
		return false;
	}

	private bool Check_ReviveAvailable(string data)
	{
		return GameData.GetInstance().IsReviveAllowed();
	}
	#endregion

	#region Messages

	private bool Check_InventoryNotFull(string data)
	{
		// The data must be a case-sensitive name of Inventory.LimitStatus, or Enum.Parse throws;
		// the call also updates the inventory's limit state.
		Inventory.LimitStatus target = (Inventory.LimitStatus)Enum.Parse(typeof(Inventory.LimitStatus), data);

		return GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus(target);
	}

	private bool Check_CraftedItemReady(string data)
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		// The data is a pipeline index and must be a decimal integer.
		int pipelineIndex = int.Parse(data);

		return craftingData.GetPipelineCompleted(pipelineIndex);
	}
	
	private bool Check_CraftedItemNotReady(string data)
	{
		return !Check_CraftedItemReady (data);
	}

	/// <summary>
	/// Ignores its data; passes when some pipeline is selected and it has a target subtype other
	/// than None.
	/// </summary>
	private bool Check_IsCraftItemTypeSelected(string data)
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int selectedPipeline = craftingData.GetCurrentlySelectedPipelineIndex();

		return selectedPipeline != -1 && craftingData.GetTargetSubType(selectedPipeline) != ItemSubType.None;
	}

	private bool Check_CraftPipelineInProgress(string data)
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int pipelineIndex = int.Parse(data);

		return craftingData.GetPipelineIsInProgress(pipelineIndex);
	}
	
	private bool Check_CraftPipelineNotInProgress(string data)
	{
		return !Check_CraftPipelineInProgress(data);
	}

	/// <summary>
	/// Has a side effect: when a last-chance deal exists, it is handed to the deal screen before
	/// the check returns true.
	/// </summary>
	private bool Check_DealExpired(string data)
	{
		FB_IAPItem deal = IAPPackManager.GetLastChanceDeal();
		if(deal != null)
		{
			UIScreen_Deal.SetLastChanceDeal(deal, false);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The deal's store ID is compared with the data case-insensitively.
	/// </summary>
	private bool Check_DealActive(string data)
	{
		FB_IAPItem deal = IAPPackManager.GetCurrentPackDeal();
		return deal != null && deal.StoreConnectID.ToLower() == data.ToLower();
	}

	private bool Check_ExistingCustomer(string data)
	{
		bool appleClaimed = PTIAPs.GetInstance().APurchaseHasBeenMade();
		return appleClaimed;
	}

	private bool Check_NotExistingCustomer(string data)
	{
		return !Check_ExistingCustomer(data);
	}

	private bool Check_UpgradesUnlocked(string data)
	{
		return GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.CraftingUpgrade);
	}

	/// <summary>
	/// Passes only when crafting upgrades are unlocked and the wargear advisor reports that an
	/// upgrade would unblock the mission; the slot it reports is discarded here.
	/// </summary>
	private bool Check_UpgradeRequiredForMission(string data)
	{
		if(!GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.CraftingUpgrade))
		{
			return false;
		}

		WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		ItemSlot slot = ItemSlot.None;
		
		if(wargearAdvisor.WillAnUpgradeHelpUnblockThisMission(out slot))
		{
			return true;
		}
		return false;
	}

	private bool Check_ForgeModeUpgrading(string data)
	{
		return UIScreen_Crafting.GetInstance().GetMode() == CraftingScreenMode.Upgrading;
	}
	
	private bool Check_ForgeModeForging(string data)
	{
		// Any mode other than Upgrading counts as forging.
		return UIScreen_Crafting.GetInstance().GetMode() != CraftingScreenMode.Upgrading;
	}

	private bool Check_ScrappingUnlocked(String data)
	{
		return GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Scrapping);
	}

	private bool Check_EventsAvailable(string data)
	{
		return UIScreen_Home.EventsButtonIsActive;
	}

	/// <summary>
	/// Passes once the player has bought the first premium crate; the data is ignored.
	/// </summary>
	private bool Check_SupplyDropClaimed(string data)
	{
		GameData gameData = GameData.GetInstance();
		GameDataPlayer playerData = gameData.GetPlayerData();
		bool purchased = playerData.IsPurchasedFirstPremiumCrate();
		return purchased;
	}

	private bool Check_InterventionFlagActive(string flag)
	{
		return WargearTutorialsChecker.IsTutorialFlagActive (flag);
	}

	private bool Check_InterventionFlagNotActive(string flag)
	{
		return !Check_InterventionFlagActive (flag);
	}

	private bool Check_HoldLCtrl(string data)
	{
		return false;
	}

	#endregion Low Resources/Upgrade Availability

	#endregion
	#region Do Actions

	/// <summary>
	/// The popup is found by its custom scene name. For a WargearSlotNeedsUpgrade lookup,
	/// ButtonName is overwritten on the shared popup object with the button of the slot the advisor
	/// picks. A ButtonOnly layout, or a popup with a button name that was already shown this
	/// session, is closed at once; otherwise it is queued on a solid background at most 75% opaque,
	/// after the popup's Delay.
	/// </summary>
	private void DoAction_InterventionPopup(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
	{
		InterventionData interventionData = data as InterventionData;

		// find our popup information based on the data string (currently names of PTUICustomLayouts)
		InterventionPopup popup = interventionData.PopupList.Find(x => x.CustomScene.Name == dataString);

		if(popup.ButtonLookupType == InterventionPopup.ButtonLookupTypes.WargearSlotNeedsUpgrade)
		{
			WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
			ItemSlot slot = ItemSlot.None;
			
			if(wargearAdvisor.WillAnUpgradeHelpUnblockThisMission(out slot) && slot != ItemSlot.None)
			{
				popup.ButtonName = UIScreen_Wargear.GetInstance().GetSlotButton(slot).name;
			}
		}

		UIDialog_StoryPopup dialog = (UIDialog_StoryPopup)PTUIDialogManager.GetListedDialog("UIDialog_StoryPopup");
		dialog.SetUp (popup);

		if((popup.CustomScene.Layout == "ButtonOnly") || ((popup.ButtonName != string.Empty) && (alreadyTriggered != false)))
		{
			dialog.CloseAndClearIntervention();
		}
		else
		{
			PTUIDialogManager.SetBackgroundMaxAlpha(0.75f);
			PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Solid, popup.Delay);
		}
	}

	private void DoAction_Dialog(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
	{
		PTUIDialogBase dialog = PTUIDialogManager.GetListedDialog(dataString);
		PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
	}

	/// <summary>
	/// Searches the dialog definitions attached to the screen that triggered the intervention and
	/// queues the first whose name matches the data; if none match, nothing is queued.
	/// </summary>
	private void DoAction_DialogByDefinition(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
	{
		string triggerScreenName = PTInterventionSystem.GetTriggeringScreen ();
		PTUIScreen screen = PTUIScreenManager.GetInstance().FindScreenByName(triggerScreenName);

		PTUIDialogDefinition[] dialogDefinitions = screen.gameObject.GetComponents<PTUIDialogDefinition>();
		for(int i=0 ; i<dialogDefinitions.Length ; i++)
		{
			if(dialogDefinitions[i].name == dataString)
			{
				PTUIDialogManager.QueueDialog(dialogDefinitions[i], PTUIDialogManager.BackgroundMode.Blur, 0.0f);
				break;
			}
		}
	}

	private void DoAction_JumpToScreen(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
	{
		// The triggering screen is recorded as the back screen before navigating, so going back
		// returns to where the intervention fired.
		PTUIScreenManager.GetInstance().SetBackScreen(dataString, PTInterventionSystem.GetTriggeringScreen());
		UIActions.GetInstance().GoToScreen (dataString);
		PTInterventionSystem.ClearIntervention();

		// For the deal screen, an expired-deal event is recorded when a last-chance deal exists;
		// otherwise an activation event is recorded for the current pack deal.
		if(dataString == "Deal")
		{
			FB_IAPItem deal = IAPPackManager.GetLastChanceDeal();
			PTAnalytics analytics = PTAnalytics.GetInstance();
			
			if(deal != null)
			{
				analytics.RecordEvent_InterventionDealExpired(deal.StoreConnectID);
			}
			else
			{
				deal = IAPPackManager.GetCurrentPackDeal();
				analytics.RecordEvent_InterventionDealActivated(deal.StoreConnectID);
			}
		}
	}

	private void DoAction_JumpBackToScreen(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
	{
		UIActions.GetInstance().GoBackToScreen (dataString);
		PTInterventionSystem.ClearIntervention();
	}

	private void DoAction_PlayMusic(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
	{
	}

	private void DoAction_SetSelectedMission(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
	{
		UIScreen_CampaignMap.SelectMissionBeforeEnter(dataString);
		PTInterventionSystem.ClearIntervention();
	}

	private void DoAction_SetSelectedMissionAndForce(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
	{
		UIScreen_CampaignMap.SelectMissionBeforeEnter(dataString, true, true);
		PTInterventionSystem.ClearIntervention();
	}

	/// <summary>
	/// Selects the chapter before the next locked one, matching Check_ChapterGateLocked, which
	/// tests that previous chapter's completion.
	/// </summary>
	private void DoAction_GoToNextLockedChapterGate(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
	{
		int chapterIndex = GameDataUnlocking.GetNextLockedChapter();
		UIScreen_CampaignMap.SelectChapterBeforeEnter(chapterIndex - 1); // selects the previous chapter
		
		PTInterventionSystem.ClearIntervention();
	}

	#endregion
	#region Static events

	/// <summary>
	/// Static selection state shared by all instances: written by the static setters below and read
	/// by the slot, item and equip checks.
	/// </summary>
	static InventoryItem s_wargearItemSelected;
	static ItemSlot s_wargearSlotSelected;
	static bool s_wargearItemEquipped;

	/// <summary>
	/// Sets a flag that Check_ItemEquipped clears on its next evaluation, then asks the system to
	/// re-evaluate.
	/// </summary>
	public static void SetWargearItemEquipped() 
	{
		s_wargearItemEquipped = true;
		PTInterventionSystem.Refresh();
	}

	public static void SetWargearSlotSelected(ItemSlot slot) 
	{
		s_wargearSlotSelected = slot;
		PTInterventionSystem.Refresh();
	}

	/// <summary>
	/// Clearing the selection with null does not trigger a refresh, so item-not-selected conditions
	/// are only re-evaluated on the next refresh from elsewhere.
	/// </summary>
	public static void SetWargearItemSelected(InventoryItem item)
	{
		s_wargearItemSelected = item;

		if(item != null)
		{
			PTInterventionSystem.Refresh();
		}
	}


	public void LogMessageIfVerbose(string message)
	{
		if(Log)
		{
			PTInterventionSystem.Log(message);
		}
	}
	#endregion

	#endregion
}

/// <summary>
/// Holds only a custom layout scene reference and is not used by the intervention class.
/// </summary>
public class StoryScene
{
	public PTUICustomLayoutScene CustomScene;

    public StoryScene()
    {
	}
}

/// <summary>
/// Per-popup display settings, looked up by CustomScene.Name in DoAction_InterventionPopup and
/// passed to the story popup dialog's SetUp.
/// </summary>
public class InterventionPopup
{
	public enum ButtonLookupTypes
	{
		None,
		WargearSlotNeedsUpgrade,
	}

	/// <summary>
	/// Its Name identifies the popup from ActionData, and a Layout of "ButtonOnly" makes the popup
	/// close immediately instead of being queued.
	/// </summary>
	public PTUICustomLayoutScene CustomScene;

	public Vector2[] DialogOffset;
	/// <summary>
	/// When ButtonLookupType is WargearSlotNeedsUpgrade, this is replaced at runtime with the
	/// chosen slot button's name, and the change stays on this object for later showings.
	/// </summary>
	public string ButtonName;
	public float ArrowAngle;
	public float ArrowDistanceOffset;
	/// <summary>
	/// Passed as the queue delay when the popup dialog is queued.
	/// </summary>
	public float Delay;
	public bool DragAndDrop;

	public bool WaitForCurrentToClose;

	public bool TriggerToolTips;

	/// <summary>
	/// None keeps ButtonName as configured; WargearSlotNeedsUpgrade asks the wargear advisor for a
	/// slot button when the popup fires.
	/// </summary>
	public ButtonLookupTypes ButtonLookupType = ButtonLookupTypes.None;

}
