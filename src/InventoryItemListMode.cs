/// <summary>
/// What an inventory list row shows, as a set of flags (InventoryItemListEntry.CheckModeFlag); the
/// lists' modes are sets of them.
/// </summary>
[System.Flags]
public enum InventoryItemListMode
{
	DisplayNew					= 1 << 0,
	ScrappingAllowed			= 1 << 1,
	RequirementsWarning			= 1 << 2,
	ShowComparisonArrows		= 1 << 3,
	ShowUpgradeDots				= 1 << 4,

	Wargear_Normal				= DisplayNew | ScrappingAllowed | ShowComparisonArrows | ShowUpgradeDots,
	Wargear_Deploy				= DisplayNew | RequirementsWarning | ShowComparisonArrows | ShowUpgradeDots,
	Crafting					= DisplayNew | ScrappingAllowed | ShowUpgradeDots,
	UpgradingForRequirements	= DisplayNew | RequirementsWarning | ShowUpgradeDots,
	UpgradingNoRequirements		= DisplayNew | ShowUpgradeDots,
	Rewards						= DisplayNew | ShowComparisonArrows | ShowUpgradeDots,
}
