/*
 * Unlocks, tracks and picks deals from the game's current deal list. CheckForUnlockedDeals unlocks
 * a locked deal once the mission it names is unlocked, but first filters deals by customer
 * category and by their linked store item. CheckForExpiredDeals queues at most one four-hour and
 * one one-hour warning per deal, keyed by StoreConnectID in static lists that nothing here
 * empties. GetLastChanceDeal caches its pick in a static field that only ClearLastChanceDeal
 * resets.
 */
using System.Collections.Generic;

/// <summary>
/// Controls the deals, and determines if a pack needs to be activated
/// </summary>
public class IAPPackManager
{
    // Expiry notification management
    private static List<string>     s_notificationsFirstTime    = new List<string>();
    /// <summary>
    /// Holds IDs that already got the one-hour warning; a deal in this list is also barred from the
    /// four-hour warning.
    /// </summary>
    private static List<string>     s_notificationsSecondTime   = new List<string>();
    private static FB_IAPItem       s_lastChanceDeal            = null;

    public static void CheckForUnlockedDeals()
    {
        FreebladeIAPs iaps = GameData.GetInstance().IAPCollection;
        List<FB_IAPItem> allDeals = iaps.GetCurrentIAPList(FB_IAPItem.IAPType.Deal);

        //Check to see if a purchase has been made
        bool bHasPurchased = PTIAPs.GetInstance().APurchaseHasBeenMade();

        for (int dealIndex = 0; dealIndex < allDeals.Count; dealIndex++)
        {
            // A NewCustomer deal is skipped once any purchase exists, and an ExistingCustomer deal
            // is skipped until one does; a deal with neither flag always passes this filter.
            FB_IAPItem scanDeal = allDeals[dealIndex];

            // Skip the deal if the category and purchase result do not match
            if ((scanDeal.NewCustomer && bHasPurchased != false) ||
                (scanDeal.ExistingCustomer && bHasPurchased != true) )
            {
                continue;
            }

            // If the linked store item exists and is already unlocked or bought, the deal is not
            // offered; a missing linked item does not block it.
            FB_IAPItem linkedIAP = (FB_IAPItem)PTIAPs.GetInstance().GetItem(scanDeal.StoreConnectIDLinked);
            if (linkedIAP != null)
            {
                if (!linkedIAP.IsLocked() || linkedIAP.HasBeenPurchased())
                {
                    continue;
                }
            }

            if (scanDeal.IsLocked())
            {
                // UnlockAt is a level ID; if no such level is found, the deal stays locked.
                GameDataLevel mission = GameData.GetInstance().GetLevelByID(scanDeal.UnlockAt);
                if (mission != null)
                {
                    if (mission.GetUnlocked())
                    {
                        scanDeal.Unlock();
                    }
                }
            }
        }
    }

    public static void CheckForExpiredDeals()
    {
        FreebladeIAPs iaps = GameData.GetInstance().IAPCollection;
        List<FB_IAPItem> allDeals = iaps.GetCurrentIAPList(FB_IAPItem.IAPType.Deal);

        for (int dealIndex = 0; dealIndex < allDeals.Count; dealIndex++)
        {
            FB_IAPItem scanDeal = allDeals[dealIndex];

            if (!scanDeal.Expires || !scanDeal.IsAvailable())
            {
                continue;
            }

            scanDeal.CheckHasExpired();

            if (!scanDeal.HasExpired())
            {
                System.TimeSpan timeLeft = scanDeal.GetLeftExpiryTime();

                // The cast truncates hours, so 1h59m counts as 1 and sends the final warning,
                // while 4h59m counts as 4 and sends the first. A deal first seen with 30 minutes
                // left gets only the final warning.
                if ( ((int)timeLeft.TotalHours <= 1) && (!s_notificationsSecondTime.Contains(scanDeal.StoreConnectID)) )
                {
                    CreateDealExpiryNotification(GameText.Get("STR_NOTIFICATION_DEALEXPIRE2"));
                    s_notificationsSecondTime.Add(scanDeal.StoreConnectID);
                }
                else if ( ((int)scanDeal.GetLeftExpiryTime().TotalHours <= 4) && 
                          (!s_notificationsFirstTime.Contains(scanDeal.StoreConnectID)) &&
                           (!s_notificationsSecondTime.Contains(scanDeal.StoreConnectID)) 
                        )
                {
                    CreateDealExpiryNotification(GameText.Get("STR_NOTIFICATION_DEALEXPIRE1"));
                    s_notificationsFirstTime.Add(scanDeal.StoreConnectID);
                }
            }
        }
    }

