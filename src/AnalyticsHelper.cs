using System;
using System.Collections.Generic;

//! @class		AnalyticsHelper
//! @brief		Collection of static methods to help create data objects
//!				for the GamesSparks and DeltaDNA analytics systems. 
public class AnalyticsHelper
{
	//! @fn					CreateIAPTransaction
	//! @param	IAP			IAP item to create the transaction for.
	//! @param	receivedItems	Inventory items received in the transaction.
	//! @return				New PTDeltaDNATransaction containing the products from the IAP item.
	public static PTDeltaDNATransaction CreateIAPTransaction(FB_IAPItem IAP, List<InventoryItem> receivedItems)
	{
		// Title.
		string tilte = IAP.GetProductTitle();

		// Store connect id.
		string transactionID = IAP.TransactionID;
		// The transaction id and store connect id are passed straight through, so the analytics
		// record can be matched to the store receipt passed in below.
		string storeConnectID = IAP.StoreConnectID;

		// Transaction type.
		PTDeltaDNATransaction.ETransactionType transactionType = PTDeltaDNATransaction.ETransactionType.PURCHASE;

		// Products.
		PTDeltaDNAProducts productsReceived = new PTDeltaDNAProducts();
		PTDeltaDNAProducts productsSpent = new PTDeltaDNAProducts();

		// Items received.
		if ((receivedItems != null) && (receivedItems.Count > 0))
		{
			// Each received inventory item is logged as a single unit, whatever its quality.
			foreach (InventoryItem item in receivedItems)
			{
				productsReceived.AddItem(CreateInventoryItem(item));
			}
		}

		// Unclocks.
		if ((IAP.Unlocks != null) && (IAP.Unlocks.Count > 0))
		{
			foreach (FB_IAPItem.IAPUnlock unlock in IAP.Unlocks)
			{
				productsReceived.AddItem(CreateCustomisationItem(unlock));
			}
		}

		// Currency.
		if (IAP.SoftCurrency > 0)
		{
			// Currencies and boosts with a zero amount are skipped, so only what was actually
			// granted is listed as received.
			productsReceived.AddVirtualCurrency(CreateVirtualCurrency(ECurrencyType.Soft, IAP.SoftCurrency));
		}

		if (IAP.HardCurrency > 0)
		{
			productsReceived.AddVirtualCurrency(CreateVirtualCurrency(ECurrencyType.Hard, IAP.HardCurrency));
		}

		// Boosts.
		if (IAP.BoostCurrency > 0)
		{
			productsReceived.AddItem(CreateConsumableItem(EConsumable.BoostCurrency, IAP.BoostCurrency));
		}

		if (IAP.BoostKnight > 0)
		{
			productsReceived.AddItem(CreateConsumableItem(EConsumable.BoostKnight, IAP.BoostKnight));
		}

		if (IAP.BoostLoot > 0)
		{
			productsReceived.AddItem(CreateConsumableItem(EConsumable.BoostLoot, IAP.BoostLoot));
		}

		if (IAP.BoostXP > 0)
		{
			productsReceived.AddItem(CreateConsumableItem(EConsumable.BoostXP, IAP.BoostXP));
		}

		// Revives.
		if (IAP.Revives > 0)
		{
			productsReceived.AddItem(CreateConsumableItem(EConsumable.Revive, IAP.Revives));
		}

		// Spent.
		float spentPrice = IAP.GetProductPrice();

		// Spent products hold either a virtual currency or a real currency, never both, depending
		// on this flag.
		if (IAP.InGamePurchase == true)
		{
			// In game purchase.
			productsSpent.AddVirtualCurrency(CreateVirtualCurrency(IAP.InGameCurrencyCostType, (int)spentPrice));
		}
		else
		{
			// Real currency.
			string spentCurrency = IAP.GetCurrencyCode();
			// The store price is a decimal amount, so it is scaled by 100 and rounded to an
			// integer of minor units; a price of 4.99 becomes 499.
			spentPrice *= 100.0f;

			// Allowable restrictions on sandbox currency.
			if (spentCurrency == "CC")
			{
				// The "CC" code is swapped for "USD" before it is sent, so the record always
				// carries a real ISO currency code.
				spentCurrency = "USD";
			}

			productsSpent.SetRealCurrency(new PTDeltaDNARealCurrency(spentCurrency, (int)Math.Round(spentPrice)));
		}

		// Create transaction.
		return new PTDeltaDNATransaction(tilte, transactionID, storeConnectID, null, transactionType, productsSpent, productsReceived,
			IAP.TransactionReceipt, IAP.TransactionReceiptSignature);
	}

