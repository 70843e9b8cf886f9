/// <summary>
/// Item sub types, numbered from zero in the order of WargearDatabase's item defs, which are
/// indexed by them; Count (also NumOf, NumSubTypes) is how many there are, None lies below.
/// </summary>
public enum ItemSubType
{
	None = -1,
	Chainsword,
	PowerFist,
	Stubber,
	Melta,
	BattleCannon,
	ThermalCannon,
	GatlingCannon,
	RocketLauncher,
	MissileLauncher,
	AutoCannon,
	Helm,
	Shield,
	Carapace,
	Pauldrons,
	Chest,
	Legs,
	LightningCannon,
	Count,
	NumOf = Count,
	NumSubTypes = Count
}
