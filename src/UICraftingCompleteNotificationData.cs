/*
 * Holds an item for a crafting-complete notification, and on setup casts the base notification
 * with "as" and passes the item to it, so a notification of another type would come back null.
 */
using UnityEngine;

public class UICraftingCompleteNotificationData : PTUINotificationData
{
    private InventoryItem m_item;

    public UICraftingCompleteNotificationData(PTUINotification notification, InventoryItem item) : base(notification)
    {
        m_item = item;
    }
    
    public override void SetUpNotification()
    {
        UICraftingCompleteNotification notification = GetNotification() as UICraftingCompleteNotification;
        notification.SetUp(m_item);
    }
}