	//! @fn					CreatePurchaseTransaction
	//! @param	currency	Amount of currency spent.
	//! @return				PTDeltaDNATransaction containing the data for the purchase.
	public static PTDeltaDNATransaction CreatePurchaseTransaction(string transactionName, string productID, ECurrencyType currencyType, int currency, PTDeltaDNAProducts productsReceived = null)
	{
		// The cast to string picks the overload that takes a transactor id rather than the one
		// that takes spent products, and leaves the transactor id null.
		return CreatePurchaseTransaction(transactionName, productID, (string)null, currencyType, currency, productsReceived);
	}

	//! @fn					CreatePurchaseTransaction
	//! @param	transactorID	Id of user making the payment.
	//! @param	currency		Amount of currency spent.
	//! @return					PTDeltaDNATransaction containing the data for the purchase.
	public static PTDeltaDNATransaction CreatePurchaseTransaction(string transactionName, string productID, string transactorID, ECurrencyType currencyType, int currency, PTDeltaDNAProducts productsReceived = null)
	{
		// Spent.
		PTDeltaDNAProducts productsSpent = new PTDeltaDNAProducts();
		productsSpent.AddVirtualCurrency(CreateVirtualCurrency(currencyType, currency));

		// Received.
		if (productsReceived == null)
		{
			// With no received products given, a zero soft-currency entry is added so the received
			// side is never empty.
			productsReceived = new PTDeltaDNAProducts();
			productsReceived.AddVirtualCurrency(CreateVirtualCurrency(ECurrencyType.Soft, 0));
		}

		// Every purchase gets a freshly generated transaction id, so calling this twice for the
		// same purchase yields two separate records.
		return new PTDeltaDNATransaction(transactionName, Analytics.GenerateID(), productID, transactorID, PTDeltaDNATransaction.ETransactionType.PURCHASE,
											productsSpent, productsReceived, null, null);
	}

	//! @fn					CreatePurchaseTransaction
	//! @param	transactorID	Id of user making the payment.
	//! @return					PTDeltaDNATransaction containing the data for the purchase.
	public static PTDeltaDNATransaction CreatePurchaseTransaction(string transactionName, string productID, string transactorID, PTDeltaDNAProducts productsSpent = null,
																PTDeltaDNAProducts productsReceived = null)
	{
		// Both product sets may be null here; they are passed on unchanged with no placeholder
		// entry added.
		return new PTDeltaDNATransaction(transactionName, Analytics.GenerateID(), productID, transactorID, PTDeltaDNATransaction.ETransactionType.PURCHASE,
											productsSpent, productsReceived, null, null);
	}

	//! @fn					CreateSaleTransaction
	//! @return				PTDeltaDNATransaction containing the data for the sale.
	public static PTDeltaDNATransaction CreateSaleTransaction(string transactionName, string productID, PTDeltaDNAProducts productsSpent, 
																ECurrencyType currencyReceivedType, int currencyReceived)
	{
		// Received.
		PTDeltaDNAProducts productsReceived = new PTDeltaDNAProducts();
		productsReceived.AddVirtualCurrency(CreateVirtualCurrency(currencyReceivedType, currencyReceived));

		return new PTDeltaDNATransaction(transactionName, Analytics.GenerateID(), productID, null, PTDeltaDNATransaction.ETransactionType.SALE,
											productsSpent, productsReceived, null, null);
	}

