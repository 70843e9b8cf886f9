/*
 * Holds the plain data that PTAnalyticsDeltaDNA turns into DeltaDNA product and event builders. A
 * PTDeltaDNAProducts bag collects items, virtual currencies and at most one real currency. A
 * transaction carries up to two such bags, for spent and received products, along with its
 * identifiers and receipt strings, and a reward pairs one bag with a name. These classes only
 * store values, and nothing is checked until the builders are made.
 */
using System.Collections.Generic;
using DeltaDNA;

public class PTDeltaDNAProducts
{

	/// <summary>
	/// One real currency per bag: SetRealCurrency replaces any earlier one, and null means no real
	/// currency is written.
	/// </summary>
	private PTDeltaDNARealCurrency m_realCurrency;
	private List <PTDeltaDNAVirtualCurrency> m_virtualCurrencies = new List <PTDeltaDNAVirtualCurrency>();
	private List <PTDeltaDNAItem> m_items = new List <PTDeltaDNAItem>();
	
	
	public PTDeltaDNAProducts ()
	{	
	}
	
	/// <summary>
	/// Returns the live list, so changes a caller makes to it are stored in this bag.
	/// </summary>
	public List <PTDeltaDNAVirtualCurrency> GetVirtualCurrencies()
	{
		return m_virtualCurrencies;
	}
	
	public void AddVirtualCurrency(PTDeltaDNAVirtualCurrency virtualCurrency)
	{
		m_virtualCurrencies.Add(virtualCurrency);	
	}
	
	public void AddVirtualCurrency(string name, PTDeltaDNAVirtualCurrency.EType type, int amount)
	{
		m_virtualCurrencies.Add(new PTDeltaDNAVirtualCurrency(name, type, amount));	
	}
	

	
	public PTDeltaDNARealCurrency GetRealCurrency()
	{
		return m_realCurrency;
	}
	
	public void SetRealCurrency(PTDeltaDNARealCurrency realCurrency)
	{
		m_realCurrency = realCurrency;	
	}
	
	//Items
	public List <PTDeltaDNAItem> GetItems()
	{
		return m_items;
	}
	
	/// <summary>
	/// Null items are ignored here, while the string overload always adds a new item.
	/// </summary>
	public void AddItem (PTDeltaDNAItem item)
	{
		if(item != null)
		{
			m_items.Add(item);	
		}
		
	}
	
	public void AddItem (string name, string type, int amount)
	{
		m_items.Add(new PTDeltaDNAItem(name, type, amount));	
	}
	

}


public class PTDeltaDNAReward
{
		
	PTDeltaDNAProducts	m_rewardProducts;
	string				m_rewardName;
	
	public PTDeltaDNAReward (string rewardName, PTDeltaDNAProducts rewardProducts)
	{
		m_rewardProducts = rewardProducts;
		m_rewardName = rewardName;
	}
	
	public PTDeltaDNAProducts GetRewardProducts()
	{
		return m_rewardProducts;	
	}
	
	public string GetRewardName()
	{
		return m_rewardName;	
	}
		
}

public class PTDeltaDNATransaction
{
	public enum ETransactionType
	{
		PURCHASE,
		SALE,
		TRADE,
		REWARD
	}
	
	private string 					m_transactionName;
	private string					m_transactionID;
	private string					m_transactorID;
	private string 					m_productID;
	private string					m_transactionReceipt;
	private string 					m_transactionReceiptSignature;
	private ETransactionType		m_transactionType;
	private PTDeltaDNAProducts		m_productsSpent;
	private PTDeltaDNAProducts		m_productsReceived;
	
	/// <summary>
	/// productsSpent must be passed but may be null. Received products, receipt and signature
	/// default to null, and in that case they are left out of the recorded event.
	/// </summary>
	public PTDeltaDNATransaction (string transactionName, string transactionID, string productID, string transactorID, ETransactionType transactionType, PTDeltaDNAProducts productsSpent, PTDeltaDNAProducts productsReceived = null, string transactionReceipt = null, string transactionReceiptSignature = null)
	{
		m_transactionName = transactionName;
		m_transactionID = transactionID;
		m_productID = productID;
		m_transactorID = transactorID;
		m_transactionType = transactionType;
		m_productsSpent = productsSpent;
		m_productsReceived = productsReceived;
		m_transactionReceipt = transactionReceipt;
		m_transactionReceiptSignature = transactionReceiptSignature;
	}

	
	public string GetTransactionName()
	{
		return m_transactionName;	
	}
	
	public string GetTransactionID()
	{
		return m_transactionID;	
	}
	
	public string GetProductID()
	{
		return m_productID;	
	}
	
	public string GetTransactorID()
	{
		return m_transactorID;	
	}

	public ETransactionType GetTransactionType()
	{
		return m_transactionType;	
	}
	
	public PTDeltaDNAProducts GetProductsSpent()
	{
		return m_productsSpent;	
	}
	
	public PTDeltaDNAProducts GetProductsReceived()
	{
		return m_productsReceived;	
	}
	
	public string GetTransactionReceipt()
	{
		return m_transactionReceipt;	
	 }
	
	public string GetTransactionReceiptSignature()
	{
		return m_transactionReceiptSignature;	
	}
}

public class PTDeltaDNAItem
{
	string 	m_itemName;
	string	m_itemType;
	int 	m_itemAmount;
	
	/// <summary>
	/// Leaves the name and type null and the amount zero until the properties set them.
	/// </summary>
	public PTDeltaDNAItem ()
	{	
	}
	
	public PTDeltaDNAItem (string name, string type, int amount)
	{
		m_itemName = name;
		m_itemType = type;
		m_itemAmount = amount;	
	}
	
	public string ItemName 
	{
		get { return m_itemName; }
		set { m_itemName = value; }
	}
	
	public string ItemType 
	{
		get { return m_itemType; }
		set { m_itemType = value; }
	}
	
	public int ItemAmount 
	{
		get { return m_itemAmount; }
		set { m_itemAmount = value; }
	}
	

}

public class PTDeltaDNAVirtualCurrency 
{
	public enum EType
	{
		GRIND,					// in-game currency (grinded)
		PREMIUM,				// in-game currency (purchased)
		PREMIUM_GRIND			// spilled premium currency (grinded)
	}
	
	string 	m_name;
	EType	m_type;
	int 	m_amount;
	
	public PTDeltaDNAVirtualCurrency (string name, EType type, int amount)
	{
		m_name = name;
		m_type = type;
		m_amount = amount;	
	}
	
	public string CurrencyName 
	{
		get { return m_name; }
		set { m_name = value; }
	}
	
	public EType CurrencyType 
	{
		get { return m_type; }
		set { m_type = value; }
	}
	
	public int CurrencyAmount 
	{
		get { return m_amount; }
		set { m_amount = value; }
	}

}


public class PTDeltaDNARealCurrency   
{
		/// <summary>
		/// These are public as well as wrapped by the properties below, so both routes change the
		/// same values.
		/// </summary>
		public string m_currencyType;
		public int m_amount;
		
		public PTDeltaDNARealCurrency ()
		{
		}
		
		public PTDeltaDNARealCurrency (string type, int amount)
		{
			m_currencyType = type;
			m_amount = amount;
		}
		
		public string CurrencyType 
		{
			get { return m_currencyType; }
			set { m_currencyType = value; }
		}
		
		public int CurrencyAmount 
		{
			get { return m_amount; }
			set { m_amount = value; }
		}
}
