/// <summary>
/// Members are numbered from 0 in order, so Normal is the default of any field of this type.
/// </summary>
public enum CraftingScreenMode
{
	Normal,
	Crafting,
	Upgrading,
}