	//! @fn						CreateReceiveTransaction
	//! @return					PTDeltaDNATransaction containing the data for the received items.
	public static PTDeltaDNATransaction CreateReceiveTransaction(string transactionName, string productID, PTDeltaDNAProducts productsReceived)
	{
		// Received.
		if (productsReceived == null)
		{
			productsReceived = new PTDeltaDNAProducts();
			productsReceived.AddVirtualCurrency(CreateVirtualCurrency(ECurrencyType.Soft, 0));
		}

		// A receive is recorded as a purchase that cost zero soft currency, not as a transaction
		// of its own type.
		return CreatePurchaseTransaction(transactionName, productID, (string)null, ECurrencyType.Soft, 0, productsReceived);
	}

	//! @fn						CreateRewardTransaction
	//! @param	transactionName	Name of the transaction, "Missions", "Exit" etc.
	//! @return					PTDeltaDNATransaction containing the data for the reward.
	public static PTDeltaDNATransaction CreateRewardTransaction(string transactionName, string productID, string transactorID, ECurrencyType currencyType, int currencyReceived)
	{
		// Received.
		PTDeltaDNAProducts productsReceived = new PTDeltaDNAProducts();
		PTDeltaDNAProducts productsSpent = new PTDeltaDNAProducts();

		productsReceived.AddVirtualCurrency(CreateVirtualCurrency(currencyType, currencyReceived));

		productsSpent = new PTDeltaDNAProducts();
		// The zero soft-currency spend fills the spent side of a reward that cost nothing, and
		// replaces the set created just above.
		productsSpent.AddVirtualCurrency(CreateVirtualCurrency(ECurrencyType.Soft, 0));

		return new PTDeltaDNATransaction(transactionName, Analytics.GenerateID(), productID, transactorID, PTDeltaDNATransaction.ETransactionType.REWARD,
											productsSpent, productsReceived, null, null);
	}

	//! @fn						CreateProducts
	//! @return					PTDeltaDNAProducts containing the products spent in exchange for a mission.
	public static PTDeltaDNAProducts CreateProducts(RewardInstance[] rewardInstances)
	{
		// Products.
		PTDeltaDNAProducts products = new PTDeltaDNAProducts();

		// Add reward instance items to the products.
		foreach (RewardInstance rewardInstance in rewardInstances)
		{
			RewardInstanceData instanceData = rewardInstance.GetInstanceData();

			// Reward data types not listed below add nothing to the products, so a new reward data
			// type needs its own branch here.
			if (instanceData is RewardInstanceDataItem)
			{
				RewardInstanceDataItem itemData = rewardInstance.GetInstanceData() as RewardInstanceDataItem;
				products.AddItem(CreateInventoryItem(itemData));
			}
			else if (instanceData is RewardInstanceDataCustomisation)
			{
				RewardInstanceDataCustomisation customisationData = rewardInstance.GetInstanceData() as RewardInstanceDataCustomisation;
				products.AddItem(CreateCustomisationItem(customisationData));
			}
			else if (instanceData is RewardInstanceDataCurrency)
			{
				RewardInstanceDataCurrency currencyData = rewardInstance.GetInstanceData() as RewardInstanceDataCurrency;
				products.AddVirtualCurrency(CreateVirtualCurrency(currencyData.m_curType, currencyData.m_count));
			}
			else if (instanceData is RewardInstanceDataConsumable)
			{
				RewardInstanceDataConsumable consumableData = rewardInstance.GetInstanceData() as RewardInstanceDataConsumable;
				products.AddItem(CreateConsumableItem(consumableData.m_consumable, consumableData.m_count));
			}
		}
			
		return products;
	}

	//! @fn						CreateProducts
	//! @return					PTDeltaDNAProducts containing the products spent in exchange for a mission.
	public static PTDeltaDNAProducts CreateProducts(List<RewardInstance> rewardInstances)
	{
		// A null list throws here before the array overload is reached.
		return CreateProducts(rewardInstances.ToArray());
	}

