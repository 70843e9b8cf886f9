/*
 * Drives the knight customisation screen, where the player edits a working copy of the knight's
 * paint, emblem, pattern and livery before committing it. On entry the working copy becomes the
 * active knight state, and is restored from a static saved copy if the screen was left
 * temporarily. Tab and slot changes both funnel into BeginCurrentTab, which takes a revert
 * snapshot, shows the right panels and fills the tab's list from the current value. Each pick goes
 * through OnSelectionTapped to a per-tab handler and then UnlockCheck, which may record a locked
 * selection. That lock switches the finish button to an unlock button and gates tab, slot and mode
 * changes, until the item is bought or the snapshot is reapplied.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class UIScreen_Customisation : UIFrontEndScreen
{
	/// <summary>
	/// Values line up with the tab indices used by m_tabs; OnTabSelected maps indices 0 to 5 only,
	/// while Liveries and SimpleMode are reached through the toggle buttons.
	/// </summary>
	public enum CustomisationTab
	{
		PrimaryPaint = 0,
		TrimPaint = 1,
		Emblems = 2,
		DetailPaint = 3,
		DetailPattern = 4,
		DetailLayout = 5,
		Liveries = 6,
		SimpleMode = 7
	}

	/// <summary>
	/// Set by the constructor, so GetInstance returns the most recently constructed screen.
	/// </summary>
	private static UIScreen_Customisation s_instance;

	public UITabButtons m_tabs;

	public GameObject m_slotBar;

	public UICustomisationSlot[] m_slots;

	public TextMeshProUGUI m_selectedSlotLabel;

	public GameObject m_liveriesRoot;

	public GameObject m_customisationRoot;

	public GameObject m_customisationRootSimple;

	public GameObject m_randomizeButton;

	public UINavButton m_cancelButton;

	public UINavButton m_finishedButton;

	public UINavButton m_unlockButton;

	public TextMeshProUGUI m_unlockButtonText;

	public TextMeshProUGUI m_toggleLiveriesButtonText;

	public TextMeshProUGUI m_toggleModeButtonText;

	public GameObject m_bonusStatPanel;

	public TextMeshProUGUI m_bonusStatInfo;

	public UICustomisationLiveryList m_liveryList;

	public UIPaintColorList m_primaryColorList;

	public UIPaintColorList m_simpleColorList;

	public UIPaintColorList m_trimColorList;

	public UICustomisationTextureList m_emblemList;

	public UIPaintColorList m_detailColorList;

	public UICustomisationTextureList m_detailPatternList;

	public UICustomisationTextureList m_detailLayoutList;

	public UICustomisationPaintButtonThumbnail m_buttonThumbnailMainColor;

	public UICustomisationPaintButtonThumbnail m_buttonThumbnailDetailColor;

	public UICustomisationPaintButtonThumbnail m_buttonThumbnailTrimColor;

	public UICustomisationImageButtonThumbnail m_buttonThumbnailEmblemImage;

	public UICustomisationImageButtonThumbnail m_buttonThumbnailPatternImage;

	public UICustomisationImageButtonThumbnail m_buttonThumbnailLayoutImage;

	public PTUIDialogDefinition m_cantUnlockDialogDefinition;

	public PTUIDialogDefinition m_payToUnlockDialogDefinition;

	public PTUIDialogDefinition m_fullKnightWarningDialogDefinition;

	public PTUIDialogDefinition m_randomiseConfirmDialogDefinition;

	public PTUIDialogDefinition m_youMustChangeSomethingDialogDefinition;

	public PTUIDialogDefinition m_cancelConfirmDialog;

	public RawImage m_debugTexture;

	/// <summary>
	/// Static so it outlives the screen: Exit fills it when leaving temporarily, and BeginEnter
	/// consumes it and clears the attached preview info.
	/// </summary>
	private static KnightState s_savedCustomisationKnightState;

	/// <summary>
	/// Working copy being edited; BeginEnter makes it the active knight state, and it reaches the
	/// main knight state only in FinishedButtonPressed.
	/// </summary>
	private KnightState m_customisationKnightState = new KnightState();

	/// <summary>
	/// Customisation snapshot taken at each tab begin; OnCancelUnlock reapplies it to discard a
	/// locked pick.
	/// </summary>
	private KnightState m_tabRevertKnightState = new KnightState();

	private CustomisationTab m_selectedTab;

	private ItemSlot m_selectedSlot;

	/// <summary>
	/// Costs cached by CheckForUnlocks for the later OnProcessUnlocks and PurchaseSuccessful calls.
	/// </summary>
	private int m_hardCurrencyCost;

	private int m_softCurrencyCost;

	/// <summary>
	/// True only on the PrimaryPaint and DetailPaint tabs; only then does OnSlotSelected update
	/// m_lastSlotSelected.
	/// </summary>
	private bool m_hasSlotBar;

	/// <summary>
	/// Slot to restore when a tab with a slot bar opens again, so a slot picked on a paint tab
	/// survives a visit to other tabs.
	/// </summary>
	private ItemSlot m_lastSlotSelected;

	private WargearDatabase m_wgdb;

	private GameDataWargear m_gdwg;

	/// <summary>
	/// The *Before fields hold the value read when a tab begins; each is passed to its list as the
	/// entry to preselect.
	/// </summary>
	private WargearLiveryData m_liveryBefore;

	private WargearColor m_primaryColBefore;

	private WargearColor m_trimColBefore;

	private WargearColor m_detailColBefore;

	private string m_emblemBefore = string.Empty;

	private string m_patternBefore = string.Empty;

	private string m_layoutBefore = string.Empty;

	/// <summary>
	/// Non-null while the current pick is locked; cleared by OnSelectionTapped on a change, by
	/// BeginCurrentTab unless preserving, and by RandomizeKnight.
	/// </summary>
	private CustomisationLockedSelection m_LockedSelection;

	/// <summary>
	/// True during BeginEnter, where it lets OnTabSelected skip CheckForUnlocks.
	/// </summary>
	private bool m_firstTimeInit = true;

	private bool m_firstVisitToScreen;

	/// <summary>
	/// Set in UpdateButtonBar when on a first visit the working copy still matches the main knight;
	/// it makes Finished show a must-change dialog.
	/// </summary>
	private bool m_knightUnchangedPrompt;

	private bool m_warnBeforeRandomising;

	/// <summary>
	/// Static, so the simple or advanced choice carries over to later visits of the screen.
	/// </summary>
	private static bool s_simpleMode;

	private UIScreen_Customisation()
	{
		s_instance = this;
	}

	public static UIScreen_Customisation GetInstance()
	{
		return s_instance;
	}

	public override void BeginEnter()
	{
		base.BeginEnter();
		m_wgdb = WargearDatabase.GetInstance();
		m_gdwg = GameData.GetInstance().GetWargearData();
		// Snapshot is taken before the working copy replaces the active state, so it reflects the
		// knight as it was on entry.
		m_tabRevertKnightState = GameData.GetInstance().GetWargearData().CreateCustomizationSnapshot();
		m_customisationKnightState = new KnightState();
		CustomisationPreviewStateInfo customisationPreviewStateInfo = null;
		// A saved copy exists only after a temporary exit; its preview info restores the tab,
		// slot, lock and revert snapshot exactly as they were.
		if (s_savedCustomisationKnightState != null)
		{
			m_customisationKnightState.CopyFrom(s_savedCustomisationKnightState);
			customisationPreviewStateInfo = m_customisationKnightState.CustomisationPreviewState;
			if (customisationPreviewStateInfo != null)
			{
				m_tabRevertKnightState.CopyFrom(customisationPreviewStateInfo.m_tabRevertKnightState);
				// The restored preview info is detached from the working copy so it is not carried
				// into a later save.
				customisationPreviewStateInfo.m_tabRevertKnightState = null;
				m_customisationKnightState.CustomisationPreviewState = null;
			}
		}
		else
		{
			m_customisationKnightState.CopyFrom(GameData.GetInstance().GetActiveKnightState());
		}
		// From here on, edits made through either the active knight state or
		// m_customisationKnightState land on the working copy.
		GameData.GetInstance().SetActiveKnightState(m_customisationKnightState);
		KnightState activeKnightState = GameData.GetInstance().GetActiveKnightState();
		m_selectedSlot = ItemSlot.None;
		m_lastSlotSelected = ItemSlot.None;
		m_firstTimeInit = true;
		// NoExit mode marks the first visit: Cancel is disabled, simple mode is forced and
		// Finished needs a change first.
		m_firstVisitToScreen = UIActions.GetInstance().GetCustomiseScreenMode() == CustomiseScreenMode.NoExit;
		m_cancelButton.SetInteractable(!m_firstVisitToScreen);
		// Priority of the starting tab: restored preview state, then an equipped special livery,
		// then first visit, then the remembered simple or advanced mode.
		if (customisationPreviewStateInfo != null)
		{
			m_selectedTab = customisationPreviewStateInfo.m_selectedTab;
			m_LockedSelection = customisationPreviewStateInfo.m_lockedSelection;
			m_lastSlotSelected = customisationPreviewStateInfo.m_selectedSlot;
			m_tabs.SelectTab((int)m_selectedTab, invokeEvent: false);
			// Preserving keeps the restored lock and revert snapshot instead of taking a fresh
			// snapshot of the partly edited knight.
			BeginCurrentTab(preserveLockedSelectionAndRevertState: true);
		}
		else if (activeKnightState.HasSpecialLiveryEquipped())
		{
			m_selectedTab = CustomisationTab.Liveries;
			BeginCurrentTab();
		}
		else if (m_firstVisitToScreen)
		{
			UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
			unlockDefs.RefreshUnlocksSeen();
			m_selectedTab = CustomisationTab.SimpleMode;
			s_simpleMode = true;
			BeginCurrentTab();
		}
		else
		{
			if (s_simpleMode)
			{
				m_selectedTab = CustomisationTab.SimpleMode;
			}
			else
			{
				m_selectedTab = CustomisationTab.PrimaryPaint;
			}
			BeginCurrentTab();
		}
		if (m_lastSlotSelected == ItemSlot.None)
		{
			FrontEnd.GetInstance().ChangeCamera("ItemSlot_None");
		}
		// m_selectedSlot was reset to None above, so this call only has an effect when a slot was
		// restored, in which case it moves the camera to that slot.
		OnSlotSelected(m_lastSlotSelected);
		UpdateBonusStatInfo();
		m_firstTimeInit = false;
		// Reset on every entry, so the first randomise of each visit asks for confirmation.
		m_warnBeforeRandomising = true;
		m_debugTexture.gameObject.SetActive(value: false);
	}

	public override void Exit()
	{
		// A temporary exit saves the working copy along with the tab, slot, lock and revert
		// snapshot for BeginEnter to restore; any other exit discards them.
		if (UIActions.GetInstance().IsExitingCustomisationTemporarily())
		{
			s_savedCustomisationKnightState = new KnightState();
			s_savedCustomisationKnightState.CopyFrom(m_customisationKnightState);
			CustomisationPreviewStateInfo customisationPreviewStateInfo = new CustomisationPreviewStateInfo();
			customisationPreviewStateInfo.m_lockedSelection = m_LockedSelection;
			customisationPreviewStateInfo.m_selectedTab = m_selectedTab;
			customisationPreviewStateInfo.m_tabRevertKnightState = m_tabRevertKnightState;
			customisationPreviewStateInfo.m_selectedSlot = m_selectedSlot;
			s_savedCustomisationKnightState.CustomisationPreviewState = customisationPreviewStateInfo;
		}
		else
		{
			s_savedCustomisationKnightState = null;
		}
		GameData.GetInstance().SetActiveKnightState();
		UIActions.GetInstance().SetCustomiseScreenMode(CustomiseScreenMode.Normal);
		BackEnd.GetInstance().RequestKnightProfileUpdate();
	}

	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);
		// Refreshed each frame so the preview knight shows edits to the working copy as they
		// happen.
		WargearManager.GetInstance().RefreshKnight();
	}

	public void OnTabSelected(int tab)
	{
		// With showDialog false, CheckForUnlocks plays a sound and reverts any locked pick before
		// the tab changes.
		if (m_firstTimeInit || !CheckForUnlocks(showDialog: false))
		{
			// Indices outside 0 to 5 leave m_selectedTab unchanged, so BeginCurrentTab rebuilds
			// the current tab; RandomizeKnight uses this path to refresh Liveries or SimpleMode.
			if (tab == 0)
			{
				m_selectedTab = CustomisationTab.PrimaryPaint;
			}
			if (tab == 1)
			{
				m_selectedTab = CustomisationTab.TrimPaint;
			}
			if (tab == 2)
			{
				m_selectedTab = CustomisationTab.Emblems;
			}
			if (tab == 3)
			{
				m_selectedTab = CustomisationTab.DetailPaint;
			}
			if (tab == 4)
			{
				m_selectedTab = CustomisationTab.DetailPattern;
			}
			if (tab == 5)
			{
				m_selectedTab = CustomisationTab.DetailLayout;
			}
			BeginCurrentTab();
		}
		else
		{
			m_tabs.SelectTab((int)m_selectedTab, invokeEvent: false);
		}
	}

	public void OnSlotButtonClicked(ItemSlot slot)
	{
		// Choosing the whole knight while the main or detail thumbnail shows more than one colour
		// warns first, but the selection still goes ahead.
		if (slot == ItemSlot.None && (m_buttonThumbnailMainColor.GetColorCount() > 1 || m_buttonThumbnailDetailColor.GetColorCount() > 1))
		{
			PTUIDialogManager.QueueDialog(m_fullKnightWarningDialogDefinition);
		}
		OnSlotSelected(slot);
	}

	public void OnSlotSelected(ItemSlot slot, bool skipUnlockCheck = false)
	{
		// Re-selecting the current slot skips the camera and tab rebuild and only refreshes the
		// randomise button and slot highlights below.
		if (m_selectedSlot != slot && (skipUnlockCheck || !CheckForUnlocks(showDialog: false)))
		{
			m_selectedSlot = slot;
			if (m_selectedSlot == ItemSlot.None)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_None");
			}
			if (m_selectedSlot == ItemSlot.Helm)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_Helm");
			}
			if (m_selectedSlot == ItemSlot.Carapace)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_Carapace");
			}
			if (m_selectedSlot == ItemSlot.Pauldrons)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_Pauldrons");
			}
			if (m_selectedSlot == ItemSlot.Chest)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_Chest");
			}
			if (m_selectedSlot == ItemSlot.Shield)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_Shield");
			}
			if (m_selectedSlot == ItemSlot.Legs)
			{
				FrontEnd.GetInstance().ChangeCamera("ItemSlot_Legs");
			}
			// Example: picking Helm on PrimaryPaint stores Helm; moving to Emblems selects None
			// but leaves Helm stored, so returning to DetailPaint restores Helm.
			if (m_hasSlotBar)
			{
				m_lastSlotSelected = slot;
			}
			// This may re-enter BeginCurrentTab from its own OnSlotSelected call; on the nested
			// call the slot already matches, so the recursion stops after one level.
			BeginCurrentTab();
		}
		// Randomising is offered only with the whole knight selected and outside Liveries.
		m_randomizeButton.SetActive(m_selectedSlot == ItemSlot.None && m_selectedTab != CustomisationTab.Liveries);
		for (int i = 0; i < m_slots.Length; i++)
		{
			bool isSelected = m_slots[i].m_slot == m_selectedSlot;
			m_slots[i].SetSelected(isSelected);
			if (isSelected)
			{
				string slotName = GameText.Get(m_slots[i].GetSlotName());
				m_selectedSlotLabel.text = slotName;
			}
		}
	}

	/// <summary>
	/// Rebuilds the screen for m_selectedTab: panel visibility, revert snapshot, slot bar and
	/// camera, list contents and button bar, in that order.
	/// </summary>
	public void BeginCurrentTab(bool preserveLockedSelectionAndRevertState = false)
	{
		bool isLiveries = m_selectedTab == CustomisationTab.Liveries;
		m_liveriesRoot.SetActive(isLiveries);
		bool isSimpleMode = m_selectedTab == CustomisationTab.SimpleMode;
		m_customisationRootSimple.SetActive(isSimpleMode);
		m_customisationRoot.SetActive(!isLiveries && !isSimpleMode);
		if (!preserveLockedSelectionAndRevertState)
		{
			// A fresh snapshot per tab means a later revert undoes only the pick made since this
			// tab began.
			m_tabRevertKnightState = GameData.GetInstance().GetWargearData().CreateCustomizationSnapshot();
			m_LockedSelection = null;
		}
		UpdateBonusStatInfo();
		m_hasSlotBar = m_selectedTab == CustomisationTab.PrimaryPaint || m_selectedTab == CustomisationTab.DetailPaint;
		m_randomizeButton.SetActive(m_selectedSlot == ItemSlot.None && m_selectedTab != CustomisationTab.Liveries);
		bool showSlotBar = m_hasSlotBar && !isSimpleMode;
		m_slotBar.SetActive(showSlotBar);
		m_selectedSlotLabel.gameObject.SetActive(showSlotBar);
		// Slot state is settled before the tab begin runs, because the paint tabs read
		// m_selectedSlot to pick the current colour.
		if (!showSlotBar)
		{
			OnSlotSelected(ItemSlot.None, skipUnlockCheck: true);
		}
		else
		{
			OnSlotSelected(m_lastSlotSelected, skipUnlockCheck: true);
		}
		if (m_selectedTab == CustomisationTab.PrimaryPaint)
		{
			PrimaryPaintTab_Begin(m_primaryColorList);
		}
		if (m_selectedTab == CustomisationTab.TrimPaint)
		{
			TrimPaintTab_Begin();
		}
		if (m_selectedTab == CustomisationTab.Emblems)
		{
			EmblemsTab_Begin();
		}
		if (m_selectedTab == CustomisationTab.DetailPaint)
		{
			DetailPaintTab_Begin();
		}
		if (m_selectedTab == CustomisationTab.DetailPattern)
		{
			DetailPatternTab_Begin();
		}
		if (m_selectedTab == CustomisationTab.DetailLayout)
		{
			DetailLayoutTab_Begin();
		}
		if (m_selectedTab == CustomisationTab.Liveries)
		{
			LiveriesTab_Begin();
		}
		if (m_selectedTab == CustomisationTab.SimpleMode)
		{
			// Simple mode reuses the primary paint logic with its own colour list.
			PrimaryPaintTab_Begin(m_simpleColorList);
		}
		UpdateButtonBar();
	}

	/// <summary>
	/// A changed pick clears the old lock before the handler runs, so only the newest pick can
	/// become locked.
	/// </summary>
	public void OnSelectionTapped(bool changed)
	{
		if (changed)
		{
			m_LockedSelection = null;
			if (m_selectedTab == CustomisationTab.PrimaryPaint)
			{
				PrimaryPaintTab_OnSelectionChanged(m_primaryColorList);
			}
			if (m_selectedTab == CustomisationTab.TrimPaint)
			{
				TrimPaintTab_OnSelectionChanged();
			}
			if (m_selectedTab == CustomisationTab.Emblems)
			{
				EmblemsTab_OnSelectionChanged();
			}
			if (m_selectedTab == CustomisationTab.DetailPaint)
			{
				DetailPaintTab_OnSelectionChanged();
			}
			if (m_selectedTab == CustomisationTab.DetailPattern)
			{
				DetailPatternTab_OnSelectionChanged();
			}
			if (m_selectedTab == CustomisationTab.DetailLayout)
			{
				DetailLayoutTab_OnSelectionChanged();
			}
			if (m_selectedTab == CustomisationTab.Liveries)
			{
				LiveriesTab_OnSelectionChanged();
			}
			if (m_selectedTab == CustomisationTab.SimpleMode)
			{
				PrimaryPaintTab_OnSelectionChanged(m_simpleColorList);
			}
		}
		else if (m_LockedSelection != null)
		{
			FinishedButtonPressed();
		}
		UpdateButtonBar();
		UpdateBonusStatInfo();
	}

	private void UpdateButtonBar()
	{
		// While locked, the unlock button replaces Finished: a currency lock shows the cost, and
		// any other lock shows a semi-interactible requirements button.
		if (m_LockedSelection != null)
		{
			m_knightUnchangedPrompt = false;
			m_finishedButton.gameObject.SetActive(value: false);
			m_unlockButton.gameObject.SetActive(value: true);
			if (m_LockedSelection.m_state == UnlockState.CurrencyLocked)
			{
				UnlockDef unlockDef = GameData.GetInstance().GetUnlockDefs().GetUnlockDef(m_LockedSelection.m_id);
				m_unlockButtonText.text = string.Format(GameText.Get("STR_UNLOCK_SELECTION_WITH_COST"), GameText.GetDualCurrencyString(unlockDef.m_hardCurrency, unlockDef.m_softCurrency));
				m_unlockButton.SetSemiInteractible(semiInteractible: false);
			}
			else
			{
				m_unlockButtonText.text = GameText.Get("STR_SEE_REQUIREMENTS");
				m_unlockButton.SetSemiInteractible(semiInteractible: true);
			}
		}
		else
		{
			m_knightUnchangedPrompt = false;
			// On a first visit Finished becomes semi-interactible while the working copy still
			// matches the main knight.
			if (m_firstVisitToScreen)
			{
				m_knightUnchangedPrompt = m_customisationKnightState.IsCustomisationEqualTo(GameData.GetInstance().GetMainKnightState());
			}
			m_finishedButton.SetSemiInteractible(m_knightUnchangedPrompt);
			m_finishedButton.gameObject.SetActive(value: true);
			m_unlockButton.gameObject.SetActive(value: false);
		}
		m_toggleLiveriesButtonText.text = ((m_selectedTab != CustomisationTab.Liveries) ? GameText.Get("STR_LIVERIES") : GameText.Get("STR_CUSTOMISE"));
		m_toggleModeButtonText.text = ((!s_simpleMode) ? GameText.Get("STR_SIMPLE") : GameText.Get("STR_ADVANCED"));
		KnightState activeKnightState = GameData.GetInstance().GetActiveKnightState();
		// Tabs 4 and 5 (DetailPattern and DetailLayout) can be used only once a secondary colour
		// is assigned.
		bool hasSecondaryColor = activeKnightState.IsSecondaryColorAssigned();
		m_tabs.SetButtonInteractable(4, hasSecondaryColor);
		m_tabs.SetButtonInteractable(5, hasSecondaryColor);
		// Automated colouring runs before the thumbnails refresh so they show its result.
		m_gdwg.ApplyAutomatedColoring();
		m_buttonThumbnailMainColor.Refresh(m_customisationKnightState);
		m_buttonThumbnailDetailColor.Refresh(m_customisationKnightState);
		m_buttonThumbnailTrimColor.Refresh(m_customisationKnightState);
		m_buttonThumbnailEmblemImage.Refresh(m_wgdb.GetEmblem(activeKnightState.CurrentEmblem));
		// Pattern and layout thumbnails look up the same livery entry that the pattern and layout
		// tabs read from.
		WargearLiveryData livery = m_wgdb.GetLivery("LC1");
		m_buttonThumbnailPatternImage.Refresh(livery.GetPattern(activeKnightState.CurrentPattern));
		m_buttonThumbnailLayoutImage.Refresh(livery.GetPatternLayout(activeKnightState.CurrentPatternLayout));
	}

	/// <summary>
	/// Returns true only when a locked pick exists and showDialog is set, meaning a dialog was
	/// raised and the caller must stop; with showDialog false, a lock is reverted and false is
	/// returned.
	/// </summary>
	public bool CheckForUnlocks(bool showDialog)
	{
		if (m_LockedSelection == null)
		{
			if (!showDialog)
			{
				PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Nav);
			}
			return false;
		}
		if (!showDialog)
		{
			PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Denied);
			OnCancelUnlock();
			return false;
		}
		// Progress-locked items only explain their requirement; every other locked state is
		// offered for purchase.
		if (m_LockedSelection.m_state == UnlockState.Locked)
		{
			UnlockDef unlockDef = GameData.GetInstance().GetUnlockDefs().GetUnlockDef(m_LockedSelection.m_id);
			string extendedMessage = unlockDef.GetLongProgressLockedText(m_LockedSelection.m_dispName);
			m_cantUnlockDialogDefinition.SetExtendedMessage(extendedMessage);
			PTUIDialogManager.QueueDialog(m_cantUnlockDialogDefinition);
		}
		else
		{
			UnlockDef unlockDef2 = GameData.GetInstance().GetUnlockDefs().GetUnlockDef(m_LockedSelection.m_id);
			m_hardCurrencyCost = unlockDef2.m_hardCurrency;
			m_softCurrencyCost = unlockDef2.m_softCurrency;
			string sourceContext = string.Format(GameText.Get("STR_UNLOCKITEMFORCURRENCY"), m_LockedSelection.m_dispName, GameText.GetDualCurrencyString(m_hardCurrencyCost, m_softCurrencyCost));
			// PurchaseSuccessful is passed as the callback, and the option flags stop the cost
			// being appended twice, since sourceContext already contains it.
			UIActions.GetInstance().SpendCurrency(sourceContext, false, m_hardCurrencyCost, m_softCurrencyCost, PurchaseSuccessful, new UIActions.SpendCurrencyOptions
			{
				dontAppendCost = true,
				forceConfirmation = true
			});
		}
		return true;
	}

	public void OnCancelUnlock()
	{
		m_gdwg.ApplyCustomisationState(m_tabRevertKnightState);
		BeginCurrentTab();
	}

	public void OnProcessUnlocks()
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		int currency = playerData.GetCurrency(ECurrencyType.Hard);
		int currency2 = playerData.GetCurrency(ECurrencyType.Soft);
		// Both balances must cover their costs. Example: hard cost 5 with 3 held and soft cost 100
		// with 50 held fails, and the Hard panel is shown because hard is checked first.
		bool flag = currency >= m_hardCurrencyCost && currency2 >= m_softCurrencyCost;
		if (!flag)
		{
			UIDialog_InsufficientCurrency uIDialog_InsufficientCurrency = (UIDialog_InsufficientCurrency)PTUIDialogManager.GetListedDialog("UIDialog_InsufficientCurrency");
			if (m_hardCurrencyCost > currency)
			{
				uIDialog_InsufficientCurrency.PopulatePanels(ECurrencyType.Hard, m_hardCurrencyCost, PurchaseSuccessful);
			}
			else
			{
				uIDialog_InsufficientCurrency.PopulatePanels(ECurrencyType.Soft, m_softCurrencyCost, PurchaseSuccessful);
			}
			UIActions.GetInstance().RequestDialog(uIDialog_InsufficientCurrency);
		}
		else
		{
			PurchaseSuccessful();
		}
	}

	public void PurchaseSuccessful()
	{
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		// Read before BeginCurrentTab below clears m_LockedSelection.
		UnlockDef unlockDef = unlockDefs.GetUnlockDef(m_LockedSelection.m_id);
		unlockDef.MarkAsUnlocked();
		GameData.GetInstance().RequestSaveGame();
		// Rebuilding takes a new snapshot with the bought item applied, so it is no longer
		// reverted.
		BeginCurrentTab();
		ECurrencyType currencyType = ECurrencyType.Soft;
		int cost = m_softCurrencyCost;
		// Analytics records a single currency: hard when any hard cost exists, otherwise soft.
		// Example: hard 0, soft 250 gives Soft 250; hard 10, soft 250 gives Hard 10.
		if (m_hardCurrencyCost > 0)
		{
			currencyType = ECurrencyType.Hard;
			cost = m_hardCurrencyCost;
		}
		PTDeltaDNAProducts products = new PTDeltaDNAProducts();
		products.AddItem(AnalyticsHelper.CreateCustomisationItem(unlockDef));
		PTDeltaDNATransaction analyticsTransaction = AnalyticsHelper.CreatePurchaseTransaction("Customisation", unlockDef.m_unlockId, currencyType, cost, products);
		Analytics.GetCastedInstance().RecordEvent_Transaction(analyticsTransaction);
	}

	/// <summary>
	/// Records a lock only for CurrencyLocked or Locked states; any other state leaves
	/// m_LockedSelection as the caller cleared it. The item is marked as seen either way.
	/// </summary>
	private void UnlockCheck(string id, string dispName)
	{
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		UnlockDef unlockDef = unlockDefs.GetUnlockDef(id);
		UnlockState unlockState = unlockDef.GetUnlockState();
		if (unlockState == UnlockState.CurrencyLocked)
		{
			m_LockedSelection = new CustomisationLockedSelection(unlockState, id, dispName);
		}
		else if (unlockState == UnlockState.Locked)
		{
			m_LockedSelection = new CustomisationLockedSelection(unlockState, id, dispName);
		}
		unlockDef.MarkAsSeen();
	}

	private void LiveriesTab_Begin()
	{
		m_liveryBefore = m_customisationKnightState.GetEquippedSpecialLivery();
		System.Collections.Generic.List<WargearLiveryData> liveriesForCustomisationScreen = m_wgdb.GetLiveriesForCustomisationScreen();
		m_liveryList.PopulateList(liveriesForCustomisationScreen, m_liveryBefore);
	}

	private void LiveriesTab_OnSelectionChanged()
	{
		WargearLiveryData selection = m_liveryList.GetSelection();
		if (selection != null)
		{
			// Picking the customisable livery restores the stored custom paint; any other livery
			// is applied as a special livery on the working copy.
			if (selection.m_type == WargearLiveryType.Customizable)
			{
				m_gdwg.ApplyStoredCustomisableLivery();
				m_customisationKnightState.ClearSpecialLivery();
				m_customisationKnightState.ApplyAutomatedColoring();
			}
			else
			{
				m_customisationKnightState.ApplySpecialLivery(selection.m_id);
				m_customisationKnightState.ApplyAutomatedColoring();
			}
		}
		if (selection != null)
		{
			UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name));
		}
	}

	private void PrimaryPaintTab_Begin(UIPaintColorList colorList)
	{
		m_primaryColBefore = m_customisationKnightState.GetCurrentPrimaryColor(m_selectedSlot);
		System.Collections.Generic.List<WargearColor> sortedPalette = m_wgdb.GetSortedPalette(WargearColorUsage.Primary);
		colorList.PopulateList(sortedPalette, m_primaryColBefore);
	}

	private void PrimaryPaintTab_OnSelectionChanged(UIPaintColorList colorList)
	{
		WargearColor selection = colorList.GetSelection();
		if (selection != null)
		{
			m_customisationKnightState.SetPrimaryColor(m_selectedSlot, selection);
		}
		// Marked as painted even if there was no selection.
		m_customisationKnightState.MarkAsPainted(m_selectedSlot);
		if (selection != null)
		{
			UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name));
		}
		// The paint quest event fires only when the chosen colour is not locked.
		if (m_LockedSelection == null)
		{
			GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.PaintKnight);
		}
	}

	private void TrimPaintTab_Begin()
	{
		m_trimColBefore = m_customisationKnightState.GetCurrentTrimColor();
		System.Collections.Generic.List<WargearColor> sortedPalette = m_wgdb.GetSortedPalette(WargearColorUsage.Trim);
		m_trimColorList.PopulateList(sortedPalette, m_trimColBefore);
	}

	private void TrimPaintTab_OnSelectionChanged()
	{
		WargearColor selection = m_trimColorList.GetSelection();
		if (selection != null)
		{
			m_customisationKnightState.CurrentTrimColor = selection.m_id;
		}
		m_customisationKnightState.MarkAsPainted(m_selectedSlot);
		if (selection != null)
		{
			UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name));
		}
	}

	private void EmblemsTab_Begin()
	{
		m_emblemBefore = m_customisationKnightState.CurrentEmblem;
		System.Collections.Generic.List<WargearTextureListEntry> sortedTextureList = m_wgdb.GetSortedTextureList(m_wgdb.GetEmblems());
		m_emblemList.PopulateList(sortedTextureList, m_wgdb.GetEmblem(m_emblemBefore));
	}

	private void EmblemsTab_OnSelectionChanged()
	{
		WargearTextureListEntry selection = m_emblemList.GetSelection();
		if (selection != null)
		{
			m_customisationKnightState.CurrentEmblem = selection.m_id;
		}
		m_customisationKnightState.MarkAsPainted(m_selectedSlot);
		if (selection != null)
		{
			UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name));
		}
	}

	private void DetailPaintTab_Begin()
	{
		m_detailColBefore = m_customisationKnightState.GetCurrentSecondaryColor(m_selectedSlot);
		System.Collections.Generic.List<WargearColor> sortedPalette = m_wgdb.GetSortedPalette(WargearColorUsage.Secondary);
		m_detailColorList.PopulateList(sortedPalette, m_detailColBefore);
	}

	private void DetailPaintTab_OnSelectionChanged()
	{
		WargearColor selection = m_detailColorList.GetSelection();
		if (selection != null)
		{
			m_customisationKnightState.SetSecondaryColor(m_selectedSlot, selection);
		}
		m_customisationKnightState.MarkAsPainted(m_selectedSlot);
		if (selection != null)
		{
			UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name));
		}
	}

	private void DetailPatternTab_Begin()
	{
		m_patternBefore = m_customisationKnightState.CurrentPattern;
		WargearLiveryData livery = m_wgdb.GetLivery("LC1");
		System.Collections.Generic.List<WargearTextureListEntry> sortedTextureList = m_wgdb.GetSortedTextureList(livery.m_patternMaps);
		m_detailPatternList.PopulateList(sortedTextureList, livery.GetPattern(m_patternBefore));
	}

	private void DetailPatternTab_OnSelectionChanged()
	{
		WargearTextureListEntry selection = m_detailPatternList.GetSelection();
		if (selection != null)
		{
			// Unlike the other handlers, pattern and layout are marked as painted only when there
			// is a selection.
			m_customisationKnightState.MarkAsPainted(m_selectedSlot);
			m_customisationKnightState.CurrentPattern = selection.m_id;
			UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name));
		}
	}

	private void DetailLayoutTab_Begin()
	{
		m_layoutBefore = m_customisationKnightState.CurrentPatternLayout;
		WargearLiveryData livery = m_wgdb.GetLivery("LC1");
		System.Collections.Generic.List<WargearTextureListEntry> sortedTextureList = m_wgdb.GetSortedTextureList(livery.m_patternLayouts);
		m_detailLayoutList.PopulateList(sortedTextureList, livery.GetPatternLayout(m_layoutBefore));
	}

	private void DetailLayoutTab_OnSelectionChanged()
	{
		WargearTextureListEntry selection = m_detailLayoutList.GetSelection();
		if (selection != null)
		{
			m_customisationKnightState.MarkAsPainted(m_selectedSlot);
			m_customisationKnightState.CurrentPatternLayout = selection.m_id;
			UnlockCheck(selection.m_unlockId, GameText.Get(selection.m_name));
		}
	}

	private void UpdateBonusStatInfo()
	{
		GameDataWargear wargearData = GameData.GetInstance().GetWargearData();
		EItemEffectType effectType = EItemEffectType.None;
		float bonusValue = 0f;
		string bonusType = string.Empty;
		// Returns false when no bonus applies, which hides the panel.
		bool customisationBonus = wargearData.GetCustomisationBonus(out effectType, out bonusValue, out bonusType);
		if (customisationBonus)
		{
			// The bonus is a fraction scaled to a whole percent and truncated, e.g. 0.157 becomes
			// 15; the colour tag tints the effect line.
			m_bonusStatInfo.text = bonusType + "\n<#ffff00>" + ItemEffects.GetInstance().GetFormattedEffectString(effectType, (int)(bonusValue * 100f));
			m_bonusStatPanel.gameObject.SetActive(value: true);
		}
		else
		{
			m_bonusStatPanel.gameObject.SetActive(value: false);
		}
	}

	public void ToggleModeButtonPressed()
	{
		// Reverts any locked pick before switching modes.
		CheckForUnlocks(showDialog: false);
		if (m_selectedTab == CustomisationTab.Liveries)
		{
			// Leaving Liveries restores the stored custom paint that was saved on entry to
			// Liveries.
			m_gdwg.ApplyStoredCustomisableLivery();
		}
		// Either direction resets the remembered slot, so the new mode starts with the whole
		// knight selected.
		if (!s_simpleMode)
		{
			m_selectedTab = CustomisationTab.SimpleMode;
			m_tabs.SelectTab((int)m_selectedTab);
			m_lastSlotSelected = ItemSlot.None;
			s_simpleMode = true;
		}
		else
		{
			m_selectedTab = CustomisationTab.PrimaryPaint;
			m_tabs.SelectTab((int)m_selectedTab);
			m_lastSlotSelected = ItemSlot.None;
			s_simpleMode = false;
		}
		BeginCurrentTab();
	}

	public void ToggleLiveriesButtonPressed()
	{
		CheckForUnlocks(showDialog: false);
		if (m_selectedTab == CustomisationTab.Liveries)
		{
			m_gdwg.ApplyStoredCustomisableLivery();
			m_selectedTab = ((!s_simpleMode) ? CustomisationTab.PrimaryPaint : CustomisationTab.SimpleMode);
			m_tabs.SelectTab((int)m_selectedTab);
			m_lastSlotSelected = ItemSlot.None;
		}
		else
		{
			Debug.Log("CurrentTab = " + m_selectedTab.ToString());
			// Stores the current custom paint on entering Liveries so it can be restored when
			// leaving or toggling mode.
			m_gdwg.UpdateStoredCustomisableLivery();
			m_selectedTab = CustomisationTab.Liveries;
		}
		BeginCurrentTab();
	}

	public void ShowCancelConfirmDialog()
	{
		UIActions.GetInstance().RequestDialog(m_cancelConfirmDialog);
	}

	public void ConfirmCancelAndLooseChanges()
	{
		// Discards edits by copying the main knight's customisation back into the working copy
		// before leaving.
		m_customisationKnightState.CopyCustomisationFrom(GameData.GetInstance().GetMainKnightState());
		GoToCorrectScreen();
	}

	public void CancelButtonPressed()
	{
		// Leaves at once when nothing changed; otherwise asks for confirmation through the cancel
		// dialog.
		bool isUnchanged = m_customisationKnightState.IsCustomisationEqualTo(GameData.GetInstance().GetMainKnightState());
		if (isUnchanged)
		{
			GoToCorrectScreen();
		}
		else
		{
			ShowCancelConfirmDialog();
		}
	}

	public void FinishedButtonPressed()
	{
		// Semi-interactible for another reason, such as a lock, does not trigger the must-change
		// dialog.
		if (m_finishedButton.IsSemiInteractible() && m_knightUnchangedPrompt)
		{
			PTUIDialogManager.QueueDialog(m_youMustChangeSomethingDialogDefinition);
			return;
		}
		// A locked pick raises its dialog and returns true, which blocks the commit.
		bool flag = CheckForUnlocks(showDialog: true);
		if (!flag)
		{
			// Outside Liveries, the current custom paint is stored so it is kept with the commit.
			if (m_selectedTab != CustomisationTab.Liveries)
			{
				m_gdwg.UpdateStoredCustomisableLivery();
			}
			Analytics.GetCastedInstance().RecordEvent_Customisation(m_customisationKnightState);
			GameData instance = GameData.GetInstance();
			// Commits the working copy to the main knight, applies it to items, then takes a new
			// snapshot and saves.
			instance.GetMainKnightState().CopyCustomisationFrom(m_customisationKnightState);
			instance.GetMainKnightState().ApplyCustomisationToItems();
			instance.SetActiveKnightState();
			m_tabRevertKnightState = instance.GetWargearData().CreateCustomizationSnapshot();
			GameData.GetInstance().RequestSaveGame();
			GoToCorrectScreen();
		}
	}

	private void GoToCorrectScreen()
	{
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		unlockDefs.RefreshUnlocksSeen();
		// Normal mode returns to the previous screen; any other mode, such as the first-visit
		// NoExit, goes to Home.
		if (UIActions.GetInstance().GetCustomiseScreenMode() == CustomiseScreenMode.Normal)
		{
			UIActions.GetInstance().GoToPreviousScreen();
		}
		else
		{
			UIActions.GetInstance().GoToScreen("Home");
		}
	}

	public void ConfirmRandomizeKnight()
	{
		// Skips the prompt for the rest of this visit.
		m_warnBeforeRandomising = false;
		RandomizeKnight();
	}

	public void RandomizeKnight()
	{
		if (m_warnBeforeRandomising)
		{
			PTUIDialogManager.QueueDialog(m_randomiseConfirmDialogDefinition);
			return;
		}
		KnightState activeKnightState = GameData.GetInstance().GetActiveKnightState();
		WargearColor randomPrimaryColor = m_wgdb.GetRandomColor(WargearColorUsage.Primary);
		WargearColor randomSecondaryColor = m_wgdb.GetRandomColor(WargearColorUsage.Secondary);
		WargearColor randomTrimColor = m_wgdb.GetRandomColor(WargearColorUsage.Trim);
		// ItemSlot.None is passed as the slot for both colours, in the same way as when the whole
		// knight is selected in the paint tabs.
		activeKnightState.SetPrimaryColor(ItemSlot.None, randomPrimaryColor);
		activeKnightState.SetSecondaryColor(ItemSlot.None, randomSecondaryColor);
		activeKnightState.CurrentTrimColor = randomTrimColor.m_id;
		WargearTextureListEntry randomEmblem = m_wgdb.GetRandomEmblem();
		activeKnightState.CurrentEmblem = randomEmblem.m_id;
		WargearLiveryData livery = m_wgdb.GetLivery("LC1");
		WargearTextureListEntry randomPattern = livery.GetRandomPattern();
		WargearTextureListEntry randomLayout = livery.GetRandomLayout();
		activeKnightState.CurrentPattern = randomPattern.m_id;
		activeKnightState.CurrentPatternLayout = randomLayout.m_id;
		// Random picks are not passed through UnlockCheck here, and any earlier lock is dropped.
		m_LockedSelection = null;
		// Rebuilds the current tab, which also takes a new revert snapshot that includes the
		// random values.
		OnTabSelected((int)m_selectedTab);
		GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.PaintKnight);
		UpdateButtonBar();
	}

	public override void ProcessEndToolTips()
	{
		m_finishedButton.SetHighlighted(highlighted: true);
	}
}
