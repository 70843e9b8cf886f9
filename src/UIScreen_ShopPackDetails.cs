/*
 * Builds the shop's scrollable list of purchase panels for one item category, chosen by a static
 * filter that callers can set before the screen opens. On Enter it fills panels from the available
 * IAP list for that filter, shows the tab buttons for the other categories, picks the scroll pivot
 * from the panel count and sets up the supply drop button. Exit destroys every panel it created.
 * Purchases go through PurchasePack, which registers PurchaseSuccessful to hide panels whose item
 * is no longer available and to return to the Shop screen once none remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class UIScreen_ShopPackDetails : UIScreen
{
	/// <summary>
	/// Indices into each button set, where each set holds one button per category: packs, soft
	/// currency and hard currency, in that order.
	/// </summary>
	private const int PACKS_BUTTON = 0;
	private const int SOFT_CURRENCY_BUTTON = 1;
	private const int HARD_CURRENCY_BUTTON = 2;
	private const int NUMBER_BUTTONS_IN_SET = 3;

	/// <summary>
	/// Static, so it persists across visits and can be set through SetFilter before any instance
	/// enters; Enter and PopulatePanels both read it.
	/// </summary>
	private static FB_IAPItem.IAPType m_filter;

	[SerializeField]
	private GameObject m_currencyPanel = null;
	[SerializeField]
	private GameObject m_packPanel = null;
	[SerializeField]
	private GameObject m_limitedPackPanel = null;
	[SerializeField]
	private GameObject m_scrollView = null;
	[SerializeField]
	private GameObject m_scrollPanel = null;

	[SerializeField]
	private GameObject[] m_softCurrencySparkles = null;
	[SerializeField]
	private GameObject[] m_hardCurrencySparkles = null;

	/// <summary>
	/// Two parallel tab slots; Enter shows one button from each, so the screen offers the two
	/// categories other than the current one.
	/// </summary>
	[SerializeField]
	private GameObject[] m_buttonSet1 = new GameObject[NUMBER_BUTTONS_IN_SET];
	[SerializeField]
	private GameObject[] m_buttonSet2 = new GameObject[NUMBER_BUTTONS_IN_SET];

	[SerializeField] private UINavButton m_supplyDropButton;

	/// <summary>
	/// Every panel made by PopulatePanels; each populate appends to it and only Exit empties it.
	/// </summary>
	private List<GameObject> m_createdInstances = new List<GameObject>();

	public void SetFilter_Deal()
	{
		m_filter = FB_IAPItem.IAPType.Deal;
	}

	public void SetFilter_SoftCurrency()
	{
		m_filter = FB_IAPItem.IAPType.SoftCurrency;
	}

	public void SetFilter_HardCurrency()
	{
		m_filter = FB_IAPItem.IAPType.HardCurrency;
	}


	public static void SetFilter(FB_IAPItem.IAPType filter)
	{
		m_filter = filter;
	}


	public override void BeginEnter()
	{
		if (!Global.IsInGame())
		{
			FrontEnd.GetInstance().ChangeCamera("FEScreen_Shop", false);
		}
	}

	public override void Enter()
	{
		UIActions.GetInstance().StoreScreenPriorToShop();
		// Runs before PopulatePanels, which reads the available list for the current filter.
		IAPPackManager.CheckForUnlockedDeals();

		PopulatePanels();

		//reset scroll pos back to the left, for full credit, init the offset in the editor instead
		m_scrollView.GetComponent<UnityEngine.UI.ScrollRect>().StopMovement();
		m_scrollView.GetComponent<UnityEngine.UI.ScrollRect>().horizontalNormalizedPosition = 0;

		// All six tab buttons are hidden first, then the switch re-enables exactly two; a filter
		// value with no case leaves them all hidden.
		for (int i = 0; i < NUMBER_BUTTONS_IN_SET; ++i)
		{
			m_buttonSet1[i].SetActive(false);
			m_buttonSet2[i].SetActive(false);
		}

		switch (m_filter)
		{
			// With the Deal filter the packs tab is the one left out, so set 1 shows soft currency
			// and set 2 shows hard currency.
			case FB_IAPItem.IAPType.Deal:
				m_buttonSet1[SOFT_CURRENCY_BUTTON].SetActive(true);
				m_buttonSet2[HARD_CURRENCY_BUTTON].SetActive(true);
				break;

			case FB_IAPItem.IAPType.SoftCurrency:
				m_buttonSet1[PACKS_BUTTON].SetActive(true);
				m_buttonSet2[HARD_CURRENCY_BUTTON].SetActive(true);
				break;

			case FB_IAPItem.IAPType.HardCurrency:
				m_buttonSet1[PACKS_BUTTON].SetActive(true);
				m_buttonSet2[SOFT_CURRENCY_BUTTON].SetActive(true);
				break;
		}

		//there are no micro-transactions so disable the 'packs' tab button
		if (GameData.GetInstance().IAPCollection.GetCurrentAvailableIAPList(FB_IAPItem.IAPType.Deal).Count == 0)
		{
			// Set on both sets whether or not they are shown, so the packs buttons are already in
			// the right state when a later filter shows them.
			m_buttonSet1[PACKS_BUTTON].GetComponent<PTUIScreenButton>().SetInteractable(false);
			m_buttonSet2[PACKS_BUTTON].GetComponent<PTUIScreenButton>().SetInteractable(false);
		}
		else
		{
			m_buttonSet1[PACKS_BUTTON].GetComponent<PTUIScreenButton>().SetInteractable(true);
			m_buttonSet2[PACKS_BUTTON].GetComponent<PTUIScreenButton>().SetInteractable(true);
		}

		if (m_createdInstances.Count <= 2)//we can fit 2 blocks on the screen at once, thus the number will be less than 3
		{
			//center anchor pivot
			m_scrollPanel.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
		}
		else
		{
			//left anchor pivot
			m_scrollPanel.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
		}

		//we reset the position each time because the anchor changes make this trip us up
		m_scrollPanel.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

		// With no FrontEnd instance or no drop available, the button is fully disabled; otherwise
		// it stays clickable and is marked semi-interactible when the limit check returns false.
		if (FrontEnd.GetInstance() == null || !SupplyDrop.IsSupplyDropAvailable())
		{
			m_supplyDropButton.SetInteractable(false);
			m_supplyDropButton.SetSemiInteractible(false);
		}
		else
		{
			bool free = GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus(Inventory.LimitStatus.SuperHard);
			m_supplyDropButton.SetSemiInteractible(!free);
			m_supplyDropButton.SetInteractable(true);
		}
	}

	public override void Exit()
	{
		if (m_createdInstances != null)
		{
			for (int i = 0; i < m_createdInstances.Count; ++i)
			{
				//Animator stuff inside will break if we call just destroy immediate
				Destroy(m_createdInstances[i]);
				m_createdInstances[i] = null;
			}
			// Clearing matters because PopulatePanels appends; without it the next Enter would
			// count destroyed panels when it chooses the pivot.
			m_createdInstances.Clear();
		}
	}

	private void Update()
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

		// Polled every frame: once no dialog is open and the player has a new VIP flag, it jumps
		// to the VIP screen and requests a save.
		if (!PTUIDialogManager.IsDialogActive() && playerData.GetNewVIP())
		{
			UIActions.GetInstance().GoToScreen("VIP");
			GameData.GetInstance().RequestSaveGame();
		}
	}

	public void PurchasePack(FB_IAPItem item)
	{
		// Registered before the purchase starts, so the helper can call PurchaseSuccessful after
		// the purchase completes.
		UIPurchaseHelper.GetInstance().PushPostPurchaseAction(PurchaseSuccessful, null);
		UIActions.GetInstance().ShopPurchase(item);
	}

	public void PurchaseSuccessful()
	{
		// Counts panels hidden earlier plus panels hidden now because their item is unavailable.
		// For example, with three panels, one hidden earlier and two now sold out, the count
		// reaches 3 and the screen goes back to Shop.
		int removedCount = 0;

		for (int i = 0; i < m_createdInstances.Count; ++i)
		{
			if (!m_createdInstances[i].activeInHierarchy)
			{
				//i couldn't remove it from the list or it screwed up the flow, so I had to add the removed count
				removedCount++;
				continue;
			}

			UIShopPanel panel = m_createdInstances[i].GetComponentInParent<UIShopPanel>();

			if (!panel.GetIAPItem().IsAvailable())
			{
				m_createdInstances[i].SetActive(false);
				//i couldn't remove it from the list or it screwed up the flow, so I had to add the removed count
				removedCount++;
				continue;
			}
		}

		//go back to shop screen if all the items are removed from the list
		if (removedCount >= m_createdInstances.Count)
		{
			//if the user went to the limited packs, but there is none left, kick them back out
			UIActions.GetInstance().GoBackToScreen("Shop");
		}
	}

	public void PopulatePanels()
	{
		// An empty list returns before anything is created, which leaves m_createdInstances empty
		// so that Enter centres the pivot.
		List<FB_IAPItem> listOfValidItems = GameData.GetInstance().IAPCollection.GetCurrentAvailableIAPList(m_filter);

		if (listOfValidItems.Count == 0)
		{
			return;
		}

		if (m_filter == FB_IAPItem.IAPType.Deal)
		{
			PopulatePackPanels(listOfValidItems);
		}
		else
		{
			PopulateCurrencyPanels(listOfValidItems);
		}
	}

	private void PopulateCurrencyPanels(List<FB_IAPItem> listOfValidItems)
	{
		int maxPackIdx = listOfValidItems.Count;
		for (int i = 0; i < maxPackIdx; ++i)
		{
			FB_IAPItem item = listOfValidItems[i];

			GameObject go = Instantiate(m_currencyPanel) as GameObject;
			m_createdInstances.Add(go);

			// Passing false to SetParent keeps the prefab's local layout instead of its world
			// position under the scroll panel.
			go.transform.SetParent(m_scrollPanel.transform, false);
			UIShopCurrencyPanel panel = go.GetComponent<UIShopCurrencyPanel>();

			panel.SetUp(item);
			panel.SetPurchaseFunction(PurchasePack);

			// Unrecognised IDs give null, so those panels get no sparkle effect.
			GameObject uiSparklesObject = CreateSparkleObject(item.StoreConnectID);
			if (uiSparklesObject != null)
			{
				uiSparklesObject.transform.SetParent(panel.GetSparklesPosition(), false);
				uiSparklesObject.name = "Sparkles [Container]";
			}
		}
	}

	private GameObject CreateSparkleObject(string storeConnectID)
	{
		// Strips the prefix and version suffixes down to a type and size name. For example, an ID
		// ending in Soft_Medium_V3 reduces to Soft_Medium and picks soft sparkle index 2, so each
		// array needs six entries for the largest size to resolve.
		string id = storeConnectID;
		id = id.Replace("W40kFreeBlade_", string.Empty);
		id = id.Replace("_V2", string.Empty);
		id = id.Replace("_V3", string.Empty);
		id = id.Replace("_V4", string.Empty);

		switch (id)
		{
			case "Soft_Smallest": return Instantiate(m_softCurrencySparkles[0]) as GameObject;
			case "Hard_Smallest": return Instantiate(m_hardCurrencySparkles[0]) as GameObject;

			case "Soft_Small": return Instantiate(m_softCurrencySparkles[1]) as GameObject;
			case "Hard_Small": return Instantiate(m_hardCurrencySparkles[1]) as GameObject;

			case "Soft_Medium": return Instantiate(m_softCurrencySparkles[2]) as GameObject;
			case "Hard_Medium": return Instantiate(m_hardCurrencySparkles[2]) as GameObject;

			case "Soft_Large": return Instantiate(m_softCurrencySparkles[3]) as GameObject;
			case "Hard_Large": return Instantiate(m_hardCurrencySparkles[3]) as GameObject;

			case "Soft_VeryLarge": return Instantiate(m_softCurrencySparkles[4]) as GameObject;
			case "Hard_VeryLarge": return Instantiate(m_hardCurrencySparkles[4]) as GameObject;

			case "Soft_Largest": return Instantiate(m_softCurrencySparkles[5]) as GameObject;
			case "Hard_Largest": return Instantiate(m_hardCurrencySparkles[5]) as GameObject;
		}

		return null;
	}

	private void PopulatePackPanels(List<FB_IAPItem> listOfValidItems)
	{
		for (int i = 0; i < listOfValidItems.Count; ++i)
		{
			FB_IAPItem item = listOfValidItems[i];

			GameObject go;

			//if it doesn't have a timer, the limited IAP panel will break
			if (item.HasExpired() || !item.Expires)
			{
				// Expired or non-expiring items use the plain pack panel; only items with a
				// running timer get the limited panel.
				go = Instantiate(m_packPanel) as GameObject;
			}
			else
			{
				go = Instantiate(m_limitedPackPanel) as GameObject;
			}

			m_createdInstances.Add(go);

			// Activated explicitly because the templates are deactivated after the loop, so copies
			// made on later visits start inactive.
			go.SetActive(true);
			go.transform.SetParent(m_scrollPanel.transform, false);
			UIShopPanel panel = go.GetComponent<UIShopPanel>();

			panel.SetUp(item);
			panel.SetPurchaseFunction(PurchasePack);
		}

		m_packPanel.SetActive(false);
		m_limitedPackPanel.SetActive(false);
	}

	public void PressPacksButton()
	{
		UIActions.GetInstance().ReEnterScreen();
		// The filter is static, so it stays at Deal for later visits until another SetFilter call
		// changes it.
		SetFilter_Deal();
	}
}