	//! @fn						CreateProducts
	//! @return					PTDeltaDNAProducts containing the inventory items received.
	public static PTDeltaDNAProducts CreateProducts(InventoryItem[] inventoryItems)
	{
		// Products.
		PTDeltaDNAProducts products = new PTDeltaDNAProducts();

		// Add reward instance items to the products.
		foreach (InventoryItem inventoryItem in inventoryItems)
		{
			products.AddItem(CreateInventoryItem(inventoryItem));
		}

		return products;
	}
		
	//! @fn						CreateProducts
	//! @return					PTDeltaDNAProducts containing the inventory items received.
	public static PTDeltaDNAProducts CreateProducts(List<InventoryItem> inventoryItems)
	{
		return CreateProducts(inventoryItems.ToArray());
	}

	//! @fn					CreateReward
	//! @param	rewardName	Name of the reward the items come from.
	//! @return				PTDeltaDNAReward containing reward information.
	public static PTDeltaDNAReward CreateReward(string rewardName, ECurrencyType currencyType, int amount)
	{
		PTDeltaDNAProducts products = new PTDeltaDNAProducts();
		products.AddVirtualCurrency(CreateVirtualCurrency(currencyType, amount));
	
		return new PTDeltaDNAReward(rewardName, products);
	}

	//! @fn					CreateVirtualCurrency
	//! @param	currency	Type of virtual currency to create.
	//! @param	amount		Amount of virtual currency.
	//! @return				PTDeltaDNAVirtualCurrency containing the virtual currency information.
	public static PTDeltaDNAVirtualCurrency CreateVirtualCurrency(ECurrencyType currency, int amount)
	{
		switch (currency)
		{
			case ECurrencyType.Hard:
			{
				return new PTDeltaDNAVirtualCurrency("Hard Currency", PTDeltaDNAVirtualCurrency.EType.PREMIUM_GRIND, amount);
			}
			case ECurrencyType.Soft:
			{
				return new PTDeltaDNAVirtualCurrency("Soft Currency", PTDeltaDNAVirtualCurrency.EType.GRIND, amount);
			}
		}

		// Currency types other than hard and soft give null, which is then passed straight to
		// AddVirtualCurrency.
		return null;
	}

	//! @fn					CreateConsumableItem
	//! @param	consumable	The consumable item.
	//! @param	amount		Amount of the item.
	//! @return				PTDeltaDNAItem containing the item information.
	public static PTDeltaDNAItem CreateConsumableItem(EConsumable consumable, int amount)
	{
		switch (consumable)
		{
			case EConsumable.BoostCurrency:
			{
				return new PTDeltaDNAItem("Boost Currency", "Consumable", amount);
			}
			case EConsumable.BoostKnight:
			{
				return new PTDeltaDNAItem("Boost Knight", "Consumable", amount);
			}
			case EConsumable.BoostLoot:
			{
				return new PTDeltaDNAItem("Boost Loot", "Consumable", amount);
			}
			case EConsumable.BoostXP:
			{
				return new PTDeltaDNAItem("Boost XP", "Consumable", amount);
			}
			case EConsumable.Revive:
			{
				return new PTDeltaDNAItem("Revives", "Consumable", amount);
			}
		}

		// Consumables not listed above give null instead of an item.
		return null;
	}

	//! @fn						CreateInventoryItem
	//! @param	inventoryItem	InventoryItem to create PTDeltaDNAProducts.PTDeltaDNAItem for.
	//! @return					PTDeltaDNAProducts.PTDeltaDNAItem containing the item data.
	public static PTDeltaDNAItem CreateInventoryItem(InventoryItem inventoryItem)
	{
		if (inventoryItem == null)
		{
			// A null item gives a null product entry rather than an exception; callers pass the
			// result on unchecked.
			return null;
		}

		PTDeltaDNAItem deltaDNAItem = new PTDeltaDNAItem();
		deltaDNAItem.ItemName = CreateInventoryItemName(inventoryItem.GetSubType(), inventoryItem.GetQuality());
		deltaDNAItem.ItemType = inventoryItem.GetSubType().ToString();
		// Inventory items never stack, so each one is a separate entry with an amount of 1.
		deltaDNAItem.ItemAmount = 1;

		return deltaDNAItem;
	}

