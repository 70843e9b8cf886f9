using System;
using UnityEngine;
/// <summary>
/// Abstract base for a platform store. PTIAPs reaches it through GetInstance and through the
/// callbacks it passes to Initialise.
/// </summary>
public abstract class PTStoreManager
{
    /// <summary>
    /// On success, message carries data from which ExtractStrStoreConnectID reads the product ID.
    /// On failure or cancel, message holds the error text and the transaction fields are null.
    /// </summary>
    public delegate void PurchaseEndedDelegate(EPurchaseResult result, string message, string transactionId, string receipt, string recieptSignature);

    public delegate void SimplePurchaseDelegate();

    /// <summary>
    /// This may go away as the Plugin becomes common glue logic.
    /// But each platform may be different
    /// </summary>
    public static PTStoreManager instance;

    /// <summary>
    /// Test whether the implementation has setup the billing wrapper.
    /// If not setup data cannot be extracted.
    /// </summary>
    protected bool m_Initialised = false;

    /// <summary>
    /// The Android plugin for google play will not return a valid request 
    /// until a few frames later. In some cases it may fail entirely
    /// so it must be re-requested later in the code execution space..
    /// </summary>
    public enum EProductDataState
    {
        /// <summary>
        /// PTIAPs.Update re-requests product data every 3 seconds while the state is Null or
        /// Unavailable. The other states stop the retries.
        /// </summary>
        Null, Requested, Available, Updating, Unavailable
    };

    /// <summary>
    /// Keep the state of the data restore operation between
    /// asynch updates.
    /// </summary>
    protected EProductDataState m_ProductDataState = EProductDataState.Null;

    /// <summary>
    /// Store the purchase delegates.
    /// </summary>
    protected PurchaseEndedDelegate m_PurchaseResult;
    /// <summary>
    /// The purchase helpers below call m_PurchaseResult and drop the event when it is null.
    /// PTIAPs.InitialiseIAPs passes its PurchaseResult and PurchaseInProg to Initialise.
    /// </summary>
    protected SimplePurchaseDelegate m_PurchaseAwaitingConfirmation;

    /// <summary>
    /// Store the restore delegates
    /// </summary>
    protected SimplePurchaseDelegate m_RestoreSuccess;
    /// <summary>
    /// The restore helpers call these and drop the event when they are null. PTIAPs passes its
    /// RestoreProcessSuccess and RestoreProcessFailure to RestoreCompletedTransactions.
    /// </summary>
    protected SimplePurchaseDelegate m_RestoreFailure;

    /// <summary>
    /// Store a timer of when the SDK was last updated so IAP's
    /// can cache if need be for a length of time.
    /// </summary>
    protected DateTime m_ProductDataTime = DateTime.Now;

    public static TalroLor s_log = TalroLor.Create("PTStoreManager");

    public static void Log(string strString = "")
    {
        // Logging clutters.
    }

    /// <summary>
    /// Static create instance initialiser
    /// </summary>
    public static void CreateInstance()
    {
        // Always a PTGooglePlayStoreManager; no other implementation is chosen here.
        instance = new PTGooglePlayStoreManager();
    }

    /// <summary>
    /// Static method to return the singleton classs
    /// </summary>
    /// <returns></returns>
    public static PTStoreManager GetInstance()
    {
        // Created on first use. Calling CreateInstance directly replaces any existing instance.
        if (instance == null)
        {
            CreateInstance();
        }
        return instance;
    }

    /// <summary>
    /// Delegate for the users IAP logic to access.
    /// </summary>
    public static PurchaseEndedDelegate s_PurchaseEndedDelegate = null;
    /// <summary>
    /// PTIAPs sets these on each PurchaseProduct and clears them when a restore starts. PTIAPs
    /// calls them itself from PurchaseResult and PurchaseInProg; nothing in this class calls them.
    /// </summary>
    public static SimplePurchaseDelegate s_PurchaseInProgDelegate = null;

    /// <summary>
    /// Should initialise all relevant store wrapper.
    /// </summary>
    /// <param name="purchaseEnded"></param>
    /// <param name="purchaseInProg"></param>
    public abstract void Initialise(PurchaseEndedDelegate purchaseEnded, SimplePurchaseDelegate purchaseInProg = null);

