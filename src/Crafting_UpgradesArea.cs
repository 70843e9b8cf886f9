/*
 * Drives the upgrade panel of the crafting screen as a small state machine over ScreenState.
 * SelectItem stores the item, sets the state and calls Refresh, which works out the cost and the
 * proposed upgrade count and redraws the two UpgradingItemStats panels, the title and the button.
 * UpgradeItem asks UIActions to spend soft currency and passes PurchaseSuccessful as the callback,
 * which sends analytics and applies the upgrade. Update then waits for any active dialog to close,
 * starts the progress-bar tween, and polls it until it reaches 1 to finish. Refresh writes
 * m_upgradeCost and m_numUpgradesProposed and the purchase path reads them, so Refresh must run
 * after selection and before UpgradeItem.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crafting_UpgradesArea : MonoBehaviour
{
    /// <summary>
    /// WaitingToUpgrade holds an upgrade that is already applied to the item until no dialog is
    /// active. Upgrading lasts while the button's progress bar tweens. Upgraded shows the result.
    /// </summary>
    private enum ScreenState
    {
        SelectAnItem,
        ReadyToUpgrade,
        WaitingToUpgrade,
        Upgrading,
        Upgraded,
    }

    /// <summary>
    /// UnblockingSlot is chosen when the parent screen reports a hotlink, and the proposed upgrade
    /// then aims at the advisor's target gear score. Freeform proposes a single upgrade.
    /// </summary>
    private enum UpgradeContext
    {
        UnblockingSlot,
        Freeform,
    }

    [SerializeField]
    private GameObject m_upgradeRoot;

    [SerializeField]
    private UpgradingItemStats m_leftItemStats;

    [SerializeField]
    private UpgradingItemStats m_rightItemStats;

    [SerializeField]
    private PTTextMeshPro m_selectAnItemText;

    [SerializeField]
    private PTTextMeshPro m_itemName;

    [SerializeField]
    private Image m_itemIconBG;

    [SerializeField]
    private Image m_itemIconFG;

    [SerializeField]
    private GameObject m_itemTitleElements;

	[SerializeField]
	private GameObject m_arrows;

    [SerializeField]
    private UINavButton m_upgradeButton;

    [SerializeField]
    private PTTextMeshPro m_upgradeButtonText;

    [SerializeField]
    private PTTweenFillImage m_upgradeButtonProgressBar;

    [SerializeField]
    private PTTextMeshPro m_doneButtonText;

    [SerializeField]
    private GameObject m_preUpgradeElements;

    [SerializeField]
    private GameObject m_postUpgradeElements;

    [SerializeField]
    private UINavButton m_okButton;
    
    [SerializeField]
    private UIScreen_Crafting m_parentScreen;

    [SerializeField]
    private PTTextMeshPro m_noItemsForUpgradeText;

    [SerializeField]
    private CanvasGroup m_inventoryCanvasGroup;

    [SerializeField]
    private CanvasGroup m_buttonBarCanvasGroup;

    [SerializeField]
    private string m_upgradeStartSoundID;

    [SerializeField]
    private string m_upgradeCompleteSoundID;

    private UnityEngine.Sprite m_normalPanelSprite;
    private UnityEngine.Color m_normalPanelColour;
    private UnityEngine.Sprite m_highlightPanelSprite;
    private UnityEngine.Color m_highlightPanelColour;

    /// <summary>
    /// Refresh dereferences this whenever m_state is not SelectAnItem, so a non-null item and a
    /// non-SelectAnItem state must go together; SelectItem keeps that pairing.
    /// </summary>
    private InventoryItem m_selectedWargearItem;
    private ScreenState m_state;
    private UpgradeContext m_context = UpgradeContext.Freeform;
    /// <summary>
    /// Refresh writes this, and UpgradeItem (the amount charged) and SendAnalytics read it, so the
    /// charge matches the cost last shown on the button.
    /// </summary>
    private int m_upgradeCost;
    /// <summary>
    /// Refresh resets this to 1 and overwrites it only for a reachable target gear score; DoUpgrade
    /// applies this many upgrades in one call.
    /// </summary>
    private int m_numUpgradesProposed;
    private bool m_highlightUpgradeButton;
    /// <summary>
    /// OnUpgradeFinished sets this and SelectItem clears it; it switches the button label to the
    /// "upgrade again" text.
    /// </summary>
    private bool m_useUpgradeAgainText;

    /// <summary>
    /// Reads the selected item directly, so it may only be used while an item is selected.
    /// </summary>
    private bool SelectedItemCanBeUpgraded
    {
        get { return m_selectedWargearItem.GetNumUpgrades() < m_selectedWargearItem.GetMaxNumUpgrades(); }
    }

    void Awake()
    {
    }
    
    void Update()
    {
        switch (m_state)
        {
            case ScreenState.SelectAnItem:
                break;
                
            case ScreenState.ReadyToUpgrade:
                break;

            case ScreenState.WaitingToUpgrade:
                // DoUpgrade has already changed the item's data; this only holds back the visual
                // sequence until the dialog queue is empty.
                if (!PTUIDialogManager.IsDialogActive())
                {
                    StartUpgradeSequence();
                }
                break;

            case ScreenState.Upgrading:
                // The end of the sequence is found by polling the tween value each frame.
                // OnUpgradeFinished leaves the Upgrading state, so it runs once per upgrade.
                if (m_upgradeButtonProgressBar.GetTweenValue() >= 1.0f)
                {
                    OnUpgradeFinished();
                }
                break;

            case ScreenState.Upgraded:
                break;
        }
    }

    public void SelectItem(InventoryItem item)
    {
        // A null item returns the panel to SelectAnItem and hides the arrows; any item moves it to
        // ReadyToUpgrade. Either way the label goes back to the first-upgrade text.
        m_selectedWargearItem = item;

        if (m_selectedWargearItem != null)
        {
            m_state = ScreenState.ReadyToUpgrade;
        }
        else
        {
            m_state = ScreenState.SelectAnItem;
			m_arrows.SetActive(false);
        }

        m_useUpgradeAgainText = false;

        Refresh();
    }

    public void UpgradeItem()
    {
        // Charges the m_upgradeCost computed by the most recent Refresh.
        UIActions.GetInstance().SpendCurrency(null, false, ECurrencyType.Soft, m_upgradeCost, PurchaseSuccessful);
    }
    
    public void PurchaseSuccessful()
    {
        // Records the transaction with the current item and cost, then applies the upgrade and
        // starts the sequence.
        SendAnalytics();
        DoUpgrade();        
    }    
    
    public void Refresh()
    {
        bool showingNoItemTitle = true;
        bool missionReq = false;
        int requiredGearScore = -1;
        bool warningColorOnReq = false;

        int newGearScore = -1;
        int proposedNumUpgrades = -1;
        // Defaults to one upgrade; only the UnblockingSlot branch with a reachable target changes
        // it, through the out parameter below.
        m_numUpgradesProposed = 1;

        // The context is recomputed on every refresh from the parent's hotlink state, so it never
        // carries over from an earlier selection.
        m_context = m_parentScreen.HasHotlinked() ? UpgradeContext.UnblockingSlot : UpgradeContext.Freeform;

        if (m_selectedWargearItem != null)
        {
            // This is another reference to the selected item; nothing here checks that it is
            // equipped.
            InventoryItem equippedWargearItem = m_selectedWargearItem;

            WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();

            if (m_context == UpgradeContext.UnblockingSlot)
            {
                requiredGearScore = wargearAdvisor.GetTargetGearScore(m_selectedWargearItem.GetSubType());
                // A target of 0 or less leaves missionReq false, so the right panel shows no
                // requirement line.
                missionReq = requiredGearScore > 0;

                // When the item can reach the entry conditions or already meets them, the
                // requirement shows in the normal colour. Otherwise it shows in the warning colour
                // and the cost is for one upgrade.
                if (equippedWargearItem.CanBeUpgradedToSatisfyEntryConditions() || equippedWargearItem.GetSatisfiesMissionEntryConditions())
                {
                    warningColorOnReq = false;

                    // If the target gear score can't be reached this way, the cost is for a
                    // single upgrade, with the count at 1.
                    if (equippedWargearItem.CanBeUpgradedToGearScore(requiredGearScore))
                    {
                        m_upgradeCost = equippedWargearItem.GetCostOfUpgradingToGearScore(requiredGearScore, out m_numUpgradesProposed);
                    }
                    else
                    {
                        m_upgradeCost = equippedWargearItem.CalcUpgradeCost();
                    }
                }
                else
                {
                    warningColorOnReq = true;
                    m_upgradeCost = equippedWargearItem.CalcUpgradeCost();
                }
            }
            else
            {
                m_upgradeCost = equippedWargearItem.CalcUpgradeCost();
            }

            // Example: an item at level 3 with 2 proposed upgrades gives 5, which CalcGearScore
            // turns into the gear score shown on the right panel, together with the item's
            // quality.
            proposedNumUpgrades = (m_selectedWargearItem.GetLevel() + m_numUpgradesProposed);
            newGearScore = InventoryItem.CalcGearScore(proposedNumUpgrades, m_selectedWargearItem.GetQuality());
        }
        
        // Every state other than SelectAnItem assumes a selected item and fills the title from it.
        if (m_state != ScreenState.SelectAnItem)
        {
            if (!m_itemTitleElements.activeSelf)
            {
                m_itemTitleElements.SetActive(true);
            }

            m_itemName.text = m_selectedWargearItem.GetNameText();
            m_itemIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(m_selectedWargearItem.GetSubType(), true);
            m_itemIconFG.sprite = UIIcons.GetInstance().GetWargearIconSmall(m_selectedWargearItem.GetSubType(), false);
            m_itemIconFG.color = m_selectedWargearItem.GetQualityColor();

            m_noItemsForUpgradeText.gameObject.SetActive(false);
            m_selectAnItemText.gameObject.SetActive(false);
        }
        else
        {
            if (m_itemTitleElements.activeSelf)
            {
                m_itemTitleElements.SetActive(false);
            }

            bool hasItems = m_parentScreen.InventoryListContainsOneOrMoreItems();
            m_noItemsForUpgradeText.gameObject.SetActive(!hasItems);
            // showingNoItemTitle is always true here, so the "select an item" prompt appears
            // exactly when the list has items. The no-items text appears when it is empty, so
            // exactly one of the two is visible.
            m_selectAnItemText.gameObject.SetActive(hasItems == showingNoItemTitle);
        }

        // WaitingToUpgrade has no case, so in that state the panels keep whatever they showed
        // before.
        switch (m_state)
        {
            case ScreenState.SelectAnItem:
                m_leftItemStats.Hide();
                m_rightItemStats.Hide();
				m_arrows.SetActive(false);
                break;

            case ScreenState.ReadyToUpgrade:
                m_leftItemStats.ShowAsExistingItem(m_selectedWargearItem);
                // The dot count is current upgrades plus proposed ones. For example, 2 upgrades
                // with 3 proposed lights 5 dots, and the last 3 glow because the panel passes the
                // difference as the glowing count.
                m_rightItemStats.ShowAsFutureItem(newGearScore, m_selectedWargearItem.GetNumUpgrades() + m_numUpgradesProposed, m_selectedWargearItem, missionReq, requiredGearScore, warningColorOnReq);
				m_arrows.SetActive(true);
                break;

            case ScreenState.Upgrading:
                m_leftItemStats.Hide();
                m_rightItemStats.Hide();
				m_arrows.SetActive(true);
                break;

            // The left panel keeps its old stats under an obscuring overlay, and the right panel
            // now shows the upgraded item as current.
            case ScreenState.Upgraded:
                m_leftItemStats.DemoteToPastItem();
                m_rightItemStats.ShowAsExistingItem(m_selectedWargearItem);
				m_arrows.SetActive(false);
                break;
        }

        if (m_state == ScreenState.ReadyToUpgrade)
        {
            // After a finished upgrade the "again" key is used; the formatted soft-currency cost
            // follows it either way.
            string upgradeTextKey = !m_useUpgradeAgainText ? "STR_UPGRADE" : "STR_UPGRADE_AGAIN";
            m_upgradeButtonText.text = string.Format("{0}   {1}", GameText.Get(upgradeTextKey), GameText.GetCurrencyString(ECurrencyType.Soft, m_upgradeCost));

            m_upgradeButton.SetInteractable(true);
            m_upgradeButton.SetHighlighted(true);
            m_preUpgradeElements.SetActive(true);
        }
        else
        {
            // Pre-upgrade elements are hidden in every state except ReadyToUpgrade, and
            // post-upgrade elements only show in Upgraded.
            m_preUpgradeElements.gameObject.SetActive(false);
        }

        if (m_state == ScreenState.Upgraded)
        {
            m_postUpgradeElements.SetActive(true);
        }
        else
        {
            m_postUpgradeElements.SetActive(false);
        }
    }

    private void ClearUpgradedItem()
    {
        if (m_selectedWargearItem != null)
        {
            if (m_parentScreen.ItemHotlinkedAndMeetsRequirement(m_selectedWargearItem))
            {
                FrontEnd.GetInstance().GetWargearAdvisor().ChangeCurrentRequirement(ItemSlot.None, false);

                if (!m_selectedWargearItem.IsEquipped())
                {
                    GameData.GetInstance().GetInventory().EquipItemAndRefreshKnight(m_selectedWargearItem);
                }

                m_selectedWargearItem = null;
                m_state = ScreenState.SelectAnItem;

                PTUIScreenManager.GoBackToPreviousScreen(PTUIScreenActivate.Normal, false);
                return;
            }
            else
            {
                if (m_selectedWargearItem.GetNumUpgrades() == m_selectedWargearItem.GetMaxNumUpgrades())
                {
                    m_state = ScreenState.SelectAnItem;
                }
                else
                {
                    m_state = ScreenState.ReadyToUpgrade;
                }
            }
        }
        else
        {
            m_selectedWargearItem = null;
            m_state = ScreenState.SelectAnItem;
        }
        m_parentScreen.UpgradingChanged(false);
    }

    /// <summary>
    /// The item's data changes at once, before any animation. If a dialog is open, only the visual
    /// sequence is deferred, through WaitingToUpgrade and Update.
    /// </summary>
    private void DoUpgrade()
    {
        m_selectedWargearItem.Upgrade(m_numUpgradesProposed);

        if (!PTUIDialogManager.IsDialogActive())
        {
            StartUpgradeSequence();
        }
        else
        {
            m_state = ScreenState.WaitingToUpgrade;
        }
    }

    /// <summary>
    /// Locks the button bar and the inventory so no other selection or purchase can start
    /// mid-sequence. EndAndResetUpgradeSequence unlocks them.
    /// </summary>
    private void StartUpgradeSequence()
    {
        m_state = ScreenState.Upgrading;
        m_upgradeButtonText.text = GameText.Get("STR_UPGRADE_INPROGRESS_SHORT");
        m_upgradeButton.SetHighlighted(false);
        m_upgradeButton.SetInteractable(false);
		m_arrows.SetActive(false);
        m_buttonBarCanvasGroup.interactable = false;
        m_inventoryCanvasGroup.interactable = false;
        PTAudio.GetInstance().Play2D(m_upgradeStartSoundID, 1.0f);

        m_upgradeButtonProgressBar.gameObject.SetActive(true);
        // Update watches this tween's value to detect the end of the sequence.
        m_upgradeButtonProgressBar.Play(true);
    }

    private void OnUpgradeFinished()
    {
        m_state = ScreenState.Upgraded;
        EndAndResetUpgradeSequence();

        // The done button reads "Continue" when the hotlinked item now meets its requirement, and
        // "OK" otherwise.
        if (m_parentScreen.ItemHotlinkedAndMeetsRequirement(m_selectedWargearItem))
        {
            m_doneButtonText.text = GameText.Get("STR_CONTINUE");
        }
        else
        {
            m_doneButtonText.text = GameText.Get("STR_OK");
        }

        WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();

        // The advisor's best-upgrade suggestion is dropped if it pointed at the item that was just
        // upgraded.
        if (m_selectedWargearItem == wargearAdvisor.GetBestUpgradeOption())
        {
            wargearAdvisor.ClearBestUpgradeOption();
        }

        m_parentScreen.RefreshAll();
        PTAudio.GetInstance().Play2D(m_upgradeCompleteSoundID, 1.0f);
        m_rightItemStats.TriggerUpgradedEffects();
        // This is set last, so the next Refresh in ReadyToUpgrade shows the "upgrade again" label.
        m_useUpgradeAgainText = true;
    }

    /// <summary>
    /// Resets the progress bar so the next sequence starts from zero, hides it, and restores
    /// interaction on the two canvas groups.
    /// </summary>
    private void EndAndResetUpgradeSequence()
    {
        m_upgradeButtonProgressBar.Reset();
        m_upgradeButtonProgressBar.gameObject.SetActive(false);
        m_buttonBarCanvasGroup.interactable = true;
        m_inventoryCanvasGroup.interactable = true;
    }

    private void SendAnalytics()
    {
        PTDeltaDNAProducts analyProductInfo = new PTDeltaDNAProducts();
        analyProductInfo.AddItem(AnalyticsHelper.CreateInventoryItem(m_selectedWargearItem));
        string gameplayType = "Upgrading";
        // The transaction is tagged "Upgrading" with the item's quality as a string, soft
        // currency, and the cost last computed by Refresh.
        PTDeltaDNATransaction transByLevelup = AnalyticsHelper.CreatePurchaseTransaction(gameplayType, m_selectedWargearItem.GetQuality().ToString(), ECurrencyType.Soft, m_upgradeCost, analyProductInfo);
        Analytics.GetCastedInstance().RecordEvent_Transaction(transByLevelup);
    }
}
