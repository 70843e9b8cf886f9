/*
 * Runs the shop screen. On entry it records the screen that came before, refreshes the unlocked
 * deals and enables or blocks the value-pack section depending on whether any deal is available.
 * It also sizes the four item grids for the current aspect ratio and sets up the supply-drop
 * section. UpdateSupplyDrop runs on entry and is registered as the scrap-items callback while the
 * screen is open; Exit removes it. Process hands out pending offerwall gold while the player stays
 * on this screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_Shop : UIScreen
{
    #region grids

    [SerializeField]
    GridLayoutGroup m_valuePacksGrid;

    [SerializeField]
    GridLayoutGroup m_supplyDropsGrid;

    [SerializeField]
    GridLayoutGroup m_hardCurrencyGrid;

    [SerializeField]
    GridLayoutGroup m_softCurrencyGrid;

    #endregion

    #region Rect Transforms for caluclating canvas resize

    [SerializeField]
    RectTransform m_valuePacksRectTransform;

    [SerializeField]
    RectTransform m_supplyDropsRectTransform;

    [SerializeField]
    GameObject m_freeGoldButton;

    [SerializeField]
    RectTransform m_backButtonRectTransform;

    [SerializeField]
    RectTransform m_barRectTransform;

    [SerializeField]
    RectTransform m_hardCurrencyRectTransform;

    [SerializeField]
    RectTransform m_softCurrencyRectTransform;

    #endregion


    [SerializeField]
    UINavButton m_packsNavButton;

    [SerializeField]
    PTUIScreenButton m_packsPanelButton;

    [SerializeField]
    GameObject m_disableValuePackPanel;

    [SerializeField]
    GameObject m_disableSupplyDropPanel;

    [SerializeField]
    PTTextMeshPro m_disableSupplyDropMessage;

    [SerializeField]
    UINavButton m_supplyDropNavButton;

    [SerializeField]
    PTUIScreenButton m_supplyDropPanelButton;

    #region Dialogs

    [SerializeField]
    PTUIDialogDefinition m_noInternetDialog;

    [SerializeField]
    PTUIDialogDefinition m_noConnectionToStoreDialog;

    #endregion


    public override void BeginEnter()
    {
        // The front-end camera is moved only outside a game; in game the shop opens without it.
        if(!Global.IsInGame())
        {
            FrontEnd.GetInstance().ChangeCamera("FEScreen_Shop", false);
        }

	}

    public override void Enter()
    {
        // Called before base.Enter runs.
        UIActions.GetInstance().StoreScreenPriorToShop();
        
        base.Enter();

        // Deals are refreshed before the available-deal count is read. With zero deals, both pack
        // buttons are disabled and the blocking panel is shown.
        IAPPackManager.CheckForUnlockedDeals();
        if (GameData.GetInstance().IAPCollection.GetCurrentAvailableIAPList(FB_IAPItem.IAPType.Deal).Count == 0)
        {
            m_packsNavButton.SetInteractable(false);
            m_packsPanelButton.SetInteractable(false);
            m_disableValuePackPanel.SetActive(true);

        }
        else
        {
            m_disableValuePackPanel.SetActive(false);
            m_packsNavButton.SetInteractable(true);
            m_packsPanelButton.SetInteractable(true);
        }

        // All four grids use 220×220 cells with 80 spacing, widened by SetRelativeGridSize.
        SetRelativeGridSize(m_hardCurrencyGrid, new Vector2(220, 220), 80);
        SetRelativeGridSize(m_softCurrencyGrid, new Vector2(220, 220), 80);
        SetRelativeGridSize(m_valuePacksGrid, new Vector2(220, 220), 80);
        SetRelativeGridSize(m_supplyDropsGrid, new Vector2(220, 220), 80);

        m_freeGoldButton.SetActive(true);

        // IPAD UI FIX
        m_backButtonRectTransform.anchorMax = m_backButtonRectTransform.anchorMax.SetX(0.125f);
        m_barRectTransform.anchorMin = m_barRectTransform.anchorMin.SetX(0.125f);

        UpdateSupplyDrop();
        // Rebuilds the supply-drop state whenever scrapping items calls this callback. Exit clears
        // it.
        UIActions.SetScrapWorstItemsCallback(UpdateSupplyDrop);

    }

    #region Enter helpers

    void UpdateSupplyDrop()
    {

        // Blocked when there is no FrontEnd (in game) or supply drops are unavailable. The message
        // checks availability first, so the in-game text shows only when drops are available but
        // FrontEnd is missing.
        if(FrontEnd.GetInstance() == null || !SupplyDrop.IsSupplyDropAvailable())
        {
            m_supplyDropNavButton.SetInteractable(false);
            m_supplyDropNavButton.SetSemiInteractible(false);

            m_supplyDropPanelButton.SetInteractable(false);
            m_disableSupplyDropPanel.SetActive(true);

            // Enables a more descriptive reason for why the store is disabled.
            if(!SupplyDrop.IsSupplyDropAvailable())
            {
                m_disableSupplyDropMessage.text = GameText.Get("STR_SHOP_SUPPLY_DROPS_NOT_AVAILABLE");
            }
            else if (FrontEnd.GetInstance() == null)
            {
                m_disableSupplyDropMessage.text = GameText.Get("STR_SHOP_SUPPLY_DROPS_NOT_AVAILABLE_INGAME");
            }
               
        }
        else
        {
            // If the check returns false, the nav button stays usable but is marked
            // semi-interactable, the panel button is disabled and the full-inventory message is
            // shown. If it returns true, the panel is open.
            bool match = GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus(Inventory.LimitStatus.SuperHard);
            m_supplyDropNavButton.SetSemiInteractible(!match);
            m_supplyDropNavButton.SetInteractable(true);

            m_supplyDropPanelButton.SetInteractable(match);
            m_disableSupplyDropPanel.SetActive(!match);

            if (!match)
            {
                m_disableSupplyDropMessage.text = GameText.Get("STR_SHOP_SUPPLY_DROPS_NOT_AVAILABLE_FULLINV");
            }
        }

    }

    #endregion

    public override void Exit()
	{
        // Removed before base.Exit, so the scrap flow does not call UpdateSupplyDrop on a screen
        // that has closed.
        UIActions.SetScrapWorstItemsCallback(null);
        base.Exit();
	}

	public void GoToShopPackDetails()
	{

        bool connection = true;//to fix the existing shop functionality
		if (connection)
		{
			UIActions.GetInstance().GoToScreen("ShopPackDetails");
		}
		else if(!PTInternet.IsConnected())
		{
			UIActions.GetInstance().RequestDialog(m_noInternetDialog);
		}
		else
		{
			//no connection to relevant store.
			UIActions.GetInstance().RequestDialog(m_noConnectionToStoreDialog);
		}

       
    }

    public void DisplayOfferwall()
    {
        PTAdvertisingOfferwall.DisplayOfferwall();
        GameData gameData = GameData.GetInstance();
        GameDataAdvertising advData = gameData.GetAdvertisingData();
        // The count is increased before it is read, so analytics receives a visit count that
        // includes this visit.
        advData.IncrementOfferwallVisitsCount();
        int offerwallVisitCount = advData.GetOfferwallVisitsCount();
        int offerwallSuccessCount = advData.GetOfferwallSuccessCount();
        Analytics.GetCastedInstance().RecordEvent_OfferwallState(Analytics.EOfferwallType.View, "offerwall_shop", 0, offerwallVisitCount, offerwallSuccessCount);
    }

    public override void Process(float fTimeStep)
    {
        base.Process(fTimeStep);

        // If the display is not yet waiting on another screen. (Initial load or other screen)
        if (IdleOnCurrentScreen)
        {
            // Checks if there is any indication that an award should have been given
            if (OfferwallProvider.GetInstance().AnyPendingAwards)
            {
                // Detects and rewards pending gold.
                OfferwallProvider.GetInstance().RewardPendingGold();
            }
        }
    }

    /// <summary>
    /// Height is kept and width grows by the spacing, scaled by one minus the aspect modifier. With
    /// 220×220 cells and spacing 80, width becomes 220 + 80 × (1 − m): 260 at m = 0.5 and 220 at m
    /// = 1.
    /// </summary>
    public void SetRelativeGridSize(GridLayoutGroup grid, Vector2 cellSize, float spacing)
    {
        // attempt to make buttons a bit larger on smaller supported aspect ratios (16:9).
        cellSize.x = cellSize.x + ((cellSize.x + spacing) - cellSize.y) * (1f - FrontEnd.GetAspectModifier());
        // The grid receives a copy with the new width; the caller's Vector2 is a value type and is
        // not changed.
        grid.cellSize = cellSize;
    }
}