    /// <summary>
    /// Should stora the PTPurchaseEventDelegate delegate and ask nto android store to get the product data
    /// e.g. GoogleIABWrapper
    /// </summary>
    /// <param name="productIds"></param>
    public abstract void RequestStoreProductData(string[] productIds);

    /// <summary>
    /// Called back by class on arrival of productList
    /// e.g. GoogleIABWrapper.DelegateProductListReceived
    /// Sets a member variable and converts plugin data structure.
    /// </summary>
    /// <param name="productList"></param>
    public abstract void productListReceivedEvent(object productList);

    /// <summary>
    /// Test implementatons configuration for IAP processing
    /// e.g GoogleIABWrapper.CanMakePayments
    /// </summary>
    /// <returns></returns>
    public abstract bool CanPurchase();

    /// <summary>
    /// Initiate purchase process in implementation wrapper.
    /// Wrapper will decide if required to start IAP user interface
    /// to develop the purchase process.
    /// Will call back on DelegatePurchaseResult eventually.
    /// e.g GoogleIABWrapper.DelegatePurchaseResult.
    /// </summary>
    /// <param name="PurchaseID"></param>
    public abstract void purchaseProduct(string PurchaseID, int quantity);

    /// <summary>
    /// The platform plugin may pass the purchase ID back from strMessage.
    /// The contents of the strMessage we do not know, only where to get out the item id.
    /// e.g. GoogleIABWrapper sends message with PurchaseEvent class containig the purchase data on strMesssage
    /// </summary>
    /// <param name="strMessage"></param>
    /// <returns></returns>
    public abstract string ExtractStrStoreConnectID(string strMessage);

    /// <summary>
    /// This method will send back the results of all transactions 
    /// this device knows of to the populate handle for each product id. 
    /// 
    /// When the process is complete the callback should wrap the entry
    /// point calls on the PTIAPItem.
    /// 
    /// In ralistic terms this would find out if anything in the store has been previously purchased.
    /// </summary>
    /// <param name="restoreSuccess">Call this delegate when all products have been returned.</param>
    /// <param name="restoreFailed">Call this delegate is there has been an error, or currently this may mean at least one error message was returned.</param>
    public abstract void RestoreCompletedTransactions(SimplePurchaseDelegate restoreSuccess, SimplePurchaseDelegate restoreFailed);

    /// <summary>
    /// Return the confirmed number of transactions that weill be reported back.
    /// This could be to do information or forward to feed on store menu for consumable
    /// To Implement Avail Count State Machine.
    /// 1. At ST start up return -1 for all IAPs.
    /// 2. First opportunity to determine count available to restore, call GetSavedTransactionsCount implementation
    /// 2.1. If GetSavedTransactionsCount != 0 to implmemtation, return plugin count and 
    /// 2.2. if GetSavedTransactionsCount == 0 return 0.
    /// 3. If 2.1 count is greater than 0, call RestoreCompletedTransactions
    /// 4. Count all responses from Restore.    
    /// 5. When the 4th count reaches the 2.1 count, the portal of 2.1 should be closed.
    /// 6. Repeat step 2.
    /// 
    /// -1 should be returned by a server that does not implement this function.
    /// 
    /// This method is to support Portal features fro the following portals :-
    /// 
    /// Google Play              NOT SUPPORTED
    /// Apple App Store          NOT SUPPORTED
    /// Amazon App store         NOT SUPPORTED
    /// Fire TV Games            NOT SUPPORTED
    /// Swarm                    NOT SUPPORTED
    /// Nvidia                   NOT SUPPORTED
    /// 
    /// System is to fall back or query actual available peristed transactions by subscribing to the restore callbacks
    /// and collating the count received.
    /// </summary>
    public abstract int GetSavedTransactionsCount();

    /// <summary>
    /// This method will refreshes the app store product list to ensure that subscription purchases are reflected accurately. 
    /// This method is not supported for basic one-time IAPs.
    /// </summary>
    public abstract void RefreshStoreReceipt();

    /// <summary>
    /// Return this platform formated title for given product,
    /// </summary>
    /// <param name="strID"></param>
    /// <returns></returns>
    public abstract string GetProductTitle(string strID);

    /// <summary>
    /// Return this platform formated description for given product,
    /// </summary>
    /// <param name="strID"></param>
    /// <returns></returns>
    public abstract string GetProductDescription(string strID);