	//! @fn					CreateInventoryItem
	//! @param	itemData	ItemData to create PTDeltaDNAProducts.PTDeltaDNAItem for.
	//! @return				PTDeltaDNAProducts.PTDeltaDNAItem containing the item data.
	public static PTDeltaDNAItem CreateInventoryItem(RewardInstanceDataItem itemData)
	{
		PTDeltaDNAItem deltaDNAItem = new PTDeltaDNAItem();
		deltaDNAItem.ItemName = CreateInventoryItemName(itemData.m_subType, itemData.m_quality);
		deltaDNAItem.ItemType = itemData.m_subType.ToString();
		deltaDNAItem.ItemAmount = 1;

		return deltaDNAItem;
	}

	//! @fn							CreateCustomisationItem
	//! @param	customisationData	Customisation data to create PTDeltaDNAProducts.PTDeltaDNAItem for.
	//! @return						PTDeltaDNAProducts.PTDeltaDNAItem containing the item data.
	public static PTDeltaDNAItem CreateCustomisationItem(RewardInstanceDataCustomisation customisationData)
	{
		PTDeltaDNAItem deltaDNAItem = new PTDeltaDNAItem();
		deltaDNAItem.ItemName = customisationData.m_unlockID;
		deltaDNAItem.ItemType = CreateCustomisationItemType(customisationData.m_unlockID);
		deltaDNAItem.ItemAmount = 1;

		return deltaDNAItem;
	}
		
	//! @fn						CreateCustomisationItem
	//! @param	unlock			IAP unlock to create PTDeltaDNAProducts.PTDeltaDNAItem for.
	//! @return					PTDeltaDNAProducts.PTDeltaDNAItem containing the item data.
	public static PTDeltaDNAItem CreateCustomisationItem(FB_IAPItem.IAPUnlock unlock)
	{
		PTDeltaDNAItem deltaDNAItem = new PTDeltaDNAItem();
		deltaDNAItem.ItemName = unlock.ID;
		deltaDNAItem.ItemType = CreateCustomisationItemType(unlock.ID);
		deltaDNAItem.ItemAmount = 1;
		return deltaDNAItem;
	}
		
	//! @fn						CreateCustomisationItem
	//! @param	unlock			UnlockDef to create PTDeltaDNAProducts.PTDeltaDNAItem for.
	//! @return					PTDeltaDNAProducts.PTDeltaDNAItem containing the item data.
	public static PTDeltaDNAItem CreateCustomisationItem(UnlockDef unlock)
	{
		PTDeltaDNAItem deltaDNAItem = new PTDeltaDNAItem();
		deltaDNAItem.ItemName = unlock.m_unlockId;
		deltaDNAItem.ItemType = CreateCustomisationItemType(unlock.m_unlockId);
		deltaDNAItem.ItemAmount = 1;
		return deltaDNAItem;
	}

	//! @fn					CreateCustomisationItemType
	//! @param	unlockID	Id of the unlockable.
	public static string CreateCustomisationItemType(string unlockID)
	{
		// Default.
		string type = "unlock";

		// The match is a case-sensitive substring test anywhere in the id, so an id such as
		// "knight_color_red" counts as Cosmetics.
		if (unlockID.Contains("color") == true ||
			unlockID.Contains("emblem") == true ||
			unlockID.Contains("livery") == true ||
			unlockID.Contains("pattern") == true)
		{
			type = "Cosmetics";
		}

		return type;
	}

	//! @fn					CreateInventoryItemName
	//! @param	itemSubType	Type of the itm.
	//! @param	itemQuality	Quality of the item.
	public static string CreateInventoryItemName(ItemSubType itemSubType, ItemQuality itemQuality)
	{
		// The name joins subtype and quality, so two items of the same subtype but different
		// quality are logged under different names.
		return itemSubType.ToString() + " (" + itemQuality.ToString() + ")";
	}
}
