using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that runs one purchase or one restore at a time. It hands restore results to the game
/// through a polled queue.
/// </summary>
public class PTIAPs
{

    public enum ERestoringState { Idle, Busy, Success, Failure };

    public enum ERestoreEvent
    {
        None, ProcessFailure, ProcessSuccess, ItemFailure, ItemSuccess
    };

    enum EPurchasingState
    {
        Idle, Purchasing, AwaitingConfirmation, RestoringPreviousTransactions, Suspended
    };

    /// <summary>
    /// A cool down between queries to the store
    /// </summary>
    const float c_storeQueryCooldown = 3f;

    /// <summary>
    /// Simulate a prefab dialog with a given timer
    /// </summary>
    const float c_FakeImplWaits = 1.0f;

    /// <summary>
    /// Marks the transaction count as not yet resolved.
    /// </summary>
    const int c_UnresolvedTransactionCount = -1;

    /// <summary>
    /// Store game purchase status
    /// </summary>
    EPurchasingState m_State = EPurchasingState.Idle;

    /// <summary>
    /// Store a reference to the active purchase item
    /// </summary>
    PTIAPItem m_PurchasingThisItem = null;

    /// <summary>
    ///  Wether some or any in-game purchases have been made.
    /// </summary>
    bool m_APurchaseHasBeenMade = false;

    /// <summary>
    /// Store the state of the restore process.
    /// </summary>
    ERestoringState m_RestoreState = ERestoringState.Idle;

    /// <summary>
    /// Store the last purchase date.
    /// </summary>
    DateTime m_lastPurchaseMadeDate = DateTime.MinValue;

    /// <summary>
    /// Store the restore events and their items until the game polls them.
    /// </summary>
    Queue<ERestoreEvent> m_RestoreEventStates = new Queue<ERestoreEvent>();
    /// <summary>
    /// Both queues are filled and drained in pairs. Each event has exactly one item entry, null for
    /// process-level events, so the queues must keep equal length.
    /// </summary>
    Queue<PTIAPItem> m_RestoreEventItems = new Queue<PTIAPItem>();

    /// <summary>
    /// Count of transactions on the stack before a restore took place.
    /// </summary>
    int m_CountOfPreviousTransactions;

    /// <summary>
    /// Count the of transcations that are stored on the queue.
    /// </summary>
    int m_CountOfSavedTransactions = c_UnresolvedTransactionCount;

    /// <summary>
    /// Count of item callbacks received during the current restore.
    /// </summary>
    int m_CountOfResolvedTransactions = 0;

    /// <summary>
    /// Internal timer used with c_FakeImplWaits.
    /// </summary>
    float m_fFakeImplementationTimer;

    /// <summary>
    /// Time of the last store query, used with c_storeQueryCooldown.
    /// </summary>
    float m_lastStoreQueryRealtime = float.MinValue;

    //
    // Singleton
    //

    static PTIAPs m_Singleton = null;
    public static PTIAPs GetInstance()
    {
        if (m_Singleton == null)
        {
            m_Singleton = new PTIAPs();
        }

        return m_Singleton;
    }

    //
    // Member vars
    //

    static TalroLor s_Log = TalroLor.Create("PTIAPs");
    /// <summary>
    /// This is null until InitialiseIAPs runs. Load and Save use it without a null check, so they
    /// must run after InitialiseIAPs.
    /// </summary>
    static IIAPCollection m_IAPs = null;

    //
    // Methods
    //

