/*
 * Wraps the GoogleIAB plugin as a PTStoreManager for Google Play purchases. Initialise subscribes
 * the plugin events and starts billing. Once billingSupportedEvent sets the flag,
 * RequestStoreProductData can query inventory, and queryInventorySucceededEvent fills the product
 * list that the title and price getters read. The same inventory reply consumes and credits owned
 * consumables at once, and keeps owned non-consumables for IsOwned and
 * RestoreCompletedTransactions. A purchase runs from purchaseProduct through the
 * awaiting-verification event, which stores the receipt, to the succeeded or failed event, which
 * report through base-class callbacks and clear the in-progress ID.
 */
using GameSparks.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PTGooglePlayStoreManager : PTStoreManager
{
	static string s_PublicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";

    /// <summary>
    /// Null until an inventory reply carries at least one SKU; CanPurchase and several getters
    /// treat null as having no product data.
    /// </summary>
    List<GoogleSkuInfo>  m_ProductList = null;
    /// <summary>
    /// Set only by the plugin's billing events; inventory queries are skipped while it is false.
    /// </summary>
    bool                 m_billingSupportedFlag;
    /// <summary>
    /// Keeps the ID in the caller's casing while a purchase runs, so the failure handler can
    /// consume and retry that product.
    /// </summary>
    string                  m_purchaseIDInProgress = null;
    /// <summary>
    /// Owned non-consumables from inventory replies; consumables are consumed instead of being
    /// stored here.
    /// </summary>
    List<GooglePurchase> m_PurchasedProducts = new List<GooglePurchase>();
    /// <summary>
    /// Receipt data and signature from the awaiting-verification event, cleared at the start of
    /// each purchase so an older receipt is not sent with a new one.
    /// </summary>
    string                  m_currentPurchaseReceipt = string.Empty;
    string                  m_currentPurchaseReceiptSignature = string.Empty;

    public override void Initialise(PurchaseEndedDelegate purchaseEnded, SimplePurchaseDelegate purchaseInProg = null)
    {
        // Guarded so repeated calls don't subscribe the handlers twice, which would run each
        // handler twice per plugin event.
        if( !m_Initialised)
        {
            m_PurchaseResult                = purchaseEnded;
            m_PurchaseAwaitingConfirmation  = purchaseInProg;
            EnableEventListeners();
            m_Initialised = true;
            m_billingSupportedFlag = false;

            Log("PTStoreKitManager.Initialise() " + System.DateTime.Now);

            GoogleIAB.init( s_PublicKey );
            GoogleIAB.setAutoVerifySignatures( true );
        }
	}

    public override bool IsOwned(string purchaseID)
    {
        if( m_PurchasedProducts.Count > 0 )
        {
            foreach (var g in m_PurchasedProducts)
            {
                // Compares IDs exactly, with no lowercasing, and only sees non-consumables from
                // inventory, so a consumable never counts as owned here.
                if( g.productId == purchaseID )
                {
                    return true;
                }
            }
        }

        return false;
    }

    public override bool CanPurchase()
    {
        {
            // True only once initialised and an inventory reply has supplied products.
            if( m_Initialised && m_ProductList != null )
                return true;
        }
        return false;
    }

    public override void RequestStoreProductData( string[] productIds )
    {
        // Lowercases the caller's array in place, so the caller also sees the lowercased IDs
        // afterwards.
        for( int i=0;i<productIds.Length;i++ )
        {
            productIds[i] = productIds[i].ToLower();
        }
        
        // A refresh of data already held is marked Updating; any other request is marked
        // Requested.
        if (m_ProductDataState == EProductDataState.Available)
        {
            m_ProductDataState = EProductDataState.Updating;
        }
        else
        {
            m_ProductDataState = EProductDataState.Requested;
        }
        // Before billing is confirmed no query is sent, and the state set above stays until a
        // later request or reply.
        if( m_billingSupportedFlag )
        {
            GoogleIAB.queryInventory( productIds );
        }
    }

    private void EnableEventListeners()
    {
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;

        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    public override string GetProductTitle(string strID)
    {
        // Title and description are the same store text, trimmed as in GetProductDescription.
        return GetProductDescription( strID );
    }
    public override string GetProductDescription(string strID)
    {
        if( m_ProductList == null )
        {
            return null;
        }

        string id = strID.ToLower();
        foreach( var p in m_ProductList )
        {
            if( p.productId == id )
            {
                // Cuts the title at the first "(", so "Gold Pack (Game Name)" gives "Gold Pack "
                // with its trailing space; a bracket at index 0, or none, leaves the title whole.
                int bracketPos = p.title.IndexOf("(");
                if( bracketPos>0 )
                {
                    string desc = p.title.Substring(0,bracketPos);
                    return desc;
                }
                return p.title;
            }
        }
        return null;
    }
    public override string GetProductPrice(string strID)
    {
        foreach (var p in m_ProductList)
        {
            if (p.productId.ToLower() == strID.ToLower() )
            {
                // Converts micros to units with two decimals: 1990000 micros gives "1.99". An
                // unknown ID gives "0".
                return string.Format(
                    "{0:f2}", p.priceAmountMicros / 1000000f);                    
            }
        }
        return "0";
    }
    public override string GetProductFormattedPrice(string strID)
    {
        if (m_ProductList == null)
        {
            return null;
        }

        foreach (var p in m_ProductList)
        {
            if (p.productId.ToLower() == strID.ToLower())
            {
                return p.price;
            }
        }
        return "0";
    }
    public override string GetProductCurrencyCode(string strID)
    {
        foreach (var p in m_ProductList)
        {
            // Skips entries with an empty currency code and returns "!" when no entry matches.
            if (p.productId.ToLower() == strID.ToLower() && string.IsNullOrEmpty(p.priceCurrencyCode) == false )
            {
                return p.priceCurrencyCode;
            }
        }
        return "!";
    }
    public override string GetProductCurrencySymbol( string strID )
    {
        if (m_ProductList == null)
        {
            return null;
        }

        string price = GetProductFormattedPrice(strID);
        if( string.IsNullOrEmpty(price) )
        {
            return "?";
        }

        // Takes the first character of the store's formatted price, so "$0.99" gives "$". An
        // unknown ID gets "0" from GetProductFormattedPrice and so yields "0".
        return string.Empty + price.ToCharArray()[0];
    }

    bool IsProductConsumable(string productId)
    {
        bool consumable = PTIAPs.GetInstance().IsProductConsumable(productId );

        // manage test purchases
        consumable |= productId.Contains("android.test");

        return consumable;
    }

    public override void RestoreCompletedTransactions(SimplePurchaseDelegate restoreSuccess, SimplePurchaseDelegate restoreFailed)
    {
        m_RestoreSuccess = restoreSuccess;
        m_RestoreFailure = restoreFailed;

        // now find out if any are still pending
        bool bSomeAreUnpurchased = false;
        // Only non-consumables are checked. Each one found in the PTIAPs item list is credited
        // again through purchaseSuccessful with empty receipt data. Any one that is missing makes
        // the whole restore report failure. With no stored purchases, success is reported.
        if( m_PurchasedProducts != null )
        {                
            foreach( var g in m_PurchasedProducts )
            {
                PTStoreManager.Log("Attempting to complete transaction for: " + g.productId);
                // now check if they've been purchased
                if( IsProductConsumable(g.productId) == false )
                {
                    // if it's owned but not enforced we would expect it in the items list
                    PTIAPItem item = PTIAPs.GetInstance().GetItem(g.productId);
                    if( item != null )
                    {
                        purchaseSuccessful( g.productId, string.Empty, string.Empty, string.Empty );
                    }
                    else // but here we check if it was unowned, in which case the store may need to tell us
                    {
                        bSomeAreUnpurchased = true;
                    }
                }
            }
        }
            
        if( !bSomeAreUnpurchased )
        {
            m_RestoreSuccess();
        }
        else
        {
            m_RestoreFailure();
        }
    }

    void EnforcePurchase( string productID )
    {
        // Marks the item purchased if it exists, and saves game data at once in either case.
        PTIAPItem item = PTIAPs.GetInstance().GetItem( productID );
        if( item != null )
        {
            item.Purchased();
        }

        GameData.GetInstance().SaveGameNow(); // need to be 100% sure all is well!
    }

    public void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
    {
        // Check if any products were owned
        if( skus.Count > 0 )
        {
            if( m_ProductList == null )
            {
                // Replies are appended to any list already held rather than replacing it.
                m_ProductList = new List<GoogleSkuInfo>(skus.Count);
            }

            foreach (var sku in skus)
            {
                m_ProductList.Add( sku );
            }

            m_ProductDataTime = System.DateTime.Now;
            m_ProductDataState = EProductDataState.Available;
        }
        else
        {
            // An empty SKU list marks the data unavailable but leaves any earlier list in place.
            m_ProductDataState = EProductDataState.Unavailable;
        }

        // Make sure purchases already made are enforced
        if( purchases.Count > 0 )
        {
            if( m_PurchasedProducts == null )
            {
                m_PurchasedProducts = new List<GooglePurchase>(purchases.Count);
            }

            // The avaiable purchases
            foreach (var purchased in purchases)
            {
                Debug.Log (purchased.productId + " has been purchased");
                if( IsProductConsumable(purchased.productId) == true )
                {
                    // Consumables found in inventory are consumed and credited straight away, so
                    // one that was bought but left unconsumed earlier is credited here.
                    GoogleIAB.consumeProduct( purchased.productId );
                    EnforcePurchase( purchased.productId );
                }
                else
                {
                    m_PurchasedProducts.Add( purchased );
                }
            }
        }
    }

    public void billingSupportedEvent()
    {
        m_billingSupportedFlag = true;
    }
    public void billingNotSupportedEvent( string errorMsg )
    {
        m_billingSupportedFlag = false;
    }

    public override void   productListReceivedEvent( object productList_ )
    {
        // Sets the state from the list already held; the argument is not read.
        if (m_ProductList.Count > 0)
        {
            m_ProductDataTime = System.DateTime.Now;
            m_ProductDataState = EProductDataState.Available;
        }
        else
        {
            m_ProductDataState = EProductDataState.Unavailable;
        }
    }

    void productListRequestFailed(string error)
    {
        Log(System.DateTime.Now + "Product List Request ERROR : " + error);

        // Clearing the list makes CanPurchase return false until a new inventory reply arrives.
        m_ProductDataState = EProductDataState.Unavailable;
        m_ProductList = null;
        m_ProductDataTime = System.DateTime.Now;
    }

    public override void purchaseProduct(string PurchaseID, int quantity)
    {
        m_currentPurchaseReceipt = string.Empty;
        m_currentPurchaseReceiptSignature = string.Empty;

        m_purchaseIDInProgress = PurchaseID;
        // Only the plugin receives the lowercased ID; m_purchaseIDInProgress keeps the original
        // casing.
        string testID = PurchaseID.ToLower();
        GoogleIAB.purchaseProduct(testID);
    }

    public override string ExtractStrStoreConnectID(string strMessage)
    {
        return strMessage;
    }

    void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
    {
        // purchaseSucceededEvent passes these on. If this event hasn't fired, it passes the empty
        // strings set by purchaseProduct.
        m_currentPurchaseReceipt = purchaseData;
        m_currentPurchaseReceiptSignature = signature;

        // now ideally we'd start some sort of visual process so the user knows to await confirmation
        if( m_PurchaseAwaitingConfirmation != null )
        {
            m_PurchaseAwaitingConfirmation();
        }
    }

    void purchaseSucceededEvent( GooglePurchase purchase )
    {
        // The first argument is the purchase object's string form, not its productId.
        purchaseSuccessful( purchase.ToString(), string.Empty, 
                m_currentPurchaseReceipt, m_currentPurchaseReceiptSignature );

        // perform consuption if relevant
        if( IsProductConsumable(purchase.productId) )
        {
            GoogleIAB.consumeProduct( purchase.productId );
        }

        // Patch for immersive mode, helper is left out from plugin.
        Prime31.EtceteraAndroid.enableImmersiveMode(true);

        // kill the 'inprogress' purchase
        m_purchaseIDInProgress = null;
    }

    void purchaseFailedEvent( string error, int responseCode )
    {
        // Keeps the plugin's own message, since error is overwritten below with a text key.
        string storeError = error ?? string.Empty;
        bool cancelled = false;
        switch (responseCode)
        {
        // Response codes -1005 and 1 are reported as a cancellation and every other code as a
        // store error. The key is then passed through GameText.
        case -1005:
        case  1:
            error = "STRIAP_PURCHASE_CANCELLED";
            cancelled = true;
            break;
        default:
            error = "STRIAP_STOREERROR";
            break;
        }
        // Localises the above error if possible.
		error = GameText.Get(error);

        // Messy - if receipt is left 'owned but not consumed'.
        if( storeError.Contains("owned") || storeError.Contains("Owned") )
        {
            // On an "owned" error for a consumable, this consumes the stuck purchase and starts
            // the purchase again. It returns without any callback and keeps the in-progress ID for
            // the retry.
            if( IsProductConsumable( m_purchaseIDInProgress ) )
            {
                GoogleIAB.consumeProduct( m_purchaseIDInProgress );
                GoogleIAB.purchaseProduct( m_purchaseIDInProgress );
                return;
            }
        }

        if( cancelled )
        {
            purchaseCancelled( error );
        }
        else
        {
            purchaseFailed( error );
        }

        // Patch for immersive mode, helper is left out from plugin.
        Prime31.EtceteraAndroid.enableImmersiveMode(true);

        // kill the 'inprogress' purchase
        m_purchaseIDInProgress = null;
    }
    
    void consumePurchaseSucceededEvent( GooglePurchase purchase )
    {
        // Both consume events clear the in-progress ID, whatever the result.
        m_purchaseIDInProgress = null;
    }
    void consumePurchaseFailedEvent( string error )
    {
        m_purchaseIDInProgress = null;
    }

    public override int GetSavedTransactionsCount()
    {
        // No transactions are saved for this store, so the count is always zero.
        return 0;
    }


    public override void RefreshStoreReceipt()
    {
        // There is no receipt to refresh for this store.
        return;
    }
}
