/// <summary>
/// Out-of-ammo hint screens; a value indexes TutorialScreenManager's hint names, which follow the weapons in TutorialScreen order.
/// </summary>
public enum TutorialAmmoHint
{
	DefaultWeapon,
	CannonWeapon,
	CarapaceWeapon
}
