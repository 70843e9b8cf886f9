/// <summary>
/// The player's weapons that can be selected and switched off.
/// </summary>
public enum SelectedWeaponType
{
	Default,
	PrimaryCannon,
	CarapaceWeapon
}