    /// <summary>
    /// Initalise the IAP System by populating it from a IAPCollection.
    /// </summary>
    /// <param name="collection"></param>
    public void InitialiseIAPs(IIAPCollection collection)
    {
        // Set up the current platform / 3rd party's store plugin object.
        PTStoreManager.GetInstance().Initialise(new PTStoreManager.PurchaseEndedDelegate(PurchaseResult), new PTStoreManager.SimplePurchaseDelegate(PurchaseInProg));

        // Setup this class.
        m_IAPs = collection;

        // Expiry times for first-play items are set here, before Load, so any saved expiry
        // replaces them.
        for (int i = 0; i < m_IAPs.GetNumItems(); ++i)
        {
            // Ensure IAP expirations are record at first frame
            // of code.
            PTIAPItem Item = m_IAPs.GetPTIAPItem(i);

            Item.InitExpiryTime();
        }
    }

    /// <summary>
    /// Request an updated store data
    /// </summary>
    public void Update()
    {
        // Nothing happens until InitialiseIAPs has run.
        if (m_IAPs == null) return;


        // Called every frame, re-requests the store data after a cool down while we don't have the product
        if (PTStoreManager.GetInstance().GetProductDataState() == PTStoreManager.EProductDataState.Null ||
            PTStoreManager.GetInstance().GetProductDataState() == PTStoreManager.EProductDataState.Unavailable)
        {
            // Starting from float.MinValue makes the first check pass. With the 3 second cooldown,
            // a request at 10 s allows the next one at 13 s. The timestamp advances even when
            // RequestStoreData returns early while offline.
            if (RealTime.time >= (m_lastStoreQueryRealtime + c_storeQueryCooldown))
            {
                RequestStoreData();
                m_lastStoreQueryRealtime = RealTime.time;
            }
        }

        // In-game purchases get no store callbacks, so this per-frame call is what completes them.
        if (m_PurchasingThisItem != null && m_PurchasingThisItem.InGamePurchase)
        {
            HandleInGamePurchase();
        }
    }

    /// <summary>
    /// Called by Update when the item requesting the purchase flow
    /// is set to in game.
    /// This timer driven method will mimic the prefab UI asking the user 
    /// if they want to purchase the items, their current state (in process )
    /// and eventual outcome of purchase.
    /// </summary>
    private void HandleInGamePurchase()
    {
        // PurchaseInProg moves the state to AwaitingConfirmation on the first frame. Success is
        // therefore reported about c_FakeImplWaits (1 s) after PurchaseProduct.
        if (m_State == EPurchasingState.Purchasing)
        {
            PurchaseInProg();
            m_fFakeImplementationTimer -= RealTime.deltaTime;
            if (m_fFakeImplementationTimer <= 0)
            {
                m_State = EPurchasingState.AwaitingConfirmation;
                m_fFakeImplementationTimer = c_FakeImplWaits; // Reset.
            }
        }
        else if (m_State == EPurchasingState.AwaitingConfirmation)
        {
            m_fFakeImplementationTimer -= RealTime.deltaTime;
            if (m_fFakeImplementationTimer <= 0)
            {
                // In-game purchases always succeed here and pass on whatever transaction data the
                // item already holds. PurchaseResult returns the state to Idle.
                PurchaseResult(EPurchaseResult.Succeeded, m_PurchasingThisItem.StoreConnectID, m_PurchasingThisItem.TransactionID, m_PurchasingThisItem.TransactionReceipt, m_PurchasingThisItem.TransactionReceiptSignature);
                m_fFakeImplementationTimer = c_FakeImplWaits; // Reset.
            }
        }
    }

    /// <summary>
    /// Make the prods in the data cache. Required to get price point details.
    /// </summary>
    public void RequestStoreData()
    {
        if (!PTInternet.IsConnected())
        {
            return;
        }
        // In-game purchases are left out because the store does not know them.
        string[] ids = GetAllStoreConnectIDs(/*includeInGamePurchases*/ false);
        if (ids != null)
        {
            // Ask the store provider for the product detail.
            PTStoreManager.GetInstance().RequestStoreProductData(ids);
        }
    }

