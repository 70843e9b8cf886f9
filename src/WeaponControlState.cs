/// <summary>
/// Which weapon the player's input is driving, if any.
/// </summary>
public enum WeaponControlState
{
	Idle,
	BasicShooting,
	CannonShooting,
	TargetLocking
}
