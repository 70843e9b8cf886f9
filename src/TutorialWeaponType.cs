/// <summary>
/// Weapon a weapon tutorial stage is about.
/// </summary>
public enum TutorialWeaponType
{
	MeltaGun,
	ThermalCannon,
	BattleCannon,
	GatlingCannon,
	CarapaceWeapon
}
