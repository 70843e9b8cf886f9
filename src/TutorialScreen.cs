/// <summary>
/// Weapon tutorial screens; a value indexes TutorialScreenManager's screen names.
/// </summary>
public enum TutorialScreen
{
	DefaultWeapon,
	CannonWeapon,
	CarapaceWeapon
}
