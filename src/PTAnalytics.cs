/*
 * Defines the analytics layer: a base class reached through a static instance, whose event methods
 * are empty virtual hooks except the video ones, which log. It also holds wrappers for the
 * DeltaDNA and AppsFlyer SDKs. The DeltaDNA wrapper starts its SDK and drops events until the SDK
 * reports it is initialised. It turns transactions and rewards, built from the PTDeltaDNA data
 * classes, into parameter dictionaries holding DeltaDNA event and product builders, and then
 * records them.
 */
using System;
using System.Collections.Generic;
using DeltaDNA;


/// <summary>
/// Base analytics interface
/// </summary>
public class PTAnalytics
{
	public enum EInviteType
	{
		Facebook = 0,
		Group,
		Email
	};

	/// <summary>
	/// Returned by GetInstance. This class never assigns it, and it is protected so that a derived
	/// class can set it.
	/// </summary>
	protected static PTAnalytics s_instance = null;
	protected bool m_isInitialised = false;


	public PTAnalytics()
	{
	}

	/// <summary>
	/// The base version only marks the object as initialised; overrides decide what setup happens.
	/// </summary>
	public virtual void Init()
	{
		m_isInitialised = true;
	}

	public virtual bool IsInitialised()
	{
		return m_isInitialised;
	}

	/// <summary>
	/// This and the other empty hooks do nothing in the base class, so events sent through a plain
	/// PTAnalytics instance are dropped.
	/// </summary>
	public virtual void RecordEvent(string eventName, Dictionary<string, object> eventParams)
	{
	}

	public virtual void RecordEvent_ButtonPress(string buttonID)
	{
	}

	public virtual void RecordEvent_Intervention(string interventionID)
	{
	}

	public virtual void RecordEvent_InterventionDealActivated(string dealName)
	{
	}

	public virtual void RecordEvent_InterventionDealExpired(string dealName)
	{
	}

	public virtual void RecordEvent_NotificationSentLocal(string notificationName, string notificationID)
	{
	}

	public virtual void RecordEvent_NotificationOpenedLocal(IDictionary<string, string> userInfoDictionary)
	{
	}

	public virtual void AddAnalyticsToInfoDict(IDictionary<string, string> userInfoDictionary, string notificationName)
	{
	}

	public virtual void RecordEvent_InviteSent(string uniqueTrackingID, EInviteType inviteType, long[] recipientID)
	{
	}

	public virtual void RecordEvent_InviteReceived()
	{
	}

	/// <summary>
	/// The three video hooks are called by the PTAdvertisingRewardedVideo handlers.
	/// </summary>
	public virtual void OnVideoAdvertStarted()
	{
		UnityEngine.MonoBehaviour.print("PTAnalytics: Event - On Video Adverts Started");
	}

	public virtual void OnVideoAdvertFinished()
	{
		UnityEngine.MonoBehaviour.print("PTAnalytics: Event - On Video Adverts Finished");
	}

	public virtual void OnVideoAdvertClosed()
	{
		UnityEngine.MonoBehaviour.print("PTAnalytics: Event - On Video Adverts Closed");
	}

	public virtual void OnLocalNotificationOpened(IDictionary<string, string> userInfoDictionary)
	{
	}

	/// <summary>
	/// May return null; the video ad handlers call methods on the result directly.
	/// </summary>
	public static PTAnalytics GetInstance()
	{
		return s_instance;
	}
}



/// <summary>
/// Analytics wrapper for DeltaDNA
/// </summary>
public class PTAnalyticsDeltaDNA
{
	public enum ESocialPlatform
	{
		FACEBOOK = 0,   
		TWITTER,
		GAMECENTER
	};	



	public PTAnalyticsDeltaDNA()
	{		
	}
	
	
	/// <summary>
	/// Sets the client version from the app's version number, then starts the SDK with the live
	/// key, collect URL, engage URL and user ID, in that order.
	/// </summary>
	public void Init(string environmentKeyLive, string environmentKeyDev, string engageURL, string collectURL, string userID)
	{

		DDNA.Instance.ClientVersion = PTVersionNumber.GetCurrentVersionNumber().ToString();
		if (UnityEngine.Debug.isDebugBuild)
		{
			DDNA.Instance.Settings.DebugMode = true;
		}
		else
		{
			DDNA.Instance.Settings.DebugMode = false;
		}
		DDNA.Instance.Settings.DebugMode = false;
		DDNA.Instance.StartSDK(environmentKeyLive, collectURL, engageURL, userID);
	}  
	
	
	public bool IsInitialised()
	{
		// The null check comes first, so the method returns false instead of throwing when there
		// is no SDK instance.
		if (DDNA.Instance != null && DDNA.Instance.IsInitialised)
		{
			return true;
		}

		return false;
	}  
	
	
	
	/// <summary>
	/// Returns quietly while the SDK is not initialised; otherwise it copies each pair, builders
	/// included, into one EventBuilder. A null eventParams throws in the loop.
	/// </summary>
	public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
	{  
		if(!IsInitialised())
		{
			return;
		}
		
		EventBuilder eventBuilder = new EventBuilder();
		
		foreach(KeyValuePair<string, object> pair in eventParams)
		{
			eventBuilder.AddParam(pair.Key, pair.Value);    
		}   
		
		
		DDNA.Instance.RecordEvent(eventName, eventBuilder);
		
	}    
	
