/// <summary>
/// What the player's shield did to an incoming attack.
/// </summary>
public enum EShieldHitResult
{
	Impacted,
	Blocked,
	PartBlocked,
	PassedThrough
}