    public void Load(PTKeyValueStore kvs)
    {
        m_APurchaseHasBeenMade = kvs.GetBool("PTIAPs.APurchaseHasBeenMade", false);
        m_lastPurchaseMadeDate = kvs.GetDateTime("PTIAPs.ALastPurchaseDate", DateTime.MinValue);

        // Every item is loaded before the expiry pass below runs.
        for (int i = 0; i < m_IAPs.GetNumItems(); ++i)
        {
            PTIAPItem Item = m_IAPs.GetPTIAPItem(i);
            Item.LoadIAPData(kvs);
        }

        // If the any of the items have expired
        for (int i = 0; i < m_IAPs.GetNumItems(); ++i)
        {
            // Ensure this class gets an opportunity to overide expire behavior
            PTIAPItem Item = m_IAPs.GetPTIAPItem(i);

            // Checking HasJustExpired also clears it, so the flag raised while loading does not
            // reach later game code.
            if (Item.HasJustExpired())
            {
                Item.ExpireIAP();
            }
        }
    }

    public void Save(PTKeyValueStore kvs)
    {
        // Key names must match the ones read in Load.
        kvs.SetBool("PTIAPs.APurchaseHasBeenMade", m_APurchaseHasBeenMade);
        kvs.SetDateTime("PTIAPs.ALastPurchaseDate", m_lastPurchaseMadeDate);
        
        for (int i = 0; i < m_IAPs.GetNumItems(); ++i)
        {
            PTIAPItem Item = m_IAPs.GetPTIAPItem(i);
            Item.SaveIAPData(kvs);
        }
    }

    public void DumpAll()
    {
        if (m_IAPs == null) return;

        for (int i = 0; i < m_IAPs.GetNumItems(); ++i)
        {
            PTIAPItem Item = m_IAPs.GetPTIAPItem(i);
            Item.Dump(s_Log);
        }
    }

    /// <summary>
    /// Return the item identified by the IAP identifier or null.
    /// </summary>
    public PTIAPItem GetItem(string StoreConnectID)
    {
        // this can be called before the IAP collection is loaded 
        // (most likely, when receiving a purchase code / item from server before the InitIAPs is called).
        // since if the item is not stored, the purchase / item will not be rewarded later when the IAPs are
        // initialized, need to do this check.
        if (m_IAPs == null) return null;

        for (int i = 0; i < m_IAPs.GetNumItems(); ++i)
        {
            PTIAPItem Item = m_IAPs.GetPTIAPItem(i);
            // IDs are compared case-insensitively. A null ID never matches, and the first match
            // wins.
            if (Item != null && Item.StoreConnectID != null && StoreConnectID != null && Item.StoreConnectID.ToLower() == StoreConnectID.ToLower()) 
            {
                return Item;
            }
        }
        return null;
    }

    /// <summary>
    /// Find the item with an ID that matches the parameter
    /// Return true if the item exists and is consumable
    /// </summary>
    /// <param name="StoreConnectID"></param>
    /// <returns></returns>
    public bool IsProductConsumable(string StoreConnectID)
    {
        PTIAPItem Item = GetItem(StoreConnectID);
        return Item != null && Item.Consumable;
    }

    /// <summary>
    /// Return an array of store ids for all the items contained in this
    /// class.
    /// </summary>
    /// <returns></returns>
    string[] GetAllStoreConnectIDs(bool includeInGamePurchases = true)
    {
        // This returns null before InitialiseIAPs, and RequestStoreData checks for that.
        if (m_IAPs == null) return null;

        List<string> IDs = new List<string>();


        for (int i = 0; i < m_IAPs.GetNumItems(); ++i)
        {
            PTIAPItem Item = m_IAPs.GetPTIAPItem(i);

            // Some IAPs are handled by the game as a local method and are therefore
            // not on the store.
            if (!includeInGamePurchases && Item.InGamePurchase) continue;

            IDs.Add(Item.StoreConnectID);
        }

        return IDs.ToArray();
    }

    /// <summary>
    /// Return true of restore or purchase has ever been succcessful
    /// </summary>
    /// <returns></returns>
    public bool APurchaseHasBeenMade()
    {
        return m_APurchaseHasBeenMade;
    }


