/// <summary>
/// Kind of attack. A value indexes ArmorDef's resistances. The player's weapons come first, as
/// AttackInfo.PlayerAttackTypeCount counts them; the enemy and environment attacks follow.
/// </summary>
public enum AttackType
{
	PlayerStubber,
	MeltaGun,
	BattleCannon,
	ThermalCannon,
	GatlingCannon,
	AutoCannon,
	MissileLauncher,
	RocketLauncher,
	Chainsword,
	PowerFist,
	Stubber,
	Stomp,
	Continuous,
	Large,
	VehicleExplosion
}