	/// <summary>
	/// Adds the transaction fields to the caller's dictionary in place. Dictionary.Add throws
	/// ArgumentException if the dictionary already holds any key used here, such as
	/// transactionName.
	/// </summary>
	public void RecordEvent_Transaction(string eventName, Dictionary<string, object> eventParams, PTDeltaDNATransaction transaction)
	{    
		if(!IsInitialised())
		{
			return;
		}
		
		eventParams.Add("transactionName", transaction.GetTransactionName());
		eventParams.Add("transactionID", transaction.GetTransactionID());
		
		// Optional string fields are added only when they are non-empty, while name, ID and type
		// are always added, even when null.
		if(!String.IsNullOrEmpty(transaction.GetTransactorID()))
		{
			eventParams.Add("transactorID", transaction.GetTransactorID());	
		}
		
		if(!String.IsNullOrEmpty(transaction.GetProductID()))
		{
			eventParams.Add("productID", transaction.GetProductID());
		}
		
		// A fixed value for every transaction.
		eventParams.Add("transactionServer", "GOOGLE");
		
		
		if(!String.IsNullOrEmpty(transaction.GetTransactionReceipt()))
		{
			eventParams.Add("transactionReceipt", transaction.GetTransactionReceipt());
		}
		
		if(!String.IsNullOrEmpty(transaction.GetTransactionReceiptSignature()))
		{
			eventParams.Add("transactionReceiptSignature", transaction.GetTransactionReceiptSignature());
		}
		
		// ToString gives the enum member name, for example PURCHASE.
		eventParams.Add("transactionType", transaction.GetTransactionType().ToString());
		
		AddTransactionProducts(eventParams,transaction);
		
		
		// Recorded under the fixed name transaction, through RecordEvent, which checks
		// initialisation again.
		RecordEvent("transaction", eventParams);
	}	   
	
	
	
	/// <summary>
	/// Each product bag is added only when it is present, so a transaction may carry spent
	/// products, received products, both or neither.
	/// </summary>
	void AddTransactionProducts(Dictionary<string, object> eventParams, PTDeltaDNATransaction transaction)
	{    
		PTDeltaDNAProducts productsReceived = transaction.GetProductsReceived();
		if (productsReceived != null)
		{
			ProductBuilder productBuilder = CreateProductBuilder(productsReceived);
			eventParams.Add("productsReceived",productBuilder); 
		}
		
		PTDeltaDNAProducts productsSpent = transaction.GetProductsSpent();
		if (productsSpent != null)
		{
			ProductBuilder productBuilder = CreateProductBuilder(productsSpent);
			eventParams.Add("productsSpent",productBuilder); 
		}	
		
	}
	
	
	/// <summary>
	/// Nests the reward under the reward key as an EventBuilder holding a product builder and the
	/// name. No initialisation check happens here, and null reward products throw inside
	/// CreateProductBuilder.
	/// </summary>
	public void AddReward(Dictionary<string, object> eventParams, PTDeltaDNAReward reward)
	{    
		EventBuilder eventBuilder = new EventBuilder();
		ProductBuilder productBuilder = CreateProductBuilder(reward.GetRewardProducts());
		
		eventBuilder.AddParam("rewardProducts",productBuilder);
		eventBuilder.AddParam("rewardName",reward.GetRewardName());
		
		eventParams.Add("reward",eventBuilder);	
		
	}
	
	
	/// <summary>
	/// Items are added first, then the real currency if one is set, then each virtual currency,
	/// whose type is written as its enum name, for example GRIND.
	/// </summary>
	ProductBuilder CreateProductBuilder(PTDeltaDNAProducts products)
	{
		
		ProductBuilder productBuilder = new ProductBuilder();
		
		//Add Items 
		foreach(PTDeltaDNAItem item in products.GetItems())
		{
			productBuilder.AddItem(item.ItemName, item.ItemType, item.ItemAmount);
		}
		
		//Add real currency
		PTDeltaDNARealCurrency realCurrency = products.GetRealCurrency();
		if(realCurrency != null)
		{
			productBuilder.AddRealCurrency(realCurrency.CurrencyType, realCurrency.CurrencyAmount);
		}
		
		//Add virtual currency
		foreach(PTDeltaDNAVirtualCurrency VC in products.GetVirtualCurrencies())
		{
			productBuilder.AddVirtualCurrency(VC.CurrencyName, VC.CurrencyType.ToString(), VC.CurrencyAmount);
		}
		
		return productBuilder;
		
	} 
	
	
	public string GetPlatform()
	{
		return ClientInfo.Platform;
	}   
	
	public string GetSDKVersion()
	{
		return DeltaDNA.Settings.SDK_VERSION;
	}
	
    public string GetUserID()
    {
        return DDNA.Instance.UserID;
    }


}




public class PTAnalyticsAppsFlyer
{
	public PTAnalyticsAppsFlyer()
	{		
		
	}
	
	public void Init(string sdkKey, string appID, string customerID = null)
	{
		AppsFlyer.setAppsFlyerKey(sdkKey);
	}
	
	
	
}