    public DateTime GetLastPurchaseDate()
    {
        return m_lastPurchaseMadeDate;
    }

    /// <summary>
    /// Return true if the hardware allows for items to be purchased
    /// and the class is free.
    /// </summary>
    /// <returns></returns>
    public bool CanPurchase()
    {
        // A purchase stays in progress until PurchaseResult resets the state.
        if (m_State != EPurchasingState.Idle) return false;

        if(!PTInternet.IsConnected()) return false;

        return PTStoreManager.GetInstance().CanPurchase();
    }

    /// <summary>
    /// Instigate the product purchase flow on the store.
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public bool PurchaseProduct(
        PTIAPItem item,
        PTStoreManager.PurchaseEndedDelegate purchaseEnded = null,
        PTStoreManager.SimplePurchaseDelegate purchaseInProg = null)
    {
        // Returns true when the flow starts, not when the purchase succeeds.
        if (m_RestoreState != ERestoringState.Idle) return false;
        if (item.StoreConnectID == null) return false;
        if (m_State != EPurchasingState.Idle) return false;
        // In-game purchases skip CanPurchase, so they work offline and where the store refuses
        // payments.
        if (!item.InGamePurchase && !CanPurchase()) return false;

        // Subscribe to this class purchase result.
        PTStoreManager.s_PurchaseInProgDelegate = purchaseInProg;
        // These static delegates are replaced on every purchase. Passing null clears the previous
        // caller's.
        PTStoreManager.s_PurchaseEndedDelegate = purchaseEnded;

        // State and item are recorded before the store is asked, because PurchaseResult drops any
        // result that arrives with no item set.
        m_State = EPurchasingState.Purchasing;
        // Store a reference to the item, need it for Result Success.
        m_PurchasingThisItem = item;

        // Record the event in the analytics plugin atm GameSparks only
        Analytics.GetCastedInstance().RecordEvent_PurchaseStarted(m_PurchasingThisItem, m_RestoreState);

        // Ask the store provider.
        if (!item.InGamePurchase)
        {
            // Quantity is always 1.
            PTStoreManager.GetInstance().purchaseProduct(item.StoreConnectID, 1);
        }

        return true;
    }

