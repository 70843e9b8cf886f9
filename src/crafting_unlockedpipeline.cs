/*
 * Runs one crafting pipeline panel on the crafting screen. Refresh reads the currently selected
 * pipeline from the shared crafting game data and switches between four views: template selection,
 * slot filling with a cost and quality preview, an in-progress timer, and collection. Player
 * actions such as auto-fill, begin, skip and collect write to that game data and then ask the
 * parent screen to refresh everything, which leads back into Refresh. The recipe parameters
 * computed by the last Refresh are cached and reused by BeginCrafting, PurchaseSuccessful and the
 * high-cost check, so Refresh must run on the current slots before a purchase. Update polls the
 * timer every frame so that a finished pipeline triggers one refresh.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;


public class Crafting_UnlockedPipeline : MonoBehaviour 
{

	#region Inspector Fields
	[SerializeField] private GameObject m_templatesPanel = null;
	[SerializeField] private GameObject m_templatesPanelLowestGearScore = null;
    [SerializeField] private CraftingTemplate m_templatesButtonPrefab = null;
    [SerializeField] private Transform m_templatesList = null;
    [SerializeField] private ItemSubType[] m_templateSortOrder = null;

    [SerializeField] private PTTextMeshPro m_pipelineHeadingText = null;
	[SerializeField] private PTTextMeshPro m_pipelineSubHeadingText = null;

	[SerializeField] private GameObject m_slotsParent = null;

	[SerializeField] private GameObject m_commonElements = null;
	[SerializeField] private UINavButton m_autoFillSlotButton = null;
	[SerializeField] private UINavButton m_hardCurrencyButton = null;
	[SerializeField] private PTTextMeshPro m_hardCurrencyButtonText = null;
	[SerializeField] private UINavButton m_softCurrencyButton = null;
	[SerializeField] private PTTextMeshPro m_softCurrencyButtonText = null;
	[SerializeField] private UINavButton m_skipCraftingCurrencyButton = null;
	[SerializeField] private PTTextMeshPro m_skipCraftingCurrencyButtonText = null;

	[SerializeField] private GameObject m_PreCraftingPanel = null;

	[SerializeField] private GameObject m_InProgressPanel = null;

	[SerializeField] private GameObject m_completedPanel = null;
	[SerializeField] private UINavButton m_collectButton = null;
	[SerializeField] private UINavButton m_collectAndEquipButton = null;

	[SerializeField] private GameObject m_pipesRoot = null;
	[SerializeField] private GameObject m_castRoot = null;

	[SerializeField] private GameObject m_qualityChance = null;
	[SerializeField] private Image[] m_chanceBars = null;
	[SerializeField] private PTTextMeshPro m_minGearScore = null;

	[SerializeField] private Image m_targetItemIconBG = null;
	[SerializeField] private Image m_targetItemIcon = null;
	[SerializeField] private Crafting_CompletedItem m_completedItemHolder = null;

	[SerializeField] private UIScreen_Crafting m_parentScreen;
	[SerializeField] private Crafting_ForgeAnimator m_animator = null;

	[SerializeField] private GameObject m_cappedItemTooltip = null;

	/// <summary>
	/// Filled in Awake from the slot components under m_slotsParent. Its length is the slot count
	/// used to index the selected pipeline's slots in the game data, so UI slot i maps to data slot
	/// i.
	/// </summary>
	private CraftingSlot[] m_slots = null;
	#endregion

	/// <summary>
	/// Records which purchase is pending, so the shared PurchaseSuccessful callback knows whether
	/// to start a timed craft, start an immediate craft, or end a running pipeline.
	/// </summary>
	enum CraftingPurchaseType
	{
		CraftImmediately = 0,
		CraftWait = 1,
		CraftSkip = 2
	}

	private CraftingPurchaseType m_craftingPurchase;
	/// <summary>
	/// Set by SkipCrafting because a skip can target any pipeline index, not only the selected one.
	/// PurchaseSuccessful ends and selects this index.
	/// </summary>
	private int m_purchasePipeline;
	/// <summary>
	/// Result of the last recipe computation in Refresh, made only when two or more slots are
	/// filled. Otherwise it keeps its previous value, and it is null until first computed, which
	/// SetUpChanceBars checks.
	/// </summary>
	private CraftingRecipe.Parameters m_craftingParameters;
	/// <summary>
	/// Limits the high-cost check to one run until ClearCraftingCostIsHighFlag resets it.
	/// </summary>
	private bool m_craftingCostIsHighDialogDone;
	/// <summary>
	/// Armed while a pipeline counts down or after an immediate craft. UpdatePipelineTimer uses it
	/// to fire exactly one screen refresh once the pipeline reports completed.
	/// </summary>
	private bool m_refresh = false;
	/// <summary>
	/// While above zero, the next template view builds the buttons from the prefab, and each build
	/// decrements it. At zero, the existing buttons are only refreshed. Awake sets it to 1.
	/// </summary>
	private int m_initiateTemplateSelectorCounter;
	/// <summary>
	/// Width of a chance bar at a value of 1. It is read once from the first bar so that later
	/// resizing scales from the original width rather than from an already shrunk bar.
	/// </summary>
	private float m_chanceBarWidth;

	void Awake()
	{
		// The zero check keeps the first measured width if Awake runs again after the bars have
		// been resized.
		if (m_chanceBarWidth == 0f)
		{		
			RectTransform rectTransform = m_chanceBars[0].gameObject.GetComponent<RectTransform>();
			Vector2 sizeDelta = rectTransform.sizeDelta;
			m_chanceBarWidth = sizeDelta.x;
		}
		// GetComponentsInChildren returns slots in hierarchy order, which fixes the slot index
		// order.
		m_slots = m_slotsParent.GetComponentsInChildren<CraftingSlot>();
		m_initiateTemplateSelectorCounter = 1;
	}


	public void ClearCraftingCostIsHighFlag()
	{
		m_craftingCostIsHighDialogDone = false;
	}

	void Update()
	{
		UpdatePipelineTimer();

		// While the crafting tutorial runs, an open story popup is closed once the selected
		// pipeline's item has under 5 seconds left.
		if (!WargearTutorialsChecker.IsCraftingTutorialComplete())
		{
			GameDataCrafting crafting = GameData.GetInstance().GetCraftingData();
			int pipelineIndex = crafting.GetCurrentlySelectedPipelineIndex();
			InventoryItem craftedItem = crafting.GetPipelineItem(pipelineIndex);
			if (craftedItem != null)
			{
				if (crafting.GetPipelineTimeRemainingInSeconds(pipelineIndex) < 5)
				{
					UIDialog_StoryPopup activeStoryDialog = PTUIDialogManager.GetActiveDialog() as UIDialog_StoryPopup;
					if(activeStoryDialog != null)
					{
						activeStoryDialog.CloseAndClearIntervention();
					}
				}
			}
		}
	}

	/// <summary>
	/// Chooses the view from the selected pipeline. An item that is completed shows the collect
	/// panel, and an item still running shows the timer. With no item, a missing target subtype
	/// shows template selection, and a set target shows the slots plus, with two or more slotted
	/// items, a recipe preview.
	/// </summary>
	public void Refresh()
	{
		GameDataCrafting gameDataCrafting = GameData.GetInstance().GetCraftingData();
		int pipelineIndex = gameDataCrafting.GetCurrentlySelectedPipelineIndex();
		ItemSubType targetingItemSubType = gameDataCrafting.GetTargetSubType(pipelineIndex);
		InventoryItem craftedItem = gameDataCrafting.GetPipelineItem(pipelineIndex);

		// The capped tooltip is hidden on every refresh and shown again only by the recipe
		// preview, when the recipe was capped by forge tier.
		if (m_cappedItemTooltip.activeSelf)
		{
			m_cappedItemTooltip.SetActive(false);
		}
	
		if (craftedItem != null)
		{
			m_templatesPanel.SetActive(false);
			m_castRoot.SetActive(true);
			m_pipelineSubHeadingText.gameObject.SetActive(true);

			bool craftingCompleted = gameDataCrafting.GetPipelineCompleted(pipelineIndex);

			if (craftingCompleted)
			{
				m_completedPanel.SetActive(true);
				m_commonElements.SetActive(false);

				m_PreCraftingPanel.SetActive(false);
				m_InProgressPanel.SetActive(false);


				m_pipesRoot.SetActive(false);

				m_pipelineHeadingText.text = GameText.Get("STR_COLLECT_ITEM");
				m_pipelineSubHeadingText.text = GameText.Get("STR_NEW_ITEM_TO_COLLECT");

				m_completedItemHolder.Refresh(craftedItem);

				bool isTutorialDone = WargearTutorialsChecker.IsCraftingCollectTutorialComplete();

				m_collectAndEquipButton.SetInteractable(isTutorialDone);

				// A hotlinked item that meets the requirement highlights only collect-and-equip.
				// Otherwise both buttons are highlighted.
				bool hotLinkedItemMeetsRequirement = m_parentScreen.ItemHotlinkedAndMeetsRequirement(craftedItem);
				if (hotLinkedItemMeetsRequirement)
				{
					m_collectButton.SetHighlighted(false);
					m_collectAndEquipButton.SetHighlighted(true);
				}
				else
				{
					m_collectButton.SetHighlighted(true);
					m_collectAndEquipButton.SetHighlighted(true);
				}

				if (!isTutorialDone)
				{
					PTInterventionSystem.Refresh();
				}
			}		
			else
			{
				m_completedPanel.SetActive(false);
				m_commonElements.SetActive(true);

				m_PreCraftingPanel.SetActive(false);
				m_InProgressPanel.SetActive(true);


				m_pipesRoot.SetActive(true);

				// Called here so the remaining time and hurry cost text appear at once instead of
				// waiting for the next Update.
				UpdatePipelineTimer();

				// Uses the cached parameters from the preview that started this craft.
				SetUpChanceBars();

				ItemSubType itemSubType = craftedItem.GetSubType();
				WargearItemDef wargearItemDef = WargearDatabase.GetInstance().GetItemDef(itemSubType);
				m_pipelineHeadingText.text = string.Format(GameText.Get("STR_CRAFTING_NEW_X"), GameText.Get(wargearItemDef.GetStringID()));

				m_targetItemIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(itemSubType, true);
				m_targetItemIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(itemSubType, false);

				for (int i = 0; i < m_slots.Length; ++i)
				{
					m_slots[i].Refresh(true);
				}

				// The skip button is highlighted only once the remaining time is within the hurry
				// threshold.
				m_skipCraftingCurrencyButton.SetHighlighted(!gameDataCrafting.IsCraftingTimeMoreThanHurryThreshold(pipelineIndex));
			}
		}
		else
		{
			if (targetingItemSubType == ItemSubType.None)
			{
				m_templatesPanel.SetActive(true);
				// The first entry into template selection builds the buttons, and later entries
				// reuse them.
				if (m_initiateTemplateSelectorCounter > 0)
				{
						InitiateTemplateSelector();
				}
				else
				{
						RefreshTemplateSelector();
				}
				m_pipelineHeadingText.text = GameText.Get("STR_CRAFTING_AREA_NO_TEMPLATE");
				m_pipelineSubHeadingText.gameObject.SetActive(false);
				m_commonElements.SetActive(false);

				m_PreCraftingPanel.SetActive(false);

				m_pipesRoot.SetActive(false);
				m_castRoot.SetActive(false);
			}
			else
			{
				m_templatesPanel.SetActive(false);

				m_pipesRoot.SetActive(true);
				m_castRoot.SetActive(true);

				WargearItemDef wargearItemDef = WargearDatabase.GetInstance().GetItemDef(targetingItemSubType);
				m_pipelineHeadingText.text = string.Format(GameText.Get("STR_PREPARING_NEW_X"), GameText.Get(wargearItemDef.GetStringID()));
				m_pipelineSubHeadingText.gameObject.SetActive(true);

                bool isTutorialComplete = WargearTutorialsChecker.IsCraftingTutorialComplete();
				// Auto-fill needs at least one empty slot and a finished crafting tutorial.
				bool enableAutoFill = gameDataCrafting.GetNumAvailableCraftingSlots(pipelineIndex) > 0;
                enableAutoFill = enableAutoFill && isTutorialComplete;
				m_autoFillSlotButton.SetInteractable(enableAutoFill);

				m_targetItemIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(targetingItemSubType, true);
				m_targetItemIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(targetingItemSubType, false);

				int i;
				for (i = 0; i < m_slots.Length; ++i)
				{
					m_slots[i].Refresh(false);
				}
				// Empty slots are skipped, so the count equals the number of filled slots.
				List<InventoryItem> itemsInCraftingSlots = GetItemsInCraftingSlots();

                float desiredMinGearScore = FrontEnd.GetInstance().GetWargearAdvisor().GetTargetGearScore(targetingItemSubType);

                m_PreCraftingPanel.SetActive(true);

				// A recipe needs at least two ingredients. With zero or one item, both cost
				// buttons are disabled and show "-".
				if (itemsInCraftingSlots.Count > 1)
				{
					// FindBest picks a recipe for the slotted items, ParseIngredients feeds them
					// in, and CalculateParams yields the costs, time, quality percentages and
					// minimum score for the target. The result is cached for BeginCrafting and
					// CheckCraftingCostIsHigh.
					CraftingRecipe recipe = CraftingRecipe.FindBest(itemsInCraftingSlots);
					recipe.ParseIngredients(itemsInCraftingSlots);
					m_craftingParameters = recipe.CalculateParams(targetingItemSubType, desiredMinGearScore);

					bool isCappedByForgeTier = m_craftingParameters.m_wasCappedByForgeTier;
					m_cappedItemTooltip.SetActive(isCappedByForgeTier);

					// Converts seconds to TimeSpan ticks. For example, 3600 seconds times
					// 10,000,000 ticks per second gives 36,000,000,000 ticks, which is one hour.
					System.TimeSpan ts = new System.TimeSpan(m_craftingParameters.m_timeInSeconds * System.TimeSpan.TicksPerSecond);
					m_pipelineSubHeadingText.text = string.Format(GameText.Get("STR_CRAFTING_TIME"), GameText.GetDaysHoursMinsSecs(ts));

					// Hard currency is usable only after the tutorial, while soft currency is
					// always usable.
					m_hardCurrencyButton.SetInteractable(isTutorialComplete);
					m_softCurrencyButton.SetInteractable(true);

					m_hardCurrencyButton.SetHighlighted(true);
					m_softCurrencyButton.SetHighlighted(true);

					m_hardCurrencyButtonText.text = GameText.GetCurrencyString(ECurrencyType.Hard, m_craftingParameters.m_hardCost);
					m_softCurrencyButtonText.text = GameText.GetCurrencyString(ECurrencyType.Soft, m_craftingParameters.m_softCost);

					SetUpChanceBars();

					m_minGearScore.gameObject.SetActive(true);
					m_minGearScore.text = string.Format(GameText.Get("STR_MIN_GEAR_SCORE"), m_craftingParameters.m_minGearScore);

					m_autoFillSlotButton.SetHighlighted(false);
				}
				else
				{
					HideChanceBars();

					m_pipelineSubHeadingText.text = GameText.Get("STR_CRAFTING_ITEMS_TITLE_GOT_TEMPLATE");

					// The advisor's target score is shown as a requirement only when it is
					// positive.
					if (desiredMinGearScore > 0f)
					{
						m_minGearScore.gameObject.SetActive(true);
						m_minGearScore.text = string.Format(GameText.Get("STR_NEED_GEAR_SCORE"), desiredMinGearScore);
					}
					else
					{
						m_minGearScore.gameObject.SetActive(false);
					}

					m_hardCurrencyButton.SetInteractable(false);
					m_hardCurrencyButtonText.text = "-"; 
					m_hardCurrencyButton.SetHighlighted(false);
					m_softCurrencyButton.SetInteractable(false);
					m_softCurrencyButtonText.text = "-";
					m_softCurrencyButton.SetHighlighted(false);

					m_autoFillSlotButton.SetHighlighted(enableAutoFill);
				}

				m_commonElements.SetActive(true);
			}

			m_completedPanel.SetActive(false);
			m_InProgressPanel.SetActive(false);
		}

		// Clearing the flag here stops UpdatePipelineTimer from firing a second refresh after this
		// one. While a pipeline still runs, the next timer update arms it again.
		m_refresh = false;
	}

	public void InitSlots()
	{
		for (int i = 0; i < m_slots.Length; ++i)
		{
			m_slots[i].Init();
		}
	}

	/// <summary>
	/// Called every frame by Update and also from Refresh. A running pipeline updates the remaining
	/// time and hurry cost text and arms m_refresh. A completed pipeline with the flag armed
	/// triggers one RefreshAll and closes the current tutorial callout while the collect tutorial
	/// is unfinished. In any other state it does nothing.
	/// </summary>
	public void UpdatePipelineTimer()
	{
		GameDataCrafting gameDataCrafting = GameData.GetInstance().GetCraftingData();
		int pipelineIndex = gameDataCrafting.GetCurrentlySelectedPipelineIndex();
		System.TimeSpan timeLeft = gameDataCrafting.GetPipelineTimeRemaining(pipelineIndex);

		GameDataCraftingPipeline craftingPipeline = gameDataCrafting.GetCurrentlySelectedPipeline();

		if (craftingPipeline.Completed())
		{
			if (m_refresh)
			{
				m_parentScreen.RefreshAll();
				// Cleared immediately so completion causes one refresh, not one per frame.
				m_refresh = false;
				if (!WargearTutorialsChecker.IsCraftingCollectTutorialComplete())
				{
					TutorialCallOut.CloseCurrent();
				}
			}

		}
		else if(gameDataCrafting.GetPipelineIsInProgress(pipelineIndex))
		{

			m_pipelineSubHeadingText.text = string.Format(GameText.Get("STR_TIME_REMAINING"), GameText.GetDaysHoursMinsSecs(timeLeft));
			m_skipCraftingCurrencyButtonText.text = gameDataCrafting.GetHurryCostText(pipelineIndex);

			m_refresh = true;
		}
	}

	/// <summary>
	/// Sets the selected pipeline's target to None and unassigns one slot per UI slot, then
	/// RefreshAll shows template selection again.
	/// </summary>
	public void ClearTemplate()
	{
		GameDataCrafting gameDataCrafting = GameData.GetInstance().GetCraftingData();
		int pipelineIndex = gameDataCrafting.GetCurrentlySelectedPipelineIndex();

		gameDataCrafting.SetTargetSubType(pipelineIndex, ItemSubType.None);
		for(int i = 0; i < m_slots.Length; ++i)
		{
			gameDataCrafting.GetSlot(pipelineIndex, i).UnassignItem();
		}

		m_parentScreen.RefreshAll();
	}

	/// <summary>
	/// Returns the selected pipeline's non-null slot items in slot order. The list may be empty.
	/// </summary>
	private List<InventoryItem> GetItemsInCraftingSlots()
	{
		List<InventoryItem> itemsInCraftingSlots = new List<InventoryItem>();

		GameDataCrafting gameDataCrafting = GameData.GetInstance().GetCraftingData();
		int selectedPipeline = gameDataCrafting.GetCurrentlySelectedPipelineIndex();
		for (int i = 0; i < m_slots.Length; ++i)
		{
			InventoryItem item = gameDataCrafting.GetSlotItem(selectedPipeline, i);
			if (item != null)
			{
				itemsInCraftingSlots.Add(item);
			}
		}
		return itemsInCraftingSlots;
	}

	/// <summary>
	/// Writes the item into the first available slot of the selected pipeline and refreshes only
	/// that slot's view. It returns false, leaving the item unplaced, when no slot is free.
	/// </summary>
	public bool PutItemInNextAvailableCraftingSlot(InventoryItem item)
	{
		GameDataCrafting gameDataCrafting = GameData.GetInstance().GetCraftingData();
		int selectedPipeline = gameDataCrafting.GetCurrentlySelectedPipelineIndex();
		for (int i = 0; i < m_slots.Length; ++i)
		{
			if (gameDataCrafting.IsSlotAvailable(selectedPipeline, i))
			{
				gameDataCrafting.SetSlotItem(selectedPipeline, i, item);
				m_slots[i].Refresh(false);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Runs only with more than one filled slot and while the flag is unset. A popup appears when
	/// the cached cost ramp band exceeds the core threshold.
	/// </summary>
	public void CheckCraftingCostIsHigh()
	{
		GameDataCrafting gameDataCrafting = GameData.GetInstance().GetCraftingData();
		int selectedPipeline = gameDataCrafting.GetCurrentlySelectedPipelineIndex();
		if (gameDataCrafting.GetNumFilledCraftingSlots(selectedPipeline) > 1)
		{
			if (!m_craftingCostIsHighDialogDone)
			{
				// Reads the parameters cached by the last Refresh, so a refresh must come first,
				// as AutoFillSlots does.
				if (m_craftingParameters.m_costRampBand > CoreValues.Get().CrBase.CBT)
				{
					print("Cost ramp band: " + m_craftingParameters.m_costRampBand);

					UIDialog_StoryPopup.ThrowFakeStoryPopup("STRDLG_HIGH_COST_CRAFTING", "Friendly_HD_sacristan_Lucius_Irynblud");
				}

				// The flag and the advisor notice are set even when no popup was shown, so the
				// check runs once per reset.
				m_craftingCostIsHighDialogDone = true;
				FrontEnd.GetInstance().GetWargearAdvisor().SetCraftingCostHighAdvised();
			}
		}
	}

	/// <summary>
	/// Considers the first five percentage entries. Each positive entry shows its bar's parent and
	/// sets the bar width to the full width times the value, so a full width of 200 and a value of
	/// 0.25 gives 50. A zero entry hides the parent.
	/// </summary>
	private void SetUpChanceBars()
	{
		if (m_craftingParameters == null)
		{
			HideChanceBars();
		}
		else
		{
			m_qualityChance.SetActive(true);

			for (int i = 0; i < 5; ++i)
			{
				if (m_craftingParameters.m_percentages[i] > 0f)
				{
					m_chanceBars[i].transform.parent.gameObject.SetActive(true);

					RectTransform rt = m_chanceBars[i].GetComponent<RectTransform>();
					Vector2 sd = rt.sizeDelta;
					sd.x = m_chanceBarWidth * m_craftingParameters.m_percentages[i];
					rt.sizeDelta = sd;
				}
				else
				{
					m_chanceBars[i].transform.parent.gameObject.SetActive(false);
				}
			}
		}

	
	}

	private void HideChanceBars()
	{
		m_qualityChance.SetActive(false);
	}

	/// <summary>
	/// Records the purchase type and requests a spend using the cached parameters. An immediate
	/// craft costs hard currency with a titled prompt, and a waiting craft costs soft currency with
	/// no title. PurchaseSuccessful is passed as the callback.
	/// </summary>
	public void BeginCrafting(bool immediate)
	{
		if (immediate)
		{
			m_craftingPurchase = CraftingPurchaseType.CraftImmediately;
			UIActions.GetInstance().SpendCurrency(GameText.Get("STR_CRAFT_IMMEDIATELY"), false, ECurrencyType.Hard, m_craftingParameters.m_hardCost, PurchaseSuccessful);
		}
		else
		{
			m_craftingPurchase = CraftingPurchaseType.CraftWait;
			UIActions.GetInstance().SpendCurrency(null, false, ECurrencyType.Soft, m_craftingParameters.m_softCost, PurchaseSuccessful);
		}
		if(WargearTutorialsChecker.IsCraftingTutorialActive)
		{
			PTInterventionSystem.Refresh();
		}
	}

	public void SkipSelectedCrafting()
	{
		GameDataCrafting gameDataCrafting = GameData.GetInstance().GetCraftingData();
		int selectedPipeline = gameDataCrafting.GetCurrentlySelectedPipelineIndex();
		SkipCrafting(selectedPipeline);
	}

	/// <summary>
	/// Stores the purchase type and pipeline before spending, because the callback reads both. A
	/// cost of zero or less completes immediately without any spend.
	/// </summary>
	public void SkipCrafting(int pipelineIndex)
	{
		m_craftingPurchase = CraftingPurchaseType.CraftSkip;
		m_purchasePipeline = pipelineIndex;

		GameDataCrafting gameDataCrafting = GameData.GetInstance().GetCraftingData();
		int cost = gameDataCrafting.GetHurryCost(pipelineIndex);
		if (cost > 0)
		{
			UIActions.GetInstance().SpendCurrency(GameText.Get("STR_ADVISOR_HURRY_PIPELINE"), false, ECurrencyType.Hard, cost, PurchaseSuccessful);
		}
		else
		{
			PurchaseSuccessful();
		}
	}

	/// <summary>
	/// Called when the currency for crafting or skipping was successfully spent.
	/// </summary>
	public void PurchaseSuccessful()
	{
		// A skip ends and selects the target pipeline. Any other purchase removes the slotted
		// items from the inventory, creates the crafted item from the cached parameters, and
		// starts the selected pipeline with it. Both paths then report analytics, clear the
		// advisor requirement, and usually refresh the screen.
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();

		bool refreshScreenNow = true;
		if (m_craftingPurchase == CraftingPurchaseType.CraftSkip)
		{
			// The hurry cost is captured before EndPipelineNow so analytics report the cost that
			// was paid.
			int analyticsCost = craftingData.GetHurryCost(m_purchasePipeline);
			craftingData.EndPipelineNow(m_purchasePipeline);
			// Selecting the skipped pipeline makes its analytics ID and the refreshed screen refer
			// to it.
			craftingData.SetCurrentlySelectedPipeline(m_purchasePipeline);

			string pipelineID = craftingData.GetCurrentlySelectedPipeline().GetAnalyticsInstanceID();
			SendCraftingAnalytics("Hurry", pipelineID, craftingData.GetPipelineItem(m_purchasePipeline), ECurrencyType.Hard, analyticsCost);
		}
		else
		{
			// The same list is later sent to analytics as spent items.
			List<InventoryItem> influencingItems = GetItemsInCraftingSlots();
			int i;
			for (i = 0; i < influencingItems.Count; ++i)
			{
				GameData.GetInstance().GetInventory().RemoveItem(influencingItems[i]);
			}

			InventoryItem craftedItem = CraftingRecipe.CreateItem(m_craftingParameters);

			// A waiting craft runs for the recipe time. An immediate craft passes zero time, and
			// its refresh is left to UpdatePipelineTimer through m_refresh instead of happening
			// now.
			int time = 0;
			int hard = m_craftingParameters.m_hardCost;
			if(m_craftingPurchase == CraftingPurchaseType.CraftWait)
			{
				time = m_craftingParameters.m_timeInSeconds;
			}
			else
			{
				m_refresh = true;
				refreshScreenNow = false;
			}

			int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
			// The hard cost is passed to the pipeline for both purchase types.
			GameData.GetInstance().GetCraftingData().StartPipeline(pipelineIndex, craftedItem, hard, time);

			PTAudio.GetInstance().Play("FrontEnd_Crafting", Vector3.zero, false);

			if (m_craftingPurchase == CraftingPurchaseType.CraftWait)
			{
				string pipelineID = craftingData.GetCurrentlySelectedPipeline().GetAnalyticsInstanceID();
				SendCraftingAnalytics("Wait", pipelineID, craftedItem, ECurrencyType.Soft, m_craftingParameters.m_softCost, influencingItems);
			}
			else
			{
				// Immediate crafts send a null transactor ID.
				SendCraftingAnalytics("Immediate", null, craftedItem, ECurrencyType.Hard, m_craftingParameters.m_hardCost, influencingItems);
			}
		}
		FrontEnd.GetInstance().GetWargearAdvisor().ChangeCurrentRequirement(ItemSlot.None, false);

		if (refreshScreenNow)
		{
			m_parentScreen.RefreshAll();
		}
	}

	/// <summary>
	/// Turns the selected pipeline's item into a crate. A null result returns early with nothing
	/// recorded. Otherwise it records analytics at zero cost, a quest event and an achievement,
	/// then opens the salvage screen.
	/// </summary>
	public void CollectItem(bool equip)
	{
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		GameDataCraftingPipeline craftingPipeline = craftingData.GetCurrentlySelectedPipeline();
		int selectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();


		string pipelineID = craftingData.GetCurrentlySelectedPipeline().GetAnalyticsInstanceID();
		InventoryItem item = craftingData.ConvertCraftedItemToCrate(selectedPipelineIndex);
		if (item == null)
		{
			return;
		}

		SendCraftingAnalytics("Collect", pipelineID, item, ECurrencyType.Soft, 0);
		GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.CraftItem, item);
		AchievementManager.GetInstance().OnItemCrafted(craftingPipeline.IsQualityHigherThanExpected());

		InventoryItem hotlinkedItem = null;
		// A hotlinked item that meets the requirement opens the salvage screen in the "Wargear"
		// context. Every other case restarts the crafting flow and opens it in the "Crafting"
		// context, passing the item only when equipping.
		if (equip)
		{
			hotlinkedItem = item;
			if (m_parentScreen.ItemHotlinkedAndMeetsRequirement(hotlinkedItem))
			{
				UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen("Wargear", hotlinkedItem, "Crafting");
				return;
			}
		}
		UIScreen_Crafting.RestartFlowOnReentry();
		UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen("Crafting", hotlinkedItem, "Crafting");
	}

	/// <summary>
	/// For each subtype index from 0 to 16, takes that subtype's inventory list and drops items
	/// already slotted. It holds back the highest-score item and offers the unequipped rest.
	/// Candidates are sorted against the target score and placed into empty slots.
	/// </summary>
	public void AutoFillSlots()
	{
		WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		int desiredMinGearScore = 0;
		GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
		int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
		// With no advisor requirements left, int.MaxValue is used as the target for the sort
		// comparer.
		if (wargearAdvisor.GetNumRequirementsRemaining() > 0)
		{
			ItemSubType targetSubType = craftingData.GetTargetSubType(pipelineIndex);
			desiredMinGearScore = wargearAdvisor.GetTargetGearScore(targetSubType);
		}
		else
		{
			desiredMinGearScore = int.MaxValue;
		}

		int slotsLeft = craftingData.GetNumAvailableCraftingSlots(pipelineIndex);

		List<InventoryItem> candidateItems = new List<InventoryItem>();
		bool useLastOfSubType = false;
		// Slot items from all pipelines are excluded, so an item already slotted anywhere is never
		// offered again.
		List<InventoryItem> alreadyAssignedItems = craftingData.GetAllSlotItems();
		for (int i = 0; i < 17; i++)
		{
			ItemSubType iSubT = (ItemSubType)i;
			List<InventoryItem> thisSubtypeItems = GameData.GetInstance().GetInventory().GetItemListBySubType(iSubT, true, false);
			for (int j = 0; j < alreadyAssignedItems.Count; j++)
			{
				if (thisSubtypeItems.Contains(alreadyAssignedItems[j]))
				{
					thisSubtypeItems.Remove(alreadyAssignedItems[j]);
				}
			}
			// A lone remaining item is never offered. If it is unequipped, it only selects the
			// last-of-subtype message.
			if (thisSubtypeItems.Count == 1)
			{
				if(!thisSubtypeItems[0].IsEquipped())
				{
					useLastOfSubType = true;
				}
			}
			else if (thisSubtypeItems.Count > 0)
			{
				// Because the comparison is >=, ties keep back the last item with the highest
				// score. Scores of 10, 30 and 30 keep the third item, and the first two become
				// candidates if unequipped.
				InventoryItem highestGsItem = null;
				int highestGs = 0;
				for (int j = 0; j < thisSubtypeItems.Count; j++)
				{
					int gearScore = thisSubtypeItems[j].CalcGearScore();
					if (gearScore >= highestGs)
					{
						highestGsItem = thisSubtypeItems[j];
						highestGs = gearScore;
					}
				}
				thisSubtypeItems.Remove(highestGsItem);
				for (int j = 0; j < thisSubtypeItems.Count; j++)
				{
					if (!thisSubtypeItems[j].IsEquipped())
					{
						candidateItems.Add(thisSubtypeItems[j]);
					}
				}
			}
		}

		bool doAutoFill = true;
		// With no candidates, the message is last-of-subtype, not-enough when fewer than two slots
		// are filled, or no-more otherwise.
		if (candidateItems.Count == 0)
		{
			if (useLastOfSubType)
			{
				UIDialog_StoryPopup.ThrowFakeStoryPopup("STRDLG_USING_LAST_OF_SUBTYPE_FOR_CRAFTING", "Friendly_HD_sacristan_Lucius_Irynblud");
			}
			else
			{
				int filledSlots = craftingData.GetNumFilledCraftingSlots(pipelineIndex);
				if (filledSlots < 2)
				{
					UIDialog_StoryPopup.ThrowFakeStoryPopup("STRDLG_NOT_ENOUGH_ITEMS_AVAILABLE_FOR_CRAFTING", "Friendly_HD_sacristan_Lucius_Irynblud");
				}
				else
				{
					UIDialog_StoryPopup.ThrowFakeStoryPopup("STRDLG_NO_MORE_ITEMS_AVAILABLE_FOR_CRAFTING", "Friendly_HD_sacristan_Lucius_Irynblud");
				}
			}
			doAutoFill = false;
		}
		else if(candidateItems.Count == 1)
		{
			int filledSlots = craftingData.GetNumFilledCraftingSlots(pipelineIndex);
			if (filledSlots == 0)
			{
				if (useLastOfSubType)
				{
					UIDialog_StoryPopup.ThrowFakeStoryPopup("STRDLG_USING_LAST_OF_SUBTYPE_FOR_CRAFTING", "Friendly_HD_sacristan_Lucius_Irynblud");
				}
				else
				{
					UIDialog_StoryPopup.ThrowFakeStoryPopup("STRDLG_NOT_ENOUGH_ITEMS_AVAILABLE_FOR_CRAFTING", "Friendly_HD_sacristan_Lucius_Irynblud");
				}
				doAutoFill = false;
			}
		}

		if (doAutoFill)
		{
			IComparer<InventoryItem> comparer = new TargetGearScoreOrderComparer(desiredMinGearScore);
			candidateItems.Sort(comparer);
			// The loop is bounded by both the free slots and the candidates, and
			// PutItemInNextAvailableCraftingSlot fills slots in index order.
			for (int i = 0; i < slotsLeft && i < candidateItems.Count; ++i)
			{
				PutItemInNextAvailableCraftingSlot(candidateItems[i]);
			}

			// RefreshAll recomputes the cached parameters, which CheckCraftingCostIsHigh then
			// reads, so this order matters.
			m_parentScreen.RefreshAll();

			CheckCraftingCostIsHigh();
		}
	}

	/// <summary>
	/// Instantiates one button per subtype other than None and Count under the list and reorders
	/// them. The highlight goes to the advisor's template subtype, or else to the lowest-score
	/// equipped item's subtype. It also finds that item's button for the marker.
	/// </summary>
	private void InitiateTemplateSelector()
	{
		WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		ItemSubType templateSubType = wargearAdvisor.GetTemplateSubType();
		InventoryItem worstItemOfAllTime = wargearAdvisor.GetLowestGearScoreEquippedItem();
		if (templateSubType == ItemSubType.None)
		{
			templateSubType = worstItemOfAllTime.GetSubType();
		}
		CraftingTemplate[] addedTemplates = new CraftingTemplate[17];

		GameObject initialHighlight = null;
		GameObject worstItemGameObject = null;
		int templateIndex = 0;
		foreach (ItemSubType subType in System.Enum.GetValues(typeof(ItemSubType)))
		{
			if (subType != ItemSubType.None && subType != ItemSubType.Count)
			{
				CraftingTemplate templateScript = Object.Instantiate(m_templatesButtonPrefab) as CraftingTemplate;
				GameObject templateButton = templateScript.gameObject;
				templateButton.transform.SetParent(m_templatesList, false);
				templateButton.transform.localPosition = Vector3.zero;

				// The "(Clone)" suffix is replaced by the subtype name in parentheses.
				templateButton.name = templateButton.name.Replace("(Clone)", "(" + subType + ")");

				templateScript.SetWargearDefIndex(subType);

				addedTemplates[templateIndex] = templateScript;
				++templateIndex;
			}
		}

		// Each listed subtype is moved to the end in turn, so the listed subtypes end up last in
		// sort order and unlisted ones stay before them.
		for (int i = 0; i < m_templateSortOrder.Length; ++i)
		{
			foreach (CraftingTemplate c in addedTemplates)
			{
				if (c.GetWargearDefIndex() == m_templateSortOrder[i])
				{
					c.transform.SetAsLastSibling();
				}
			}
		}

		for (int j = 0; j < addedTemplates.Length; j++)
		{
			CraftingTemplate t = addedTemplates[j];
            // Refresh may deactivate a button, so only active buttons can receive the highlight or
            // the marker.
            t.Refresh(ItemSlot.None);
			if (t.gameObject.activeSelf)
			{
				if (t.GetWargearDefIndex() == templateSubType)
				{
					initialHighlight = t.gameObject;
				}
				if (t.GetWargearDefIndex() == worstItemOfAllTime.GetSubType())
				{
					worstItemGameObject = t.gameObject;
				}
			}
		}

		if (initialHighlight != null)
		{
			m_templatesPanel.GetComponent<UIScrollRectFocus>().SetSelectedItem(initialHighlight, true);
		}

		// Scrolling and the hint arrows stay off until the crafting tutorial is complete.
		m_templatesPanel.GetComponent<ScrollRect>().enabled = WargearTutorialsChecker.IsCraftingTutorialComplete();
		PTScrollPanelHintArrows scrollHint = m_templatesPanel.GetComponent<PTScrollPanelHintArrows>();
		if(scrollHint != null  && !WargearTutorialsChecker.IsCraftingTutorialComplete())
		{
			scrollHint.Hide();		
		}

		UpdateWorstItem(worstItemGameObject);
		--m_initiateTemplateSelectorCounter;
	}

	/// <summary>
	/// Moves the single lowest-score marker under the matching button, or hides it when there is
	/// none.
	/// </summary>
	private void UpdateWorstItem(GameObject worstItemGameObject)
	{
		if (worstItemGameObject== null)
		{
			m_templatesPanelLowestGearScore.SetActive(false);
		}
		else
		{
			m_templatesPanelLowestGearScore.SetActive(true);
			m_templatesPanelLowestGearScore.transform.SetParent(worstItemGameObject.transform, false);
		}
	}

    /// <summary>
    /// Refreshes the buttons already under the panel instead of creating them, then places the
    /// marker again. GetComponentsInChildren skips inactive objects here, so buttons that are
    /// currently inactive are not refreshed.
    /// </summary>
    private void RefreshTemplateSelector()
    {
        WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
        InventoryItem worstItemOfAllTime = wargearAdvisor.GetLowestGearScoreEquippedItem();
		GameObject worstItemGameObject = null;

        CraftingTemplate[] templateSelectors = m_templatesPanel.GetComponentsInChildren<CraftingTemplate>();
        for (int j = 0; j < templateSelectors.Length; j++)
        {
            CraftingTemplate t = templateSelectors[j];
			t.Refresh(ItemSlot.None);
			if (t.gameObject.activeSelf)
			{
				if (t.GetWargearDefIndex() == worstItemOfAllTime.GetSubType())
				{
					worstItemGameObject = t.gameObject;
				}
			}
        }
		UpdateWorstItem(worstItemGameObject);
	}

	/// <summary>
	/// A value above zero makes the next template view rebuild its buttons.
	/// </summary>
	public void SetInitiateTemplateSelectorCounter(int counter)
	{
		m_initiateTemplateSelectorCounter = counter;
	}

	/// <summary>
	/// A null item sends nothing. Otherwise it builds a transaction that receives the item and
	/// spends the currency, plus any slotted items that convert to analytics items. The title is
	/// "Forging [subtype] [identifier]", with the item quality attached.
	/// </summary>
	private void SendCraftingAnalytics(string identifier, string transactorID, InventoryItem item, ECurrencyType currencyType, int cost, List<InventoryItem> spentItems = null)
	{
		if (item == null)
		{
			return;
		}

		PTDeltaDNAProducts receivedItems = new PTDeltaDNAProducts();
		PTDeltaDNAProducts spentCurrency = new PTDeltaDNAProducts();

		receivedItems.AddItem(AnalyticsHelper.CreateInventoryItem(item));
		// The currency entry is added even when the cost is zero, as in CollectItem.
		spentCurrency.AddVirtualCurrency(AnalyticsHelper.CreateVirtualCurrency(currencyType, cost));

		if (spentItems != null)
		{
			int i;
			for (i = 0; i < spentItems.Count; ++i)
			{
				if (spentItems[i] != null)
				{
					PTDeltaDNAItem deltaDNAItem = AnalyticsHelper.CreateInventoryItem(spentItems[i]);
					if (deltaDNAItem != null)
					{
						spentCurrency.AddItem(deltaDNAItem);
					}
				}
			}
		}
		
		string subtype = item.GetSubType().ToString();
		string quality = item.GetQuality().ToString();
		string title = "Forging [" + subtype + "] [" + identifier + "]";
		PTDeltaDNATransaction transaction_event = AnalyticsHelper.CreatePurchaseTransaction(title, quality, transactorID, spentCurrency, receivedItems);
		
		Analytics.GetCastedInstance().RecordEvent_Transaction(transaction_event);
	}
	
	
}
