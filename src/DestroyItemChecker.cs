/*
 * Guards scrap and craft actions on an inventory entry with two checks that queue blurred warning
 * dialogs. EarlyCheck blocks the action when no other non-crafted item is left for the item's
 * slot. LateCheck warns when the item is the last of its subtype or is equipped, and otherwise
 * runs the action immediately. The entry and the callbacks are kept in fields, so DoDestroyAction
 * or EndDestroyAction can be called afterwards to carry out or close a pending action.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestroyItemChecker : MonoBehaviour
{
    public enum Mode
    {
        Crafting,
        Scrapping,
    }

    public delegate void ItemCheckCallback(InventoryItemListEntry itemToDestroy);

    [SerializeField]
    private PTUIDialogDefinition m_lastSlotItemDialogDef;

    [SerializeField]
    private PTUIDialogDefinition m_warningLastSubTypeDialogDef;

    /// <summary>
    /// Each check overwrites the stored entry and end callback; EarlyCheck does not touch
    /// m_callbackDo.
    /// </summary>
    private ItemCheckCallback m_callbackDo;
    private ItemCheckCallback m_callbackEnd;
    private InventoryItemListEntry m_itemToDestroy;

    public bool EarlyCheck(Mode mode, InventoryItemListEntry itemListEntry, ItemCheckCallback callbackEnd)
    {
        m_callbackEnd = callbackEnd;
        m_itemToDestroy = itemListEntry;

        InventoryItem item = itemListEntry.GetItem();

        bool result = false;

        ItemSlot itemSlot = item.GetSlot();
        // Starts from the slot's item list, then removes every item the crafting data holds in its
        // slots. Example: 3 items in the slot, 2 of them in crafting slots, leaves 1, so the check
        // passes.
        List<InventoryItem> itemsForSaleInSameSlot = GameData.GetInstance().GetInventory().GetItemListForSlot(itemSlot, false, true);

        List<InventoryItem> craftedSlotItems = GameData.GetInstance().GetCraftingData().GetAllSlotItems();
        for (int craftedItemIterator = 0; craftedItemIterator < craftedSlotItems.Count; craftedItemIterator++)
        {
            itemsForSaleInSameSlot.Remove(craftedSlotItems[craftedItemIterator]);
        }

        // Returns false after queueing the dialog, or true when another item is left. No callback
        // is invoked here.
        if (itemsForSaleInSameSlot.Count == 0)
        {
            string failureText = null;

            if (mode == Mode.Scrapping)
            {
                failureText = "STR_LAST_ITEM_FOR_SLOT_SCRAP";
            }
            else
            {
                failureText = "STR_LAST_ITEM_FOR_SLOT_CRAFT";
            }

            // The localised message takes the slot's name as its format argument.
            string itemName = InventoryItem.GetSlotName(itemSlot);
            string message = string.Format(GameText.Get(failureText), itemName);

            m_lastSlotItemDialogDef.SetExtendedMessage(message);
            PTUIDialogManager.QueueDialog(m_lastSlotItemDialogDef, PTUIDialogManager.BackgroundMode.Blur, 0f);
        }
        else
        {
            result = true;
        }
    
        return result;
    }

    public bool LateCheck(Mode mode, InventoryItemListEntry itemListEntry, ItemCheckCallback callbackDo, ItemCheckCallback callbackEnd)
    {
        m_callbackDo = callbackDo;
        m_callbackEnd = callbackEnd;
        m_itemToDestroy = itemListEntry;

        InventoryItem item = itemListEntry.GetItem();

        ItemSubType itemSubType = item.GetSubType();
        List<InventoryItem> itemsOfSameSubtype = GameData.GetInstance().GetInventory().GetItemListBySubType(itemSubType, true, false);

        // A count of 1 means this item is the only one of its subtype, since the list is taken for
        // the item's own subtype.
        if (itemsOfSameSubtype.Count == 1)
        {
            string failureText = null;

            if (mode == Mode.Scrapping)
            {
                failureText = "STR_LAST_SUBTYPE_SCRAP";
            }
            else
            {
                failureText = "STR_LAST_SUBTYPE_CRAFT";
            }

            string itemSubtypeName = InventoryItem.GetNameForWeaponSubtype(itemSubType);
            string message = string.Format(GameText.Get(failureText), itemSubtypeName);

            m_warningLastSubTypeDialogDef.SetExtendedMessage(message);
            PTUIDialogManager.QueueDialog(m_warningLastSubTypeDialogDef, PTUIDialogManager.BackgroundMode.Blur, 0f);
        }
        else if (item.IsEquipped())
        {
            string failureText = null;

            if (mode == Mode.Scrapping)
            {
                failureText = "STR_NOT_LAST_BUT_EQUIPPED_SCRAP";
            }
            else
            {
                failureText = "STR_NOT_LAST_BUT_EQUIPPED_CRAFT";
            }

            string message = GameText.Get(failureText);

            m_warningLastSubTypeDialogDef.SetExtendedMessage(message);
            PTUIDialogManager.QueueDialog(m_warningLastSubTypeDialogDef, PTUIDialogManager.BackgroundMode.Blur, 0f);
        }
        else
        {
            // No warning applies, so the do and end callbacks run before returning true. False
            // means a dialog was queued and the action is still pending.
            DoDestroyAction();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs the do callback, then always the end callback. EndDestroyAction on its own closes the
    /// action without running the do callback.
    /// </summary>
    public void DoDestroyAction()
    {
        if (m_callbackDo != null)
        {
            m_callbackDo(m_itemToDestroy);
        }

        EndDestroyAction();
    }

    public void EndDestroyAction()
    {
        if (m_callbackEnd != null)
        {
            m_callbackEnd(m_itemToDestroy);
        }
    }
}
