/*
 * Describes one wargear item type: slot, sub-type, weapon and livery flags, default set and UV
 * rectangle, plus unlock flags that start false until WargearDatabase refreshes them.
 */
using UnityEngine;

public class WargearItemDef
{
	public string		id;
	public ItemSlot		slot;
	public ItemSubType	subType;
	public bool			weapon;
	public bool			liveryItem;
	public bool			unlocked;
	public bool			availableForCrafting;

	public string		defaultSetId;
	public Rect			uvRect;

	public WargearItemDef(string id, ItemSlot slot, ItemSubType subType, bool weapon, bool liveryItem, string defaultSetId, Rect uvRect)
	{
		this.id = id;
		this.slot = slot;
		this.subType = subType;
		this.weapon = weapon;
		this.liveryItem = liveryItem;
		this.defaultSetId = defaultSetId;
		this.uvRect = uvRect;
		unlocked = false;
		availableForCrafting = false;
	}
	
	/// <summary>
	/// Weapons keep the sub-type's case, e.g. STRI_WEAPONSUBTYPE_Chainsword; others upper-case it,
	/// e.g. STR_ITEMSLOTNAME_HELM.
	/// </summary>
	public string GetStringID()
	{
		if( weapon )
			return "STRI_WEAPONSUBTYPE_" + subType.ToString();
		else
			return "STR_ITEMSLOTNAME_" + subType.ToString().ToUpper();
	}
}