    /// <summary>
    /// Return this platform formated price for given product,
    /// If the product details are not currently available return null.
    /// </summary>
    /// <param name="strID"></param>
    /// <returns></returns>
    public abstract string GetProductPrice(string strID);

    /// <summary>
    /// Return this platform formated price and currency symbol for given product,
    /// If the product details are not currently available return null.
    /// </summary>
    /// <param name="strID"></param>
    /// <returns></returns>
    public abstract string GetProductFormattedPrice(string strID);

    /// <summary>
    /// Return this platform formated currency code for given product,
    /// If the product details are not currently available return null.
    /// </summary>
    /// <param name="strID"></param>
    /// <returns></returns>
    public abstract string GetProductCurrencyCode(string strID);

    /// <summary>
    /// Return this platform formated currency symbol for given product,
    /// If the product details are not currently available return null.
    /// </summary>
    /// <param name="strID"></param>
    /// <returns></returns>
    public abstract string GetProductCurrencySymbol(string strID);

    /// <summary>
    /// Use this to determine if the store has data ready.
    /// </summary>
    /// <returns></returns>
    public DateTime GetProductDataTime()
    {
        return m_ProductDataTime;
    }

    /// <summary>
    /// The implementation delegate has been called back on failure.
    /// Set the delegate to null to opt out of further calls on module load and storage processing
    /// </summary>
    /// <param name="error"></param>
    public void purchaseFailed(String error)
    {
        Log(error);
        if (m_PurchaseResult != null)
        {
            // During a restore, PTIAPs.PurchaseResult counts any non-success result as
            // ItemFailure.
            m_PurchaseResult(EPurchaseResult.Failed, error, null, null, null);
        }
    }

    /// <summary>
    /// The implementation delegate has been called back on cancel.
    /// Set the delegate to null to opt out of further calls on module load and storage processing
    /// </summary>
    /// <param name="error"></param>
    public void purchaseCancelled(String error)
    {
        Log(error);
        if (m_PurchaseResult != null)
        {
            // Cancel takes the same path as failure with a different result code. Outside a
            // restore, PTIAPs only forwards it to the caller's delegate.
            m_PurchaseResult(EPurchaseResult.Cancelled, error, null, null, null);
        }
    }

    /// <summary>
    /// The implementation delegate has been called back on success.
    /// Set the delegate to null to opt out of further calls on module load and storage processing
    /// </summary>
    /// <param name="result"></param>
    /// <param name="transactionId"></param>
    /// <param name="transactionReceipt"></param>
    /// <param name="transactionReceiptSignature"></param>
    public void purchaseSuccessful(String result, String transactionId, String transactionReceipt, string transactionReceiptSignature = null)
    {
        Log(result);
        if (m_PurchaseResult != null)
        {
            // result becomes the message PTIAPs hands to ExtractStrStoreConnectID during a
            // restore. A normal purchase replaces it with the item's ID.
            m_PurchaseResult(EPurchaseResult.Succeeded, result, transactionId, transactionReceipt, transactionReceiptSignature);
        }
    }

    /// <summary>
    /// The implementation delegate has been called back on restore failure.
    /// Set the delegate to null to opt out of further calls on module load and storage processing
    /// </summary>
    /// <param name="error"></param>
    public void restoreTransactionsFailed(String error)
    {
        Log(error);
        if (m_RestoreFailure != null)
        {
            // This is failure of the whole restore, not of one item. PTIAPs sets its expected
            // count to 0 and posts ProcessFailure.
            m_RestoreFailure();
        }
    }

    /// <summary>
    /// The implmemtation delegate has been called back on finished.
    /// Set the delegate to null to opt out of further calls on module load and storage processing
    /// </summary>
    public void restoreTransactionsFinished()
    {
        Log();
        if (m_RestoreSuccess != null)
        {
            // PTIAPs works out how many item callbacks to expect when this fires.
            m_RestoreSuccess();
        }
    }

    /// <summary>
    /// Internal to the PTIAPItem system.
    /// Can be used in testing.
    /// </summary>
    public EProductDataState GetProductDataState()
    {
        // While the state is Null or Unavailable, PTIAPs.Update keeps re-requesting.
        return m_ProductDataState;
    }

    // PTStoreManager
    public virtual bool IsOwned(string purchaseID) { return false;}

}