    /// <summary>
    /// Result success delegate
    /// </summary>
    /// <param name="result"></param>
    /// <param name="strMessage"></param>
    void PurchaseResult(EPurchaseResult result, string strMessage, string strTransactionId, string strReceipt, string strRecieptSignature)
    {
        // If a restore is busy the result belongs to the restore,
        // otherwise to the active purchase.

        if (m_RestoreState == ERestoringState.Busy)
        {
            // Restoring
            // Pull out the purchase id rom the message
            string strStoreConnectID = PTStoreManager.GetInstance().ExtractStrStoreConnectID(strMessage);

            // Find the item
            PTIAPItem Item = GetItem(strStoreConnectID);

            // An unknown ID is dropped and not counted toward m_CountOfResolvedTransactions.
            if (Item == null)
            {
                return; // Shouldn't happen.
            }

            if (result == EPurchaseResult.Succeeded)
            {
                // Transmit signal to game
                m_RestoreEventStates.Enqueue(ERestoreEvent.ItemSuccess);
            }
            else
            {
                // Transmit signal to game
                m_RestoreEventStates.Enqueue(ERestoreEvent.ItemFailure);
            }

            // Record this Item
            Item.TransactionReceipt = strReceipt;
            // Transaction data is recorded for failed items too.
            Item.TransactionReceiptSignature = strRecieptSignature;
            Item.TransactionID = strTransactionId;

            m_RestoreEventItems.Enqueue(Item);
            ++m_CountOfResolvedTransactions;

            // If last item has resolved set status
            if (m_CountOfResolvedTransactions >= m_CountOfSavedTransactions && m_CountOfSavedTransactions != c_UnresolvedTransactionCount)
            {
                // Transmit signal to game
                m_RestoreEventStates.Enqueue(ERestoreEvent.ProcessSuccess);
                // This is posted once the counted callbacks reach the expected count, but only
                // after RestoreProcessSuccess has replaced the -1 marker. Example: with 3
                // expected, the third item event is followed by ProcessSuccess.
                m_RestoreEventItems.Enqueue(null);
            }

            // Record the event in the analytics plugin atm GameSparks only
            Analytics.GetCastedInstance().RecordEvent_PurchaseEnded(Item, m_RestoreState);
        }
        else
        {
            // Purchasing

            // Shouldn't happen
            // But if it does, can this class recover.
            if (m_PurchasingThisItem == null)
            {
                return;
            }

            if (result == EPurchaseResult.Cancelled)
            {

            }
            else if (result == EPurchaseResult.Failed)
            {

            }
            else
            {
                // EPurchaseResult::Succeeded

                // Just in case the callee is desperate to se the purchase code.
                strMessage = m_PurchasingThisItem.StoreConnectID;

                // Cancelled and failed results leave the item and the purchase flags unchanged.
                // Only success gets here.
                m_APurchaseHasBeenMade = true;
                m_lastPurchaseMadeDate = PTAntiCheatTime.GetDeviceDateTimeUTC();

                // Load up this item with the user responses
                // before it goes off to the callback.
                if (m_PurchasingThisItem != null)
                {
                    // Receipt fields are set before AwardIAPContent so Purchased can read them.
                    m_PurchasingThisItem.TransactionReceipt = strReceipt;
                    m_PurchasingThisItem.TransactionReceiptSignature = strRecieptSignature;
                    m_PurchasingThisItem.AwardIAPContent();
                }
            }

            if (PTStoreManager.s_PurchaseEndedDelegate != null)
            {
                // The caller's delegate runs while m_State is not yet Idle, so a new
                // PurchaseProduct from inside it is refused.
                PTStoreManager.s_PurchaseEndedDelegate(result, strMessage, strTransactionId, strReceipt, strRecieptSignature);
            }

            // Record the event in the analytics plugin atm GameSparks only
            Analytics.GetCastedInstance().RecordEvent_PurchaseEnded(m_PurchasingThisItem, m_RestoreState);

            // Every result, including cancel and failure, ends the purchase.
            m_State = EPurchasingState.Idle;
            m_PurchasingThisItem = null;
        }
    }

    /// <summary>
    /// Result in progress delegate
    /// </summary>
    private void PurchaseInProg()
    {
        // Progress reports are ignored while a restore is running.
        if (m_RestoreState != ERestoringState.Busy)
        {

            m_State = EPurchasingState.AwaitingConfirmation;

            if (PTStoreManager.s_PurchaseInProgDelegate != null)
            {
                PTStoreManager.s_PurchaseInProgDelegate();
            }
        }
    }

    /// <summary>
    /// Return true if the restore has started.
    /// </summary>
    /// <returns></returns>
    public bool RestoreCompletedTransactions()
    {
        if (m_RestoreState == ERestoringState.Busy) return false;
        // A restore cannot start while a purchase is in progress, and PurchaseProduct refuses
        // while a restore is not Idle.
        if (m_State != EPurchasingState.Idle) return false;

        // Events not yet polled from an earlier restore are discarded.
        if (m_RestoreEventStates.Count > 0 || m_RestoreEventItems.Count > 0)
        {
            m_RestoreEventStates.Clear();
            m_RestoreEventItems.Clear();
        }

        m_RestoreState = ERestoringState.Busy;

        // Unsubscribe from purchase requests in case a callback set it up.
        PTStoreManager.s_PurchaseInProgDelegate = null;
        // Clearing these keeps restore results away from a purchase caller's delegates.
        PTStoreManager.s_PurchaseEndedDelegate = null;

        // Ready the ProcessesRestore 
        m_CountOfSavedTransactions = c_UnresolvedTransactionCount;
        m_CountOfResolvedTransactions = 0;
        // Sampling the count before the restore lets RestoreProcessSuccess count only the
        // transactions the restore adds.
        m_CountOfPreviousTransactions = PTStoreManager.GetInstance().GetSavedTransactionsCount();
        PTStoreManager.GetInstance().RestoreCompletedTransactions(RestoreProcessSuccess, RestoreProcessFailure);

        return true;
    }

