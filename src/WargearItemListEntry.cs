using UnityEngine;
using UnityEngine.UI;

//=================================================================================
// WargearItemListEntry macros and definitions
//=================================================================================
public class WargearItemListEntry : InventoryItemListEntry
{
	//-------------------------------------------------------------
	// Public methods
	//-------------------------------------------------------------
}
