/*
 * Shows a single discounted pack offer, which is either a last-chance deal handed in through
 * SetLastChanceDeal or the current pack deal from IAPPackManager. Enter picks the item, fills in
 * the title, banner, pack image, currency, VIP-token and revive art, prices and item count, and
 * clones one icon per pack item. Update keeps the countdown timer current each frame. Purchase and
 * ViewDetails both act on the item stored in m_IAPItem. Exit undoes Enter by re-enabling the shop
 * button, destroying the cloned icons and clearing the static last-chance state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_Deal : UIFrontEndScreen
{
	[SerializeField]
	private PTTextMeshPro m_title;
	[SerializeField]
	private UIShopPackPanel m_packPanel;
	[SerializeField]
	private GameObject m_defaultLayout;
	[SerializeField]
	private GameObject m_lastChanceLayout;
	[SerializeField]
	private RawImage m_bannerImage;
	[SerializeField]
	private GameObject[] m_packImages;
	[SerializeField]
	private PTTextMeshPro m_revives;
	[SerializeField]
	protected PTTextMeshPro m_vipTokens;
	[SerializeField]
	private GameObject[] m_vipTokensImages;
	[SerializeField]
	private GameObject[] m_reviveImages;
	[SerializeField]
	private PTTextMeshPro m_currency;
	[SerializeField]
	private GameObject m_softCurrencyIcon;
	[SerializeField]
	private GameObject m_hardCurrencyIcon;
	[SerializeField]
	protected PTTextMeshPro m_percentageText;
	[SerializeField]
	protected PTTextMeshPro m_newPriceText;
	[SerializeField]
	private PTTextMeshPro m_oldPriceText;
	[SerializeField]
	private PTTextMeshPro m_itemsCount;
	[SerializeField]
	private PTTextMeshPro m_itemsCountAndLivery;
	[SerializeField]
	private GameObject m_itemTemplate;
	[SerializeField]
	private UINavButtonTimer m_timer;
	[SerializeField]
	private GameObject m_pricePanel;
	[SerializeField]
	private PTUIDialogDefinition m_dialogDef;

	/// <summary>
	/// Icon clones made by CreateItemIcons in Enter and destroyed in Exit.
	/// </summary>
	private GameObject[] m_itemIcons;
	/// <summary>
	/// The offer Enter settled on; Update, Purchase, ViewDetails and the last-chance dialog all
	/// read it.
	/// </summary>
	private FB_IAPItem m_IAPItem;

	/// <summary>
	/// Static so SetLastChanceDeal can set them before the screen is entered; Enter reads them and
	/// Exit resets them, so a later entry without a new call shows the regular limited-time offer.
	/// </summary>
	private static bool s_testMode = false;
	private static FB_IAPItem s_lastChanceDeal;

	public override void Enter()
	{
		FB_IAPItem itemInfo = null;

		// In test mode, if no item exists under the deal's StoreConnectIDExpired, the length of
		// the suffix is cut off the end of StoreConnectID and the item found under that shorter ID
		// replaces the deal.
		if (s_testMode)
		{
			FB_IAPItem lastItem = (FB_IAPItem)PTIAPs.GetInstance().GetItem(s_lastChanceDeal.StoreConnectIDExpired);
			if (lastItem == null)
			{
				int index = s_lastChanceDeal.StoreConnectID.IndexOf("_Expired");
				if (index >= 0)
				{
					string fixedLast = s_lastChanceDeal.StoreConnectID.Substring(0, s_lastChanceDeal.StoreConnectID.Length - "_Expired".Length);
					s_lastChanceDeal = (FB_IAPItem)PTIAPs.GetInstance().GetItem(fixedLast);
				}
			}
		}

		// A pending last-chance deal takes precedence over the current pack deal.
		if (s_lastChanceDeal != null)
		{
			m_title.text = GameText.Get("STR_SHOP_LAST_CHANCE_TO_BUY");
			itemInfo = s_lastChanceDeal;
		}
		else
		{	// A limited time offer
			m_title.text = GameText.Get("STR_SHOP_LIMITED_TIME_OFFER");
			itemInfo = IAPPackManager.GetCurrentPackDeal();
		}

		if (itemInfo != null)
		{
			// Applied before any of the item's values are read below.
			itemInfo.ApplyItemLevelScaling();
		}

		// All pack images are hidden first so only the one matching this store ID shows; an ID not
		// listed in the switch leaves every image hidden.
		for (int i = 0; i < m_packImages.Length; i++)
		{
			m_packImages[i].SetActive(false);
		}

		switch (itemInfo.StoreConnectID)
		{
			case "W40kFreeBlade_Pack_Starter":
				m_packImages[0].SetActive(true);
				break;
			case "W40kFreeBlade_Pack_TarnisianHero":
				m_packImages[1].SetActive(true);
				break;
			case "W40kFreeBlade_Pack_HeroicKnight":
				m_packImages[2].SetActive(true);
				break;
			case "W40kFreeBlade_Pack_LegendaryKnight":
				m_packImages[3].SetActive(true);
				break;
			case "W40kFreeBlade_Pack_ReadyForWar":
				m_packImages[4].SetActive(true);
				break;
			case "W40kFreeBlade_Pack_Warpbane":
				m_packImages[5].SetActive(true);
				break;
			case "W40kFreeBlade_Pack_Warpspite":
				m_packImages[6].SetActive(true);
				break;
			case "W40kFreeBlade_Pack_Thunderstrike":
				m_packImages[7].SetActive(true);
				break;
            case "W40kFreeBlade_Pack_Daemonslayers_Hoard":
                m_packImages[8].SetActive(true);
				break;
            case "W40kFreeBlade_Pack_Heavenly_Lightning":
                m_packImages[9].SetActive(true);
				break;
        }

		m_bannerImage.texture = GetBannerTexture(itemInfo);
		m_revives.text = itemInfo.Revives.ToString();
		m_vipTokens.text = GameText.GetVIPColorString() + (itemInfo.VIPTokens);

		// Hard currency wins when both amounts are positive; when neither is positive, the icons
		// and text keep whatever state they already had.
		if (itemInfo.HardCurrency > 0)
		{
			m_softCurrencyIcon.SetActive(false);
			m_hardCurrencyIcon.SetActive(true);
			m_currency.text = GameText.GetCurrencyString(ECurrencyType.Hard, itemInfo.HardCurrency);
		}
		else if (itemInfo.SoftCurrency > 0)
		{
			m_softCurrencyIcon.SetActive(true);
			m_hardCurrencyIcon.SetActive(false);
			m_currency.text = GameText.GetCurrencyString(ECurrencyType.Soft, itemInfo.SoftCurrency);
		}

		for (int i = 0; i < m_vipTokensImages.Length; i++)
		{
			m_vipTokensImages[i].SetActive(false);
		}

		// The token count picks one of six images by upper bound, e.g. 7 tokens fails <=6 and
		// passes <=8, so image 3 is shown; counts above 20 show no image.
		if (itemInfo.VIPTokens <= 3)   { m_vipTokensImages[0].SetActive(true); }
		else if (itemInfo.VIPTokens <= 5)   { m_vipTokensImages[1].SetActive(true); }
		else if (itemInfo.VIPTokens <= 6)   { m_vipTokensImages[2].SetActive(true); }
		else if (itemInfo.VIPTokens <= 8)   { m_vipTokensImages[3].SetActive(true); }
		else if (itemInfo.VIPTokens <= 12)   { m_vipTokensImages[4].SetActive(true); }
		else if (itemInfo.VIPTokens <= 20)   { m_vipTokensImages[5].SetActive(true); }

		for (int i = 0; i < m_reviveImages.Length; i++)
		{
			m_reviveImages[i].SetActive(false);
		}

		// Up to 10 revives shows the first image, and anything above shows the second.
		if (itemInfo.Revives <= 10)   { m_reviveImages[0].SetActive(true); }
		else                  { m_reviveImages[1].SetActive(true); }

		// A null formatted price hides the whole price panel.
		string productFormattedPrice = itemInfo.GetProductFormattedPrice();
		if (productFormattedPrice != null)
		{
			m_pricePanel.SetActive(true);
			m_percentageText.text = string.Format(GameText.Get("STR_SHOP_PERCENTAGE_SAVE"), itemInfo.GetSavePercentage());
			m_newPriceText.text = productFormattedPrice;

			// The old price comes from the item under the expired-variant ID; when no such item
			// exists, the old-price text is left as it was.
			FB_IAPItem normalItem = (FB_IAPItem)PTIAPs.GetInstance().GetItem(itemInfo.StoreConnectIDExpired);

			if (normalItem != null)
			{
				m_oldPriceText.text = normalItem.GetProductFormattedPrice();
			}
		}
		else
		{
			m_pricePanel.SetActive(false);
		}

		// Exactly one of the two count labels is shown, chosen by whether any unlock is a livery;
		// with no items both are hidden.
		if (itemInfo.Items.Count > 0)
		{
			if(IsContainsLivery(itemInfo))
			{
				m_itemsCount.gameObject.SetActive(false);
				m_itemsCountAndLivery.gameObject.SetActive(true);
				m_itemsCountAndLivery.text = UIShopPackPanel.GetItemsCountString(itemInfo);
			}
			else
			{
				m_itemsCount.gameObject.SetActive(true);
				m_itemsCountAndLivery.gameObject.SetActive(false);
				m_itemsCount.text = UIShopPackPanel.GetItemsCountString(itemInfo);
			}
		}
		else
		{
            m_itemsCount.gameObject.SetActive(false);
			m_itemsCountAndLivery.gameObject.SetActive(false);
        }

		m_itemIcons = CreateItemIcons(itemInfo, m_itemTemplate);

		// The remaining time is set here and refreshed every frame in Update so the countdown
		// stays current.
		m_timer.SetState(true, itemInfo.GetLeftExpiryTime(), true, false);
		m_IAPItem = itemInfo;

		// The shop button stays disabled while this screen is open and is re-enabled in Exit.
		UICurrencyBar.GetInstance().SetShopButtonEnabled(false);
	}

	/// <summary>
	/// Destroys the icon clones and clears the static last-chance state, so the next Enter falls
	/// back to the current pack deal unless SetLastChanceDeal is called again.
	/// </summary>
	public override void Exit()
	{
		UICurrencyBar.GetInstance().SetShopButtonEnabled(true);

		for (int i = 0; i < m_itemIcons.Length; i++)
		{
			Object.Destroy(m_itemIcons[i]);
			m_itemIcons[i] = null;
		}

		s_testMode = false;
		s_lastChanceDeal = null;

		IAPPackManager.ClearLastChanceDeal();
	}

	/// <summary>
	/// Runs every frame while the component is active and re-reads the expiry time of the offer on
	/// show.
	/// </summary>
	private void Update()
	{
		if (m_IAPItem != null)
		{
			m_timer.SetState(true, m_IAPItem.GetLeftExpiryTime(), true, false);
		}
	}

	/// <summary>
	/// Post-purchase callback registered in Purchase; it returns to the screen shown before this
	/// one.
	/// </summary>
	public void PurchaseSuccessful()
	{
		PTUIScreenManager.GoBackToPreviousScreen();
	}

	/// <summary>
	/// Matches the signature the details dialog expects; the argument is ignored and the screen's
	/// own m_IAPItem is bought.
	/// </summary>
	public void PurchasePack(FB_IAPItem item)
	{
		Purchase();
	}

	/// <summary>
	/// Buys m_IAPItem only if the inventory check at the UltraHard limit passes; otherwise an
	/// inventory-cap dialog is shown for the current limit status and no purchase starts.
	/// </summary>
	public void Purchase()
	{
		bool inventoryChecksPassed = GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus(Inventory.LimitStatus.UltraHard);
		if(inventoryChecksPassed)
		{
			// The success callback is queued before ShopPurchase is started.
			UIPurchaseHelper.GetInstance().PushPostPurchaseAction(null, PurchaseSuccessful);

			UIActions.GetInstance().ShopPurchase(m_IAPItem);
		}
		else
		{
			UIActions.GetInstance().ThrowInventoryCapDialog(GameData.GetInstance().GetInventory().GetLimitStatus());
		}
	}

	public void ViewDetails()
	{
		// The listed dialog is queued, then filled with this offer and wired so its purchase
		// button goes through PurchasePack.
		UIDialog_ShopPackDetails dlg = (UIDialog_ShopPackDetails)(PTUIDialogManager.GetListedDialog(typeof(UIDialog_ShopPackDetails).Name));
		PTUIDialogManager.QueueDialog(dlg);
		dlg.SetUp(m_IAPItem);
		dlg.SetPurchaseFunction(PurchasePack);
	}

	/// <summary>
	/// Must be called before the screen's Enter for the last-chance version to show; testMode turns
	/// on the ID fix-up in Enter.
	/// </summary>
	public static void SetLastChanceDeal(FB_IAPItem lastChance, bool testMode = false)
	{
		s_testMode = testMode;
		s_lastChanceDeal = lastChance;
	}

	public void ExitDealScreen()
	{
		// Leaving a last-chance deal shows a final dialog for the same item, with m_dialogDef as
		// its definition, instead of going straight back.
		if (s_lastChanceDeal != null)
		{
			UIDialog_LastChanceDeal dlg = (UIDialog_LastChanceDeal)PTUIDialogManager.GetListedDialog("UIDialog_LastChanceDeal");
			dlg.m_definition = m_dialogDef;
			PTUIDialogManager.QueueDialog(dlg);
			dlg.SetUp(m_IAPItem);
		}
		else
		{
			UIActions.GetInstance().GoToPreviousScreen();
		}
	}

	/// <summary>
	/// Returns true as soon as one unlock in the pack is a livery, and false for an empty unlock
	/// list.
	/// </summary>
	public bool IsContainsLivery(FB_IAPItem item)
	{
		for(int i = 0; i < item.Unlocks.Count; ++i)
		{
			if (item.Unlocks[i].IsLivery)
				return true;
		}

		return false;
	}

	/// <summary>
	/// The template is switched on while cloning so each copy starts active, then switched off
	/// again. Each clone goes under the template's parent with local values kept, takes the
	/// template's scale and a zero local z, and is named by its index. Its icon is the last
	/// RawImage among its direct children. An item missing from the database is treated as Artifact
	/// quality. The caller owns the returned clones.
	/// </summary>
	public static GameObject[] CreateItemIcons(FB_IAPItem IAPItem, GameObject itemTemplate)
	{
		GameObject[] itemIcons = new GameObject[IAPItem.Items.Count];

		itemTemplate.SetActive(true);
		Transform itemTemplateParent = itemTemplate.transform.parent;

		ItemDatabase itemDatabase = GameData.GetInstance().GetItemGenerator().GetItemDatabase();

		for (int i = 0; i < IAPItem.Items.Count; i++)
		{
			GameObject newItemIcon = Object.Instantiate(itemTemplate) as GameObject;
			newItemIcon.transform.SetParent(itemTemplateParent, false);
			newItemIcon.transform.localScale = itemTemplate.transform.localScale;
			Vector3 p = newItemIcon.transform.localPosition;
			p.z = 0.0f;
			newItemIcon.transform.localPosition = p;
			newItemIcon.name = "Item " + i;

			ItemDatabaseItem ditem = itemDatabase.FindItem(IAPItem.Items[i].ID);

			RawImage itemIcon = null;
			foreach (Transform childTransform in newItemIcon.transform)
			{
				RawImage childRI = childTransform.GetComponent<RawImage>();
				if (childRI != null)
				{
					itemIcon = childRI;
				}
			}

			itemIcon.texture = GetInventoryItemTexture(IAPItem.Items[i].ItemSubType, ditem != null ? ditem.GetDefaultQuality() : ItemQuality.Artifact);

			itemIcons[i] = newItemIcon;
		}

		itemTemplate.SetActive(false);

		return itemIcons;
	}

	/// <summary>
	/// Looks up the offer icon for a sub-type and quality pair; pairs without an asset, such as any
	/// AutoCannon or Shield, or a Masterwork Stubber, return null.
	/// </summary>
	public static Texture2D GetInventoryItemTexture(ItemSubType itemSubType, ItemQuality itemQuality)
	{
		Texture2D tex = null;

		switch (itemSubType)
		{
			case ItemSubType.AutoCannon:
				break;
            case ItemSubType.BattleCannon:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork: tex = Resources.Load<Texture2D>("Offer_Assets/Epic_Battlecannon_Icon"); break;
					case ItemQuality.Artifact: tex = Resources.Load<Texture2D>("Offer_Assets/Legendary_Battlecannon"); break;
					default: break;
				}
				break;
			case ItemSubType.Carapace:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork: tex = Resources.Load<Texture2D>("Offer_Assets/Epic_Carapace_icon"); break;
					case ItemQuality.Artifact: break;
					default: break;
				}
				break;
			case ItemSubType.Chainsword:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork: tex =  Resources.Load<Texture2D>("Offer_Assets/Epic_Chainsaw"); break;
					case ItemQuality.Artifact: tex = Resources.Load<Texture2D>("Offer_Assets/Legendary_Chainsaw"); break;
					default: break;
				}
				break;
            case ItemSubType.PowerFist:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork: tex = Resources.Load<Texture2D>("Offer_Assets/Epic_PowerFist"); break;
					case ItemQuality.Artifact: tex = Resources.Load<Texture2D>("Offer_Assets/Legendary_PowerFist"); break;
					default: break;
				}
				break;
			case ItemSubType.LightningCannon:
				switch (itemQuality)
				{
					case ItemQuality.Artifact: tex = Resources.Load<Texture2D>("Offer_Assets/Legendary_Lightningcannon"); break;
					default: break;
				}
				break;
			case ItemSubType.Chest:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork: tex = Resources.Load<Texture2D>("Offer_Assets/Epic_Chestplate_icon"); break;
					case ItemQuality.Artifact: break;
					default: break;
				}
				break;
			case ItemSubType.GatlingCannon:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork: tex =  Resources.Load<Texture2D>("Offer_Assets/Epic_Minigun"); break;
					case ItemQuality.Artifact: tex = Resources.Load<Texture2D>("Offer_Assets/Legendary_Minigun"); break;
					default: break;
				}
				break;
			case ItemSubType.Helm:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork: tex =  Resources.Load<Texture2D>("Offer_Assets/Epic_Faceplate_Icon"); break;
					case ItemQuality.Artifact: tex = Resources.Load<Texture2D>("Offer_Assets/LegndaryThermal_helmet"); break;
					default: break;
				}
				break;
			case ItemSubType.Legs:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork: tex =  Resources.Load<Texture2D>("Offer_Assets/Epic_Legplates_Icon"); break;
					case ItemQuality.Artifact: break;
					default: break;
				}
				break;
			case ItemSubType.Melta:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork: tex =  Resources.Load<Texture2D>("Offer_Assets/Epic_Melta"); break;
					case ItemQuality.Artifact: break;
					default: break;
				}
				break;
			case ItemSubType.MissileLauncher:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork: tex =  Resources.Load<Texture2D>("Offer_Assets/Epic_Missile_icon"); break;
					case ItemQuality.Artifact: break;
					default: break;
				}
				break;
			case ItemSubType.Pauldrons:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork: tex =  Resources.Load<Texture2D>("Offer_Assets/Epic_Pauldrons_icon"); break;
					case ItemQuality.Artifact: break;
					default: break;
				}
				break;
			case ItemSubType.RocketLauncher:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork: tex =  Resources.Load<Texture2D>("Offer_Assets/Epic_Rockets_Icon"); break;
					case ItemQuality.Artifact: break;
					default: break;
				}
				break;
			case ItemSubType.Shield:
				break;
			case ItemSubType.Stubber:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork: break;
					case ItemQuality.Artifact: tex =  Resources.Load<Texture2D>("Offer_Assets/Legendary_Stubber"); break;
					default: break;
				}
				break;
			case ItemSubType.ThermalCannon:
				switch (itemQuality)
				{
					case ItemQuality.Masterwork:tex = Resources.Load<Texture2D>("Offer_Assets/Epic_Thermalcannon"); break;
					case ItemQuality.Artifact: tex = Resources.Load<Texture2D>("Offer_Assets/Legendary_Thermal_Cannon"); break;
					default: break;
				}
				break;
		}

		return tex;
	}

	/// <summary>
	/// Several packs share the same banner, and a store ID not listed here returns null.
	/// </summary>
	public static Texture2D GetBannerTexture(FB_IAPItem item)
	{
		switch (item.StoreConnectID)
		{
			case "W40kFreeBlade_Pack_Starter":
				return Resources.Load<Texture2D>("Offer_Assets/Starter_pack_Banner");
			case "W40kFreeBlade_Pack_TarnisianHero":
				return Resources.Load<Texture2D>("Offer_Assets/Purple_quality_banner");
			case "W40kFreeBlade_Pack_HeroicKnight":
				return Resources.Load<Texture2D>("Offer_Assets/Orange_quality_banner");
			case "W40kFreeBlade_Pack_LegendaryKnight":
				return Resources.Load<Texture2D>("Offer_Assets/Orange_quality_banner");
			case "W40kFreeBlade_Pack_ReadyForWar":
				return Resources.Load<Texture2D>("Offer_Assets/Purple_quality_banner");
			  case "W40kFreeBlade_Pack_Warpbane":
				return Resources.Load<Texture2D>("Offer_Assets/Purple_quality_banner");
              case "W40kFreeBlade_Pack_Warpspite":
				return Resources.Load<Texture2D>("Offer_Assets/Purple_quality_banner");
            case "W40kFreeBlade_Pack_Thunderstrike":
				return Resources.Load<Texture2D>("Offer_Assets/Thunderstrike_pack_Banner");
            case "W40kFreeBlade_Pack_Daemonslayers_Hoard":
                return Resources.Load<Texture2D>("Offer_Assets/Daemonslayers_Hoard_pack_Banner");
            case "W40kFreeBlade_Pack_Heavenly_Lightning":
                return Resources.Load<Texture2D>("Offer_Assets/Heavenly_Lightning_pack_Banner");
        }

		return null;
	}
}