    public bool IsRestoring()
    {
        return m_RestoreState == ERestoringState.Busy;
    }

    /// <summary>
    ///  Call to poll this class  for completed restore transaction processes.
    ///  When due the user should be signaled for a success or failure.
    /// </summary>
    /// <param name="restoreEvent"></param>
    /// <returns></returns>
    public bool GetNextRestoreEvent(out ERestoreEvent restoreEvent, out PTIAPItem item)
    {
        if (m_RestoreEventStates.Count == 0)
        {
            restoreEvent = ERestoreEvent.None;
            item = null;
            return false;
        }

        // This pairs with the item queue, and both are dequeued together.
        restoreEvent = m_RestoreEventStates.Dequeue();
        item = m_RestoreEventItems.Dequeue();

        //  Process the user callback settings.
        if (restoreEvent == ERestoreEvent.ItemSuccess)
        {
            m_APurchaseHasBeenMade = true;
            m_lastPurchaseMadeDate = PTAntiCheatTime.GetDeviceDateTimeUTC();

            // If the item is unrepeatable this was already unavailable.
            // Don't send this msg to the user
            bool isRepeatable = item.CouldBePurchased();

            // The repeatable check above must stay before this call. Awarding sets
            // PreviouslyPurchased and would make any non-consumable look unrepeatable.
            item.AwardIAPContent();

            // A suppressed event still returns true, with None and a null item, so callers should
            // check the event, not the return value.
            if (!isRepeatable)
            {
                restoreEvent = ERestoreEvent.None;
                item = null;
            }
        }
        else if (restoreEvent == ERestoreEvent.ProcessFailure || restoreEvent == ERestoreEvent.ProcessSuccess)
        {
            // The restore returns to Idle only when the game polls the process event. Purchases
            // stay blocked until the queue is drained that far.
            m_RestoreState = ERestoringState.Idle;
        }

        return true;
    }

    /// <summary>
    /// Attached to the restore event this will calculate if we have to wait for the results of each callback.
    /// </summary>
    void RestoreProcessSuccess()
    {
        // Example: 5 saved before and 8 now means 3 item callbacks to wait for. When the store
        // returns -1 both times, the difference is 0 and ProcessSuccess is posted at once.
        m_CountOfSavedTransactions = PTStoreManager.GetInstance().GetSavedTransactionsCount() - m_CountOfPreviousTransactions;

        // If no restores were available post this event.
        if (m_CountOfSavedTransactions == 0)
        {
            // Transmit signal to game
            // The user must be able to call this class to harvest the event 
            // The callback is for simplicity only,
            m_RestoreEventStates.Enqueue(ERestoreEvent.ProcessSuccess);
            m_RestoreEventItems.Enqueue(null);
        }
    }

    /// <summary>
    /// Attached to the restore event this will signal the failure of the restore process.
    /// </summary>
    void RestoreProcessFailure()
    {
        // Attempt to cover a broken delegate response from the plugin implementation.
        m_CountOfSavedTransactions = 0;

        // Transmit signal to game
        // The user must be able to call this class to harvest the event 
        // The callback is for simplicity only,
        m_RestoreEventStates.Enqueue(ERestoreEvent.ProcessFailure);
        // The null entry keeps the item queue paired with the event queue.
        m_RestoreEventItems.Enqueue(null);
    }
}
