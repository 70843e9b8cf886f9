/*
 * Adds no members, so crafting entries behave exactly like inventory list entries.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CraftingItemListEntry : InventoryItemListEntry
{
}