    private static void CreateDealExpiryNotification(string message)
    {
        // Takes the listed "UISimpleNotification" template, fills in the deal title and the given
        // message, then queues it for display.
        UINotificationSimple notificationData = (UINotificationSimple)PTUINotificationManager.GetListedNotification("UISimpleNotification");
        notificationData.SetTitle(GameText.Get("STR_NOTIFICATION_DEAL_TITLE"));
        notificationData.SetMessage(message);
        PTUINotificationData dealExpiryNotification = new PTUINotificationData(notificationData);
        
        PTUINotificationManager.QueueEntry(dealExpiryNotification);
    }
    
    /// <summary>
    /// Returns the first deal that has just expired without being bought. If none qualifies, the
    /// previously cached deal is returned again until ClearLastChanceDeal runs.
    /// </summary>
    public static FB_IAPItem GetLastChanceDeal()
    {
        List<FB_IAPItem> allDeals = GameData.GetInstance().IAPCollection.GetCurrentIAPList(FB_IAPItem.IAPType.Deal);
        
        for (int dealIndex = 0; dealIndex < allDeals.Count; dealIndex++)
        {
            if (allDeals[dealIndex].HasJustExpired() && !allDeals[dealIndex].HasBeenPurchased())
            {
                s_lastChanceDeal = allDeals[dealIndex];
                break;
            }
        }
        
        return s_lastChanceDeal;
    }
    
    public static void ClearLastChanceDeal()
    {
        s_lastChanceDeal = null;
    }
    
    public static FB_IAPItem GetRandomDefaultDeal()
    {
        List<FB_IAPItem> deals = GameData.GetInstance().IAPCollection.GetCurrentIAPDefaultDealList();
        
        if (deals.Count > 0)
        {
            // The integer overload of Range excludes its maximum, so the index lies in 0..Count-1;
            // an empty list falls through to null.
            return deals[UnityEngine.Random.Range(0, deals.Count)];
        }
        
        return null;
    }
    
    /// <summary>
    /// Returns the first default deal of the given type in list order, or null when none matches.
    /// </summary>
    public static FB_IAPItem GetDefaultDeal(FB_IAPItem.IAPType dealType)
    {
        List<FB_IAPItem> deals = GameData.GetInstance().IAPCollection.GetCurrentIAPDefaultDealList();
        
        for (int dealIndex = 0; dealIndex < deals.Count; dealIndex++)
        {
            if (deals[dealIndex].Type == dealType)
            {
                return deals[dealIndex];
            }
        }

        return null;
    }
    
    /// <summary>
    /// Picks the first available deal that expires, the same kind CheckForExpiredDeals watches, or
    /// null.
    /// </summary>
    public static FB_IAPItem GetCurrentPackDeal()
    {
        List<FB_IAPItem> deals = GameData.GetInstance().IAPCollection.GetCurrentIAPList(FB_IAPItem.IAPType.Deal);
        
        for (int dealIndex = 0; dealIndex < deals.Count; dealIndex++)
        {
            if (deals[dealIndex].Expires && deals[dealIndex].IsAvailable())
            {
                return deals[dealIndex];
            }
        }
        
        return null;
    }
}
