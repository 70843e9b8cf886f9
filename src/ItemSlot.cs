/// <summary>
/// The knight's equipment slots, numbered from 1 after None; callers size their slot tables by
/// the number of values.
/// </summary>
public enum ItemSlot
{
	None,
	Helm,
	Carapace,
	Pauldrons,
	Chest,
	Legs,
	Shield,
	Weapon_Gun,
	Weapon_Cannon,
	Weapon_Carapace,
	Weapon_Melee
}
